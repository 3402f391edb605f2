// Stand-in for the forms server (the real server can't be had): starts the replacement from the command line.
using System;

namespace FormsServer
{
	public static class Program
	{
		/// <summary>
		/// FormsServer.exe &lt;data folder&gt; [port, default 8080] [path, default MFS]; stops on Enter. Without a
		/// terminal (input at its end at once: started in the background, by a script or a service) it serves until stopped.
		/// </summary>
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: FormsServer.exe <data folder> [port] [path]");
				return 2;
			}
			int port = args.Length > 1 ? int.Parse(args[1]) : 8080;
			string path = args.Length > 2 ? args[2] : "MFS";
			using (SoapListener server = new SoapListener(args[0], port, path))
			{
				Console.WriteLine("Forms server on http://127.0.0.1:" + server.Port + "/" + server.Path + "/ (ServerInterfaceEx.asmx, PODInterfaceEx.asmx), data in " + args[0]);
				Console.WriteLine("Press Enter to stop.");
				if (Console.ReadLine() == null)
				{
					System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
				}
			}
			return 0;
		}
	}
}
