/*
 * Runs the agent's Worker against a FormsServerFixture from a fresh temporary base folder per
 * test: prefs.xml, agent.xml, a users.xml with one server user, and per-user outbox, template and
 * log databases. Each test calls CheckServer, or Start and Stop, then checks the notifications
 * raised, the files left behind and what the server holds. Notifications are collected from the
 * Notification event. Tests of the window's side build a FrmAgent and set its private fields and
 * handlers by reflection, as its Load handler would, and read its Notifications queue the same
 * way. Dispose stops the fixture and deletes the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TalroVel.Tests.Server;
using TalroVel.MiForms;
using TalroVel.MiForms.Agent;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Storage.Database;
using Xunit;

namespace TalroVel.Tests.Agent
{
	/// <summary>
	/// The agent's worker against a forms-server replacement of its own (FormsServerFixture: customer
	/// acme with anna, whose template is F1 revision 2, "Inspection"), and an agent base folder whose
	/// prefs.xml points at the server, as the agent's Server tab writes it. The window's start
	/// (licence check) is not run.
	/// </summary>
	public class WorkerTests : IDisposable
	{
		private readonly FormsServerFixture _Fx = new FormsServerFixture();
		/// <summary>
		/// A unique folder for each test instance, so tests never share settings, databases or
		/// session files.
		/// </summary>
		private readonly string _BaseDir = Path.Combine(Path.GetTempPath(), "agentbase-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Types() reads this list under the same lock, because while Start is running the event is
		/// raised away from the test thread.
		/// </summary>
		private readonly List<Worker.NotificationEventArgs> _Notes = new List<Worker.NotificationEventArgs>();
		private readonly Worker _Worker = new Worker();
		/// <summary>
		/// The worker is given this very instance, so options the tests set here, such as
		/// Check_Templates, hold for its next call.
		/// </summary>
		private readonly XMLValueStore _Settings;

		public WorkerTests()
		{
			// A static logger, set before any worker call.
			AgentLogger.Log = log4net.LogManager.GetLogger("AgentLog");
			XMLValueStore prefs = new XMLValueStore(Path.Combine(_BaseDir, "prefs.xml"));
			prefs.Set("Network_HostName", "127.0.0.1");
			prefs.Set("Network_Port", _Fx.Server.Port);
			prefs.Set("Network_CustomerName", "acme");
			_Settings = new XMLValueStore(Path.Combine(_BaseDir, "agent.xml"));

			_Worker.AgentSettings = _Settings;
			_Worker.BaseDir = _BaseDir;
			_Worker.LicenseDir = Path.Combine(_BaseDir, "Licenses");
			_Worker.Notification += delegate(object sender, EventArgs e) { lock (_Notes) _Notes.Add((Worker.NotificationEventArgs)e); };
			// Matches the password the fixture's account has, so logins succeed unless a test
			// calls SetUser again.
			SetUser("secret");
		}

		public void Dispose()
		{
			_Fx.Dispose();
			Directory.Delete(_BaseDir, true);
		}

		private void SetUser(string password)
		{
			// Deleted first so the database opened on this path starts without the record of an
			// earlier call.
			File.Delete(Path.Combine(_BaseDir, "users.xml"));
			UserDatabase users = new UserDatabase("User", Path.Combine(_BaseDir, "users.xml"));
			UserRecord ur = new UserRecord();
			ur.UserName = "anna";
			ur.Password = password;
			ur.ServerUser = true;
			users.AddRecord(ur);
			_Worker.UserDB = users;
			// The worker logs into this entry of its Logs map, keyed by user name; LastLog and the
			// Logs page read the same object.
			_Worker.Logs["anna"] = new AgentLogDatabaseWriteOnly(Path.Combine(_BaseDir, "anna", "agentlog.xml"));
		}

		/// <summary>
		/// Puts a session into anna's outbox as the client does, its file plain or encrypted for her.
		/// </summary>
		private void AddToOutbox(string formID, string descriptor, bool encrypted = false)
		{
			// .mfse names an encrypted session file and .mfs a plain one; the GUID keeps names
			// unique across calls.
			string file = Guid.NewGuid().ToString("N") + (encrypted ? ".mfse" : ".mfs");
			// FORM_ID decides whether the server accepts the upload (F1 is accepted, NOFORM is
			// refused in these tests); DESCRIPTOR is what the notices and the server report back.
			string xml = "<MI-FORM FORM_ID=\"" + formID + "\" REVISION=\"2\" DESCRIPTOR=\"" + descriptor + "\"/>";
			Directory.CreateDirectory(Path.Combine(_BaseDir, "anna", "Sessions"));
			if (encrypted)
				new TalroVel.MiForms.Storage.Encryption(null, "anna").WriteStringToFile(Path.Combine(_BaseDir, "anna", "Sessions", file), xml);
			else
				File.WriteAllText(Path.Combine(_BaseDir, "anna", "Sessions", file), xml);
			SessionDatabase outbox = new SessionDatabase("Session", Path.Combine(_BaseDir, "anna", "outbox.xml"));
			SessionRecord sr = new SessionRecord();
			sr.FileName = file;
			sr.Descriptor = descriptor;
			sr.OutboxInitialDate = DateTime.Now;
			outbox.AddRecord(sr);
		}

		private SessionRecord[] Outbox()
		{
			SessionDatabase outbox = new SessionDatabase("Session", Path.Combine(_BaseDir, "anna", "outbox.xml"));
			// A new SessionDatabase is opened on each call, so this shows what the worker saved to
			// outbox.xml.
			SessionRecord[] records = new SessionRecord[outbox.NumRecords];
			for (int i = 0; i < records.Length; i++)
			{
				records[i] = (SessionRecord)outbox.GetRecord(i);
			}
			return records;
		}

		private WebserviceInterfaceEx Anna()
		{
			return _Fx.Client<WebserviceInterfaceEx>("anna", "secret", true);
		}

		private Notifications.NotificationType[] Types()
		{
			// The types are copied under the lock, so the running worker cannot change the list
			// while it is read.
			lock (_Notes) return _Notes.ConvertAll(n => n.NotificationType).ToArray();
		}

		private AgentLogRecord LastLog()
		{
			AgentLogDatabaseWriteOnly log = (AgentLogDatabaseWriteOnly)_Worker.Logs["anna"];
			return (AgentLogRecord)log.GetRecord(log.NumRecords - 1);
		}

		[Fact]
		public void RunningWorker_UploadsAndConfirmsOutboxSession_LogsAndNotifies()
		{
			AddToOutbox("F1", "Visit 1", true);
			// Template checks are off so that a NewTemplate notice for the server's F1 does not
			// join the expected list.
			_Settings.Set("Check_Templates", false);
			Window(new Notifications());
			_Worker.Start();
			// At most 300 rounds of 100 ms, about 30 s, until OutboxEmpty arrives; on a timeout
			// the loop ends and the asserts that follow fail.
			for (int i = 0; i < 300 && Array.IndexOf(Types(), Notifications.NotificationType.OutboxEmpty) < 0; i++)
			{
				// The window's handlers Invoke onto this thread.
				Application.DoEvents();
				Thread.Sleep(100);
			}
			_Worker.Stop();

			// Exactly two notices in this order; the upload notice's Message is the session's
			// descriptor.
			Assert.Equal(new[] { Notifications.NotificationType.SessionUpload, Notifications.NotificationType.OutboxEmpty }, Types());
			Assert.Equal("Visit 1", _Notes[0].Message);
			// After a confirmed upload both the outbox record and the session file are gone.
			Assert.Empty(Outbox());
			Assert.Empty(Directory.GetFiles(Path.Combine(_BaseDir, "anna", "Sessions")));
			SessionDescription sent = Assert.Single(Anna().GetActiveSessionsForUser().Sessions);
			Assert.Equal("Visit 1", sent.Descriptor);
			Assert.Equal("Session Upload", LastLog().EventType);
			Assert.True(LastLog().Success);
			// Stop saved the log.
			AgentLogDatabase saved = new AgentLogDatabase("AgentLog", Path.Combine(_BaseDir, "anna", "agentlog.xml"));
			Assert.Equal("Session Upload", ((AgentLogRecord)saved.GetRecord(saved.NumRecords - 1)).EventType);
		}

		[Fact]
		public void RefusedUpload_StaysInOutbox_CountsEachAttempt()
		{
			AddToOutbox("NOFORM", "Visit 2");
			_Settings.Set("Check_Templates", false);
			// Two synchronous rounds; the server refuses the unknown form each time.
			_Worker.CheckServer();
			_Worker.CheckServer();

			Assert.Equal(new[] { Notifications.NotificationType.SessionUploadFail, Notifications.NotificationType.SessionUploadFail }, Types());
			// The second notice carries the running count, 2, the same as the record's
			// OutboxAttempts; the session stays queued for a later retry.
			Assert.Equal(2, _Notes[1].Attempts);
			Assert.Equal("Visit 2", _Notes[1].Descriptor);
			SessionRecord kept = Assert.Single(Outbox());
			Assert.Equal(2, kept.OutboxAttempts);
			// A failed attempt stamps OutboxLastDate, so it is no longer DateTime.MinValue.
			Assert.NotEqual(DateTime.MinValue, kept.OutboxLastDate);
			Assert.False(LastLog().Success);
			Assert.Equal(AgentLogRecord.LogPriority.High, LastLog().Priority);
		}

		[Fact]
		public void NewTemplate_IsNotifiedOnce()
		{
			// Check_Templates keeps its default, so the server's F1 is reported; in the second
			// round F1 is already known and nothing more is raised.
			_Worker.CheckServer();
			_Worker.CheckServer();

			Assert.Equal(new[] { Notifications.NotificationType.NewTemplate }, Types());
			// Message is the template's name, not its ID.
			Assert.Equal("Inspection", _Notes[0].Message);
		}

		[Fact]
		public void TemplateList_OlderRevisionIsRevised_DownloadedTemplateGoneIsRemoved_ImportedOneIsNot()
		{
			TemplateDatabase local = new TemplateDatabase("Template", Path.Combine(_BaseDir, "anna", "template.xml"));
			foreach (string id in new[] { "F1", "OLD", "IMPORTED" })
			{
				TemplateRecord tr = new TemplateRecord();
				tr.FormID = id;
				tr.FormName = id + " form";
				tr.FormRevision = 1;
				// DownloadDate 0 marks IMPORTED as not downloaded; F1 is behind the server's
				// revision 2, and the server lacks OLD and IMPORTED.
				tr.DownloadDate = id == "IMPORTED" ? 0 : DateTime.Now.Ticks;
				local.AddRecord(tr);
			}
			_Worker.CheckServer();

			// F1 is revised and OLD removed, named by its FormName; IMPORTED raises nothing even
			// though the server lacks it.
			Assert.Equal(new[] { Notifications.NotificationType.RevisedTemplate, Notifications.NotificationType.RemovedTemplate }, Types());
			Assert.Equal("OLD form", _Notes[1].Message);
		}

		[Fact]
		public void WrongPassword_GivesAuthenticationNotification_AndNothingElseIsTried()
		{
			// Replaces the user record, so the worker signs in with a password the server rejects.
			SetUser("wrong");
			AddToOutbox("F1", "Visit 3");
			_Worker.CheckServer();

			Assert.Equal(new[] { Notifications.NotificationType.AuthenticationFailure }, Types());
			Assert.Equal("anna", _Notes[0].User);
			Assert.Equal("Login", LastLog().EventType);
			Assert.False(LastLog().Success);
			// The session is still queued: no upload was tried after the failed login.
			Assert.Single(Outbox());
		}

		[Fact]
		public void ClientUpdate_IsDownloadedToClientUpdateExe_AndNotifiedWithItsVersion()
		{
			// The server offers an exe named by its version in the fixture's client folder; the
			// notice's Message is that name without .exe.
			Directory.CreateDirectory(Path.Combine(_Fx.Folder, "client"));
			File.WriteAllText(Path.Combine(_Fx.Folder, "client", "6.2.0.exe"), "new client");
			_Settings.Set("Check_Templates", false);
			_Worker.CheckServer();

			Assert.Equal(new[] { Notifications.NotificationType.ClientUpdate }, Types());
			Assert.Equal("6.2.0", _Notes[0].Message);
			// The download is stored as ClientUpdate.exe in the base folder, with the server
			// file's content.
			Assert.Equal("new client", File.ReadAllText(Path.Combine(_BaseDir, "ClientUpdate.exe")));
		}

		[Fact]
		public void SessionInMyQueue_IsNotifiedOnce_WithDownloadItIsLockedAndStoredForTheClient()
		{
			// anna's own session goes into her group's queue (F1), bob's sessions of G9 into anna's queue.
			WebserviceInterfaceEx bob = _Fx.Client<WebserviceInterfaceEx>("bob", "hunter2", false);
			// A first round uploads anna's own session; its notices are cleared, so only what
			// follows bob's upload is counted.
			AddToOutbox("F1", "Sent");
			_Settings.Set("Check_Templates", false);
			_Worker.CheckServer();
			_Notes.Clear();
			// Upload, then confirm with the upload result's StringData; the session is queued only
			// after both steps.
			bob.ConfirmUploadedSession(bob.UploadSession("<MI-FORM FORM_ID=\"G9\" DESCRIPTOR=\"Queued\"/>").StringData);
			_Settings.Set("Notification_MyQueue", true);
			_Worker.CheckServer();
			// Two rounds with queue notices on: the same queued session must be reported only
			// once.
			_Worker.CheckServer();

			Worker.NotificationEventArgs note = Assert.Single(_Notes);
			Assert.Equal(Notifications.NotificationType.SessionInMyQueue, note.NotificationType);
			Assert.Equal("Queued", note.Descriptor);
			// Queue names the queue's owner, here anna herself.
			Assert.Equal("anna", note.Queue);

			// A further session, with download on.
			bob.ConfirmUploadedSession(bob.UploadSession("<MI-FORM FORM_ID=\"G9\" DESCRIPTOR=\"Fetched\"><SESSION_DATA SESSION_ID=\"S-F\"/></MI-FORM>").StringData);
			// With download on, the next round fetches the newly queued session, and its last
			// notice is SessionDownloaded.
			_Settings.Set("Notification_MyQueueDownload", true);
			_Worker.CheckServer();
			Assert.Equal(Notifications.NotificationType.SessionDownloaded, _Notes[_Notes.Count - 1].NotificationType);
			SessionDatabase sessions = new SessionDatabase("Session", Path.Combine(_BaseDir, "anna", "session.xml"));
			// Assert.Single over a one-element array only casts the record; the count is checked
			// on the next line.
			SessionRecord sr = (SessionRecord)Assert.Single(new[] { sessions.GetRecord(0) });
			Assert.Equal(1, sessions.NumRecords);
			Assert.Equal("Fetched", sr.Descriptor);
			Assert.Equal("S-F", sr.SessionID);
			// Encrypted for anna, as the client stores its sessions.
			Assert.EndsWith(".mfse", sr.FileName);
			// Decrypting with anna's key must give back the downloaded XML.
			Assert.Contains("Fetched", new TalroVel.MiForms.Storage.Encryption(null, "anna").ReadStringFromFile(Path.Combine(_BaseDir, "anna", "Sessions", sr.FileName)));
			// On the server the session is now locked to anna.
			Assert.Contains(Anna().GetActiveSessionsForUser().Sessions, s => s.Descriptor == "Fetched" && s.LockUser == "anna");
		}
		[Fact]
		public void AgentWindow_ShowsOneLoginNoticeInTenMinutes_KeepsOfferedClientVersionWithItsNoticeOff()
		{
			Notifications notifications = new Notifications();
			Window(notifications);
			_Settings.Set("Check_Templates", false);
			// Client update notices are off, yet the offered version must still be saved as
			// UpdateVersion.
			_Settings.Set("Notification_ClientUpdates", false);
			Directory.CreateDirectory(Path.Combine(_Fx.Folder, "client"));
			File.WriteAllText(Path.Combine(_Fx.Folder, "client", "6.2.0.exe"), "new client");

			// Two refused logins, then a successful round: the window's queue must hold a single
			// login notice, and the successful round adds none.
			SetUser("wrong");
			_Worker.CheckServer();
			_Worker.CheckServer();
			SetUser("secret");
			_Worker.CheckServer();

			Notifications.Notification shown = (Notifications.Notification)Assert.Single(Queued(notifications));
			Assert.Equal(Notifications.NotificationType.AuthenticationFailure, shown.NotificationType);
			Assert.Equal("6.2.0", _Settings.Get("UpdateVersion"));
		}

		[Fact]
		public void FailedUploadNotice_IsShownFromTheSetNumberOfAttempts()
		{
			Notifications notifications = new Notifications();
			Window(notifications);
			_Settings.Set("Check_Templates", false);
			// Failed-upload notices only from the second attempt on: the first round queues
			// nothing, the second queues one.
			_Settings.Set("Notification_FailedSessionNumber", true);
			_Settings.Set("Notification_FailedSessionNumber_Amount", 2);
			AddToOutbox("NOFORM", "Visit 4");

			_Worker.CheckServer();
			Assert.Empty(Queued(notifications));
			_Worker.CheckServer();
			Notifications.Notification shown = (Notifications.Notification)Assert.Single(Queued(notifications));
			Assert.Equal(Notifications.NotificationType.SessionUploadFail, shown.NotificationType);
			Assert.Contains("Visit 4", shown.Message);
		}

		[Fact]
		public void ChangedAgentConfiguration_ReplacesAgentXml_AndIsFetchedOnce()
		{
			// A server-side agent configuration in prefs form; the test expects it to replace
			// agent.xml.
			File.WriteAllText(Path.Combine(_Fx.Folder, "agentconfig.xml"), "<prefs><pref name='Check_Templates' value='False'/><pref name='ConnectionInterval' value='120'/></prefs>");
			int updates = 0;
			// The second round sees the configuration unchanged and must not raise
			// ServerConfigUpdate again.
			_Worker.ServerConfigUpdate += delegate { updates++; };
			Window(new Notifications());
			_Worker.CheckServer();
			_Worker.CheckServer();

			Assert.Equal(1, updates);
			// Read from disk, since the worker replaced agent.xml; Server_Config_Date is no longer
			// empty after the fetch.
			XMLValueStore agent = new XMLValueStore(Path.Combine(_BaseDir, "agent.xml"));
			Assert.Equal("120", agent.Get("ConnectionInterval"));
			Assert.NotEqual("", agent.Get("Server_Config_Date"));
			// The new options hold at once: no template check, so no new-template notice.
			Assert.Empty(_Notes);
		}

		[Fact]
		public void LogsPage_ShowsEachLoggedEntry_AndItsTrimOfTheLogStays()
		{
			// anna's log at the 50,000 records from which the Logs page trims the first 10,000; the page
			// shows her High entries, and the worker logs two refused logins within its 300 s save interval.
			string file = Path.Combine(_BaseDir, "anna", "agentlog.xml");
			// Raw XML in the database's own format, every record Low, so the page's High filter
			// shows none of them.
			File.WriteAllText(file, "<MiFormsDatabase Name=\"AgentLog\">" + string.Concat(Enumerable.Repeat("<Record Type=\"AgentLog\"><Priority>Low</Priority></Record>", 50000)) + "</MiFormsDatabase>");
			SetUser("wrong");
			FrmAgent frm = Window(new Notifications());
			ComboBox user = (ComboBox)frm.Controls.Find("cbMiFormsUser_Logs", true)[0];
			((ComboBox)frm.Controls.Find("cbLogLevel", true)[0]).SelectedIndex = 0;
			user.Items.Add("anna");
			user.SelectedIndex = 0;
			// Invokes the private click handler of the Logs button by reflection, opening the page
			// as a click would.
			typeof(FrmAgent).GetMethod("tsbLogs_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(frm, new object[] { null, EventArgs.Empty });
			_Worker.CheckServer();
			_Worker.CheckServer();
			// Stop saves the log, so the count read from disk afterwards includes the trim.
			_Worker.Stop();

			DataGridView grid = (DataGridView)frm.Controls.Find("gvLogs", true)[0];
			// Two rows, one for each refused login logged after the page opened; cell 1 holds the
			// event type.
			Assert.Equal(2, grid.Rows.Count);
			Assert.Equal("Login", grid.Rows[0].Cells[1].Value);
			// 50,000 records, less the 10,000 trimmed, plus 2 logins: 40,002 on disk.
			Assert.Equal(40002, new AgentLogDatabase("AgentLog", file).NumRecords);
		}

		/// <summary>
		/// The agent's window with the state its Load handler sets up behind the licence check, joined
		/// to the worker as Load joins them.
		/// </summary>
		private FrmAgent Window(Notifications notifications)
		{
			FrmAgent frm = new FrmAgent();
			// Reading Handle creates the window handle, which Control.Invoke needs before the
			// worker's events can reach the window.
			IntPtr handle = frm.Handle;
			SetField(frm, "_AgentSettings", _Settings);
			SetField(frm, "_Notifications", notifications);
			SetField(frm, "_BaseDir", _BaseDir);
			SetField(frm, "_Worker", _Worker);
			SetField(frm, "_Logs", _Worker.Logs);
			// Hooks each private _Worker_ handler to its event as Load does; all three are bound
			// as EventHandler, and CreateDelegate throws if a handler does not fit that type.
			foreach (string name in new[] { "Notification", "ServerConfigUpdate", "LoggedMessage" })
			{
				MethodInfo handler = typeof(FrmAgent).GetMethod("_Worker_" + name, BindingFlags.Instance | BindingFlags.NonPublic);
				typeof(Worker).GetEvent(name).AddEventHandler(_Worker, Delegate.CreateDelegate(typeof(EventHandler), frm, handler));
			}
			return frm;
		}

		private static IList Queued(Notifications notifications)
		{
			// Reads the private _NotificationQueue field, the notices waiting to be shown.
			return (IList)typeof(Notifications).GetField("_NotificationQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(notifications);
		}

		private static void SetField(object target, string name, object value)
		{
			// GetField with these flags finds only instance fields declared on the runtime type; a
			// name it misses gives null, and SetValue then throws NullReferenceException.
			target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
