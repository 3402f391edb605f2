using System;
using System.Windows.Forms;

using TalroVel.MiForms.Client.Dialogs;

namespace TalroVel.MiForms.Client
{
	/// <summary>
	/// The running client: creating it runs the main window until it closes.
	/// </summary>
	internal class MFClientApp
	{
		internal MFClientApp()
		{
			Application.Run(new FrmMain());
		}
	}

	/// <summary>
	/// Where the component finds the licence the start found (the licence folder; no single file).
	/// </summary>
	internal class AppState
	{
		internal static readonly AppState Instance = new AppState();

		private string _LicenseFile = "";
		private string _LicensePath;

		internal string LicenseFile
		{
			get { return _LicenseFile; }
			set { _LicenseFile = value; }
		}

		internal string LicensePath
		{
			get { return _LicensePath ?? Globals.LicenseDir; }
			set { _LicensePath = value; }
		}
	}
}
