/*
 * Runs the client's network dialogs against a local forms-server fixture shared by the class. The
 * constructor points the preferences at that server's port and sets up a logged-in server user.
 * The tests reach dialog code through public members and, where needed, through reflection on
 * private handlers and controls. Tests that change server state create their own fixture and
 * repoint Network_Port at it, because the constructor's settings refer to the shared one.
 * Templates are imported locally through FormManager before any sync or download.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalroVel.MiForms;
using TalroVel.MiForms.Client;
using TalroVel.MiForms.Client.Dialogs;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;
using TalroVel.Tests.Server;
using Globals = TalroVel.MiForms.Client.Globals;
using Xunit;

namespace TalroVel.Tests.Client
{
	// Network setup (FrmNetworkSetup), template sync (FrmDownloadTemplates) and session download
	// (FrmDownloadSessions), through NetworkUtil and WebserviceInterfaceEx, against the forms-server
	// replacement, with the client's own settings.
	[Collection("Client windows")]
	public class ServerSyncTests : ClientFolder, IClassFixture<FormsServerFixture>
	{
		readonly FormsServerFixture _Fx;

		public ServerSyncTests(FormsServerFixture fx)
		{
			_Fx = fx;
			// Preferences live in the temp client folder, so a fresh XMLValueStore over the same
			// file can later show what a dialog saved.
			Globals.SuperPrefs = new XMLValueStore(_Dir + "Prefs.xml");
			Globals.InitializeSuperPrefs();
			Globals.SuperPrefs.Set("Network_UseServer", "True");
			Globals.SuperPrefs.Set("Network_HostName", "127.0.0.1");
			Globals.SuperPrefs.Set("Network_Port", fx.Server.Port);
			Globals.SuperPrefs.Set("Network_CustomerName", "acme");
			// The password must match the server account; the change-password test enters it as
			// the old password.
			Globals.CurrentUser = new UserRecord { UserName = "anna", Password = "secret", ServerUser = true };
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
			// Record 1 is the second import, OLD, so its file path is saved before the sync
			// removes it.
			string oldFile = Globals.TemplateDir + ((TemplateRecord)Globals.TemplateDatabase.GetRecord(1)).FileName;

			Assert.True(new FrmDownloadTemplates().UpdateAllTemplates(false));

			TemplateRecord kept = (TemplateRecord)Assert.Single(new[] { Globals.TemplateDatabase.GetRecord(0) });
			Assert.Equal(1, Globals.TemplateDatabase.NumRecords);
			Assert.Equal("F1", kept.FormID);
			Assert.False(File.Exists(oldFile));
		}

		static T Field<T>(object form, string name)
		{
			// GetField returns null for an unknown name, so a renamed control makes this throw
			// rather than silently pass.
			return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
		}

		static void Call(object form, string name)
		{
			// Invokes a private event handler with the dialog as sender and empty event args, as a
			// click or load would.
			form.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
		}

		[Fact]
		public void NetworkSetup_ServerThatAnswers_IsSaved()
		{
			Globals.SuperPrefs.Set("Network_UseServer", "False");
			Globals.SuperPrefs.Set("Network_HostName", "");
			FrmNetworkSetup dlg = new FrmNetworkSetup();
			Call(dlg, "FrmNetworkSetup_Load");
			Field<CheckBox>(dlg, "cbUseServer").Checked = true;
			// The spaces around the host name must be trimmed, as the saved Network_HostName
			// shows.
			Field<TextBox>(dlg, "ieServerHostname").Text = " 127.0.0.1 ";
			Field<TextBox>(dlg, "iePort").Text = _Fx.Server.Port.ToString();
			Field<TextBox>(dlg, "ieCustomerID").Text = "acme";

			Call(dlg, "btnOK_Click");

			Assert.Equal(DialogResult.OK, dlg.DialogResult);
			XMLValueStore saved = new XMLValueStore(_Dir + "Prefs.xml");
			Assert.True(saved.GetBool("Network_UseServer"));
			Assert.Equal("127.0.0.1", saved.Get("Network_HostName"));
			Assert.Equal(_Fx.Server.Port, saved.GetNumber("Network_Port"));
			Assert.Equal("MFS", saved.Get("Network_Path"));
		}

		[Fact]
		public void DownloadSessions_TheServerKnowsASessionByItsOwnIDAndDescriptor_InItsUsersOrGroupsQueueOnly()
		{
			Import("F1", 2);
			WebserviceInterfaceEx bob = _Fx.Client<WebserviceInterfaceEx>("bob", "hunter2", false);
			// bob finishes a session of F1, whose sessions go into the queue of anna's group, then one of G9, for anna's own queue.
			string xml = "<MI-FORM FORM_ID=\"F1\" REVISION=\"2\" DESCRIPTOR=\"Pump [Site]\"><PAGE SEQ_NUM=\"1\"><HIDDEN NAME=\"Site\"><DATA>7</DATA></HIDDEN></PAGE>" +
				"<SESSION_DATA SESSION_ID=\"S-1\" /><SESSION_DATA SESSION_ID=\"S-77\" /></MI-FORM>";
			// Each upload returns an ID in StringData, and ConfirmUploadedSession finishes it. The
			// F1 XML is sent twice and carries two SESSION_DATA IDs.
			foreach (string session in new[] { xml, xml, "<MI-FORM FORM_ID=\"G9\"><SESSION_DATA SESSION_ID=\"S-9\" /></MI-FORM>" })
				Assert.True(bob.ConfirmUploadedSession(bob.UploadSession(session).StringData).Success);
			Assert.Empty(bob.GetActiveSessionsForUser().Sessions);

			SessionDescription[] seen = NetworkUtil.NetworkRequest(NetworkUtil.Method.GetActiveSessionsForUser, null, "", false, false).Sessions;
			// Despite two uploads there is one F1 entry, listed as S-77 in the group queue
			// "field"; S-9 is in the user's own queue.
			Assert.Equal(new[] { "S-77 field", "S-9 anna" }, seen.Select(x => x.SessionID + " " + x.Queue));
			SessionDescription sd = seen[0];
			// The server fills the descriptor's [Site] from the hidden Site field's data, giving
			// "Pump 7".
			Assert.Equal("Pump 7", sd.Descriptor);
			// The remote record is built only from the listed description, as the download dialog
			// receives it.
			RemoteSessionRecord remote = new RemoteSessionRecord { SessionID = sd.SessionID, FormID = sd.FormID, FormRevision = sd.FormRevision, Descriptor = sd.Descriptor };
			FrmDownloadSessions dlg = new FrmDownloadSessions();
			dlg.Sessions = new List<RemoteSessionRecord> { remote };

			Assert.True(dlg.DownloadSessions(false));

			// A download locks the session for the current user, and the server listing shows that
			// lock as well.
			Assert.True(remote.Locked);
			Assert.Equal("anna", remote.LockUser);
			Assert.Equal("anna", NetworkUtil.NetworkRequest(NetworkUtil.Method.GetActiveSessionsForUser, null, "", false, false).Sessions[0].LockUser);
			SessionRecord stored = (SessionRecord)Assert.Single(new[] { Globals.SessionDatabase.GetRecord(0) });
			Assert.Equal(1, Globals.SessionDatabase.NumRecords);
			Assert.Equal(remote.SessionID, stored.SessionID);
			Assert.Equal("Pump 7", stored.Descriptor);
			Assert.False(stored.ReadOnly);
			// The stored session file is encrypted for the current user and holds the server's
			// session ID.
			Assert.Contains("S-77", new TalroVel.MiForms.Storage.Encryption(null, "anna").ReadStringFromFile(Globals.SessionDir + stored.FileName));

			// G9's template is bob's alone, so S-9 can't be downloaded: its lock is given back.
			RemoteSessionRecord failed = new RemoteSessionRecord { SessionID = seen[1].SessionID, FormID = seen[1].FormID, FormRevision = seen[1].FormRevision };
			dlg = new FrmDownloadSessions();
			dlg.Sessions = new List<RemoteSessionRecord> { failed };
			Assert.True(dlg.DownloadSessions(false));
			Assert.False(failed.Locked);
			// Index 1 relies on the listing keeping its order; an empty LockUser means the lock
			// was released, and no record was added.
			Assert.Equal("", NetworkUtil.NetworkRequest(NetworkUtil.Method.GetActiveSessionsForUser, null, "", false, false).Sessions[1].LockUser);
			Assert.Equal(1, Globals.SessionDatabase.NumRecords);
		}

		[Fact]
		public void DownloadSessions_ASessionUploadedWithoutPageImages_IsStoredWithItsTemplates()
		{
			// A separate fixture keeps these uploads out of the queues of the shared one.
			using (FormsServerFixture fx = new FormsServerFixture())
			{
				Globals.SuperPrefs.Set("Network_Port", fx.Server.Port);
				byte[] local;
				using (Bitmap b = new Bitmap(20, 10))
				{
					// PNG bytes of a blank 20x10 bitmap form the local page image that the stored
					// G9 session is compared against.
					MemoryStream ms = new MemoryStream();
					b.Save(ms, ImageFormat.Png);
					local = ms.ToArray();
				}
				// G9's template is here with its page image; F1's is not: its page images come from the server.
				File.WriteAllText(_Dir + "t.mft", "<MI-FORM FORM_ID=\"G9\" REVISION=\"1\"><PAGE SEQ_NUM=\"1\" SIZE=\"2,1\"><BACKGROUND_IMAGE RESOLUTION=\"10\">" +
					Convert.ToBase64String(local) + "</BACKGROUND_IMAGE></PAGE></MI-FORM>");
				TemplateRecord template;
				Assert.True(new FormManager(Globals.Logger).ImportTemplate(null, null, Globals.TemplateDatabase, Globals.TemplateDir,
					Globals.BackgroundImagesDir, Globals.TemplateThumbnailDir, _Dir + "t.mft", out template, false));
				WebserviceInterfaceEx bob = fx.Client<WebserviceInterfaceEx>("bob", "hunter2", false);
				foreach (string form in new[] { "F1\" REVISION=\"2", "G9\" REVISION=\"1" })
				{
					// Each form string closes FORM_ID's quote and opens REVISION, so both
					// attributes are set. Substring(0, 2) gives F1 or G9, which makes the session
					// IDs S-F1 and S-G9.
					string xml = "<MI-FORM FORM_ID=\"" + form + "\"><PAGE SEQ_NUM=\"1\" SIZE=\"2,1\" /><SESSION_DATA SESSION_ID=\"S-" + form.Substring(0, 2) + "\" /></MI-FORM>";
					Assert.True(bob.ConfirmUploadedSession(bob.UploadSession(xml).StringData).Success);
				}
				FrmDownloadSessions dlg = new FrmDownloadSessions();
				// Every listed session goes into one download call.
				dlg.Sessions = NetworkUtil.NetworkRequest(NetworkUtil.Method.GetActiveSessionsForUser, null, "", false, false).Sessions
					.Select(sd => new RemoteSessionRecord { SessionID = sd.SessionID, FormID = sd.FormID, FormRevision = sd.FormRevision }).ToList();

				Assert.True(dlg.DownloadSessions(false));

				Assert.Equal(2, Globals.SessionDatabase.NumRecords);
				foreach (SessionRecord stored in new[] { Globals.SessionDatabase.GetRecord(0), Globals.SessionDatabase.GetRecord(1) })
				{
					TalroVel.MiForms.Form form = new TalroVel.MiForms.Form();
					Assert.True(form.Load(new TalroVel.MiForms.Storage.Encryption(null, "anna").ReadStringFromFile(Globals.SessionDir + stored.FileName)));
					BackgroundImage image = (BackgroundImage)Assert.Single(((FormPage)form.Pages[0]).BackgroundImages);
					// F1 has no local template, so its page image must equal the fixture's Page
					// bytes; G9's must equal the local PNG.
					Assert.Equal(stored.FormID == "F1" ? fx.Page : local, Convert.FromBase64String(image.Contents));
				}
			}
		}

		[Fact]
		public void ChangePassword_ReplacesTheServerPassword_UnlessTheServerForbidsChanges()
		{
			using (FormsServerFixture fx = new FormsServerFixture())
			{
				// A separate fixture, since the password change and the users.xml edit alter
				// server state.
				Globals.SuperPrefs.Set("Network_Port", fx.Server.Port);
				Assert.True(Globals.AllowPasswordChange());
				FrmChangePassword dlg = new FrmChangePassword();
				dlg.tbOldPassword.Text = "secret";
				// The non-ASCII character checks that the password reaches the server intact.
				dlg.tbNewPassword.Text = dlg.tbConfirmPassword.Text = "n3w ✓";

				Call(dlg, "btnOK_Click");

				Assert.Equal(DialogResult.OK, dlg.DialogResult);
				Assert.False(fx.Client<WebserviceInterfaceEx>("anna", "secret", false).VerifyLogin().Success);
				Assert.True(fx.Client<WebserviceInterfaceEx>("anna", "n3w ✓", false).VerifyLogin().Success);

				string users = Path.Combine(fx.Folder, "users.xml");
				// Editing the fixture's users.xml turns off password changes, and
				// AllowPasswordChange then reads the new setting.
				File.WriteAllText(users, File.ReadAllText(users).Replace("AllowPasswordChanges=\"true\"", "AllowPasswordChanges=\"false\""));
				Assert.False(Globals.AllowPasswordChange());
				// A direct ChangePassword request is refused as NotAuthorized, and the previous
				// password keeps working.
				ServerResponse refused = NetworkUtil.NetworkRequest(NetworkUtil.Method.ChangePassword, null, "", false, false, "other");
				Assert.True(Assert.IsType<TalroVel.MiForms.Server.Error.AuthenticationError>(refused.Error).NotAuthorized);
				Assert.True(fx.Client<WebserviceInterfaceEx>("anna", "n3w ✓", false).VerifyLogin().Success);
			}
		}
	}
}
