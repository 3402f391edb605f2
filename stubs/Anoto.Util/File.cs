// Stand-in for the digital-pen SDK's Anoto.Util interop: reads a pen file (in the Anoto.Service stand-in's text form).
namespace Anoto.Util
{
	public interface File
	{
		object Read(string path);
	}

	public class FileClass : File
	{
		public object Read(string path)
		{
			return System.IO.File.ReadAllText(path);
		}
	}
}
