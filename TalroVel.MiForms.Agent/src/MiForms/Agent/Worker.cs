using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Server.Error;
using TalroVel.MiForms.Storage.Database;

namespace TalroVel.MiForms.Agent
{
	/// <summary>
	/// The agent's server polling thread. Every ConnectionInterval seconds (agent.xml, default 60)
	/// it logs each server user of users.xml in with the settings of prefs.xml, sends the user's
	/// outbox, compares the server's templates with the user's template.xml and watches the
	/// user's session queues. With the first user that logs in it also looks for a new agent
	/// configuration, a client update and a licence update. What it finds is raised as
	/// Notification events and written to the user's agent log (Logs).
	/// </summary>
	internal class Worker
	{
		#region ----- Event Arguments -----

		internal class NotificationEventArgs : EventArgs
		{
			private Notifications.NotificationType _NotificationType;
			public Notifications.NotificationType NotificationType { get { return _NotificationType; } set { _NotificationType = value; } }

			private string _Message = "";
			public string Message { get { return _Message; } set { _Message = value; } }

			private string _User = "";
			public string User { get { return _User; } set { _User = value; } }

			private int _Attempts;
			public int Attempts { get { return _Attempts; } set { _Attempts = value; } }

			private string _Descriptor = "";
			public string Descriptor { get { return _Descriptor; } set { _Descriptor = value; } }

			private DateTime _InitialOutbox = DateTime.MinValue;
			public DateTime InitialOutbox { get { return _InitialOutbox; } set { _InitialOutbox = value; } }

			private string _Queue = "";
			public string Queue { get { return _Queue; } set { _Queue = value; } }
		}

		/// <summary>
		/// A new agent configuration: Data is the agent.xml body, Date the server's stamp of it.
		/// </summary>
		internal class ServerConfigArgs : EventArgs
		{
			private string _Data = "";
			public string Data { get { return _Data; } set { _Data = value; } }

			private DateTime _Date;
			public DateTime Date { get { return _Date; } set { _Date = value; } }
		}

		internal class AgentLogEventArgs : EventArgs
		{
			private string _User = "";
			public string User { get { return _User; } set { _User = value; } }
		}

		#endregion ----- Event Arguments -----

		#region ----- Data Members -----

		public event EventHandler Notification;
		public event EventHandler ServerConfigUpdate;
		public event EventHandler LoggedMessage;

		private XMLValueStore _AgentSettings;
		public XMLValueStore AgentSettings { get { return _AgentSettings; } set { _AgentSettings = value; } }

		private string _BaseDir = "";
		public string BaseDir { get { return _BaseDir; } set { _BaseDir = value; } }

		private string _LicenseDir = "";
		public string LicenseDir { get { return _LicenseDir; } set { _LicenseDir = value; } }

		private UserDatabase _UserDB;
		public UserDatabase UserDB { get { return _UserDB; } set { _UserDB = value; } }

		/// <summary>
		/// User name to AgentLogDatabaseWriteOnly, shared with the window.
		/// </summary>
		private Hashtable _Logs = new Hashtable();
		public Hashtable Logs { get { return _Logs; } set { _Logs = value; } }

		private Thread _WorkerThread;
		private bool _DoWork;
		private AutoResetEvent _Wake = new AutoResetEvent(false);

		/// <summary>
		/// Per user, the template changes already notified ("FormID/Revision", "FormID/removed"),
		/// so each one is told once while the agent runs.
		/// </summary>
		private Hashtable _NotifiedTemplates = new Hashtable();

		#endregion ----- Data Members -----

		#region ----- Thread -----

		public void Start()
		{
			AgentLogger.Log.Debug("Worker thread starting...");
			_DoWork = true;
			_WorkerThread = new Thread(new ThreadStart(DoWork));
			_WorkerThread.IsBackground = true;
			_WorkerThread.Priority = ThreadPriority.BelowNormal;
			_WorkerThread.Start();
		}

		/// <summary>
		/// Blocks until the current pass has finished, then saves the agent logs. The window's
		/// handlers of the worker's events Invoke onto its thread, which calls Stop, so the wait
		/// keeps that thread's messages going.
		/// </summary>
		public void Stop()
		{
			AgentLogger.Log.Debug("Worker thread stopping...");
			_DoWork = false;
			_Wake.Set();
			while( _WorkerThread != null && _WorkerThread.IsAlive )
			{
				Application.DoEvents();
				Thread.Sleep(100);
			}

			foreach( AgentLogDatabaseWriteOnly log in _Logs.Values )
			{
				log.Commit();
			}
		}

		/// <summary>
		/// prefs.xml or ConnectionInterval changed: the next pass starts now and reads them anew.
		/// </summary>
		public void ReloadServerConfig()
		{
			AgentLogger.Log.Debug("Worker thread reloading the server configuration");
			_Wake.Set();
		}

		private void DoWork()
		{
			while( _DoWork )
			{
				try
				{
					CheckServer();
				}
				catch( Exception ex )
				{
					AgentLogger.Log.Error("Worker pass failed: " + ex.ToString());
				}

				int interval = _AgentSettings.GetNumber("ConnectionInterval", 60);
				_Wake.WaitOne(Math.Max(1, interval) * 1000);
			}
		}

		#endregion ----- Thread -----

		#region ----- Server Pass -----

		/// <summary>
		/// One pass over the server users.
		/// </summary>
		internal void CheckServer()
		{
			UserDatabase users = _UserDB;
			bool machineChecked = false;

			if( users == null )
				return;

			for( int i = 0; i < users.NumRecords; i++ )
			{
				UserRecord ur = (UserRecord)users.GetRecord(i);

				if( !ur.ServerUser )
					continue;

				WebserviceInterfaceEx ws = new WebserviceInterfaceEx();
				NetworkUtil.SetupNetworkRequest(_BaseDir, ref ws);
				ws.Credentials.User = ur.UserName;
				ws.Credentials.Password = Encryption.EncryptPassword(ur.Password);

				ServerResponse response = ws.VerifyLogin();

				if( !response.Success )
				{
					ReportFailure(ur.UserName, "Login", response);
					ws.Dispose();
					continue;
				}

				if( !machineChecked )
				{
					machineChecked = true;
					CheckServerConfig(ws, ur.UserName);

					if( _AgentSettings.GetBool("Check_ClientLicenseUpdates", true) )
					{
						CheckClientUpdate(ws, ur.UserName);
						CheckLicenseUpdate(ws, ur.UserName);
					}
				}

				if( _AgentSettings.GetBool("Send_Sessions", true) )
					SendSessions(ws, ur.UserName);

				if( _AgentSettings.GetBool("Check_Templates", true) )
					CheckTemplates(ws, ur.UserName);

				if( _AgentSettings.GetBool("Notification_MyQueue") || _AgentSettings.GetBool("Notification_MyQueueDownload") ||
					_AgentSettings.GetBool("Notification_GroupQueues") || _AgentSettings.GetBool("Notification_GroupQueuesDownload") )
					CheckQueues(ws, ur.UserName);

				ws.Dispose();
			}
		}

		/// <summary>
		/// Outbox records are the client's session records; their files lie in the user's
		/// Sessions folder. A sent session leaves the outbox and its file is deleted (renamed
		/// .finished when the client's PreserveSessionFiles is "1"); a failed one counts an attempt.
		/// </summary>
		private void SendSessions(WebserviceInterfaceEx ws, string user)
		{
			string userDir = Path.Combine(_BaseDir, user);
			SessionDatabase outbox = null;

			try
			{
				outbox = new SessionDatabase("Session", Path.Combine(userDir, "outbox.xml"));
			}
			catch( Exception ex )
			{
				Log(user, "Outbox", AgentLogRecord.LogPriority.High, false, ex.Message);
				return;
			}

			outbox.GetLock();

			try
			{
				outbox.ReOpen();

				if( outbox.NumRecords == 0 )
					return;

				ArrayList records = new ArrayList();
				for( int i = 0; i < outbox.NumRecords; i++ )
					records.Add(outbox.GetRecord(i));

				foreach( SessionRecord sr in records )
				{
					string file = Path.Combine(Path.Combine(userDir, "Sessions"), sr.FileName);
					ServerResponse response;

					if( File.Exists(file) )
					{
						// The client writes a session encrypted for its user (.mfse) or plain (.mfs).
						response = ws.UploadSession(new TalroVel.MiForms.Storage.FormManager(null).ReadFile(file, user));

						if( response.Success )
							response = ws.ConfirmUploadedSession(response.StringData);
					}
					else
					{
						response = new ServerResponse();
						response.Error = new ExpectedError();
						response.Error.Exception = new ServerException(new FileNotFoundException("Session file not found: " + file));
					}

					NotificationEventArgs evt = new NotificationEventArgs();
					evt.User = user;
					evt.Descriptor = sr.Descriptor;

					if( response.Success )
					{
						outbox.RemoveRecord(sr);
						FinishSessionFile(file);
						Log(user, "Session Upload", AgentLogRecord.LogPriority.Normal, true, sr.Descriptor);

						evt.NotificationType = Notifications.NotificationType.SessionUpload;
						evt.Message = sr.Descriptor;
					}
					else
					{
						sr.OutboxAttempts++;
						sr.OutboxLastDate = DateTime.Now;
						ReportFailure(user, "Session Upload", response);

						evt.NotificationType = Notifications.NotificationType.SessionUploadFail;
						evt.Attempts = sr.OutboxAttempts;
						evt.InitialOutbox = sr.OutboxInitialDate;
					}

					RaiseNotification(evt);
				}

				if( outbox.NumRecords == 0 )
				{
					NotificationEventArgs empty = new NotificationEventArgs();
					empty.NotificationType = Notifications.NotificationType.OutboxEmpty;
					empty.User = user;
					RaiseNotification(empty);
				}
			}
			finally
			{
				outbox.Close();
				outbox.ReleaseLock();
			}
		}

		private static void FinishSessionFile(string file)
		{
			try
			{
				string preserve = null;
				RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + TalroVel.MiForms.Client.Resources.Branding.Get("Registry_Key") + "\\Client");

				if( regKey != null )
				{
					preserve = regKey.GetValue("PreserveSessionFiles") as string;
					regKey.Close();
				}

				if( preserve == "1" )
					File.Move(file, file + ".finished");
				else
					File.Delete(file);
			}
			catch( Exception ex )
			{
				AgentLogger.Log.Error("Could not remove sent session file " + file + ": " + ex.Message);
			}
		}

		/// <summary>
		/// New: on the server, not in template.xml. Revised: a higher revision than template.xml
		/// holds. Removed: a downloaded template (DownloadDate set) the server no longer offers.
		/// </summary>
		private void CheckTemplates(WebserviceInterfaceEx ws, string user)
		{
			ServerResponse response = ws.GetFormTemplatesForUser();

			if( !response.Success )
			{
				ReportFailure(user, "Template Check", response);
				return;
			}

			Hashtable local = new Hashtable();
			string templateFile = Path.Combine(Path.Combine(_BaseDir, user), "template.xml");

			if( File.Exists(templateFile) )
			{
				try
				{
					TemplateDatabase templates = new TemplateDatabase("Template", templateFile);

					for( int i = 0; i < templates.NumRecords; i++ )
					{
						TemplateRecord tr = (TemplateRecord)templates.GetRecord(i);
						local[tr.FormID] = tr;
					}
				}
				catch( Exception ex )
				{
					Log(user, "Template Check", AgentLogRecord.LogPriority.High, false, ex.Message);
					return;
				}
			}

			Hashtable notified = (Hashtable)_NotifiedTemplates[user];
			if( notified == null )
			{
				notified = new Hashtable();
				_NotifiedTemplates[user] = notified;
			}

			Hashtable onServer = new Hashtable();

			if( response.FormTemplates != null )
			{
				foreach( FormTemplateDescription ftd in response.FormTemplates )
				{
					onServer[ftd.FormID] = ftd;
					TemplateRecord tr = (TemplateRecord)local[ftd.FormID];

					if( tr != null && tr.FormRevision >= ftd.Revision )
						continue;

					string key = ftd.FormID + "/" + ftd.Revision;
					if( notified.ContainsKey(key) )
						continue;
					notified[key] = true;

					NotificationEventArgs evt = new NotificationEventArgs();
					evt.NotificationType = tr == null ? Notifications.NotificationType.NewTemplate : Notifications.NotificationType.RevisedTemplate;
					evt.User = user;
					evt.Message = ftd.Name;
					Log(user, evt.NotificationType.ToString(), AgentLogRecord.LogPriority.Normal, true, ftd.Name + " (" + ftd.FormID + ", revision " + ftd.Revision + ")");
					RaiseNotification(evt);
				}
			}

			foreach( TemplateRecord tr in local.Values )
			{
				if( onServer.ContainsKey(tr.FormID) || tr.DownloadDate == 0 || notified.ContainsKey(tr.FormID + "/removed") )
					continue;
				notified[tr.FormID + "/removed"] = true;

				NotificationEventArgs evt = new NotificationEventArgs();
				evt.NotificationType = Notifications.NotificationType.RemovedTemplate;
				evt.User = user;
				evt.Message = tr.FormName;
				Log(user, evt.NotificationType.ToString(), AgentLogRecord.LogPriority.Normal, true, tr.FormName + " (" + tr.FormID + ")");
				RaiseNotification(evt);
			}
		}

		/// <summary>
		/// Unlocked sessions in the user's own queue (named after the user) or in a group queue
		/// are told once each, marked in remotesessions.xml (NotifiedDate). With the queue's
		/// download option the session is locked for the user and stored in the user's Sessions
		/// folder and session.xml, for the client to open.
		/// </summary>
		private void CheckQueues(WebserviceInterfaceEx ws, string user)
		{
			ServerResponse response = ws.GetActiveSessionsForUser();

			if( !response.Success )
			{
				ReportFailure(user, "Queue Check", response);
				return;
			}

			if( response.Sessions == null )
				return;

			string userDir = Path.Combine(_BaseDir, user);
			RemoteSessionDatabase remote = new RemoteSessionDatabase("RemoteSessions", Path.Combine(userDir, "remotesessions.xml"));

			foreach( SessionDescription sd in response.Sessions )
			{
				if( sd.Locked )
					continue;

				RemoteSessionRecord rec = null;
				for( int i = 0; i < remote.NumRecords && rec == null; i++ )
				{
					RemoteSessionRecord r = (RemoteSessionRecord)remote.GetRecord(i);
					if( r.SessionID == sd.SessionID )
						rec = r;
				}

				if( rec == null )
				{
					rec = new RemoteSessionRecord();
					rec.SessionID = sd.SessionID;
					rec.FormID = sd.FormID;
					rec.FormName = sd.FormName;
					rec.FormRevision = sd.FormRevision;
					rec.Descriptor = sd.Descriptor;
					rec.Queue = sd.Queue;
					remote.AddRecord(rec);
				}

				if( rec.NotifiedDate != DateTime.MinValue )
					continue;

				// The group-queue option also covers the user's own queue, as the window shows it.
				bool mine = string.Compare(sd.Queue, user, StringComparison.OrdinalIgnoreCase) == 0;
				bool download = _AgentSettings.GetBool(mine ? "Notification_MyQueueDownload" : "Notification_GroupQueuesDownload");
				if( !download && !_AgentSettings.GetBool("Notification_GroupQueues") && !(mine && _AgentSettings.GetBool("Notification_MyQueue")) )
					continue;

				rec.NotifiedDate = DateTime.Now;

				NotificationEventArgs evt = new NotificationEventArgs();
				evt.User = user;
				evt.Descriptor = sd.Descriptor;
				evt.Queue = sd.Queue;
				evt.NotificationType = mine ? Notifications.NotificationType.SessionInMyQueue : Notifications.NotificationType.SessionInGroupQueue;

				if( download )
				{
					if( DownloadSession(ws, user, sd, rec) )
						evt.NotificationType = Notifications.NotificationType.SessionDownloaded;
				}

				Log(user, evt.NotificationType.ToString(), AgentLogRecord.LogPriority.Normal, true, sd.Descriptor + " (" + sd.Queue + ")");
				RaiseNotification(evt);
			}

			remote.Close();
		}

		private bool DownloadSession(WebserviceInterfaceEx ws, string user, SessionDescription sd, RemoteSessionRecord rec)
		{
			ServerResponse response = ws.LockSession(sd.SessionID);

			if( response.Success )
				response = ws.GetSession(sd.SessionID);

			if( !response.Success )
			{
				ReportFailure(user, "Session Download", response);
				return false;
			}

			rec.Locked = true;
			rec.LockUser = user;
			rec.LockDate = DateTime.Now;

			string userDir = Path.Combine(_BaseDir, user);
			// Stored as the client stores its sessions: encrypted (.mfse) unless the licence tier
			// turns encryption off.
			string fileName = Guid.NewGuid().ToString() + (Globals.AllowEncryption ? ".mfse" : ".mfs");
			string file = Path.Combine(Path.Combine(userDir, "Sessions"), fileName);
			Directory.CreateDirectory(Path.Combine(userDir, "Sessions"));
			new TalroVel.MiForms.Storage.FormManager(null).WriteFile(file, response.StringData, Globals.AllowEncryption, user);

			SessionDatabase sessions = new SessionDatabase("Session", Path.Combine(userDir, "session.xml"));
			sessions.GetLock();
			try
			{
				sessions.ReOpen();
				SessionRecord sr = new SessionRecord();
				sr.FileName = fileName;
				sr.SessionID = sd.SessionID;
				sr.FormID = sd.FormID;
				sr.FormName = sd.FormName;
				sr.FormRevision = sd.FormRevision;
				sr.Descriptor = sd.Descriptor;
				sr.ServerDownloadTime = DateTime.Now.Ticks;
				sessions.AddRecord(sr);
				sessions.Close();
			}
			finally
			{
				sessions.ReleaseLock();
			}

			return true;
		}

		/// <summary>
		/// A changed agent configuration (AgentConfig_Date differs from Server_Config_Date) is
		/// fetched and handed to the window, which writes agent.xml.
		/// </summary>
		private void CheckServerConfig(WebserviceInterfaceEx ws, string user)
		{
			ServerResponse response = ws.AgentConfig_Date();

			if( !response.Success )
			{
				Log(user, "Server Configuration", AgentLogRecord.LogPriority.Low, false, ErrorText(response));
				return;
			}

			DateTime date = response.DateTimeData;
			if( Culture.DateTimeToString(date) == _AgentSettings.Get("Server_Config_Date") )
				return;

			response = ws.AgentConfig_Get();

			if( !response.Success )
			{
				Log(user, "Server Configuration", AgentLogRecord.LogPriority.High, false, ErrorText(response));
				return;
			}

			Log(user, "Server Configuration", AgentLogRecord.LogPriority.Normal, true, Culture.DateTimeToString(date));

			if( ServerConfigUpdate != null )
			{
				ServerConfigArgs args = new ServerConfigArgs();
				args.Data = response.StringData;
				args.Date = date;
				ServerConfigUpdate(this, args);
			}
		}

		/// <summary>
		/// A client version other than this one is downloaded once to BaseDir\ClientUpdate.exe,
		/// which Install Update starts.
		/// </summary>
		private void CheckClientUpdate(WebserviceInterfaceEx ws, string user)
		{
			ServerResponse response = ws.ClientUpdate_Supported();

			if( response.Success )
			{
				if( !response.BoolData )
					return;
				response = ws.ClientUpdate_Version();
			}

			if( !response.Success )
			{
				Log(user, "Client Update", AgentLogRecord.LogPriority.Low, false, ErrorText(response));
				return;
			}

			string version = response.StringData;
			if( version == Application.ProductVersion.ToString() )
				return;

			string updater = Path.Combine(_BaseDir, "ClientUpdate.exe");
			if( _AgentSettings.Get("UpdateVersion") != version || !File.Exists(updater) )
			{
				response = ws.ClientUpdate_GetClient(updater);

				if( !response.Success )
				{
					Log(user, "Client Update", AgentLogRecord.LogPriority.High, false, ErrorText(response));
					return;
				}

				Log(user, "Client Update", AgentLogRecord.LogPriority.Normal, true, version);
			}

			NotificationEventArgs evt = new NotificationEventArgs();
			evt.NotificationType = Notifications.NotificationType.ClientUpdate;
			evt.User = user;
			evt.Message = version;
			RaiseNotification(evt);
		}

		/// <summary>
		/// An expiring licence of LicenseDir is renewed when the server has one that expires
		/// later and that passes the licence check; it is written to LicenseDir\client.xml.
		/// </summary>
		private void CheckLicenseUpdate(WebserviceInterfaceEx ws, string user)
		{
			License current = new License();

			if( !current.GetLicenseFromPath(_LicenseDir, "", "") )
				current.GetLicenseFromRegistry();

			if( !current.Valid || !current.Expires )
				return;

			ServerResponse response = ws.LicenseUpdate_Supported();

			if( response.Success )
			{
				if( !response.BoolData )
					return;
				response = ws.LicenseUpdate_Expiration();
			}

			if( !response.Success )
			{
				Log(user, "License Update", AgentLogRecord.LogPriority.Low, false, ErrorText(response));
				return;
			}

			if( response.DateTimeData <= current.Expiration )
				return;

			response = ws.LicenseUpdate_GetLicense();

			if( !response.Success )
			{
				Log(user, "License Update", AgentLogRecord.LogPriority.High, false, ErrorText(response));
				return;
			}

			License update = new License(response.StringData);
			update.ValidateLicense();

			if( !update.Valid )
			{
				Log(user, "License Update", AgentLogRecord.LogPriority.High, false, update.ErrorMessage);
				return;
			}

			File.WriteAllText(Path.Combine(_LicenseDir, "client.xml"), response.StringData);
			Log(user, "License Update", AgentLogRecord.LogPriority.Normal, true, update.Expiration.ToShortDateString());

			NotificationEventArgs evt = new NotificationEventArgs();
			evt.NotificationType = Notifications.NotificationType.LicenseUpdate;
			evt.User = user;
			evt.Message = update.Expiration.ToShortDateString();
			RaiseNotification(evt);
		}

		#endregion ----- Server Pass -----

		#region ----- Helpers -----

		/// <summary>
		/// Logs a failed call; a refused login also becomes an expired-password, must-change or
		/// login-failure notification.
		/// </summary>
		private void ReportFailure(string user, string eventType, ServerResponse response)
		{
			Log(user, eventType, AgentLogRecord.LogPriority.High, false, ErrorText(response));

			AuthenticationError authError = response.Error as AuthenticationError;
			if( authError == null )
				return;

			NotificationEventArgs evt = new NotificationEventArgs();
			evt.User = user;
			if( authError.PasswordExpired )
				evt.NotificationType = Notifications.NotificationType.PasswordExpired;
			else if( authError.PasswordChangeRequired )
				evt.NotificationType = Notifications.NotificationType.PasswordMustChange;
			else
				evt.NotificationType = Notifications.NotificationType.AuthenticationFailure;
			RaiseNotification(evt);
		}

		private static string ErrorText(ServerResponse response)
		{
			if( response.Error != null && response.Error.Exception != null )
				return response.Error.Exception.Message;
			return "";
		}

		private void Log(string user, string eventType, AgentLogRecord.LogPriority priority, bool success, string message)
		{
			AgentLogger.Log.Info(user + ": " + eventType + (success ? " succeeded " : " failed ") + message);

			AgentLogDatabaseWriteOnly log = _Logs == null ? null : (AgentLogDatabaseWriteOnly)_Logs[user];
			if( log == null )
				return;

			AgentLogRecord entry = new AgentLogRecord();
			entry.Date = DateTime.Now;
			entry.EventType = eventType;
			entry.Priority = priority;
			entry.Success = success;
			entry.Message = message;
			log.AddRecord(entry);

			if( LoggedMessage != null )
			{
				AgentLogEventArgs evt = new AgentLogEventArgs();
				evt.User = user;
				LoggedMessage(this, evt);
			}
		}

		private void RaiseNotification(NotificationEventArgs evt)
		{
			if( Notification != null )
				Notification(this, evt);
		}

		#endregion ----- Helpers -----
	}
}
