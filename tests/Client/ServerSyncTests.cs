using System;
using System.IO;
using TalroVel.MiForms;
using TalroVel.MiForms.Client;
using TalroVel.MiForms.Client.Dialogs;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;
using TalroVel.Tests.Server;
using Globals = TalroVel.MiForms.Client.Globals;
using Xunit;

namespace TalroVel.Tests.Client
{
	// Template sync with the server (FrmDownloadTemplates, through NetworkUtil and
	// WebserviceInterfaceEx) against the forms-server replacement, with the client's own settings.
	[Collection("Client windows")]
	public class ServerSyncTests : IClassFixture<FormsServerFixture>, IDisposable
	{
		readonly FormsServerFixture _Fx;
		readonly string _Dir = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

		public ServerSyncTests(FormsServerFixture fx)
		{
			_Fx = fx;
			Directory.CreateDirectory(_Dir);
			Globals.BaseDir = _Dir;
			Globals.Logger = new Logger(_Dir + "clientlog.txt");
			Globals.SuperPrefs = new XMLValueStore(_Dir + "Prefs.xml");
			Globals.InitializeSuperPrefs();
			Globals.SuperPrefs.Set("Network_UseServer", "True");
			Globals.SuperPrefs.Set("Network_HostName", "127.0.0.1");
			Globals.SuperPrefs.Set("Network_Port", fx.Server.Port);
			Globals.SuperPrefs.Set("Network_CustomerName", "acme");
			Globals._OverrideDir = false;
			Globals.Username = "anna";
			Globals.CurrentUser = new UserRecord { UserName = "anna", Password = "secret", ServerUser = true };
			Globals.SetupDatabases();
		}

		public void Dispose()
		{
			Globals.Logger = null;
			Directory.Delete(_Dir, true);
		}

		void Import(string formID, int revision)
		{
			File.WriteAllText(_Dir + "t.mft", "<MI-FORM FORM_ID=\"" + formID + "\" REVISION=\"" + revision + "\" />");
			TemplateRecord record;
			Assert.True(new FormManager(Globals.Logger).ImportTemplate(null, null, Globals.TemplateDatabase, Globals.TemplateDir,
				Globals.BackgroundImagesDir, Globals.TemplateThumbnailDir, _Dir + "t.mft", out record, false));
		}

		[Fact]
		public void UpdateAllTemplates_DropsTemplatesTheServerNoLongerOffers()
		{
			Import("F1", 2);
			Import("OLD", 1);

			Assert.True(new FrmDownloadTemplates().UpdateAllTemplates(false));

			TemplateRecord kept = (TemplateRecord)Assert.Single(new[] { Globals.TemplateDatabase.GetRecord(0) });
			Assert.Equal(1, Globals.TemplateDatabase.NumRecords);
			Assert.Equal("F1", kept.FormID);
			Assert.False(File.Exists(Globals.TemplateDir + "OLD_1.mft"));
		}
	}
}
