using System;
using System.IO;
using TalroVel.MiForms;
using Globals = TalroVel.MiForms.Client.Globals;

namespace TalroVel.Tests.Client
{
	// A fresh client base folder with anna logged in, as the client's login sets up Globals: her
	// databases and folders, and the pen processor in her Anoto folder.
	public abstract class ClientFolder : IDisposable
	{
		protected readonly string _Dir = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

		protected ClientFolder()
		{
			Directory.CreateDirectory(_Dir);
			Globals.BaseDir = _Dir;
			Globals.Logger = new Logger(_Dir + "clientlog.txt");
			Globals._OverrideDir = false;
			Globals.Username = "anna";
			Globals.SetupDatabases();
			Globals.AnotoProcessor.Path = Globals.AnotoDir;
		}

		public void Dispose()
		{
			Globals.Logger = null;
			Directory.Delete(_Dir, true);
		}
	}
}
