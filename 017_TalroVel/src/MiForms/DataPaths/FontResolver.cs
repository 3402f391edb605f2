using System;
using System.Text;
using System.Runtime.InteropServices;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace TalroVel.MiForms.DataPaths
{
	internal class FontResolver
	{

		internal FontResolver()
		{
			InitFontFactory();
		}
		private static bool _bInitialized=false;
		private static string GetFontFolder()
		{
			// The system font folder (CSIDL_FONTS); where there is none (Mono on Linux) the shared
			// font folder, then the path built from %WinDir%.
			string strFolder=Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
			if (System.IO.Directory.Exists(strFolder)) return strFolder;
			if (System.IO.Directory.Exists("/usr/share/fonts")) return "/usr/share/fonts";
			return System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%WinDir%"),"fonts");
		}

		private static void InitFontFactory()
		{
			// The flag is static, so the font folder is registered once per process no matter how
			// many resolvers are made; it is not locked, so two threads may both register.
			if (_bInitialized) return;

			string strFontFolder=GetFontFolder();
			FontFactory.RegisterDirectory(strFontFolder);
			_bInitialized=true;
		}
	}
}
