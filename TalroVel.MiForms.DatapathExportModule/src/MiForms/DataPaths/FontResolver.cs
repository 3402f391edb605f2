/*
 * Registers the system font folder with iTextSharp's FontFactory, once per process, when the first
 * FontResolver is constructed. GetFontFolder asks shell32 for the Fonts special folder. If shell32
 * cannot be loaded, it uses /usr/share/fonts when that exists. Otherwise it uses the fonts folder
 * under %WinDir%.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace TalroVel.MiForms.DataPaths
{
	internal class FontResolver
	{

		[DllImport("shell32.dll", CharSet=CharSet.Ansi)]
		private static extern bool SHGetSpecialFolderPath(
		  IntPtr hwndOwner, 
		  System.Text.StringBuilder lpszPath, 
		  int nFolder, 
		  bool fCreate 
		);
		internal FontResolver()
		{
			InitFontFactory();
		}
		private static bool _bInitialized=false;
		private static string GetFontFolder()
		{
			const int MAX_PATH=260;
			System.Text.StringBuilder xsb=new System.Text.StringBuilder(MAX_PATH);
			try
			{
				bool bRes=SHGetSpecialFolderPath(IntPtr.Zero,xsb,(int)Environment.SpecialFolder.Fonts,false);
			}
			catch (DllNotFoundException)
			{
				// No shell32 (Mono on Linux): the shared font folder.
				if (System.IO.Directory.Exists("/usr/share/fonts")) return "/usr/share/fonts";
			}
			// An empty buffer means the shell call filled nothing, so the %WinDir% path applies.
			if (!string.IsNullOrEmpty(xsb.ToString())) return xsb.ToString();
			return System.IO.Path.Combine(Environment.ExpandEnvironmentVariables("%WinDir%"),"fonts");
		}

		private static void InitFontFactory()
		{
			// The flag is static, so later instances skip re-registering.
			if (_bInitialized) return;

			string strFontFolder=GetFontFolder();
			FontFactory.RegisterDirectory(strFontFolder);
			_bInitialized=true;
		}
	}
}
