/*
 * Runs the agent's tray window. On load it reads the licence level, picks the base directory,
 * points log4net at a per-user log file, starts the notification thread, opens agent.xml and the
 * user list, fills every tab, and finally starts the worker with the objects the form shares with
 * it. Worker, timer and notification-click events can arrive off the UI thread, so they reach the
 * controls through Invoke. Worker notices pass through per-type options and rate limits before
 * they are queued for display. Server settings typed into the boxes are saved after a one-second
 * debounce to prefs.xml and agent.xml, and the worker then reloads them; prefs.xml and users.xml
 * are also reread on timers. A user close hides the window to the tray, while the tray Stop item
 * or a registered window message ends the process.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Storage.Database;
using Microsoft.Win32;

namespace TalroVel.MiForms.Agent
{
	/// <summary>
    /// This class is the fundemantal class governing the agents GUI.  It provides a lot of services utilized by the rest
    /// of the agent.
    /// </summary>
    internal class FrmAgent : System.Windows.Forms.Form
    {
        #region ----- Data Members -----

        /// <summary>
        /// Maps user name to AgentLogDatabaseWriteOnly. It is filled by
        /// LoadMiFormsUsers_FromDelegate and handed by reference to the worker through
        /// _Worker.Logs, so both sides use the same stores.
        /// </summary>
        private Hashtable _Logs = new Hashtable();
        /// <summary>
        /// The store for agent.xml. It is replaced as a whole when the server sends a new
        /// configuration, and the new instance is handed to the worker each time. Notification
        /// handling reads it on every event.
        /// </summary>
        private XMLValueStore _AgentSettings = null;
        /// <summary>
        /// Set once by SetupBaseDir during load and always ends in a backslash. It is the root for
        /// agent.xml, prefs.xml, users.xml and each user's folder holding outbox.xml and
        /// agentlog.xml.
        /// </summary>
        private string _BaseDir = "";
        /// <summary>
        /// Filled from License.DefaultLicensePath during load and created if absent. The About pane
        /// and the copy button look for the licence file here before trying the registry.
        /// </summary>
        private string _LicenseDir = "";
        /// <summary>
        /// Created at the very end of FrmAgent_Load. Timer and user-reload code runs before that
        /// can happen, so those paths check it for null.
        /// </summary>
        private Worker _Worker;
        /// <summary>
        /// Owns the display queue and its thread. Both the tray Stop item and the close message
        /// stop it before the process exits.
        /// </summary>
        private Notifications _Notifications;
        /// <summary>
        /// One stamp shared by the password-expired, must-change and login-failure notices. It
        /// starts at DateTime.MinValue, so the first such notice is always shown.
        /// </summary>
        private DateTime _LastAuthenticationNotification = System.DateTime.MinValue;
        /// <summary>
        /// Stamp of the last client-update notice that was shown, used for the 30-minute limit in
        /// _Worker_Notification.
        /// </summary>
        private DateTime _LastClientUpdateNotification = System.DateTime.MinValue;

        /// <summary>
        /// Carries a user name to PopulateOutboxGridIfUser when the call has to be marshalled with
        /// Invoke.
        /// </summary>
        private delegate void PopulateOutboxGridDelegate(string user);
        /// <summary>
        /// Holds the delegate only for the span of one Invoke call; it is set just before that call
        /// and cleared right after.
        /// </summary>
        private PopulateOutboxGridDelegate PopulateOutboxGrid_FromEvent;

        /// <summary>
        /// True while stored server settings are being copied into the controls. SaveServerConfig
        /// and CheckValidParameters return early while it is set.
        /// </summary>
        private bool _InitialServerSetup = false;

        /// <summary>
        /// Returns whether any control changed, so the timer thread can decide whether the worker
        /// must reload.
        /// </summary>
        private delegate bool PopulateServerConfigDelegate();
        /// <summary>
        /// Assigned and cleared around each Invoke in PopulateServerConfig_TimerHandler.
        /// </summary>
        private PopulateServerConfigDelegate PopulateServerConfig_DelegateHandler;
        /// <summary>
        /// Keeping a reference to the periodic prefs.xml refresh timer stops it from being
        /// collected while the form lives.
        /// </summary>
        private System.Threading.Timer _PopulateServerConfigTimer;

        /// <summary>
        /// Marshals the write of the server fields to the UI thread, since the fields are read from
        /// controls.
        /// </summary>
        private delegate void SaveServerConfigDelegate();
        /// <summary>
        /// Assigned and cleared around each Invoke in SaveServerConfig_TimerHandler.
        /// </summary>
        private SaveServerConfigDelegate SaveServerConfig_DelegateHandler;
        /// <summary>
        /// The pending one-shot debounce timer. Each SaveServerConfig call disposes it and creates
        /// a new one, so at most one is pending.
        /// </summary>
        private System.Threading.Timer _SaveServerConfigTimer;

        /// <summary>
        /// Lets the server-config handler refresh the notification checkboxes on the UI thread.
        /// </summary>
        private delegate void LoadNotificationSettingsDelegate();
        /// <summary>
        /// Set and cleared around its Invoke in _Worker_ServerConfigUpdate.
        /// </summary>
        private LoadNotificationSettingsDelegate LoadNotificationSettings_FromEvent;

        /// <summary>
        /// True while LoadNotificationSettings fills the checkboxes, so their change handlers do
        /// not write half-loaded values back to agent.xml.
        /// </summary>
        private bool _LoadingNotificationSettings = false;

        /// <summary>
        /// Carries the user name of a logged message to PopulateLogsGridIfUser across Invoke.
        /// </summary>
        private delegate void PopulateLogsGridDelegate(string user);
        /// <summary>
        /// Created on the first logged message and reused after that, unlike the other _FromEvent
        /// delegates, which are rebuilt each time.
        /// </summary>
        private PopulateLogsGridDelegate PopulateLogsGrid_FromEvent;

        /// <summary>
        /// Set around changes the code makes to the logs user list, so that PopulateLogsGrid
        /// returns without reading the log file.
        /// </summary>
        private bool _PreventLogUpdate = false;

        /// <summary>
        /// Replaced on each user reload. The new instance is given to the worker, and the Users
        /// grid's password button searches it.
        /// </summary>
        private UserDatabase _UserDB;
        /// <summary>
        /// Drives the periodic reread of users.xml; the reference keeps the timer alive.
        /// </summary>
        private System.Threading.Timer _LoadUsersTimer;
        /// <summary>
        /// Marshals the user reload from the timer thread to the UI thread.
        /// </summary>
        private delegate void LoadUsersConfigDelegate();
        /// <summary>
        /// Set and cleared around the Invoke in LoadUsers_TimerHandler.
        /// </summary>
        private LoadUsersConfigDelegate LoadUsersConfig_DelegateHandler;
        /// <summary>
        /// Time the form was created. Left clicks on the tray icon in the first 30 seconds after
        /// this are ignored.
        /// </summary>
        private DateTime _StartedTime = System.DateTime.Now;

        /// <summary>
        /// Used to open the Users tab on the UI thread when an authentication notice is clicked.
        /// </summary>
        private delegate void ShowAuthDelegate();
        /// <summary>
        /// Set and cleared around its Invoke.
        /// </summary>
        private ShowAuthDelegate ShowAuth_FromEvent;

        /// <summary>
        /// Used to open the Client Updates tab on the UI thread when a client-update notice is
        /// clicked.
        /// </summary>
        private delegate void ShowClientInstallDelegate();
        /// <summary>
        /// Set and cleared around its Invoke.
        /// </summary>
        private ShowClientInstallDelegate ShowClientInstall_FromEvent;

        /// <summary>
        /// Win32 call that maps a string to a message number unique for that string across the
        /// session.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// Holds uint.MaxValue until FrmAgent_Load registers the message. WndProc compares an int
        /// message number against it, and no int equals uint.MaxValue, so the sentinel never
        /// matches.
        /// </summary>
        private uint _CloseMsg = uint.MaxValue;
        /// <summary>
        /// RegisterWindowMessage returns the same message id to every process that registers this
        /// exact string, which is how another process can ask the agent to close.
        /// </summary>
        private string _CloseMsgString = "Mi-Forms Agent Close";

        #endregion ----- Data Members -----

        #region ----- Constructors -----

        /// <summary>
        /// Only the designer controls are built here. Settings, threads, timers and the worker are
        /// set up later in FrmAgent_Load.
        /// </summary>
        public FrmAgent()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #endregion ----- Constructors -----

        #region ----- Private Methods -----

        /// <summary>
        /// The base directory comes from HKLM Software\&lt;Registry_Key&gt;\Client, value
        /// BaseDirectory, and always ends in a backslash. With no key or no value it falls back to
        /// %AppData%\&lt;Storage_Path&gt;\.
        /// </summary>
        private void SetupBaseDir()
        {
            // Try to figure out what the base directory should be
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey("Software\\" + TalroVel.MiForms.Client.Resources.Branding.Get("Registry_Key") + "\\Client");

            // A missing key gives null, which leads to the AppData fallback below.
            if (regKey != null)
            {
                // Registry key is present
                object val = regKey.GetValue("BaseDirectory");

                // The key can exist without the value; that case also falls back to AppData.
                if (val != null)
                {
                    // Everything is kosher
                    _BaseDir = val.ToString();

                    // Example: a stored value of C:\Data becomes C:\Data\ here, so the file names
                    // combined later land inside that folder.
                    if (!_BaseDir.EndsWith("\\"))
                        _BaseDir += "\\";
                }
                else
                {   // No value, setup the default base dir
                    // Fallback root is the roaming application data folder of the current user.
                    _BaseDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                    _BaseDir = _BaseDir + "\\" + TalroVel.MiForms.Client.Resources.Branding.Get("Storage_Path") + "\\";
                }

                // Closed only on the branch where the key was opened; the else branch has nothing
                // to close.
                regKey.Close();
            }
            else
            {
                // Not present, setup the defaults
                _BaseDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                _BaseDir = _BaseDir + "\\" + TalroVel.MiForms.Client.Resources.Branding.Get("Storage_Path") + "\\";
            }

        }

        /// <summary>
        /// Runs once before the window is first shown. The steps follow their dependencies:
        /// licence, branding, base directory, logging, notifications, agent.xml, users, grids,
        /// server and notification tabs, and only then the worker, which is given every shared
        /// object before Start.
        /// </summary>
        private void FrmAgent_Load(object sender, System.EventArgs e)
        {
            // user32 is missing under Mono on Linux: no other process can send the close message
            // there, and the sentinel matches no message number.
            try
            {
                // RegisterWindowMessage gives every caller of the same string the same number, so
                // _CloseMsg matches the value another process sends.
                _CloseMsg = RegisterWindowMessage(_CloseMsgString);
            }
            catch( DllNotFoundException )
            {
                // Restores the sentinel so WndProc never reacts on platforms without user32.
                _CloseMsg = uint.MaxValue;
            }

            // The licence folder is created if missing, so the MiFormsComponent below always has a
            // directory to search.
            _LicenseDir = License.DefaultLicensePath();
			// CreateDirectory does nothing when the folder already exists.
			Directory.CreateDirectory(_LicenseDir);

			// This component is created only to read the licence level and is cleaned up right
			// after.
			MiFormsComponent mifc = new MiFormsComponent();
			// Stays false when Init fails, and Globals.LicenseLevel then keeps whatever value it
			// had.
			bool success = false;

			// The path must be set before Init so the licence is searched in _LicenseDir.
			mifc.LicensePath = _LicenseDir;
			// The licence level is taken only when Init succeeds. Cleanup runs either way.
			success = mifc.Init (false, false, Scope.Agent );

			if( success )
			{
				// The level is read later by SetupAboutPane and btnCopy_Click to build the version
				// text.
				Globals.LicenseLevel = mifc.License.Level;
			}

			// Called whether or not Init succeeded.
			mifc.Cleanup();

			// The title is the branded product name plus the agent name and replaces the designer
			// text.
			Text = TalroVel.MiForms.Client.Resources.Branding.Get("Product_Name") + " " + TalroVel.MiForms.Client.Resources.Branding.Get("Agent_Name");
			// The tray tooltip shows the same branded title.
			notifyIcon.Text = Text;

			// The window and tray icons both come from the branding resources, so they replace the
			// designer icons.
			Icon = TalroVel.MiForms.Client.Resources.Branding.GetIcon("agenticon.ico");
			// Loaded a second time for the tray icon rather than sharing the window's Icon object.
			notifyIcon.Icon = TalroVel.MiForms.Client.Resources.Branding.GetIcon("agenticon.ico");

			// Must run before agent.xml is opened and before the worker is given BaseDir.
			SetupBaseDir();
			
			// Setup the logging
			FileInfo fi = new System.IO.FileInfo(Application.ExecutablePath + ".config");

			// Instantiate the log4net code, and setup the logfile names
			log4net.Config.XmlConfigurator.Configure(fi);
			// AgentLogger.Log is the static logger used throughout the agent. Every log call in
			// this file depends on it, which is why SetupBaseDir, which does not log, is the only
			// step before it.
			AgentLogger.Log = log4net.LogManager.GetLogger("AgentLog");

			// Every rolling file appender from the .config is pointed at
			// %AppData%\<Storage_Path>\Agent\agentlog.log. ActivateOptions makes log4net open the
			// new path.
			foreach( log4net.Appender.IAppender appender in AgentLogger.Log.Logger.Repository.GetAppenders() )
			{
				// Only rolling file appenders are redirected; any other appender keeps its
				// configured target.
				if( appender is log4net.Appender.RollingFileAppender )
				{
					// The cast to FileAppender works because RollingFileAppender derives from it,
					// and File is defined there.
					log4net.Appender.FileAppender f = (log4net.Appender.FileAppender)appender;
					// The log path is built from AppData, not from _BaseDir, so it stays under
					// AppData even when the registry sets another base directory.
					string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
					path = Path.Combine( path, TalroVel.MiForms.Client.Resources.Branding.Get("Storage_Path") );
					path = Path.Combine( path, "Agent" );
					path = Path.Combine( path, "agentlog.log" );
					// Setting File alone does not reopen the file; ActivateOptions on the next
					// line does.
					f.File = path;
					f.ActivateOptions();
				}
			}

			// First message written to the redirected log file.
			AgentLogger.Log.Info("Application starting");
			// Records which directory the agent chose, so a registry override can be checked in
			// the log.
			AgentLogger.Log.Debug ("Base directory set to: " + _BaseDir);

			// Start notification processing thread
			_Notifications = new Notifications();
			// Gives the notifications object the tray icon it works with.
			_Notifications.NotifyIcon = notifyIcon;

			// Setup notification events
			_Notifications.ClientUpdateNotification_Clicked += new EventHandler(_Notifications_ClientUpdateNotification_Clicked);
			// Its handler marshals to the UI thread through Invoke and opens the Users tab.
			_Notifications.AuthenticationNotification_Clicked += new EventHandler(_Notifications_AuthenticationNotification_Clicked);

			// Start notifications thread
			_Notifications.StartThread();
			
			// Check prefs if we're setup
			tsbServer.Checked = true;
            // Opened before the Setup check and before any tab reads notification or connection
            // options.
            _AgentSettings = new XMLValueStore( Path.Combine( _BaseDir, "agent.xml") );

            // On the first run the window opens on top and Setup is marked, so later starts go
            // straight to the tray.
            if( _AgentSettings.GetBool("Setup") )
            {
				// Later starts skip the window and go straight to the tray.
				AgentLogger.Log.Debug("Application is already configured, sending to tray");

				// The window is hidden but the tray icon stays visible.
				Visible = false;
                // Also removes the taskbar button so the agent lives only in the tray.
                SendToTray();
            }
            else
            {
				// First-run path: the window stays visible for setup.
				AgentLogger.Log.Debug("Application not configured, so popping GUI");

				// Don't put the TopMost thing in Debug mode, makes it hard to debug the GUI
				if( !Debugger.IsAttached )
					this.TopMost = true;

				// Written on the first run, so the next start goes to the tray even if the user
				// never touches a setting.
				_AgentSettings.Set ("Setup", true);
			}

			// Read our list of Mi-Forms users
			LoadMiFormsUsers();
			// First user reload after 30 s, then every 60 s, on a thread-pool thread that goes
			// through Invoke.
			_LoadUsersTimer = new System.Threading.Timer(new TimerCallback(LoadUsers_TimerHandler), null, 30000, 60000);

			// Outbox Tab
			clOutbox_Status.Width = 50;
			// The date columns get room for the full yyyy-MM-dd HH:mm:ss text.
			clOutbox_InitialDate.Width = 120;
			// Same width as the initial date column, since both show the same date format.
			clOutbox_LastUpload.Width = 120;
			// Width for the attempts count.
			clOutbox_NumAttempts.Width = 100;
			// Width for the form name.
			clOutbox_FormName.Width = 100;

			// Selecting the first user fires SelectedIndexChanged, which reads that user's
			// outbox.xml even though the Outbox tab is not showing yet.
			if( cbMiFormsUser_Outbox.Items.Count > 0 )
				cbMiFormsUser_Outbox.SelectedIndex = 0;

			// Logs Tab
			clLogs_Date.Width = 120;
			// Width for the event type.
			clLogs_Event.Width = 120;
			// Width for the Yes or No success text.
			clLogs_Success.Width = 70;
			// The message column is widest because it holds free text.
			clLogs_Message.Width = 250;
			// Width for the priority name.
			clLogs_Priority.Width = 60;
			// Index 0 is "High". This fires cbLogLevel_SelectedIndexChanged, but PopulateLogsGrid
			// returns early because no log user is selected yet.
			cbLogLevel.SelectedIndex = 0;

			if( cbMiFormsUser_Logs.Items.Count > 0 )
			{
				// Selecting the first user fires SelectedIndexChanged; the flag stops that from
				// reading the log file during start-up.
				_PreventLogUpdate = true;
				// The dropdown is sorted, so index 0 is the alphabetically first server user.
				cbMiFormsUser_Logs.SelectedIndex = 0;
				// Cleared again so later user picks do read the log.
				_PreventLogUpdate = false;
			}

			// Server Setup Tab
            PopulateServerConfig();
            // prefs.xml is reread every 60 s so that changes made outside this window reach the
            // boxes and the worker.
            _PopulateServerConfigTimer = new System.Threading.Timer( new TimerCallback (PopulateServerConfig_TimerHandler), null, 60000, 60000);
			// Writes the values just loaded back to prefs.xml and agent.xml after the 1 s
			// debounce, so the defaults on screen are stored. false means no running client is
			// told.
			SaveServerConfig(false);

			// Notifications Tab
			LoadNotificationSettings();
			// The same for agent.xml: the defaults filled in by LoadNotificationSettings are
			// written back.
			SaveNotificationSettings();

			// Start up the worker thread
			_Worker= new Worker();
			// Display notices and upload-failure refreshes come in through this handler.
			_Worker.Notification += new System.EventHandler(this._Worker_Notification );
			// Each logged message may refresh the Logs grid for that user.
			_Worker.LoggedMessage += new System.EventHandler(this._Worker_LoggedMessage );
			// The worker reads the same agent.xml store the form writes to; it is replaced again
			// whenever the server sends a new configuration.
			_Worker.AgentSettings = _AgentSettings;
			// Lets the worker deliver a new agent.xml body from the server.
			_Worker.ServerConfigUpdate += new System.EventHandler(this._Worker_ServerConfigUpdate);
			// Gives the worker the same root for users, outboxes and logs that the form uses.
			_Worker.BaseDir = _BaseDir;
            // The worker gets the licence folder the form created above.
            _Worker.LicenseDir = _LicenseDir;
			// The user store built by LoadMiFormsUsers above; later reloads hand a new one over.
			_Worker.UserDB = _UserDB;
			// The same Hashtable instance, so stores the form adds for new users are visible to
			// the worker.
			_Worker.Logs = _Logs;
			// Starts the worker last, after every field above is set.
			_Worker.Start();
		}

		/// <summary>
		/// Raised by the worker with a new agent.xml body. The file is overwritten, reread, stamped
		/// with the server's config date and handed back to the worker. The notifications tab is
		/// then refreshed on the UI thread through Invoke.
		/// </summary>
		private void _Worker_ServerConfigUpdate (object sender, EventArgs e)
		{
			// Logged before the file is overwritten, so a failure after this point can be traced
			// in the log.
			AgentLogger.Log.Debug("Worker thread has told us the server configuration has changed");

			// The event must carry ServerConfigArgs; another type would make this cast throw.
			Worker.ServerConfigArgs args = (Worker.ServerConfigArgs)e;

			// Write out the agent.xml file
			TextWriter tw = File.CreateText (Path.Combine(_BaseDir, "agent.xml"));
			// The whole body is written as sent, with no merge with local values.
			tw.Write (args.Data);
			// Closing flushes the text before the store rereads the file.
			tw.Close();

			// Reread the agent.xml file
			_AgentSettings = new XMLValueStore( Path.Combine( _BaseDir, "agent.xml") );
			// The stamp is set after the reread, so it is not lost when the server body lacks it.
			_AgentSettings.Set ("Server_Config_Date", args.Date);
			// Without this the worker would keep reading the replaced store.
			_Worker.AgentSettings = _AgentSettings;

			// Update the notifications tab
			LoadNotificationSettings_FromEvent = LoadNotificationSettings;
			// Invoke waits until the checkboxes show the new values; LoadNotificationSettings sets
			// its flag so the checkbox handlers do not write them back.
			this.Invoke (LoadNotificationSettings_FromEvent);
			// Cleared so the field holds a delegate only during the call.
			LoadNotificationSettings_FromEvent = null;
		}

		private void _Worker_LoggedMessage (object sender, System.EventArgs e)
		{
			// Logged on the thread that raised the event.
			AgentLogger.Log.Debug("Worker thread has a message to log");

			// The event must carry AgentLogEventArgs; only its User is used here.
			Worker.AgentLogEventArgs evt = (Worker.AgentLogEventArgs)e;
	
			// The delegate is built once and reused for every later message.
			if( PopulateLogsGrid_FromEvent == null )
				PopulateLogsGrid_FromEvent = new PopulateLogsGridDelegate( PopulateLogsGridIfUser );
			
			// Runs on the UI thread and refreshes only when the Logs tab shows this user.
			this.Invoke (PopulateLogsGrid_FromEvent, new object[] {evt.User} );
		}

		/// <summary>
		/// Scans every process for one whose executable path contains the branded client file name.
		/// Reading MainModule throws for processes the agent may not inspect, and those are
		/// skipped.
		/// </summary>
		private static bool ClientRunning()
		{
            // Used both before sending reload switches and before installing an update.
            AgentLogger.Log.Debug("Checking to see if client is running");

			// Lists every process on the machine; the scan stops at the first match.
			Process[] processes = Process.GetProcesses();

			// Example: a path ending in the branded client file name matches, and so does any path
			// that merely contains that name.
			foreach( Process p in processes )
			{
				try
				{
					// Contains does a substring match on the full path, so the folder the client
					// runs from does not matter.
					if( p.MainModule.FileName.Contains( TalroVel.MiForms.Client.Resources.Branding.Get("Client_Executable") ) )
					{
                        // Returned at the first matching process.
                        AgentLogger.Log.Debug("Client is running");
						// Later processes are not checked.
						return true;
					}
				}
				catch
				{

				}
			}

            // Reached only when no readable process matched.
            AgentLogger.Log.Debug("Client is not running");
			// Processes that threw while being read count as not the client.
			return false;
		}

		/// <summary>
		/// Starts the client from the agent's own directory with the given switches. A start
		/// failure is only logged.
		/// </summary>
		private static void LaunchClient(string cmdLine)
		{
			// The Process object is not disposed here, and the call does not wait for the client.
			Process  proc = new Process();
			// Created outside the try so the catch can still report the intended file name.
			ProcessStartInfo startinfo = new ProcessStartInfo();

			try
			{
				// Logged before the start, so the switch is recorded even if the start fails.
				AgentLogger.Log.Info("Launching client with command line: " + cmdLine);
								
				// The client is looked up beside the agent's own executable, not in _BaseDir.
				string dirname = Path.GetDirectoryName( Application.ExecutablePath);

				// Example: an agent in C:\App\ starts C:\App\ plus the branded client file name.
				startinfo.FileName = Path.Combine( dirname, TalroVel.MiForms.Client.Resources.Branding.Get("Client_Executable") );
				// Switches used in this file are /reload_templates, /reload_sessions and
				// /server_config_updated.
				startinfo.Arguments = cmdLine;
				// The start info is attached before Start so the switch goes with it.
				proc.StartInfo = startinfo;
			
				// A file that is missing or cannot start throws and lands in the catch below.
				proc.Start();
			}
			catch (Exception ex)
			{
				// The error is only logged; no notice is shown to the user.
				AgentLogger.Log.Error ("Could not launch Client: " + startinfo.FileName + " due to error: " + ex.Message);
			}
		}

		/// <summary>
		/// Event handler for notifications from the worker thread
		/// </summary>
		private void _Worker_Notification (object sender, EventArgs e)
		{
			// Also called directly on the UI thread by the outbox, user-load and log-store error
			// paths.
			AgentLogger.Log.Debug ("Worker thread has a notification to display");

			// Every caller passes NotificationEventArgs; another type would throw here.
			Worker.NotificationEventArgs evt = (Worker.NotificationEventArgs)e;

            // Reload switches are sent only when a client process is already found, so no client
            // is started just to reload.
            if( ClientRunning() )
            {
                // If we have new templates or if we download sessions, then reload the inbox
                switch( evt.NotificationType )
                {
                    // The three template changes share one reload switch.
                    case Notifications.NotificationType.NewTemplate:
                    // Falls through to the same template reload.
                    case Notifications.NotificationType.RevisedTemplate:
                    // Removed templates also trigger the template reload.
                    case Notifications.NotificationType.RemovedTemplate:
                        // Sent to the running client so its template list is reloaded.
                        LaunchClient ("/reload_templates");
                        break;

                    // A downloaded session makes the running client reload its sessions.
                    case Notifications.NotificationType.SessionDownloaded:
                        // Sent to the running client so its session list is reloaded.
                        LaunchClient ("/reload_sessions");
                        break;
                }
            }

			// display starts true, so types with no option of their own (errors, downloads,
			// password and login notices) are always queued, subject to the time limits below.
			bool display = true;
			// Built before the switch so each case only has to fill Message.
			Notifications.Notification notification = new Notifications.Notification();
			// The type selects the switch case below and the rate limits after it.
			notification.NotificationType = evt.NotificationType;
			// The user is kept on the notice and used by the outbox refresh.
			notification.User = evt.User;

			switch( notification.NotificationType )
			{
				case Notifications.NotificationType.Error:
					// The text is the localized internal-error prefix followed by the original
					// message.
					notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("Internal_Error") + " " + evt.Message;
					// Errors have no option of their own and are always queued.
					display = true;
					// Errors skip both time limits below, since those only test other types.
					break;

				case Notifications.NotificationType.ClientUpdate:
					// The offered version is stored even when the notice itself is switched off,
					// so the Client Updates pane still enables Install Update.
					_AgentSettings.Set ("UpdateVersion", evt.Message);
					// The option defaults to off here when absent, while LoadNotificationSettings
					// shows it as on.
					if( !_AgentSettings.GetBool("Notification_ClientUpdates") )
                        display = false;
					else
                        notification.Message = String.Format( TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_ClientUpdate"), TalroVel.MiForms.Client.Resources.Branding.Get("Product_Name") ) + "\n" + evt.Message;

					break;

				// Licence updates have an option but no time limit.
				case Notifications.NotificationType.LicenseUpdate:
					// When the option is off no message is built and the notice is dropped.
					if( !_AgentSettings.GetBool("Notification_LicenseUpdates") )
                        display = false;
					else
						notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_LicenseUpdate") + "\n" + evt.Message;

					break;

				// Template notices are shown only when their own option is on.
				case Notifications.NotificationType.NewTemplate:
					// When the option is off the notice is dropped, but the reload switch above
					// has already gone out.
					if( !_AgentSettings.GetBool("Notification_NewTemplates") )
						display = false;
					else
						notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_NewTemplate") + "\n" + evt.Message;

					break;

				// Same pattern as new templates, with its own option.
				case Notifications.NotificationType.RevisedTemplate:
					// When the option is off the notice is dropped.
					if( !_AgentSettings.GetBool("Notification_RevisedTemplates") )
						display = false;
					else
						notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_RevisedTemplate") + "\n" + evt.Message;

					break;

				// Same pattern for removed or inactive templates.
				case Notifications.NotificationType.RemovedTemplate:
					// When the option is off the notice is dropped.
					if( !_AgentSettings.GetBool("Notification_RemovedTemplates") )
						display = false;
					else
						notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_RemovedTemplate") + "\n" + evt.Message;

					break;

				// Upload failures are the only type that starts hidden and has to earn display.
				case Notifications.NotificationType.SessionUploadFail:

					// Stays false unless one of the two thresholds below fires.
					display = false;

					// The attempt rule is checked first. With the amount set to 3, the third
					// failed attempt and every later one notify. The age rule below is only tried
					// when this one did not fire.
					if( _AgentSettings.GetBool("Notification_FailedSessionNumber") && _AgentSettings.GetNumber("Notification_FailedSessionNumber_Amount") <= evt.Attempts )
					{
						notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_SessionFailedAttempts") + "\n" + evt.Descriptor + "\n" + TalroVel.MiForms.Client.Resources.Messages.Get("Attempts") + " " + evt.Attempts.ToString();
						display = true;
					}

					if( !display && _AgentSettings.GetBool("Notification_FailedSessionTime") )
					{
						// Measured from the time the session first entered the outbox, not from
						// the last attempt.
						TimeSpan s = DateTime.Now - evt.InitialOutbox;
						// Whole minutes since the session first entered the outbox. For example, 1
						// day 2 h 5 min gives 1440 + 120 + 5 = 1565.
						int minutes = s.Days*1440 + s.Hours * 60 + s.Minutes;

						// Example: with the amount at 1440, a session outboxed exactly one day ago
						// reaches 1440 and notifies.
						if( minutes >= _AgentSettings.GetNumber("Notification_FailedSessionTime_Amount") )
						{
							string timeString = "";
							// Splits the minutes back into parts, so 1565 becomes "1 days 2 hours
							// 5 minutes".
							timeString = (minutes/1440).ToString() + " days ";
							// Continuing the example: 1565 minus 1440 leaves 125.
							minutes -= 1440 * ( minutes/1440 );

							timeString += (minutes/60).ToString() + " hours ";
							// 125 minus 120 leaves 5 minutes.
							minutes -= 60 * ( minutes/60 );

							// Units stay plural, so one day reads "1 days".
							timeString += minutes.ToString() + " minutes";
							notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_SessionFailedAttempts") + "\n" + evt.Descriptor + "\n" + TalroVel.MiForms.Client.Resources.Messages.Get("TimeSinceFinish") + " " + timeString;
							display = true;
						}
					}

					// Maybe populate the outbox grid
					object[] oparms = new object[1];
					oparms[0] = notification.User;
					// Refreshes only when the Outbox tab is showing this user.
					PopulateOutboxGrid_FromEvent = new PopulateOutboxGridDelegate( PopulateOutboxGridIfUser );
					// Invoke waits for the refresh on the UI thread.
					this.Invoke (PopulateOutboxGrid_FromEvent, oparms);
					// Cleared so the field holds a delegate only during the call.
					PopulateOutboxGrid_FromEvent = null;

					break;
					
				// Per-session upload notices default to off.
				case Notifications.NotificationType.SessionUpload:
					// When the option is off the notice is dropped.
					if( !_AgentSettings.GetBool("Notification_EachSession") )
						display = false;
					else
						notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_SessionUploaded") + evt.Message;

					break;

				// Emptied-outbox notices default to on.
				case Notifications.NotificationType.OutboxEmpty:
					// When the option is off the notice is dropped.
					if( !_AgentSettings.GetBool("Notification_EmptyOutbox") )
						display = false;
					else
						notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_OutboxEmptied");

					break;

				// Only the group option decides group-queue notices, while my-queue notices accept
				// either option.
				case Notifications.NotificationType.SessionInMyQueue:
					// A my-queue notice shows when either the my-queue or the group-queue option
					// is on.
					if( !_AgentSettings.GetBool("Notification_MyQueue") && !_AgentSettings.GetBool("Notification_GroupQueues") )
						display = false;
					else
						notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_SessionMyQueue") + "\n" + evt.Descriptor;

					break;

				// Group-queue notices show only with the group option on.
				case Notifications.NotificationType.SessionInGroupQueue:
					if( !_AgentSettings.GetBool("Notification_GroupQueues") )
						display = false;
					else
						notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_SessionGroupQueue") + "\n" + TalroVel.MiForms.Client.Resources.Messages.Get("Queue") + ": "+ evt.Queue + "\n" + evt.Descriptor;
					
					break;

				// Downloaded-session notices have no option and are always queued.
				case Notifications.NotificationType.SessionDownloaded:
					// The descriptor goes on its own line under the localized text.
					notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_SessionDownloaded") + "\n" + evt.Descriptor;
					break;

				case Notifications.NotificationType.PasswordExpired:
					// No details are added; the localized text is the whole message.
					notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_PasswordExpired");
					break;

				case Notifications.NotificationType.PasswordMustChange:
					// Like the expired case, the message is just the localized text.
					notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_PasswordMustChange");
					break;

				case Notifications.NotificationType.AuthenticationFailure:
					// Subject to the shared 10-minute limit below.
					notification.Message = TalroVel.MiForms.Client.Resources.Messages.Get("AgentNotification_LoginFailure");
					break;
			}


            // Check to see if we should limit the client update notification
            if( notification.NotificationType == Notifications.NotificationType.ClientUpdate )
            {
                // Client-update notices are limited to one per 30 minutes. The span is cut to
                // whole minutes, so 30 min 59 s counts as 30 and is still held back, while 31 min
                // passes and resets the stamp. The stamp starts at DateTime.MinValue, so the first
                // notice always passes.
                TimeSpan s = DateTime.Now - _LastClientUpdateNotification;

                // Cut to whole minutes, the same way as the outbox age.
                int minutes = s.Days*1440 + s.Hours * 60 + s.Minutes;

                // A notice switched off above stays off.
                if( display && minutes > 30 )
                {
                    display = true;
                    // Updated only when the notice is shown, so dropped notices do not extend the
                    // window.
                    _LastClientUpdateNotification = System.DateTime.Now;
                }
                else
                {
                    // Covers both an option switched off and a notice inside the 30-minute window.
                    display = false;
                }
            }

            // Check to see if we should limit the authentication notification
            if( notification.NotificationType == Notifications.NotificationType.PasswordExpired ||
                notification.NotificationType == Notifications.NotificationType.PasswordMustChange ||
                notification.NotificationType == Notifications.NotificationType.AuthenticationFailure ) 
            {
                // Password-expired, must-change and login-failure notices share one stamp. Any of
                // them within 10 minutes of the last one shown is dropped; at 11 minutes the next
                // one passes and restarts the window.
                TimeSpan s = DateTime.Now - _LastAuthenticationNotification;

                // Cut to whole minutes, the same as above.
                int minutes = s.Days*1440 + s.Hours * 60 + s.Minutes;

                // This test sets display from the time alone; these three types have no option of
                // their own.
                if( minutes > 10 )
                {
                    display = true;
                    // All three types share this stamp, so any one of them restarts the window for
                    // the others.
                    _LastAuthenticationNotification = System.DateTime.Now;
                }
                else
                {
                    // Notices inside the window are dropped, not delayed.
                    display = false;
                }
            }


			// Only notices that survive the options and both limits reach the queue.
			if( display )
			{
				AgentLogger.Log.Debug("Notification added to queue");
				// The notifications thread shows it from the queue.
				_Notifications.AddNotification( notification );
			}
		} // _Worker_Notification


		/// <summary>
		/// Clears all seven toolbar buttons, so each tab handler can then check just its own and
		/// exactly one stays checked.
		/// </summary>
		private void UncheckButtons()
		{
			// Debug log only; the handlers check their own button right after.
			AgentLogger.Log.Debug("Unchecking all toolbar buttons");

			tsbServer.Checked = false;
			tsbNotifications.Checked = false;
			tsbLogs.Checked = false;
			tsbOutbox.Checked = false;
			tsbUsers.Checked = false;
			tsbClientUpdates.Checked = false;
			tsbAbout.Checked = false;
		}

		private void tsbServer_Click(object sender, System.EventArgs e)
		{
			AgentLogger.Log.Debug("Server toolbar button clicked");

			// The refresh is done with _InitialServerSetup set, so filled values are not saved
			// back. Unlike the timer refresh, the worker is not told.
			tcPanels.SelectedTab = tpServerConfiguration;
			PopulateServerConfig();
			// Cleared after the tab switch; the server button is checked again on the next line.
			UncheckButtons();
			tsbServer.Checked = true;
		}

		private void tsbNotifications_Click(object sender, System.EventArgs e)
		{
			AgentLogger.Log.Debug("Notifications toolbar button clicked");

			// Reloads from agent.xml before showing, so values written by the server appear.
			LoadNotificationSettings();			
			tcPanels.SelectedTab = tpNotifications;
			UncheckButtons();
			tsbNotifications.Checked = true;
		}

		private void tsbLogs_Click(object sender, System.EventArgs e)
		{
			AgentLogger.Log.Debug("Logs toolbar button clicked");

			// The log file is read again on every visit to the tab.
			PopulateLogsGrid();
			tcPanels.SelectedTab = tpLogs;
			UncheckButtons();
			tsbLogs.Checked = true;
		}

		private void tsbOutbox_Click(object sender, System.EventArgs e)
		{
			AgentLogger.Log.Debug("Outbox toolbar button clicked");

			// The outbox file is read again on every visit to the tab.
			PopulateOutboxGrid();
			tcPanels.SelectedTab = tpOutbox;
			UncheckButtons();
			tsbOutbox.Checked = true;
		}

		private void tsbUsers_Click(object sender, System.EventArgs e)
		{
			AgentLogger.Log.Debug("Users toolbar button clicked");

			// Shows the grid as last built by the user reload; nothing is reread here.
			tcPanels.SelectedTab = tpUsers;
			UncheckButtons();
			tsbUsers.Checked = true;
		}

		private void tsbAbout_Click(object sender, System.EventArgs e)
		{
			AgentLogger.Log.Debug("About toolbar button clicked");

			// About Tab
			SetupAboutPane();

			tcPanels.SelectedTab = tpAbout;
			UncheckButtons();
			tsbAbout.Checked = true;
		}

		private void tsbClientUpdates_Click(object sender, System.EventArgs e)
		{
			AgentLogger.Log.Debug("Client updates button clicked");

			// The offer text and button state come from UpdateVersion in agent.xml.
			SetupClientUpdatesPane();
			
			tcPanels.SelectedTab = tpClientUpdates;
			UncheckButtons();
			tsbClientUpdates.Checked = true;
		}

		/// <summary>
		/// Called for background events. It refreshes only when the Outbox tab is showing this
		/// user.
		/// </summary>
		private void PopulateOutboxGridIfUser(string user)
		{
			// Logged even when no refresh follows.
			AgentLogger.Log.Debug("Populating outbox grid if user: "+user);

			// No refresh while another tab is showing; the tab's own button reloads it later.
			if( tcPanels.SelectedTab == tpOutbox )
			{
				if( cbMiFormsUser_Outbox.SelectedItem != null )
				{
					// Compared by exact user name string.
					if( cbMiFormsUser_Outbox.SelectedItem.ToString() == user )
					{
						// Reads that user's outbox.xml again.
						PopulateOutboxGrid();
					}
				}
			}
		}

		private void PopulateOutboxGrid()
		{
			// Nothing happens without a user, which is the case before any server user exists.
			if( cbMiFormsUser_Outbox.SelectedItem == null )
				return;

			// First used only to give column 0 its Bitmap type; inside the loop it is replaced by
			// each row's icon.
			Bitmap img = new Bitmap(1,1);

			AgentLogger.Log.Debug("Populating the outbox grid");

			string outboxFile="";
			// Each user's outbox sits in a folder named after the user under the base directory.
			outboxFile = Path.Combine (_BaseDir, cbMiFormsUser_Outbox.SelectedItem.ToString() );
			outboxFile = Path.Combine (outboxFile,"outbox.xml");
			
			// A new table is built on every call, so rows from the previous user are not kept.
			DataTable dt = new DataTable();
			// Only the designer columns show; the table columns are bound to them by name.
			gvOutbox.AutoGenerateColumns = false;

			// Column 0 is the status image column and must be typed Bitmap; the rest hold text.
			// Column names come from header text, so the designer's column order fixes the dr[]
			// indices below: status, descriptor, form name, initial date, attempts, last upload.
			for (int i=0; i<gvOutbox.Columns.Count; i++)
			{
				if( i > 0 )
				{
					// The column name is the header text, such as "Descriptor", so a renamed
					// header is renamed in both places.
					DataColumn c = new DataColumn (gvOutbox.Columns[i].HeaderText);
					dt.Columns.Add( c );
					gvOutbox.Columns[i].DataPropertyName = c.ColumnName;
				}
				else
				{
					// The Bitmap type lets the image column draw the icon stored in the cell.
					DataColumn c = new DataColumn (gvOutbox.Columns[i].HeaderText, img.GetType() );
					dt.Columns.Add( c );
					gvOutbox.Columns[i].DataPropertyName = c.ColumnName;
				}
			}

			SessionDatabase outboxData = null;

			try
			{
				try
				{
					// The first open; a file that cannot be opened is reported and rebuilt below.
					outboxData = new SessionDatabase("Session", outboxFile);
				}
				catch( Exception ex )
				{
					// Reported through the normal notification path as an Error notice.
					Worker.NotificationEventArgs e = new Worker.NotificationEventArgs();
					e.NotificationType = Notifications.NotificationType.Error;
					e.Message = ex.Message;
					e.User = cbMiFormsUser_Outbox.SelectedItem.ToString();
					_Worker_Notification(this,e);

					// Delete the file and try again
					File.Delete(outboxFile);
					// A new empty outbox is created at the same path; if this fails too, the outer
					// catch handles it.
					outboxData = new SessionDatabase("Session", outboxFile);

					e.NotificationType = Notifications.NotificationType.Error;
					// A second notice tells the user the outbox was repaired.
					e.Message = TalroVel.MiForms.Client.Resources.Messages.Get("Agent_Outbox_Repair");
					e.User = cbMiFormsUser_Outbox.SelectedItem.ToString();
					_Worker_Notification(this,e);
				}
			}
			catch( System.Exception e )
			{
				// Log this
				Worker.NotificationEventArgs evt= new Worker.NotificationEventArgs();
				// The outer catch reports the failure as an Error notice.
				evt.NotificationType = Notifications.NotificationType.Error;
				evt.Message = e.Message;
				evt.User = cbMiFormsUser_Outbox.SelectedItem.ToString();
				_Worker_Notification(this,evt);
				// The grid keeps whatever it showed before.
				return;	// Outbox doesn't exist
			}

			img.Dispose();

			// One grid row per session record, in file order.
			for (int i=0; i<outboxData.NumRecords; i++)
			{
				DataRow dr = dt.NewRow();

				// The records are expected to be SessionRecord; other types would throw here.
				SessionRecord sr = (SessionRecord)outboxData.GetRecord(i);
				string img_name = "";

				// Status icon: green when no upload has been tried; red once the attempt count or
				// the outbox age reaches its threshold, the same rules as the failed-upload
				// notice; yellow otherwise. Example: amount 3, 2 attempts and under the age limit
				// gives yellow.
				if( sr.OutboxAttempts == 0 )
				{
					// Green means the session has not been tried yet.
					img_name = "ball_green.png";
				}
				else
				{
					// Red level
					if( _AgentSettings.GetBool("Notification_FailedSessionNumber") && _AgentSettings.GetNumber("Notification_FailedSessionNumber_Amount") <= sr.OutboxAttempts )
					{
						img_name = "ball_red.png";
					}

					// The age rule applies only when the count rule did not mark red.
					if( string.IsNullOrEmpty (img_name) && _AgentSettings.GetBool("Notification_FailedSessionTime") )
					{
						TimeSpan s = DateTime.Now - sr.OutboxInitialDate;
						// Whole minutes since the session was first outboxed, computed as in
						// _Worker_Notification.
						int minutes = s.Days*1440 + s.Hours * 60 + s.Minutes;

						// Example: at the default 1440, a session outboxed 25 hours ago is red.
						if( minutes >= _AgentSettings.GetNumber("Notification_FailedSessionTime_Amount") )
						{
							img_name = "ball_red.png";
						}
					}

					// Yellow
					if( string.IsNullOrEmpty (img_name) )
					{
						// Yellow: at least one attempt and neither threshold reached.
						img_name = "ball_yellow.png";
					}
				}

				// The icons are embedded resources of this assembly.
				Assembly assembly = Assembly.GetExecutingAssembly();
				// Resource names are the namespace followed by the file name, for example
				// TalroVel.MiForms.Agent.ball_red.png.
				Stream imgStream = assembly.GetManifestResourceStream("TalroVel.MiForms.Agent." + img_name);

                if (imgStream != null)
				{
					// A new Bitmap is made for each row.
					img = new Bitmap( imgStream );
				}

				// Column 0 is the status image.
				dr[0] = img;
				// Column 1 is the descriptor.
				dr[1] = sr.Descriptor;
				// Column 2 is the form name.
				dr[2] = sr.FormName;
				// Dates are stored as text in this fixed year-first format, so sorting the string
				// column also sorts by time.
				dr[3] = sr.OutboxInitialDate.ToString("yyyy-MM-dd HH:mm:ss");
				// Stored as a number in a text column, so it sorts as text.
				dr[4] = sr.OutboxAttempts;

				// DateTime.MinValue marks a session that has never been tried, and it is shown
				// blank.
				if( sr.OutboxLastDate == DateTime.MinValue )
					dr[5] = "";
				else
					dr[5] = sr.OutboxLastDate.ToString("yyyy-MM-dd HH:mm:ss");

				dt.Rows.Add(dr);
			}

			// Assign it
			gvOutbox.DataSource = dt;
		} // PopulateOutboxGrid

		private void cbMiFormsUser_Outbox_SelectedIndexChanged(object sender, System.EventArgs e)
		{ 
			// Logs the newly selected user name before the reload.
			AgentLogger.Log.Debug("Outbox user dropdown list changed: " + cbMiFormsUser_Outbox.SelectedItem.ToString() );
			// Reloads for any change of user, whatever tab is showing.
			PopulateOutboxGrid();
		} // cbMiFormsUser_Outbox_SelectedIndexChanged

		private bool PopulateServerConfig_FromDelegate()
		{
			// Turns true on the first field whose control is rewritten.
			bool ret=false;
			AgentLogger.Log.Debug ("Populating server configuration panel");
			// While set, every TextChanged and CheckedChanged on this tab skips validation and
			// saving.
			_InitialServerSetup = true;

			// Get Preferences
			string prefFile="";
			// The network settings come from prefs.xml, a different file from agent.xml.
			prefFile = Path.Combine (_BaseDir, "prefs.xml");
			// A new store each call, so edits made to the file by other programs are picked up.
			XMLValueStore s = new XMLValueStore( prefFile );

			// A control is written only when it differs from the stored value. Unchanged fields
			// raise no change events, and ret reports whether anything moved. Defaults: path MFS,
			// port 80, secure port 443, timeout 100, HTTPS off, default proxy on.
			if( ieServerHostname.Text != s.Get("Network_HostName") )
			{
				// Assigning Text fires ieServerHostname_TextChanged, which returns at once because
				// of the flag.
				ieServerHostname.Text = s.Get("Network_HostName");
				ret = true;
			}

			if( iePath.Text != s.Get("Network_Path","MFS") )
			{
				// Example: with no stored path the box shows MFS.
				iePath.Text = s.Get("Network_Path","MFS");
				ret = true;
			}

			if( ieCustomerID.Text != s.Get("Network_CustomerName") )
			{
				// An empty stored value gives an empty box.
				ieCustomerID.Text = s.Get("Network_CustomerName");
				ret = true;
			}

			if( iePort.Text != s.Get ("Network_Port","80") )
			{
				// With no stored value the box shows 80.
				iePort.Text = s.Get ("Network_Port","80");
				ret = true;
			}

			if( cbSecureCxn.Checked != s.GetBool("Network_UseHTTPS", false) )
			{
				// Changing Checked also runs cbSecureCxn_CheckedChanged, whose save returns early
				// but whose line enabling the secure-port box still runs.
				cbSecureCxn.Checked = s.GetBool("Network_UseHTTPS",false);
				ret = true;
			}

			if( ieSecurePort.Text != s.Get("Network_SecurePort","443") )
			{
				// With no stored value the box shows 443.
				ieSecurePort.Text = s.Get("Network_SecurePort","443");
				ret = true;
			}

			if( cbDefaultProxy.Checked != s.GetBool("Network_DefaultProxy", true) )
			{
				// The proxy boxes are enabled or disabled through cbDefaultProxy_CheckedChanged in
				// the same way.
				cbDefaultProxy.Checked = s.GetBool("Network_DefaultProxy", true);
				ret = true;
			}

			if( ieProxyServer.Text != s.Get("Network_ProxyServer") )
			{
				// Empty when no proxy server is stored.
				ieProxyServer.Text = s.Get("Network_ProxyServer");
				ret = true;
			}

			if( ieProxyPort.Text != s.Get("Network_ProxyPort") )
			{
				// The proxy port is kept as text, not parsed.
				ieProxyPort.Text = s.Get("Network_ProxyPort");
				ret = true;
			}

			if( ieProxyUsername.Text != s.Get("Network_ProxyUsername") )
			{
				// Empty when no proxy user name is stored.
				ieProxyUsername.Text = s.Get("Network_ProxyUsername");
				ret = true;
			}

			if( tbProxyPassword.Text != s.Get("Network_ProxyPassword") )
			{
				// Read from prefs.xml and shown masked in the box.
				tbProxyPassword.Text = s.Get("Network_ProxyPassword");
				ret = true;
			}

			if( ieTimeout.Text != s.Get("Network_Timeout","100"))
			{
				// With no stored value the box shows 100 seconds.
				ieTimeout.Text = s.Get("Network_Timeout","100");
				ret = true;
			}

            // The retry interval lives in agent.xml, not prefs.xml, with a default of 60 seconds.
            if( ieRetry.Text != _AgentSettings.Get("ConnectionInterval","60"))
            {
                // Setting this text fires ieRetry_TextChanged, which has no flag check and writes
                // the value straight back to agent.xml.
                ieRetry.Text = _AgentSettings.Get("ConnectionInterval","60");
                ret = true;
            }

			// Logged once per refresh.
			if( ret )
				AgentLogger.Log.Debug("Changes were made to the server configuration panel");
			else
				AgentLogger.Log.Debug("No changes were made to the server configuration panel");


			// Cleared before returning, so later user edits save again.
			_InitialServerSetup = false;

			// The timer handler uses this to decide whether the worker must reload.
			return ret;
		} // PopulateServerConfig_FromDelegate

		private bool PopulateServerConfig()
		{
			// A direct call, for use on the UI thread at load and from the toolbar.
			return PopulateServerConfig_FromDelegate();
		} // PopulateServerConfig

		private void PopulateServerConfig_TimerHandler(object state)
		{
			// A new delegate is built for each tick.
			PopulateServerConfig_DelegateHandler = new PopulateServerConfigDelegate (PopulateServerConfig_FromDelegate);
			bool ret = false;
			// Timer callbacks run on a pool thread, so the controls are read and written through
			// Invoke on the UI thread. The worker reloads only when the refresh actually changed a
			// field.
			ret = (bool)this.Invoke (PopulateServerConfig_DelegateHandler);
			// Cleared so the field holds a delegate only during the call.
			PopulateServerConfig_DelegateHandler = null;

			// If we made a change, update the worker thread
			if( ret && _Worker != null )
			{
				// The worker reloads only after the controls have changed.
				_Worker.ReloadServerConfig();
			}
		}

		/// <summary>
		/// Runs on the UI thread through Invoke, because it reads the controls.
		/// </summary>
		private void SaveServerConfig_FromDelegate()
		{
			// Debug statements were a problem being sent from bgThread			

			// Get Preferences
			string prefFile="";
			prefFile = Path.Combine (_BaseDir, "prefs.xml");
			// The store is opened again so the values are written into the current file.
			XMLValueStore s = new XMLValueStore( prefFile );

			// Every field is written, not only the one that changed.
			s.Set ("Network_HostName", ieServerHostname.Text);
			s.Set ("Network_Path", iePath.Text);
			s.Set ("Network_CustomerName", ieCustomerID.Text);
			s.Set ("Network_Port", iePort.Text);
			// Booleans are stored through the same Set call as text.
			s.Set ("Network_UseHTTPS", cbSecureCxn.Checked);
			s.Set ("Network_SecurePort", ieSecurePort.Text);
			s.Set ("Network_DefaultProxy", cbDefaultProxy.Checked);
			s.Set ("Network_ProxyServer", ieProxyServer.Text);
			s.Set ("Network_ProxyPort", ieProxyPort.Text);
			s.Set ("Network_ProxyUsername", ieProxyUsername.Text);
			// The proxy password is written as typed in the box.
			s.Set ("Network_ProxyPassword", tbProxyPassword.Text);
			s.Set ("Network_Timeout", ieTimeout.Text);

            // The retry interval is also written here, to agent.xml.
            _AgentSettings.Set ("ConnectionInterval", ieRetry.Text);

		} // SaveServerConfig_FromDelegate

		private void SaveServerConfig_TimerHandler (object state)
		{
			// The boxed bool from SaveServerConfig, or the literal false when the test button
			// calls in.
			bool triggerClientUpdate = (bool)state;
			// A new delegate is built for each save.
			SaveServerConfig_DelegateHandler = new SaveServerConfigDelegate( SaveServerConfig_FromDelegate );
			// Invoke blocks until the UI thread has written prefs.xml and agent.xml, so the worker
			// reload below reads the new values.
			this.Invoke (SaveServerConfig_DelegateHandler);
			// Cleared so the field holds a delegate only during the call.
			SaveServerConfig_DelegateHandler = null;

			// Null while load is still running, since the start-up save can fire before the worker
			// exists.
			if( _Worker != null )
			{
				// The worker reloads only after the write has finished.
				_Worker.ReloadServerConfig();
			}

			// The client is told only when a client process is already running. The start-up save
			// passes false, so it never sends this switch.
			if( triggerClientUpdate && ClientRunning() )
			{
				// The client decides for itself what to do with the switch.
				LaunchClient("/server_config_updated");
			}
		}

		private void SaveServerConfig( bool triggerClientUpdate )
		{
			// Logged even when the call returns early below.
			AgentLogger.Log.Debug("Saving server configuration settings");

			// If we're doing an update via PopulateServerConfig_DelegateHandler change which triggers this, ignore it
			if( _InitialServerSetup )
				return;
			
			// Setup a timer to queue this for a bit, reset whenever someone changes a parameter
			if (_SaveServerConfigTimer != null)
				_SaveServerConfigTimer.Dispose();
			
			// One-shot timer that fires 1 s after the latest change. The previous timer is
			// disposed first, so a burst of keystrokes normally ends in a single save, and that
			// save uses the triggerClientUpdate value of the last call. The callback runs on a
			// thread-pool thread.
			_SaveServerConfigTimer = new System.Threading.Timer (new TimerCallback (SaveServerConfig_TimerHandler), triggerClientUpdate, 1000, System.Threading.Timeout.Infinite );
		} // SaveServerConfig

		/// <summary>
		/// The manual proxy fields are editable only when the default proxy is off.
		/// </summary>
		private void cbDefaultProxy_CheckedChanged(object sender, System.EventArgs e)
		{
			// Example: ticking the default proxy disables all four manual fields.
			ieProxyServer.Enabled = !cbDefaultProxy.Checked;
			// The proxy port box follows the same rule.
			ieProxyPort.Enabled = !cbDefaultProxy.Checked;
			// The proxy user name box follows the same rule.
			ieProxyUsername.Enabled = !cbDefaultProxy.Checked;
			// The proxy password box follows the same rule.
			tbProxyPassword.Enabled = !cbDefaultProxy.Checked;
			// Saved without validation, unlike the port and timeout boxes.
			SaveServerConfig(true);
		}

		/// <summary>
		/// Each numeric box must parse as an Int32 of 1 or more. Empty or non-numeric text throws
		/// inside Convert and gets the same alert. The proxy port is checked only when manual proxy
		/// settings are in use. An alert appears on every failing keystroke, and the caller then
		/// skips the save.
		/// </summary>
		private bool CheckValidParameters()
		{
			// Ignore the initial setup
			if( _InitialServerSetup )
				return true;

			// Checked first, so a bad main port hides every later error.
			try
			{
				// Parsed as Int32, so "80" passes while "8x" or "99999999999" throws.
				int testVal = System.Convert.ToInt32(iePort.Text);
				if( testVal < 1)
				{
					MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_Network_InvalidPort") );
					// The first failing field ends the check; later fields are not tested.
					return false;
				}
			}
			catch
			{
				// Parse failures get the same alert as values below 1.
				MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_Network_InvalidPort") );
				return false;
			}

			try
			{
				// Checked even while HTTPS is off and the box is disabled.
				int testVal = System.Convert.ToInt32(ieSecurePort.Text);
				if( testVal < 1)
				{
					MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_Network_InvalidSecurePort") );
					return false;
				}
			}
			catch
			{
				MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_Network_InvalidSecurePort") );
				return false;
			}

			// The proxy port is skipped while the default proxy is in use.
			if( !cbDefaultProxy.Checked )
			{
				try
				{
					int testVal = System.Convert.ToInt32(ieProxyPort.Text);
					if( testVal < 1)
					{
						MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_Network_InvalidProxyPort") );
						return false;
					}
				}
				catch
				{
					MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_Network_InvalidProxyPort") );
					return false;
				}
			}

			try
			{
				// Example: a timeout of "0" fails with the timeout alert.
				int testVal = System.Convert.ToInt32(ieTimeout.Text);
				if( testVal < 1)
				{
					MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_Network_InvalidTimeout") );
					return false;
				}
			}
			catch
			{
				MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_Network_InvalidTimeout") );
				return false;
			}

			// Reached only when every checked field parses to 1 or more.
			return true;
		} // CheckValidParameters

		private void ieServerHostname_TextChanged(object sender, System.EventArgs e)
		{
			// Host names are saved without validation.
			SaveServerConfig(true);
		}

		private void iePath_TextChanged(object sender, System.EventArgs e)
		{
			// The URL path is saved without validation.
			SaveServerConfig(true);
		}

		private void iePort_TextChanged(object sender, System.EventArgs e)
		{
			// All numeric fields are checked, so a bad timeout also blocks saving a good port.
			if( CheckValidParameters() )
				SaveServerConfig(true);
		}

		private void ieCustomerID_TextChanged(object sender, System.EventArgs e)
		{
			// Saved without validation.
			SaveServerConfig(true);
		}

		private void ieSecurePort_TextChanged(object sender, System.EventArgs e)
		{
			// Same full check as for the main port.
			if( CheckValidParameters() )
				SaveServerConfig(true);
		}

		private void cbSecureCxn_CheckedChanged(object sender, System.EventArgs e)
		{
			// Saved first; the secure-port box is enabled or disabled after.
			SaveServerConfig(true);
			// The secure port is editable only with HTTPS on.
			this.ieSecurePort.Enabled = this.cbSecureCxn.Checked;
		}

		private void ieProxyServer_TextChanged(object sender, System.EventArgs e)
		{
			// Saved without validation.
			SaveServerConfig(true);
		}

		private void ieProxyPort_TextChanged(object sender, System.EventArgs e)
		{
			// Validated like the other numeric fields.
			if( CheckValidParameters() )
				SaveServerConfig(true);
		}

		private void ieProxyUsername_TextChanged(object sender, System.EventArgs e)
		{
			// Saved without validation.
			SaveServerConfig(true);
		}

		private void tbProxyPassword_TextChanged(object sender, System.EventArgs e)
		{
			// Every keystroke schedules a save, which the one-second debounce collapses.
			SaveServerConfig(true);
		}

		private void ieTimeout_TextChanged(object sender, System.EventArgs e)
		{
			// Validated like the other numeric fields.
			if( CheckValidParameters() )
				SaveServerConfig(true);
		}

        /// <summary>
        /// Unlike the other server fields, this one is neither validated nor debounced.
        /// </summary>
        private void ieRetry_TextChanged (object sender, System.EventArgs e)
        {
            // Set right away in case of a product update
            _AgentSettings.Set("ConnectionInterval", ieRetry.Text);
        }

		private void btnTestConnection_Click(object sender, System.EventArgs e)
		{
			// Logged at Info, so it appears at the default log level.
			AgentLogger.Log.Info("Testing connection to server");

			// The wait cursor covers the blocking network calls below.
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

			// Save this out
			SaveServerConfig_TimerHandler(false);

			// See if there are any offline-only users
			UserDatabase users = new UserDatabase ("User", Path.Combine (_BaseDir, "users.xml") );
			bool success=false;
			int numOnline=0;

			// Counts users that have server accounts.
			for (int i=0; i<users.NumRecords; i++)
			{
				UserRecord ur = (UserRecord)users.GetRecord(i);

				// Only server users count toward the credentialed test.
				if( ur.ServerUser )
					numOnline ++;
			}

			// If none, just ping the server
			if( numOnline == 0 )
			{
				// With no server users there are no credentials, so a plain server check is made.
				WebserviceInterfaceEx proxy;
				proxy = new WebserviceInterfaceEx();
				// The proxy gets host, port and proxy settings from the files just saved.
				NetworkUtil.SetupNetworkRequest (_BaseDir, ref proxy);

				// No credentials are set for this check.
				ServerResponse response = proxy.VerifyServer();
				success = response.Success;
				
				if( success )
				{
					// The label is set only on success; failure is handled after both branches.
					lblConnectionInfo.Text = TalroVel.MiForms.Client.Resources.Messages.Get("Connection_Successful");
					AgentLogger.Log.Info("Connection check success /w 0 users");
				}
			}
			else
			{
				// Server users are tried in file order until one succeeds.
				for (int i=0; i<users.NumRecords; i++)
				{
					UserRecord ur = (UserRecord)users.GetRecord(i);

					if( ur.ServerUser )
					{
						DateTime start = DateTime.Now;
						// The stored password is encrypted before it is sent.
						string encPassword = Encryption.EncryptPassword( ur.Password );
						// Sends a test upload of 8192 bytes for this user.
						success = TestConnection(ur.UserName, encPassword, 8192);
						DateTime end = DateTime.Now;

						TimeSpan s = end - start;

						if( success )
						{
							// Worked example: 1 s 250 ms gives ms = 1250, and 16 / 1.25 = 12.8
							// KB/s.
							int ms = 1000 * s.Seconds + s.Milliseconds;
							// Only seconds and milliseconds are used; minutes and above do not
							// count toward the rate.
							double seconds = s.Seconds + ((double)s.Milliseconds/1000);
							// Set to 16KB, for now
							double kbps = ((double)16) / seconds;
							string kbps_s;
							// One decimal place, for example 12.8.
							kbps_s = kbps.ToString("0.0");
							// The label shows the round-trip time in milliseconds and the rate.
							lblConnectionInfo.Text = TalroVel.MiForms.Client.Resources.Messages.Get("Connection_Check") + " " + ms + " " + TalroVel.MiForms.Client.Resources.Messages.Get("Milliseconds_Abbrev") + " (" + kbps_s + " " + TalroVel.MiForms.Client.Resources.Messages.Get("KBPS") + ")";
							AgentLogger.Log.Info( lblConnectionInfo.Text );
							// Only the first server user whose test succeeds is reported; later
							// users are not tried.
							break;
						}
					}
				}
			}

			// Also reached when every server user failed.
			if( !success )
			{
				lblConnectionInfo.Text = TalroVel.MiForms.Client.Resources.Messages.Get("Connection_Failed");
				AgentLogger.Log.Error("Connection check failed");
			}

			// Restored after all three outcomes.
			System.Windows.Forms.Cursor.Current = Cursors.Default;
		} // btnTestConnection_Click

		private bool TestConnection(string strUser, string strPassword, int testSize)
		{
			AgentLogger.Log.Debug("Testing connection to server");

			WebserviceInterfaceEx proxy;
			proxy = new WebserviceInterfaceEx();
			// Host, port and proxy come from the settings under _BaseDir.
			NetworkUtil.SetupNetworkRequest (_BaseDir, ref proxy);

			// The test upload is testSize bytes long.
			byte[] testData = new byte[testSize];
			// The user name is sent as stored.
			proxy.Credentials.User = strUser;
			// Expects the already encrypted password from the caller.
			proxy.Credentials.Password = strPassword;

			// One request carrying the test bytes.
			ServerResponse response = proxy.CheckConnection(testData);
			
			if( response.Success == true )
			{
				AgentLogger.Log.Debug("Connection OK");
				// Success is decided by the server response alone.
				return true;
			}
			else
			{
				// The failure reason is taken from the exception inside the response.
				AgentLogger.Log.Error("Connection Failed: " + response.Error.Exception.Message );
				return false;
			}
		} // TestConnection

		/// <summary>
		/// Defaults when a key is missing: the checks and most notices are on; per-session,
		/// failed-count and queue notices are off. The failed-count amount defaults to 1, and the
		/// failed-age amount to 1440 minutes, one day.
		/// </summary>
		private void LoadNotificationSettings()
		{
			AgentLogger.Log.Debug ("Loading notification settings");
			// Set first, so every Checked or Text assignment below triggers no save.
			_LoadingNotificationSettings = true;
			// Assigning Checked fires the matching CheckedChanged only when the value differs.
			cbCheckClientLicense.Checked = _AgentSettings.GetBool ("Check_ClientLicenseUpdates", true);
			cbClientUpdateNotifications.Checked = _AgentSettings.GetBool ("Notification_ClientUpdates", true);
			cbLicenseUpdateNotifications.Checked = _AgentSettings.GetBool ("Notification_LicenseUpdates", true);

			cbCheckTemplates.Checked = _AgentSettings.GetBool ("Check_Templates", true);
			cbNewFormTemplateNotification.Checked = _AgentSettings.GetBool ("Notification_NewTemplates", true);
			cbRevisedFormTemplateNotifications.Checked = _AgentSettings.GetBool ("Notification_RevisedTemplates", true);
			cbRemovedFormTemplateNotifications.Checked = _AgentSettings.GetBool ("Notification_RemovedTemplates", true);

			cbSendSessions.Checked = _AgentSettings.GetBool ("Send_Sessions", true);
			cbEmptyOutboxNotifications.Checked = _AgentSettings.GetBool ("Notification_EmptyOutbox", true);
			cbNotificationIndividualSession.Checked = _AgentSettings.GetBool ("Notification_EachSession", false);
			cbFailedSessionNumberNotifications.Checked = _AgentSettings.GetBool ("Notification_FailedSessionNumber", false);
			// Amounts are shown as stored text, so a non-numeric entry typed earlier comes back as
			// is.
			ieFailedSessionNumberNotifications.Text = _AgentSettings.Get ("Notification_FailedSessionNumber_Amount","1");
			cbFailedSessionTimeNotification.Checked = _AgentSettings.GetBool ("Notification_FailedSessionTime", true);
			ieFailedSessionTimeNotifications.Text = _AgentSettings.Get ("Notification_FailedSessionTime_Amount","1440");

			cbMyQueueNotifications.Checked = _AgentSettings.GetBool ("Notification_MyQueue", false);
			cbMyQueueDownload.Checked = _AgentSettings.GetBool ("Notification_MyQueueDownload", false);
			cbGroupQueueNotifications.Checked = _AgentSettings.GetBool ("Notification_GroupQueues", false);
			cbGroupQueueDownload.Checked = _AgentSettings.GetBool ("Notification_GroupQueuesDownload", false);
			// Cleared last, so the next user change saves every option.
			_LoadingNotificationSettings = false;
		} // LoadNotificationSettings

		/// <summary>
		/// Every option is written on any single change. Amounts are stored as typed, without
		/// validation.
		/// </summary>
		private void SaveNotificationSettings()
		{
			// Drops the save calls fired while LoadNotificationSettings fills the controls.
			if( _LoadingNotificationSettings )
				return;

			// Logged for each change, so typing an amount logs once per keystroke.
			AgentLogger.Log.Debug("Saving notification settings");

			_AgentSettings.Set ("Check_ClientLicenseUpdates", cbCheckClientLicense.Checked);
			_AgentSettings.Set ("Notification_ClientUpdates", cbClientUpdateNotifications.Checked);
			_AgentSettings.Set ("Notification_LicenseUpdates", cbLicenseUpdateNotifications.Checked);

			_AgentSettings.Set ("Check_Templates", cbCheckTemplates.Checked);
			_AgentSettings.Set ("Notification_NewTemplates", cbNewFormTemplateNotification.Checked);
			_AgentSettings.Set ("Notification_RevisedTemplates", cbRevisedFormTemplateNotifications.Checked);
			_AgentSettings.Set ("Notification_RemovedTemplates", cbRemovedFormTemplateNotifications.Checked);

			_AgentSettings.Set ("Send_Sessions", cbSendSessions.Checked);
			_AgentSettings.Set ("Notification_EmptyOutbox", cbEmptyOutboxNotifications.Checked);
			_AgentSettings.Set ("Notification_EachSession", cbNotificationIndividualSession.Checked);
			_AgentSettings.Set ("Notification_FailedSessionNumber", cbFailedSessionNumberNotifications.Checked);
			// Stored as typed; _Worker_Notification and the outbox grid read it back as a number.
			_AgentSettings.Set ("Notification_FailedSessionNumber_Amount", ieFailedSessionNumberNotifications.Text);
			_AgentSettings.Set ("Notification_FailedSessionTime", cbFailedSessionTimeNotification.Checked);
			// Also stored as typed; the value is in minutes.
			_AgentSettings.Set ("Notification_FailedSessionTime_Amount", ieFailedSessionTimeNotifications.Text);

			_AgentSettings.Set ("Notification_MyQueue", cbMyQueueNotifications.Checked);
			_AgentSettings.Set ("Notification_MyQueueDownload", cbMyQueueDownload.Checked);
			_AgentSettings.Set ("Notification_GroupQueues", cbGroupQueueNotifications.Checked);
			// The last of the options written on each change.
			_AgentSettings.Set ("Notification_GroupQueuesDownload", cbGroupQueueDownload.Checked);
		} // SaveNotificationSettings

		private void cbCheckClientLicense_CheckedChanged(object sender, System.EventArgs e)
		{
			// Every checkbox and amount box on the Notifications tab calls the same full save.
			SaveNotificationSettings();
		}

		private void cbCheckTemplates_CheckedChanged(object sender, System.EventArgs e)
		{
			SaveNotificationSettings();
		}

		private void cbSendSessions_CheckedChanged(object sender, System.EventArgs e)
		{
			SaveNotificationSettings();
		}

		private void cbClientUpdateNotifications_CheckedChanged(object sender, System.EventArgs e)
		{
			SaveNotificationSettings();
		}

		private void cbLicenseUpdateNotifications_CheckedChanged(object sender, System.EventArgs e)
		{
			SaveNotificationSettings();
		}

		private void cbNewFormTemplateNotification_CheckedChanged(object sender, System.EventArgs e)
		{
			// Turning this off drops new-template notices but not the template reload sent to a
			// running client.
			SaveNotificationSettings();
		}

		private void cbRevisedFormTemplateNotifications_CheckedChanged(object sender, System.EventArgs e)
		{
			SaveNotificationSettings();
		}

		private void cbRemovedFormTemplatesNotifications_CheckedChanged(object sender, System.EventArgs e)
		{
			SaveNotificationSettings();
		}

		private void cbEmptyOutboxNotifications_CheckedChanged(object sender, System.EventArgs e)
		{
			SaveNotificationSettings();
		}

		private void cbNotificationIndividualSession_CheckedChanged(object sender, System.EventArgs e)
		{
			// Controls the per-session upload notice.
			SaveNotificationSettings();
		}

		private void cbFailedSessionNumberNotifications_CheckedChanged(object sender, System.EventArgs e)
		{
			// Turns the attempt-count rule for notices and the red icon on or off.
			SaveNotificationSettings();
		}

		private void ieFailedSessionNumberNotifications_TextChanged(object sender, System.EventArgs e)
		{
			// Each keystroke saves the amount at once, with no debounce.
			SaveNotificationSettings();
		}

		private void cbFailedSessionTimeNotification_CheckedChanged(object sender, System.EventArgs e)
		{
			// Turns the outbox-age rule for notices and the red icon on or off.
			SaveNotificationSettings();
		}

		private void ieFailedSessionTimeNotifications_TextChanged(object sender, System.EventArgs e)
		{
			// Saved on each keystroke.
			SaveNotificationSettings();
		}

		private void cbMyQueueNotifications_CheckedChanged(object sender, System.EventArgs e)
		{
			// Either this option or the group option lets my-queue notices through.
			SaveNotificationSettings();
		}

		private void cbMyQueueDownload_CheckedChanged(object sender, System.EventArgs e)
		{
			SaveNotificationSettings();
		}

		private void cbGroupQueueNotifications_CheckedChanged(object sender, System.EventArgs e)
		{
			// Controls group-queue notices and also lets my-queue notices through.
			SaveNotificationSettings();
		}

		private void cbGroupQueueDownload_CheckedChanged(object sender, System.EventArgs e)
		{
			SaveNotificationSettings();
		}

		private void notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only the left button is handled; the right button opens the tray menu set in the
			// designer.
			if( e.Button == MouseButtons.Left )
			{
				// Example: with the form created at 10:00:00, a click at 10:00:20 is ignored and
				// one at 10:00:31 opens the window.
				if( DateTime.Now < _StartedTime.AddSeconds(30) )
					return;

				// Restores the window from minimized before showing it.
				WindowState = FormWindowState.Normal;
				// Makes the window visible again after it was hidden to the tray.
				Visible = true;
				// The taskbar button comes back while the window is open.
				ShowInTaskbar = true;

				// The tab stays whatever was last selected; only the About details are refreshed.
				SetupAboutPane();

				// Don't put the TopMost thing in Debug mode, makes it hard to debug the GUI
				if( !Debugger.IsAttached )
					this.TopMost=true;
				
			}
		}

		/// <summary>
		/// Only TopMost and the taskbar button are dropped here; visibility is left to the caller,
		/// and the tray icon stays.
		/// </summary>
		private void SendToTray()
		{
			// TopMost is cleared so a hidden window cannot later reappear above others without
			// being asked.
			TopMost=false;
			// Removes the taskbar button; the tray icon is not touched.
			ShowInTaskbar = false;
		}

		private void FrmAgent_Resize(object sender, System.EventArgs e)
		{
            // Minimizing drops the taskbar button but leaves the window minimized rather than
            // hidden.
            if (WindowState == FormWindowState.Minimized)
			{
				// Removes the taskbar button; the tray icon stays.
				SendToTray();
			}
		}
		         
		private void FrmAgent_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
            // Only a user close, such as the title-bar X or Alt+F4, is turned into hide-to-tray.
            // Windows shutdown, Task Manager and Application.Exit close the form normally.
            if( e.CloseReason == CloseReason.UserClosing )
			{
				// Cancelling keeps the form, the timers and the worker alive.
				e.Cancel = true;
				// Hidden rather than closed, so the tray icon can show it again.
				Visible = false;
				SendToTray();
			}
		}

		private void cmNotifyIcon_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			// Show restores the window as a left click does, but without the 30-second start-up
			// delay.
			if (e.ClickedItem == cmNotifyShow)
			{
                // Restores from minimized before showing.
                WindowState = FormWindowState.Normal;
				this.Visible=true;
				this.ShowInTaskbar = true;

				// Refreshes the About details as the tray click does.
				SetupAboutPane();
		
				// Don't put the TopMost thing in Debug mode, makes it hard to debug the GUI
				if( !Debugger.IsAttached )
					this.TopMost=true;

			}
			else if (e.ClickedItem == cmNotifyExit)
			{
				// Used in both the caption and the question.
				string productName = TalroVel.MiForms.Client.Resources.Branding.Get("Product_Name") + " " + TalroVel.MiForms.Client.Resources.Branding.Get("Agent_Name");

				// The current TopMost setting is kept so it can be restored.
				bool top = this.TopMost;
				// TopMost is cleared so the confirmation box is not hidden behind this window. It
				// is restored if the user answers No.
				this.TopMost = false;

                if (MsgBox.ShowYesNoQuestion(string.Format(TalroVel.MiForms.Client.Resources.Messages.Get("Agent_Stop_Caption"), productName), string.Format(TalroVel.MiForms.Client.Resources.Messages.Get("Agent_Stop_Question"), productName), MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// Stopped before the notifications so no new notice is queued while the queue
					// shuts down.
					_Worker.Stop();
					// The notification queue and its thread are stopped next.
					_Notifications.Stop();
                    notifyIcon.Visible = false;  // must be invisible, or it won't go away
                    // Environment.Exit ends the process directly, so FormClosing never runs and
                    // nothing is hidden to the tray.
                    Environment.Exit(0);
				}
				else
				{
					// Answering No restores the earlier TopMost state.
					this.TopMost=top;
				}
			}
		}

		/// <summary>
		/// Called for background events. It refreshes only when the Logs tab is showing this user.
		/// </summary>
		private void PopulateLogsGridIfUser(string user)
		{
			// Logged even when no refresh follows.
			AgentLogger.Log.Debug ("Populating log grid if user: "+ user);

			// No refresh unless the Logs tab is showing.
			if( tcPanels.SelectedTab == tpLogs )
			{
				if( cbMiFormsUser_Logs.SelectedItem != null )
				{
					// Compared by exact user name string.
					if( cbMiFormsUser_Logs.SelectedItem.ToString() == user )
					{
						// Reads that user's log file again.
						PopulateLogsGrid();
					}
				}
			}
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			// A manual reload of the selected user's log.
			PopulateLogsGrid();
		}

		private void PopulateLogsGrid()
		{
			// Set during start-up and user reloads, so selecting an item programmatically does not
			// read the file.
			if( _PreventLogUpdate )
				return;

			// Nothing to show before a user is chosen.
			if( cbMiFormsUser_Logs.SelectedItem == null )
				return;

			// Only users loaded by LoadMiFormsUsers_FromDelegate have a store in _Logs. For any
			// other user the grid is left untouched.
			if( !_Logs.ContainsKey (cbMiFormsUser_Logs.SelectedItem.ToString()) )
				return;
			
			// The file read below can be slow, so the wait cursor is shown.
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

			AgentLogger.Log.Debug("Populating log grid");

			// The store is the one the worker may also be writing to.
			AgentLogDatabaseWriteOnly adw = (AgentLogDatabaseWriteOnly)_Logs[cbMiFormsUser_Logs.SelectedItem.ToString()];
			// The writer saves what it has added, then a separate reader opens its file. AutoCommit
			// is off, so the trim below reaches the file only through the explicit Commit.
			adw.Commit();
			// The reader opens the same file the writer just committed.
			AgentLogDatabase logData = new AgentLogDatabase("AgentLog", adw.FileName, true);
			// Set before the trim, so the removal is held until the explicit Commit.
			logData.AutoCommit = false;

			// Keeps the log file bounded. At 50,000 records the first 10,000 are removed and
			// committed, leaving at least 40,000 before the grid is built.
			if( logData.NumRecords >= 50000)
			{
				// Example: 52,000 records drop to 42,000.
				logData.RemoveRecords (0, 10000);
				// Written back to the file before the grid is built.
				logData.Commit (false);
			}

			// Create a new table, so we can sort it
			DataTable dt = new DataTable();
			// Only the designer columns show, in the order Date, Event, Priority, Success,
			// Message.
			gvLogs.AutoGenerateColumns = false;

			for (int i=0; i<gvLogs.Columns.Count; i++)
			{
				// Table columns are named after the header text, which the grid binds to.
				DataColumn c = new DataColumn (gvLogs.Columns[i].HeaderText);
				dt.Columns.Add( c );
				gvLogs.Columns[i].DataPropertyName = c.ColumnName;
			}

			// Walks the records from last to first, so the grid lists them in reverse file order.
			for (int i=(logData.NumRecords-1); i>=0; i--)
			{
				// The records are expected to be AgentLogRecord.
				AgentLogRecord lr = (AgentLogRecord)logData.GetRecord(i);

				// Check for filter
				switch( cbLogLevel.SelectedIndex )
				{
					case 0:
						// Index 0 keeps only High entries.
						if( lr.Priority != AgentLogRecord.LogPriority.High )
							continue;
						break;

					case 1:
						// Index 1 keeps High and Normal entries; any other priority appears only
						// under index 2.
						if( lr.Priority != AgentLogRecord.LogPriority.High && lr.Priority != AgentLogRecord.LogPriority.Normal )
							continue;
						break;

					case 2:
						// Always leave it
						break;
				}

				DataRow dr = dt.NewRow();
				// The same sortable date text as the outbox grid.
				dr[0] = lr.Date.ToString("yyyy-MM-dd HH:mm:ss");
				dr[1] = lr.EventType;
				// The priority is shown by its enum name.
				dr[2] = lr.Priority.ToString();

				if( lr.Success )
					dr[3] = "Yes";
				else
					dr[3] = "No";

				// The message goes in the last column, the widest one.
				dr[4] = lr.Message;
				dt.Rows.Add(dr);
			}

			// Replacing the data source drops any sort the user applied.
			gvLogs.DataSource = dt;
			// false is the same flag as the Commit call above.
			logData.Close (false);

			// The normal cursor is restored after the grid is built.
			System.Windows.Forms.Cursor.Current = Cursors.Default;
		}

		private void cbMiFormsUser_Logs_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Logs the user chosen in the Logs dropdown.
			AgentLogger.Log.Debug ("Log panel user selected: " + cbMiFormsUser_Logs.SelectedItem.ToString() );
			// Returns at once while _PreventLogUpdate is set.
			PopulateLogsGrid();
		}

		private void cbLogLevel_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Logs the new log level.
			AgentLogger.Log.Debug ("Log level changed: " + cbLogLevel.SelectedItem.ToString());
			// Rebuilds the grid with the new filter.
			PopulateLogsGrid();
		}

		private void LoadMiFormsUsers_FromDelegate()
		{
			// Logged on each reload, both at start-up and on each timer tick.
			AgentLogger.Log.Debug("Loading Mi-Forms users");

			// Load our users file again, we may have added some
			_UserDB = new UserDatabase ("User", Path.Combine (_BaseDir, "users.xml") );

			// Null on the first call from FrmAgent_Load, which runs before the worker exists.
			if( _Worker != null )
				_Worker.UserDB = _UserDB;

			// Selections are remembered by name because clearing the lists drops them. They are
			// restored below only if that user is still present.
			string logUser = cbMiFormsUser_Logs.Text;
			string outboxUser = cbMiFormsUser_Outbox.Text;

			// Suspends drawing of both dropdowns while they are cleared and refilled.
			cbMiFormsUser_Logs.BeginUpdate();
			cbMiFormsUser_Outbox.BeginUpdate();

			// Both dropdowns are rebuilt from scratch on each reload.
			cbMiFormsUser_Logs.Items.Clear();
			cbMiFormsUser_Outbox.Items.Clear();

			DataTable dt = new DataTable();
			// Only the designer columns show: name, then the password button.
			gvUsers.AutoGenerateColumns = false;

			for (int i=0; i<gvUsers.Columns.Count; i++)
			{
				// Table columns are named after the header text.
				DataColumn c = new DataColumn (gvUsers.Columns[i].HeaderText);
				dt.Columns.Add( c );
				gvUsers.Columns[i].DataPropertyName = c.ColumnName;
			}

			for (int i=0; i<_UserDB.NumRecords; i++)
			{
				// The records are expected to be UserRecord.
				UserRecord ur = (UserRecord)_UserDB.GetRecord(i);

				// Only server users get a grid row, a dropdown entry and a log store.
				if( ur.ServerUser == true)
				{
					DataRow dr = dt.NewRow();
					// Column 0 is the user name that gvUsers_CellClick reads back.
					dr[0] = ur.UserName;
					// Column 1 holds the localized button text.
					dr[1] = TalroVel.MiForms.Client.Resources.Messages.Get("Change_Password");
					dt.Rows.Add (dr);

					// The dropdowns are sorted, so items appear alphabetically whatever the file
					// order.
					cbMiFormsUser_Logs.Items.Add (ur.UserName);
					cbMiFormsUser_Outbox.Items.Add (ur.UserName);

					// A log store is opened once per user name and kept for the life of the
					// process. Later reloads reuse it rather than opening the file again.
					if( _Logs.ContainsKey(ur.UserName ) == false )
					{
						// The path is the base directory, then the user name, then agentlog.xml.
						string logfile = Path.Combine (_BaseDir, ur.UserName);
						logfile = Path.Combine (logfile, "agentlog.xml");
						// The store is added even when it reports an error, as described below.
						AgentLogDatabaseWriteOnly logDb = new AgentLogDatabaseWriteOnly (logfile);

						// When the store reports an error, that error is written into it and an
						// Error notice is raised, but the store is still added to _Logs.
						if( logDb.Error )
						{
							// Log it internally, no GUI yet
							AgentLogRecord logEntry = new AgentLogRecord();
							logEntry.Date = System.DateTime.Now;
							logEntry.EventType = "Log Error";
							logEntry.Priority = AgentLogRecord.LogPriority.High;
							logEntry.Success = false;
							logEntry.Message = logDb.ErrorMessage;
							// The error is written into the same store that reported it.
							logDb.AddRecord( logEntry );

							// Send a notification
							Worker.NotificationEventArgs evt = new Worker.NotificationEventArgs();
							evt.NotificationType = Notifications.NotificationType.Error;
							evt.Message = logDb.ErrorMessage;
							evt.User = ur.UserName;
							// Raised through the normal path, so it is subject to display like any
							// Error notice.
							_Worker_Notification(this, evt);
						}

						// Shared with the worker through the same Hashtable.
						_Logs.Add (ur.UserName, logDb);

						AgentLogger.Log.Debug ("Added user: " + ur.UserName);
					}
				}
			}

			// Keeps the selection restore below from rereading the log file on every timer tick.
			_PreventLogUpdate = true;

			// The Users grid is replaced with the new table.
			gvUsers.DataSource = dt;

            // On a DropDownList, setting Text selects the item with that text.
            if (cbMiFormsUser_Logs.Items.Contains(logUser))
                cbMiFormsUser_Logs.Text = logUser;

            // A user who is no longer present is not selected, and the outbox grid is left as it
            // was.
            if (cbMiFormsUser_Outbox.Items.Contains(outboxUser))
                cbMiFormsUser_Outbox.Text = outboxUser;

			// Cleared after the restore, before drawing resumes.
			_PreventLogUpdate = false;
			// Drawing of both dropdowns resumes.
			cbMiFormsUser_Logs.EndUpdate();
			cbMiFormsUser_Outbox.EndUpdate();
		}

		private void LoadMiFormsUsers()
		{
			// A direct call, used on the UI thread during load.
			LoadMiFormsUsers_FromDelegate();
		}

		private void LoadUsers_TimerHandler (object state)
		{
			// Runs on a thread-pool thread every 60 seconds.
			LoadUsersConfig_DelegateHandler = new LoadUsersConfigDelegate( LoadMiFormsUsers_FromDelegate );
			// Invoke waits until the reload is done on the UI thread.
			this.Invoke (LoadUsersConfig_DelegateHandler);
			// Cleared so the field holds a delegate only during the call.
			LoadUsersConfig_DelegateHandler = null;
		}

		private void gvUsers_CellClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Check for the password click
			if( e.ColumnIndex == 1 && e.RowIndex >= 0 )
			{
				// Reads the name from column 0 of the clicked row.
				string username = gvUsers.Rows[e.RowIndex].Cells[0].Value.ToString();
				UserRecord user = null;

				// Looks the name up in the current store; user stays null if the name is no longer
				// there.
				for (int i=0; i<_UserDB.NumRecords; i++)
				{
					UserRecord ur = (UserRecord)_UserDB.GetRecord(i);
					
					if( ur.UserName == username )
					{
						// Logged only when the user is found.
						AgentLogger.Log.Debug("Password change button clicked for user: " + username);

						user = ur;
						break;
					}
				}

                // Change password button clicked
                bool top = this.TopMost;
                // Dropped so the modal dialog is not hidden behind this window.
                this.TopMost = false;

                TalroVel.MiForms.Client.Dialogs.FrmChangePassword frmChangePassword = new TalroVel.MiForms.Client.Dialogs.FrmChangePassword();
				// The dialog gets the base directory and the user record.
				frmChangePassword._BaseDir = _BaseDir;
				// Null when the user was not found in the store.
				frmChangePassword._User = user;
                // ShowDialog blocks until the dialog closes.
                frmChangePassword.ShowDialog();

                // Restored after the dialog closes.
                this.TopMost = top;
			}
		}

		private void _Notifications_AuthenticationNotification_Clicked(object sender, System.EventArgs e)
		{
			// A new delegate is built for each click.
			ShowAuth_FromEvent = new ShowAuthDelegate (ShowAuth);
			// Invoke waits until the Users tab is showing.
			this.Invoke (ShowAuth_FromEvent);
			// Cleared so the field holds a delegate only during the call.
			ShowAuth_FromEvent = null;
		}

		/// <summary>
		/// Opens the window on the Users tab, where passwords are changed. It is called through
		/// Invoke because the click event may arrive off the UI thread.
		/// </summary>
		private void ShowAuth()
		{
			// Restores the window from minimized or hidden.
			WindowState = FormWindowState.Normal;
			Visible = true;
			ShowInTaskbar = true;
			// Refreshes the About details as the other show paths do.
			SetupAboutPane();

			// Don't put the TopMost thing in Debug mode, makes it hard to debug the GUI
			if( !Debugger.IsAttached )
				this.TopMost=true;

			// The Users button ends up as the only one checked.
			UncheckButtons();
			// The Users tab holds the password buttons.
			tcPanels.SelectedTab = tpUsers;
			tsbUsers.Checked = true;
		}

		private void SetupAboutPane()
		{
			// The logo image comes from the branding resources.
			pbLogo.Image = TalroVel.MiForms.Client.Resources.Branding.GetBitmap("product_logo.png");
			lbCopyright.Text = string.Format( TalroVel.MiForms.Client.Resources.Branding.Get("Copyright"), DateTime.Now.ToString("yyyy"));
			
			// Short Version #
			switch(Globals.LicenseLevel)
			{
				case LicenseLevel.Basic:
					lbVersion.Text = Application.ProductVersion.ToString() + " - " + TalroVel.MiForms.Client.Resources.Messages.Get("Basic");
					break;
				case LicenseLevel.Department:
					lbVersion.Text = Application.ProductVersion.ToString() + " - " + TalroVel.MiForms.Client.Resources.Messages.Get("Department");
					break;
				case LicenseLevel.Enterprise:
					lbVersion.Text = Application.ProductVersion.ToString() + " - " + TalroVel.MiForms.Client.Resources.Messages.Get("Enterprise");
					break;
				case LicenseLevel.Professional:
					lbVersion.Text = Application.ProductVersion.ToString() + " - " + TalroVel.MiForms.Client.Resources.Messages.Get("Professional");
					break;
			}

			// OS 
			lbOS.Text = Environment.OSVersion.ToString();
			// The runtime version.
			lbCLR.Text = Environment.Version.ToString();

			// License Information
			License l = new License();

			// The licence file in _LicenseDir is tried first, with the registry as fallback.
			if( (l.GetLicenseFromPath(_LicenseDir,"","")) != true )
				l.GetLicenseFromRegistry();

			if( l.Valid )
			{
				string tmp;
				tmp = l.Signature;
				// Groups the signature in fours. For example, "ABCDEFGH" becomes "ABCD-EFGH-", and
				// the second replace drops the trailing dash.
				tmp = System.Text.RegularExpressions.Regex.Replace(tmp,"(....)","$1-");
				tmp = System.Text.RegularExpressions.Regex.Replace(tmp,"-$","");
				// The grouped signature is shown upper-cased.
				lbLicense.Text = tmp.ToUpper();
				// The seat count from the licence.
				lbNumSeats.Text = l.Seats.ToString();
				// A Label treats & as a mnemonic prefix, so it is doubled to show literally.
				lbLicensee.Text = l.Licensee.Replace ("&", "&&");

				if( l.Demo )
				{
					lbDemo.Text = TalroVel.MiForms.Client.Resources.Messages.Get("Demo_Msg");
				}
				else
				{
					// Cleared so a previous demo notice does not stay.
					lbDemo.Text = "";
                }


				if( l.Expires )
				{
					// The expiry date is formatted in the current culture's short date format.
					lbExpiration.Text = l.Expiration.ToShortDateString();
				}
				else
				{
					// Shown when the licence has no expiry.
					lbExpiration.Text = TalroVel.MiForms.Client.Resources.Messages.Get("Never_Expires");
				}
			}
			else
			{
				// Every other licence label is blanked.
				lbLicensee.Text = TalroVel.MiForms.Client.Resources.Messages.Get("No_Valid_Liecnse");
				lbNumSeats.Text = "";
				lbDemo.Text = "";
				lbExpiration.Text = "";
			}

            
		} // SetupAboutPane

		private void btnCopy_Click(object sender, System.EventArgs e)
		{
			License l = new License();

			if( (l.GetLicenseFromPath(_LicenseDir,String.Empty,String.Empty)) != true )
				l.GetLicenseFromRegistry();

			string tmp;
			tmp = l.Signature;
			tmp = System.Text.RegularExpressions.Regex.Replace(tmp,"(....)","$1-");
			tmp = System.Text.RegularExpressions.Regex.Replace(tmp,"-$","");

			string output="";
		
			// The same level switch as the About pane; a level not listed leaves the version line
			// out.
			switch(Globals.LicenseLevel)
			{
				case LicenseLevel.Basic:
					output += TalroVel.MiForms.Client.Resources.Branding.Get("Product_Name") + " " + TalroVel.MiForms.Client.Resources.Branding.Get("Agent_Name") + " Version: " + Application.ProductVersion.ToString() + " - " + TalroVel.MiForms.Client.Resources.Messages.Get("Basic") + "\r\n";
					break;
				case LicenseLevel.Department:
					output += TalroVel.MiForms.Client.Resources.Branding.Get("Product_Name") + " " + TalroVel.MiForms.Client.Resources.Branding.Get("Agent_Name") + " Version: " + Application.ProductVersion.ToString() + " - " + TalroVel.MiForms.Client.Resources.Messages.Get("Department") + "\r\n";
					break;
				case LicenseLevel.Enterprise:
					output += TalroVel.MiForms.Client.Resources.Branding.Get("Product_Name") + " " + TalroVel.MiForms.Client.Resources.Branding.Get("Agent_Name") + " Version: " + Application.ProductVersion.ToString() + " - " + TalroVel.MiForms.Client.Resources.Messages.Get("Enterprise") + "\r\n";
					break;
				case LicenseLevel.Professional:
					output += TalroVel.MiForms.Client.Resources.Branding.Get("Product_Name") + " " + TalroVel.MiForms.Client.Resources.Branding.Get("Agent_Name") + " Version: " + Application.ProductVersion.ToString() + " - " + TalroVel.MiForms.Client.Resources.Messages.Get("Professional") + "\r\n";
					break;
			}

			// The labels are padded so the values line up in a fixed-width font.
			output += "OS Version:       " + Environment.OSVersion.ToString() + "\r\n";
			output += "CLR Version:      " + Environment.Version.ToString() + "\r\n";
			// License, licensee, seats and expiry are copied from the About labels, so they
			// reflect the last SetupAboutPane run.
			output += "License:          " + lbLicense.Text + "\r\n";
			output += "Licensee:         " + lbLicensee.Text + "\r\n";
			output += "Number of Seats:  " + lbNumSeats.Text + "\r\n";
			output += "Expires:          " + lbExpiration.Text + "\r\n";
			// Demo is read from the licence loaded here, not from the About labels.
			output += "Demo:             " + l.Demo.ToString() + "\r\n";

			// The text is wrapped in a data object before it goes on the clipboard.
			DataObject objData = new DataObject();
			// SetData with a string stores it as text.
			objData.SetData(output);
			// true keeps the text on the clipboard after the agent exits.
			Clipboard.SetDataObject(objData,true);
		} // btnCopy_Click

		private void SetupClientUpdatesPane()
		{
			// UpdateVersion is written when a ClientUpdate notification arrives and cleared when
			// the install starts. Empty means there is nothing to offer.
			if( !string.IsNullOrEmpty( _AgentSettings.Get ("UpdateVersion") ) )
			{
				// The first argument is the running product version, the second the offered
				// version.
				lblClientUpdate.Text = String.Format( TalroVel.MiForms.Client.Resources.Messages.Get("Client_Update_Available"), Application.ProductVersion.ToString(), _AgentSettings.Get ("UpdateVersion"));
				// The button is enabled only while an offer is stored.
				btnInstallUpdate.Enabled = true;
			}
			else
			{
				// Shown when no update is stored.
				lblClientUpdate.Text = TalroVel.MiForms.Client.Resources.Messages.Get("No_Client_Update_Available");
				// The button stays disabled with nothing to install.
				btnInstallUpdate.Enabled = false;
			}
		}

		private void btnInstallUpdate_Click(object sender, System.EventArgs e)
		{
			// The update is refused while any process matches the client file name.
			if( ClientRunning() )
			{
				// Only an alert is shown; nothing is stopped.
				MsgBox.ShowAlert( TalroVel.MiForms.Client.Resources.Messages.Get("Client_Running"), String.Format( TalroVel.MiForms.Client.Resources.Messages.Get("Client_Running_Exit"), TalroVel.MiForms.Client.Resources.Branding.Get("Product_Name") ));
				return;
			}

			// Kill the worker and notification threads
			_Worker.Stop();
			// The notification queue and its thread are stopped next.
			_Notifications.Stop();

			// If we lose power here, don't do this again
			_AgentSettings.Set ( "UpdateVersion", "" );

			// Just select the temp directory, since we'll be removing Client.exe
			string updater = Path.Combine( _BaseDir, "ClientUpdate.exe" );
			// Started from the base directory, not the agent's folder.
			Process.Start( updater );
			// Application.Exit closes the form without the hide-to-tray cancel.
			Application.Exit();

		}

		/// <summary>
		/// Opens the window on the Client Updates tab. It is called through Invoke because the
		/// click event may arrive off the UI thread.
		/// </summary>
		private void ShowClientInstall()
		{
			// Restores the window from minimized or hidden.
			WindowState = FormWindowState.Normal;
			Visible = true;
			ShowInTaskbar = true;
			// Refreshes the About details as the other show paths do.
			SetupAboutPane();

			// Don't put the TopMost thing in Debug mode, makes it hard to debug the GUI
			if( !Debugger.IsAttached )
				this.TopMost=true;

			// All buttons are cleared before Client Updates is checked.
			UncheckButtons();
			// The pane is filled before the tab is selected.
			SetupClientUpdatesPane();
			tcPanels.SelectedTab = tpClientUpdates;
			// The Client Updates button ends up as the only one checked.
			tsbClientUpdates.Checked = true;
		}

		private void _Notifications_ClientUpdateNotification_Clicked(object sender, System.EventArgs e)
		{
			// A new delegate is built for each click.
			ShowClientInstall_FromEvent = new ShowClientInstallDelegate(ShowClientInstall);
			// Invoke waits until the Client Updates tab is showing.
			this.Invoke (ShowClientInstall_FromEvent);
			// Cleared so the field holds a delegate only during the call.
			ShowClientInstall_FromEvent = null;
		}


		/// <summary>
		/// Checks each incoming window message for the registered close message.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// The registered close message stops both threads and ends the process without the
			// confirmation that the tray menu asks for.
			if( m.Msg == _CloseMsg )
			{
				// The same shutdown order as the tray Stop item.
				_Worker.Stop();
				_Notifications.Stop();
				notifyIcon.Visible = false;  // must be invisible, or it won't go away
				Environment.Exit(0);
			}

			// Every other message goes on to the normal form handling.
			base.WndProc(ref m);
		}

		#endregion ----- Private Methods -----

        #region Windows Form Designer generated code

		/// <summary>
		/// The components container owns the tray icon and its menu, so disposing it removes them.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // Only managed resources are released here.
            if( disposing )
            {
                if (components != null)
                {
                    // Disposes the tray icon and the context menu.
                    components.Dispose();
                }
            }

            // The form's own resources are released by the base class.
            base.Dispose( disposing );
        }

		/// <summary>
		/// Builds and lays out every control and wires the event handlers used above. It is called
		/// once, from the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAgent));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle17 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle23 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle24 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle27 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle28 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle13 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle14 = new System.Windows.Forms.DataGridViewCellStyle();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.cmNotifyIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmNotifyShow = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.cmNotifyExit = new System.Windows.Forms.ToolStripMenuItem();
			this.tsIcons = new System.Windows.Forms.ToolStrip();
			this.tsbServer = new System.Windows.Forms.ToolStripButton();
			this.tsbNotifications = new System.Windows.Forms.ToolStripButton();
			this.tsbLogs = new System.Windows.Forms.ToolStripButton();
			this.tsbOutbox = new System.Windows.Forms.ToolStripButton();
			this.tsbUsers = new System.Windows.Forms.ToolStripButton();
			this.tsbClientUpdates = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbAbout = new System.Windows.Forms.ToolStripButton();
			this.tcPanels = new System.Windows.Forms.TabControl();
			this.tpServerConfiguration = new System.Windows.Forms.TabPage();
			this.lblConnectionInfo = new System.Windows.Forms.Label();
			this.btnTestConnection = new System.Windows.Forms.Button();
			this.groupBox8 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.ieRetry = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.lblSeconds = new System.Windows.Forms.Label();
			this.ieTimeout = new System.Windows.Forms.TextBox();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.ieProxyPort = new System.Windows.Forms.TextBox();
			this.lblProxyPort = new System.Windows.Forms.Label();
			this.ieProxyServer = new System.Windows.Forms.TextBox();
			this.lblProxyServer = new System.Windows.Forms.Label();
			this.cbDefaultProxy = new System.Windows.Forms.CheckBox();
			this.tbProxyPassword = new System.Windows.Forms.TextBox();
			this.lblProxyPassword = new System.Windows.Forms.Label();
			this.ieProxyUsername = new System.Windows.Forms.TextBox();
			this.lblProxyUsername = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.iePath = new System.Windows.Forms.TextBox();
			this.ieServerHostname = new System.Windows.Forms.TextBox();
			this.ieCustomerID = new System.Windows.Forms.TextBox();
			this.ieSecurePort = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.lblSecurePort = new System.Windows.Forms.Label();
			this.iePort = new System.Windows.Forms.TextBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.cbSecureCxn = new System.Windows.Forms.CheckBox();
			this.lblCustomerID = new System.Windows.Forms.Label();
			this.lblHostname = new System.Windows.Forms.Label();
			this.tpNotifications = new System.Windows.Forms.TabPage();
			this.groupBox7 = new System.Windows.Forms.GroupBox();
			this.cbGroupQueueDownload = new System.Windows.Forms.CheckBox();
			this.cbMyQueueDownload = new System.Windows.Forms.CheckBox();
			this.cbGroupQueueNotifications = new System.Windows.Forms.CheckBox();
			this.cbMyQueueNotifications = new System.Windows.Forms.CheckBox();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.cbSendSessions = new System.Windows.Forms.CheckBox();
			this.ieFailedSessionTimeNotifications = new System.Windows.Forms.TextBox();
			this.cbFailedSessionTimeNotification = new System.Windows.Forms.CheckBox();
			this.ieFailedSessionNumberNotifications = new System.Windows.Forms.TextBox();
			this.cbFailedSessionNumberNotifications = new System.Windows.Forms.CheckBox();
			this.cbNotificationIndividualSession = new System.Windows.Forms.CheckBox();
			this.cbEmptyOutboxNotifications = new System.Windows.Forms.CheckBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.cbRemovedFormTemplateNotifications = new System.Windows.Forms.CheckBox();
			this.cbCheckTemplates = new System.Windows.Forms.CheckBox();
			this.cbRevisedFormTemplateNotifications = new System.Windows.Forms.CheckBox();
			this.cbNewFormTemplateNotification = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.cbCheckClientLicense = new System.Windows.Forms.CheckBox();
			this.cbLicenseUpdateNotifications = new System.Windows.Forms.CheckBox();
			this.cbClientUpdateNotifications = new System.Windows.Forms.CheckBox();
			this.tpLogs = new System.Windows.Forms.TabPage();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.cbLogLevel = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.gvLogs = new System.Windows.Forms.DataGridView();
			this.clLogs_Date = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.clLogs_Event = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.clLogs_Priority = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.clLogs_Success = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.clLogs_Message = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.cbMiFormsUser_Logs = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tpOutbox = new System.Windows.Forms.TabPage();
			this.gvOutbox = new System.Windows.Forms.DataGridView();
			this.clOutbox_Status = new System.Windows.Forms.DataGridViewImageColumn();
			this.clOutbox_Descriptor = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.clOutbox_FormName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.clOutbox_InitialDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.clOutbox_NumAttempts = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.clOutbox_LastUpload = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.cbMiFormsUser_Outbox = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.tpUsers = new System.Windows.Forms.TabPage();
			this.gvUsers = new System.Windows.Forms.DataGridView();
			this.clUsers_Name = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.clUsers_ChangePassword = new System.Windows.Forms.DataGridViewButtonColumn();
			this.tpAbout = new System.Windows.Forms.TabPage();
			this.pbLogo = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lbExpiration = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.lbCLR = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.lbOS = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.lbLicense = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.lbCopyright = new System.Windows.Forms.Label();
			this.lbDemo = new System.Windows.Forms.Label();
			this.lbNumSeats = new System.Windows.Forms.Label();
			this.lbLicensee = new System.Windows.Forms.Label();
			this.lbVersion = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.btnCopy = new System.Windows.Forms.Button();
			this.tpClientUpdates = new System.Windows.Forms.TabPage();
			this.btnInstallUpdate = new System.Windows.Forms.Button();
			this.lblClientUpdate = new System.Windows.Forms.Label();
			this.cmNotifyIcon.SuspendLayout();
			this.tsIcons.SuspendLayout();
			this.tcPanels.SuspendLayout();
			this.tpServerConfiguration.SuspendLayout();
			this.groupBox8.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tpNotifications.SuspendLayout();
			this.groupBox7.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.tpLogs.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gvLogs)).BeginInit();
			this.tpOutbox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gvOutbox)).BeginInit();
			this.tpUsers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gvUsers)).BeginInit();
			this.tpAbout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
			this.panel1.SuspendLayout();
			this.tpClientUpdates.SuspendLayout();
			this.SuspendLayout();
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenuStrip = this.cmNotifyIcon;
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
			this.notifyIcon.Text = "Mi-Forms Agent";
			this.notifyIcon.Visible = true;
			this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseClick);
			// 
			// cmNotifyIcon
			// 
			this.cmNotifyIcon.DropShadowEnabled = false;
			this.cmNotifyIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmNotifyShow,
            this.toolStripSeparator1,
            this.cmNotifyExit});
			this.cmNotifyIcon.Name = "cmNotifyIcon";
			this.cmNotifyIcon.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.cmNotifyIcon.Size = new System.Drawing.Size(101, 54);
			this.cmNotifyIcon.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cmNotifyIcon_ItemClicked);
			// 
			// cmNotifyShow
			// 
			this.cmNotifyShow.Name = "cmNotifyShow";
			this.cmNotifyShow.Size = new System.Drawing.Size(100, 22);
			this.cmNotifyShow.Text = "Show";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(97, 6);
			// 
			// cmNotifyExit
			// 
			this.cmNotifyExit.Name = "cmNotifyExit";
			this.cmNotifyExit.Size = new System.Drawing.Size(100, 22);
			this.cmNotifyExit.Text = "Stop";
			// 
			// tsIcons
			// 
			this.tsIcons.Dock = System.Windows.Forms.DockStyle.Left;
			this.tsIcons.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsIcons.ImageScalingSize = new System.Drawing.Size(32, 32);
			this.tsIcons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbServer,
            this.tsbNotifications,
            this.tsbLogs,
            this.tsbOutbox,
            this.tsbUsers,
            this.tsbClientUpdates,
            this.toolStripSeparator2,
            this.tsbAbout});
			this.tsIcons.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
			this.tsIcons.Location = new System.Drawing.Point(0, 0);
			this.tsIcons.Name = "tsIcons";
			this.tsIcons.Size = new System.Drawing.Size(144, 523);
			this.tsIcons.TabIndex = 1;
			this.tsIcons.Text = "toolStrip1";
			// 
			// tsbServer
			// 
			this.tsbServer.Image = ((System.Drawing.Image)(resources.GetObject("tsbServer.Image")));
			this.tsbServer.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tsbServer.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbServer.Name = "tsbServer";
			this.tsbServer.Size = new System.Drawing.Size(141, 36);
			this.tsbServer.Text = "Server Configuration";
			this.tsbServer.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
			this.tsbServer.ToolTipText = "Configure the connection between the agent and the server";
			this.tsbServer.Click += new System.EventHandler(this.tsbServer_Click);
			// 
			// tsbNotifications
			// 
			this.tsbNotifications.Image = ((System.Drawing.Image)(resources.GetObject("tsbNotifications.Image")));
			this.tsbNotifications.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tsbNotifications.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbNotifications.Name = "tsbNotifications";
			this.tsbNotifications.Size = new System.Drawing.Size(141, 36);
			this.tsbNotifications.Text = "Notifications";
			this.tsbNotifications.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
			this.tsbNotifications.ToolTipText = "Configure the connection between the agent and the server";
			this.tsbNotifications.Click += new System.EventHandler(this.tsbNotifications_Click);
			// 
			// tsbLogs
			// 
			this.tsbLogs.Image = ((System.Drawing.Image)(resources.GetObject("tsbLogs.Image")));
			this.tsbLogs.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tsbLogs.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbLogs.Name = "tsbLogs";
			this.tsbLogs.Size = new System.Drawing.Size(141, 36);
			this.tsbLogs.Text = "Logs";
			this.tsbLogs.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
			this.tsbLogs.ToolTipText = "Configure the connection between the agent and the server";
			this.tsbLogs.Click += new System.EventHandler(this.tsbLogs_Click);
			// 
			// tsbOutbox
			// 
			this.tsbOutbox.Image = ((System.Drawing.Image)(resources.GetObject("tsbOutbox.Image")));
			this.tsbOutbox.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tsbOutbox.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbOutbox.Name = "tsbOutbox";
			this.tsbOutbox.Size = new System.Drawing.Size(141, 36);
			this.tsbOutbox.Text = "Outbox";
			this.tsbOutbox.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
			this.tsbOutbox.ToolTipText = "Configure the connection between the agent and the server";
			this.tsbOutbox.Click += new System.EventHandler(this.tsbOutbox_Click);
			// 
			// tsbUsers
			// 
			this.tsbUsers.Image = ((System.Drawing.Image)(resources.GetObject("tsbUsers.Image")));
			this.tsbUsers.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tsbUsers.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbUsers.Name = "tsbUsers";
			this.tsbUsers.Size = new System.Drawing.Size(141, 36);
			this.tsbUsers.Text = "Users";
			this.tsbUsers.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
			this.tsbUsers.ToolTipText = "View users on the system and change passwords";
			this.tsbUsers.Click += new System.EventHandler(this.tsbUsers_Click);
			// 
			// tsbClientUpdates
			// 
			this.tsbClientUpdates.Image = ((System.Drawing.Image)(resources.GetObject("tsbClientUpdates.Image")));
			this.tsbClientUpdates.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tsbClientUpdates.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbClientUpdates.Name = "tsbClientUpdates";
			this.tsbClientUpdates.Size = new System.Drawing.Size(141, 36);
			this.tsbClientUpdates.Text = "Client Updates";
			this.tsbClientUpdates.Click += new System.EventHandler(this.tsbClientUpdates_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(141, 6);
			// 
			// tsbAbout
			// 
			this.tsbAbout.Image = ((System.Drawing.Image)(resources.GetObject("tsbAbout.Image")));
			this.tsbAbout.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tsbAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbAbout.Name = "tsbAbout";
			this.tsbAbout.Size = new System.Drawing.Size(141, 36);
			this.tsbAbout.Text = "About";
			this.tsbAbout.Click += new System.EventHandler(this.tsbAbout_Click);
			// 
			// tcPanels
			// 
			this.tcPanels.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tcPanels.Controls.Add(this.tpServerConfiguration);
			this.tcPanels.Controls.Add(this.tpNotifications);
			this.tcPanels.Controls.Add(this.tpLogs);
			this.tcPanels.Controls.Add(this.tpOutbox);
			this.tcPanels.Controls.Add(this.tpUsers);
			this.tcPanels.Controls.Add(this.tpAbout);
			this.tcPanels.Controls.Add(this.tpClientUpdates);
			this.tcPanels.Location = new System.Drawing.Point(147, -22);
			this.tcPanels.Multiline = true;
			this.tcPanels.Name = "tcPanels";
			this.tcPanels.SelectedIndex = 0;
			this.tcPanels.Size = new System.Drawing.Size(647, 545);
			this.tcPanels.TabIndex = 2;
			// 
			// tpServerConfiguration
			// 
			this.tpServerConfiguration.Controls.Add(this.lblConnectionInfo);
			this.tpServerConfiguration.Controls.Add(this.btnTestConnection);
			this.tpServerConfiguration.Controls.Add(this.groupBox8);
			this.tpServerConfiguration.Controls.Add(this.groupBox3);
			this.tpServerConfiguration.Controls.Add(this.groupBox2);
			this.tpServerConfiguration.Controls.Add(this.groupBox1);
			this.tpServerConfiguration.ImageIndex = 0;
			this.tpServerConfiguration.Location = new System.Drawing.Point(4, 22);
			this.tpServerConfiguration.Name = "tpServerConfiguration";
			this.tpServerConfiguration.Padding = new System.Windows.Forms.Padding(3);
			this.tpServerConfiguration.Size = new System.Drawing.Size(639, 519);
			this.tpServerConfiguration.TabIndex = 0;
			this.tpServerConfiguration.Text = "Server Configuration";
			this.tpServerConfiguration.UseVisualStyleBackColor = true;
			// 
			// lblConnectionInfo
			// 
			this.lblConnectionInfo.Location = new System.Drawing.Point(111, 443);
			this.lblConnectionInfo.Name = "lblConnectionInfo";
			this.lblConnectionInfo.Size = new System.Drawing.Size(330, 35);
			this.lblConnectionInfo.TabIndex = 28;
			// 
			// btnTestConnection
			// 
			this.btnTestConnection.Location = new System.Drawing.Point(7, 443);
			this.btnTestConnection.Name = "btnTestConnection";
			this.btnTestConnection.Size = new System.Drawing.Size(98, 23);
			this.btnTestConnection.TabIndex = 27;
			this.btnTestConnection.Text = "Test Connection";
			this.btnTestConnection.UseVisualStyleBackColor = true;
			this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
			// 
			// groupBox8
			// 
			this.groupBox8.Controls.Add(this.label3);
			this.groupBox8.Controls.Add(this.ieRetry);
			this.groupBox8.Controls.Add(this.label5);
			this.groupBox8.Location = new System.Drawing.Point(6, 372);
			this.groupBox8.Name = "groupBox8";
			this.groupBox8.Size = new System.Drawing.Size(435, 58);
			this.groupBox8.TabIndex = 21;
			this.groupBox8.TabStop = false;
			this.groupBox8.Text = "Connection Settings";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(162, 26);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(47, 13);
			this.label3.TabIndex = 26;
			this.label3.Text = "seconds";
			// 
			// ieRetry
			// 
			this.ieRetry.Location = new System.Drawing.Point(108, 23);
			this.ieRetry.Multiline = false;
			this.ieRetry.Name = "ieRetry";
			this.ieRetry.Size = new System.Drawing.Size(48, 24);
			this.ieRetry.TabIndex = 16;
			this.ieRetry.Text = "";
			this.ieRetry.TextChanged += new System.EventHandler(this.ieRetry_TextChanged);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(23, 23);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(76, 13);
			this.label5.TabIndex = 11;
			this.label5.Text = "Connect every";
			this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.lblSeconds);
			this.groupBox3.Controls.Add(this.ieTimeout);
			this.groupBox3.Controls.Add(this.lblTimeout);
			this.groupBox3.Location = new System.Drawing.Point(6, 317);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(435, 49);
			this.groupBox3.TabIndex = 22;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Advanced Settings";
			// 
			// lblSeconds
			// 
			this.lblSeconds.Location = new System.Drawing.Point(162, 22);
			this.lblSeconds.Name = "lblSeconds";
			this.lblSeconds.Size = new System.Drawing.Size(56, 21);
			this.lblSeconds.TabIndex = 25;
			this.lblSeconds.Text = "seconds";
			// 
			// ieTimeout
			// 
			this.ieTimeout.Location = new System.Drawing.Point(108, 19);
			this.ieTimeout.Multiline = false;
			this.ieTimeout.Name = "ieTimeout";
			this.ieTimeout.Size = new System.Drawing.Size(48, 24);
			this.ieTimeout.TabIndex = 23;
			this.ieTimeout.Text = "";
			this.ieTimeout.TextChanged += new System.EventHandler(this.ieTimeout_TextChanged);
			// 
			// lblTimeout
			// 
			this.lblTimeout.Location = new System.Drawing.Point(46, 19);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.Size = new System.Drawing.Size(56, 23);
			this.lblTimeout.TabIndex = 24;
			this.lblTimeout.Text = "Timeout";
			this.lblTimeout.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.ieProxyPort);
			this.groupBox2.Controls.Add(this.lblProxyPort);
			this.groupBox2.Controls.Add(this.ieProxyServer);
			this.groupBox2.Controls.Add(this.lblProxyServer);
			this.groupBox2.Controls.Add(this.cbDefaultProxy);
			this.groupBox2.Controls.Add(this.tbProxyPassword);
			this.groupBox2.Controls.Add(this.lblProxyPassword);
			this.groupBox2.Controls.Add(this.ieProxyUsername);
			this.groupBox2.Controls.Add(this.lblProxyUsername);
			this.groupBox2.Location = new System.Drawing.Point(6, 152);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(435, 159);
			this.groupBox2.TabIndex = 21;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Proxy Settings";
			// 
			// ieProxyPort
			// 
			this.ieProxyPort.Location = new System.Drawing.Point(108, 70);
			this.ieProxyPort.Multiline = false;
			this.ieProxyPort.Name = "ieProxyPort";
			this.ieProxyPort.Size = new System.Drawing.Size(71, 24);
			this.ieProxyPort.TabIndex = 12;
			this.ieProxyPort.Text = "";
			this.ieProxyPort.TextChanged += new System.EventHandler(this.ieProxyPort_TextChanged);
			// 
			// lblProxyPort
			// 
			this.lblProxyPort.Location = new System.Drawing.Point(46, 70);
			this.lblProxyPort.Name = "lblProxyPort";
			this.lblProxyPort.Size = new System.Drawing.Size(56, 23);
			this.lblProxyPort.TabIndex = 17;
			this.lblProxyPort.Text = "Port";
			this.lblProxyPort.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ieProxyServer
			// 
			this.ieProxyServer.Location = new System.Drawing.Point(108, 40);
			this.ieProxyServer.Multiline = false;
			this.ieProxyServer.Name = "ieProxyServer";
			this.ieProxyServer.Size = new System.Drawing.Size(314, 24);
			this.ieProxyServer.TabIndex = 10;
			this.ieProxyServer.Text = "";
			this.ieProxyServer.TextChanged += new System.EventHandler(this.ieProxyServer_TextChanged);
			// 
			// lblProxyServer
			// 
			this.lblProxyServer.Location = new System.Drawing.Point(46, 40);
			this.lblProxyServer.Name = "lblProxyServer";
			this.lblProxyServer.Size = new System.Drawing.Size(56, 23);
			this.lblProxyServer.TabIndex = 16;
			this.lblProxyServer.Text = "Server";
			this.lblProxyServer.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbDefaultProxy
			// 
			this.cbDefaultProxy.AutoSize = true;
			this.cbDefaultProxy.Location = new System.Drawing.Point(27, 19);
			this.cbDefaultProxy.Name = "cbDefaultProxy";
			this.cbDefaultProxy.Size = new System.Drawing.Size(152, 17);
			this.cbDefaultProxy.TabIndex = 9;
			this.cbDefaultProxy.Text = "Use Default Proxy Settings";
			this.cbDefaultProxy.UseVisualStyleBackColor = true;
			this.cbDefaultProxy.CheckedChanged += new System.EventHandler(this.cbDefaultProxy_CheckedChanged);
			// 
			// tbProxyPassword
			// 
			this.tbProxyPassword.Location = new System.Drawing.Point(108, 130);
			this.tbProxyPassword.Name = "tbProxyPassword";
			this.tbProxyPassword.PasswordChar = '*';
			this.tbProxyPassword.Size = new System.Drawing.Size(160, 20);
			this.tbProxyPassword.TabIndex = 15;
			this.tbProxyPassword.TextChanged += new System.EventHandler(this.tbProxyPassword_TextChanged);
			// 
			// lblProxyPassword
			// 
			this.lblProxyPassword.Location = new System.Drawing.Point(46, 130);
			this.lblProxyPassword.Name = "lblProxyPassword";
			this.lblProxyPassword.Size = new System.Drawing.Size(56, 23);
			this.lblProxyPassword.TabIndex = 13;
			this.lblProxyPassword.Text = "Password";
			this.lblProxyPassword.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ieProxyUsername
			// 
			this.ieProxyUsername.Location = new System.Drawing.Point(108, 100);
			this.ieProxyUsername.Multiline = false;
			this.ieProxyUsername.Name = "ieProxyUsername";
			this.ieProxyUsername.Size = new System.Drawing.Size(160, 24);
			this.ieProxyUsername.TabIndex = 14;
			this.ieProxyUsername.Text = "";
			this.ieProxyUsername.TextChanged += new System.EventHandler(this.ieProxyUsername_TextChanged);
			// 
			// lblProxyUsername
			// 
			this.lblProxyUsername.Location = new System.Drawing.Point(46, 100);
			this.lblProxyUsername.Name = "lblProxyUsername";
			this.lblProxyUsername.Size = new System.Drawing.Size(56, 23);
			this.lblProxyUsername.TabIndex = 11;
			this.lblProxyUsername.Text = "Username";
			this.lblProxyUsername.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.iePath);
			this.groupBox1.Controls.Add(this.ieServerHostname);
			this.groupBox1.Controls.Add(this.ieCustomerID);
			this.groupBox1.Controls.Add(this.ieSecurePort);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.lblSecurePort);
			this.groupBox1.Controls.Add(this.iePort);
			this.groupBox1.Controls.Add(this.lblPort);
			this.groupBox1.Controls.Add(this.cbSecureCxn);
			this.groupBox1.Controls.Add(this.lblCustomerID);
			this.groupBox1.Controls.Add(this.lblHostname);
			this.groupBox1.Location = new System.Drawing.Point(6, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(435, 140);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Server Settings";
			// 
			// iePath
			// 
			this.iePath.Location = new System.Drawing.Point(108, 49);
			this.iePath.Multiline = false;
			this.iePath.Name = "iePath";
			this.iePath.Size = new System.Drawing.Size(305, 24);
			this.iePath.TabIndex = 13;
			this.iePath.Text = "";
			this.iePath.TextChanged += new System.EventHandler(this.iePath_TextChanged);
			// 
			// ieServerHostname
			// 
			this.ieServerHostname.Location = new System.Drawing.Point(108, 19);
			this.ieServerHostname.Multiline = false;
			this.ieServerHostname.Name = "ieServerHostname";
			this.ieServerHostname.Size = new System.Drawing.Size(305, 24);
			this.ieServerHostname.TabIndex = 12;
			this.ieServerHostname.Text = "";
			this.ieServerHostname.TextChanged += new System.EventHandler(this.ieServerHostname_TextChanged);
			// 
			// ieCustomerID
			// 
			this.ieCustomerID.Location = new System.Drawing.Point(108, 79);
			this.ieCustomerID.Multiline = false;
			this.ieCustomerID.Name = "ieCustomerID";
			this.ieCustomerID.Size = new System.Drawing.Size(305, 24);
			this.ieCustomerID.TabIndex = 14;
			this.ieCustomerID.Text = "";
			this.ieCustomerID.TextChanged += new System.EventHandler(this.ieCustomerID_TextChanged);
			// 
			// ieSecurePort
			// 
			this.ieSecurePort.Enabled = false;
			this.ieSecurePort.Location = new System.Drawing.Point(373, 109);
			this.ieSecurePort.Multiline = false;
			this.ieSecurePort.Name = "ieSecurePort";
			this.ieSecurePort.Size = new System.Drawing.Size(40, 24);
			this.ieSecurePort.TabIndex = 19;
			this.ieSecurePort.Text = "";
			this.ieSecurePort.TextChanged += new System.EventHandler(this.ieSecurePort_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(42, 49);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(60, 24);
			this.label1.TabIndex = 20;
			this.label1.Text = "URL Prefix";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblSecurePort
			// 
			this.lblSecurePort.Location = new System.Drawing.Point(297, 109);
			this.lblSecurePort.Name = "lblSecurePort";
			this.lblSecurePort.Size = new System.Drawing.Size(71, 21);
			this.lblSecurePort.TabIndex = 15;
			this.lblSecurePort.Text = "Secure port";
			this.lblSecurePort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// iePort
			// 
			this.iePort.Location = new System.Drawing.Point(108, 109);
			this.iePort.Multiline = false;
			this.iePort.Name = "iePort";
			this.iePort.Size = new System.Drawing.Size(40, 24);
			this.iePort.TabIndex = 16;
			this.iePort.Text = "";
			this.iePort.TextChanged += new System.EventHandler(this.iePort_TextChanged);
			// 
			// lblPort
			// 
			this.lblPort.Location = new System.Drawing.Point(70, 109);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(32, 16);
			this.lblPort.TabIndex = 11;
			this.lblPort.Text = "Port";
			this.lblPort.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbSecureCxn
			// 
			this.cbSecureCxn.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbSecureCxn.Location = new System.Drawing.Point(152, 109);
			this.cbSecureCxn.Name = "cbSecureCxn";
			this.cbSecureCxn.Size = new System.Drawing.Size(139, 24);
			this.cbSecureCxn.TabIndex = 18;
			this.cbSecureCxn.Text = "Secure Connection";
			this.cbSecureCxn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbSecureCxn.CheckedChanged += new System.EventHandler(this.cbSecureCxn_CheckedChanged);
			// 
			// lblCustomerID
			// 
			this.lblCustomerID.Location = new System.Drawing.Point(4, 79);
			this.lblCustomerID.Name = "lblCustomerID";
			this.lblCustomerID.Size = new System.Drawing.Size(98, 24);
			this.lblCustomerID.TabIndex = 17;
			this.lblCustomerID.Text = "Customer Name";
			this.lblCustomerID.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblHostname
			// 
			this.lblHostname.Location = new System.Drawing.Point(46, 19);
			this.lblHostname.Name = "lblHostname";
			this.lblHostname.Size = new System.Drawing.Size(56, 16);
			this.lblHostname.TabIndex = 10;
			this.lblHostname.Text = "Hostname";
			this.lblHostname.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tpNotifications
			// 
			this.tpNotifications.Controls.Add(this.groupBox7);
			this.tpNotifications.Controls.Add(this.groupBox6);
			this.tpNotifications.Controls.Add(this.groupBox5);
			this.tpNotifications.Controls.Add(this.groupBox4);
			this.tpNotifications.Location = new System.Drawing.Point(4, 22);
			this.tpNotifications.Name = "tpNotifications";
			this.tpNotifications.Size = new System.Drawing.Size(639, 519);
			this.tpNotifications.TabIndex = 2;
			this.tpNotifications.Text = "Notifications";
			this.tpNotifications.UseVisualStyleBackColor = true;
			// 
			// groupBox7
			// 
			this.groupBox7.Controls.Add(this.cbGroupQueueDownload);
			this.groupBox7.Controls.Add(this.cbMyQueueDownload);
			this.groupBox7.Controls.Add(this.cbGroupQueueNotifications);
			this.groupBox7.Controls.Add(this.cbMyQueueNotifications);
			this.groupBox7.Location = new System.Drawing.Point(6, 377);
			this.groupBox7.Name = "groupBox7";
			this.groupBox7.Size = new System.Drawing.Size(426, 126);
			this.groupBox7.TabIndex = 18;
			this.groupBox7.TabStop = false;
			this.groupBox7.Text = "Inbox Notifications";
			// 
			// cbGroupQueueDownload
			// 
			this.cbGroupQueueDownload.AutoSize = true;
			this.cbGroupQueueDownload.Location = new System.Drawing.Point(30, 90);
			this.cbGroupQueueDownload.Name = "cbGroupQueueDownload";
			this.cbGroupQueueDownload.Size = new System.Drawing.Size(175, 17);
			this.cbGroupQueueDownload.TabIndex = 3;
			this.cbGroupQueueDownload.Text = "Automatically download session";
			this.cbGroupQueueDownload.UseVisualStyleBackColor = true;
			this.cbGroupQueueDownload.CheckedChanged += new System.EventHandler(this.cbGroupQueueDownload_CheckedChanged);
			// 
			// cbMyQueueDownload
			// 
			this.cbMyQueueDownload.AutoSize = true;
			this.cbMyQueueDownload.Location = new System.Drawing.Point(31, 42);
			this.cbMyQueueDownload.Name = "cbMyQueueDownload";
			this.cbMyQueueDownload.Size = new System.Drawing.Size(175, 17);
			this.cbMyQueueDownload.TabIndex = 2;
			this.cbMyQueueDownload.Text = "Automatically download session";
			this.cbMyQueueDownload.UseVisualStyleBackColor = true;
			this.cbMyQueueDownload.CheckedChanged += new System.EventHandler(this.cbMyQueueDownload_CheckedChanged);
			// 
			// cbGroupQueueNotifications
			// 
			this.cbGroupQueueNotifications.AutoSize = true;
			this.cbGroupQueueNotifications.Location = new System.Drawing.Point(6, 67);
			this.cbGroupQueueNotifications.Name = "cbGroupQueueNotifications";
			this.cbGroupQueueNotifications.Size = new System.Drawing.Size(405, 17);
			this.cbGroupQueueNotifications.TabIndex = 1;
			this.cbGroupQueueNotifications.Text = "Notification when a session is placed in a group of which I am a member\'s queue";
			this.cbGroupQueueNotifications.UseVisualStyleBackColor = true;
			this.cbGroupQueueNotifications.CheckedChanged += new System.EventHandler(this.cbGroupQueueNotifications_CheckedChanged);
			// 
			// cbMyQueueNotifications
			// 
			this.cbMyQueueNotifications.AutoSize = true;
			this.cbMyQueueNotifications.Location = new System.Drawing.Point(6, 19);
			this.cbMyQueueNotifications.Name = "cbMyQueueNotifications";
			this.cbMyQueueNotifications.Size = new System.Drawing.Size(260, 17);
			this.cbMyQueueNotifications.TabIndex = 0;
			this.cbMyQueueNotifications.Text = "Notification when a session is placed in my queue";
			this.cbMyQueueNotifications.UseVisualStyleBackColor = true;
			this.cbMyQueueNotifications.CheckedChanged += new System.EventHandler(this.cbMyQueueNotifications_CheckedChanged);
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this.cbSendSessions);
			this.groupBox6.Controls.Add(this.ieFailedSessionTimeNotifications);
			this.groupBox6.Controls.Add(this.cbFailedSessionTimeNotification);
			this.groupBox6.Controls.Add(this.ieFailedSessionNumberNotifications);
			this.groupBox6.Controls.Add(this.cbFailedSessionNumberNotifications);
			this.groupBox6.Controls.Add(this.cbNotificationIndividualSession);
			this.groupBox6.Controls.Add(this.cbEmptyOutboxNotifications);
			this.groupBox6.Location = new System.Drawing.Point(6, 224);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(426, 147);
			this.groupBox6.TabIndex = 3;
			this.groupBox6.TabStop = false;
			this.groupBox6.Text = "Outbox Notifications";
			// 
			// cbSendSessions
			// 
			this.cbSendSessions.AutoSize = true;
			this.cbSendSessions.Location = new System.Drawing.Point(6, 19);
			this.cbSendSessions.Name = "cbSendSessions";
			this.cbSendSessions.Size = new System.Drawing.Size(184, 17);
			this.cbSendSessions.TabIndex = 4;
			this.cbSendSessions.Text = "Send sessions in outbox to server";
			this.cbSendSessions.UseVisualStyleBackColor = true;
			this.cbSendSessions.CheckedChanged += new System.EventHandler(this.cbSendSessions_CheckedChanged);
			// 
			// ieFailedSessionTimeNotifications
			// 
			this.ieFailedSessionTimeNotifications.Location = new System.Drawing.Point(351, 114);
			this.ieFailedSessionTimeNotifications.Multiline = false;
			this.ieFailedSessionTimeNotifications.Name = "ieFailedSessionTimeNotifications";
			this.ieFailedSessionTimeNotifications.Size = new System.Drawing.Size(70, 24);
			this.ieFailedSessionTimeNotifications.TabIndex = 17;
			this.ieFailedSessionTimeNotifications.Text = "";
			this.ieFailedSessionTimeNotifications.TextChanged += new System.EventHandler(this.ieFailedSessionTimeNotifications_TextChanged);
			// 
			// cbFailedSessionTimeNotification
			// 
			this.cbFailedSessionTimeNotification.AutoSize = true;
			this.cbFailedSessionTimeNotification.Location = new System.Drawing.Point(31, 116);
			this.cbFailedSessionTimeNotification.Name = "cbFailedSessionTimeNotification";
			this.cbFailedSessionTimeNotification.Size = new System.Drawing.Size(323, 17);
			this.cbFailedSessionTimeNotification.TabIndex = 16;
			this.cbFailedSessionTimeNotification.Text = "Notification when a session fails to upload in this many minutes:";
			this.cbFailedSessionTimeNotification.UseVisualStyleBackColor = true;
			this.cbFailedSessionTimeNotification.CheckedChanged += new System.EventHandler(this.cbFailedSessionTimeNotification_CheckedChanged);
			// 
			// ieFailedSessionNumberNotifications
			// 
			this.ieFailedSessionNumberNotifications.Location = new System.Drawing.Point(337, 84);
			this.ieFailedSessionNumberNotifications.Multiline = false;
			this.ieFailedSessionNumberNotifications.Name = "ieFailedSessionNumberNotifications";
			this.ieFailedSessionNumberNotifications.Size = new System.Drawing.Size(70, 24);
			this.ieFailedSessionNumberNotifications.TabIndex = 15;
			this.ieFailedSessionNumberNotifications.Text = "";
			this.ieFailedSessionNumberNotifications.TextChanged += new System.EventHandler(this.ieFailedSessionNumberNotifications_TextChanged);
			// 
			// cbFailedSessionNumberNotifications
			// 
			this.cbFailedSessionNumberNotifications.AutoSize = true;
			this.cbFailedSessionNumberNotifications.Location = new System.Drawing.Point(31, 88);
			this.cbFailedSessionNumberNotifications.Name = "cbFailedSessionNumberNotifications";
			this.cbFailedSessionNumberNotifications.Size = new System.Drawing.Size(300, 17);
			this.cbFailedSessionNumberNotifications.TabIndex = 2;
			this.cbFailedSessionNumberNotifications.Text = "Notification when a session fails to upload this many times:";
			this.cbFailedSessionNumberNotifications.UseVisualStyleBackColor = true;
			this.cbFailedSessionNumberNotifications.CheckedChanged += new System.EventHandler(this.cbFailedSessionNumberNotifications_CheckedChanged);
			// 
			// cbNotificationIndividualSession
			// 
			this.cbNotificationIndividualSession.AutoSize = true;
			this.cbNotificationIndividualSession.Location = new System.Drawing.Point(31, 65);
			this.cbNotificationIndividualSession.Name = "cbNotificationIndividualSession";
			this.cbNotificationIndividualSession.Size = new System.Drawing.Size(242, 17);
			this.cbNotificationIndividualSession.TabIndex = 1;
			this.cbNotificationIndividualSession.Text = "Notification when a single session is uploaded";
			this.cbNotificationIndividualSession.UseVisualStyleBackColor = true;
			this.cbNotificationIndividualSession.CheckedChanged += new System.EventHandler(this.cbNotificationIndividualSession_CheckedChanged);
			// 
			// cbEmptyOutboxNotifications
			// 
			this.cbEmptyOutboxNotifications.AutoSize = true;
			this.cbEmptyOutboxNotifications.Location = new System.Drawing.Point(31, 42);
			this.cbEmptyOutboxNotifications.Name = "cbEmptyOutboxNotifications";
			this.cbEmptyOutboxNotifications.Size = new System.Drawing.Size(261, 17);
			this.cbEmptyOutboxNotifications.TabIndex = 0;
			this.cbEmptyOutboxNotifications.Text = "Notification when the outbox is emptied (fully sent)";
			this.cbEmptyOutboxNotifications.UseVisualStyleBackColor = true;
			this.cbEmptyOutboxNotifications.CheckedChanged += new System.EventHandler(this.cbEmptyOutboxNotifications_CheckedChanged);
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.cbRemovedFormTemplateNotifications);
			this.groupBox5.Controls.Add(this.cbCheckTemplates);
			this.groupBox5.Controls.Add(this.cbRevisedFormTemplateNotifications);
			this.groupBox5.Controls.Add(this.cbNewFormTemplateNotification);
			this.groupBox5.Location = new System.Drawing.Point(6, 104);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(426, 114);
			this.groupBox5.TabIndex = 2;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Form Template Notifications";
			// 
			// cbRemovedFormTemplateNotifications
			// 
			this.cbRemovedFormTemplateNotifications.AutoSize = true;
			this.cbRemovedFormTemplateNotifications.Location = new System.Drawing.Point(31, 88);
			this.cbRemovedFormTemplateNotifications.Name = "cbRemovedFormTemplateNotifications";
			this.cbRemovedFormTemplateNotifications.Size = new System.Drawing.Size(269, 17);
			this.cbRemovedFormTemplateNotifications.TabIndex = 4;
			this.cbRemovedFormTemplateNotifications.Text = "Notification of removed / inactivated form templates";
			this.cbRemovedFormTemplateNotifications.UseVisualStyleBackColor = true;
			this.cbRemovedFormTemplateNotifications.CheckedChanged += new System.EventHandler(this.cbRemovedFormTemplatesNotifications_CheckedChanged);
			// 
			// cbCheckTemplates
			// 
			this.cbCheckTemplates.AutoSize = true;
			this.cbCheckTemplates.Location = new System.Drawing.Point(6, 19);
			this.cbCheckTemplates.Name = "cbCheckTemplates";
			this.cbCheckTemplates.Size = new System.Drawing.Size(229, 17);
			this.cbCheckTemplates.TabIndex = 3;
			this.cbCheckTemplates.Text = "Check for new and updated form templates";
			this.cbCheckTemplates.UseVisualStyleBackColor = true;
			this.cbCheckTemplates.CheckedChanged += new System.EventHandler(this.cbCheckTemplates_CheckedChanged);
			// 
			// cbRevisedFormTemplateNotifications
			// 
			this.cbRevisedFormTemplateNotifications.AutoSize = true;
			this.cbRevisedFormTemplateNotifications.Location = new System.Drawing.Point(31, 65);
			this.cbRevisedFormTemplateNotifications.Name = "cbRevisedFormTemplateNotifications";
			this.cbRevisedFormTemplateNotifications.Size = new System.Drawing.Size(199, 17);
			this.cbRevisedFormTemplateNotifications.TabIndex = 1;
			this.cbRevisedFormTemplateNotifications.Text = "Notification of revised form templates";
			this.cbRevisedFormTemplateNotifications.UseVisualStyleBackColor = true;
			this.cbRevisedFormTemplateNotifications.CheckedChanged += new System.EventHandler(this.cbRevisedFormTemplateNotifications_CheckedChanged);
			// 
			// cbNewFormTemplateNotification
			// 
			this.cbNewFormTemplateNotification.AutoSize = true;
			this.cbNewFormTemplateNotification.Location = new System.Drawing.Point(31, 42);
			this.cbNewFormTemplateNotification.Name = "cbNewFormTemplateNotification";
			this.cbNewFormTemplateNotification.Size = new System.Drawing.Size(185, 17);
			this.cbNewFormTemplateNotification.TabIndex = 0;
			this.cbNewFormTemplateNotification.Text = "Notification of new form templates";
			this.cbNewFormTemplateNotification.UseVisualStyleBackColor = true;
			this.cbNewFormTemplateNotification.CheckedChanged += new System.EventHandler(this.cbNewFormTemplateNotification_CheckedChanged);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.cbCheckClientLicense);
			this.groupBox4.Controls.Add(this.cbLicenseUpdateNotifications);
			this.groupBox4.Controls.Add(this.cbClientUpdateNotifications);
			this.groupBox4.Location = new System.Drawing.Point(6, 6);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(426, 92);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Client && License Update Notifications";
			// 
			// cbCheckClientLicense
			// 
			this.cbCheckClientLicense.AutoSize = true;
			this.cbCheckClientLicense.Location = new System.Drawing.Point(6, 19);
			this.cbCheckClientLicense.Name = "cbCheckClientLicense";
			this.cbCheckClientLicense.Size = new System.Drawing.Size(198, 17);
			this.cbCheckClientLicense.TabIndex = 2;
			this.cbCheckClientLicense.Text = "Check for client and license updates";
			this.cbCheckClientLicense.UseVisualStyleBackColor = true;
			this.cbCheckClientLicense.CheckedChanged += new System.EventHandler(this.cbCheckClientLicense_CheckedChanged);
			// 
			// cbLicenseUpdateNotifications
			// 
			this.cbLicenseUpdateNotifications.AutoSize = true;
			this.cbLicenseUpdateNotifications.Location = new System.Drawing.Point(30, 65);
			this.cbLicenseUpdateNotifications.Name = "cbLicenseUpdateNotifications";
			this.cbLicenseUpdateNotifications.Size = new System.Drawing.Size(168, 17);
			this.cbLicenseUpdateNotifications.TabIndex = 1;
			this.cbLicenseUpdateNotifications.Text = "Notiifcation of license updates";
			this.cbLicenseUpdateNotifications.UseVisualStyleBackColor = true;
			this.cbLicenseUpdateNotifications.CheckedChanged += new System.EventHandler(this.cbLicenseUpdateNotifications_CheckedChanged);
			// 
			// cbClientUpdateNotifications
			// 
			this.cbClientUpdateNotifications.AutoSize = true;
			this.cbClientUpdateNotifications.Location = new System.Drawing.Point(30, 42);
			this.cbClientUpdateNotifications.Name = "cbClientUpdateNotifications";
			this.cbClientUpdateNotifications.Size = new System.Drawing.Size(160, 17);
			this.cbClientUpdateNotifications.TabIndex = 0;
			this.cbClientUpdateNotifications.Text = "Notification of client updates";
			this.cbClientUpdateNotifications.UseVisualStyleBackColor = true;
			this.cbClientUpdateNotifications.CheckedChanged += new System.EventHandler(this.cbClientUpdateNotifications_CheckedChanged);
			// 
			// tpLogs
			// 
			this.tpLogs.Controls.Add(this.btnRefresh);
			this.tpLogs.Controls.Add(this.cbLogLevel);
			this.tpLogs.Controls.Add(this.label6);
			this.tpLogs.Controls.Add(this.gvLogs);
			this.tpLogs.Controls.Add(this.cbMiFormsUser_Logs);
			this.tpLogs.Controls.Add(this.label2);
			this.tpLogs.Location = new System.Drawing.Point(4, 22);
			this.tpLogs.Name = "tpLogs";
			this.tpLogs.Padding = new System.Windows.Forms.Padding(3);
			this.tpLogs.Size = new System.Drawing.Size(639, 519);
			this.tpLogs.TabIndex = 1;
			this.tpLogs.Text = "Logs";
			this.tpLogs.UseVisualStyleBackColor = true;
			// 
			// btnRefresh
			// 
			this.btnRefresh.Location = new System.Drawing.Point(554, 6);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(75, 23);
			this.btnRefresh.TabIndex = 9;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.UseVisualStyleBackColor = true;
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// cbLogLevel
			// 
			this.cbLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbLogLevel.FormattingEnabled = true;
			this.cbLogLevel.Items.AddRange(new object[] {
            "High",
            "Normal",
            "All"});
			this.cbLogLevel.Location = new System.Drawing.Point(393, 6);
			this.cbLogLevel.Name = "cbLogLevel";
			this.cbLogLevel.Size = new System.Drawing.Size(131, 21);
			this.cbLogLevel.TabIndex = 8;
			this.cbLogLevel.SelectedIndexChanged += new System.EventHandler(this.cbLogLevel_SelectedIndexChanged);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(331, 6);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(57, 13);
			this.label6.TabIndex = 7;
			this.label6.Text = "Log Level:";
			// 
			// gvLogs
			// 
			this.gvLogs.AllowUserToAddRows = false;
			this.gvLogs.AllowUserToDeleteRows = false;
			this.gvLogs.AllowUserToResizeRows = false;
			this.gvLogs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle11.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle11.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle11.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle11.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle11.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.gvLogs.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle11;
			this.gvLogs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.gvLogs.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.clLogs_Date,
            this.clLogs_Event,
            this.clLogs_Priority,
            this.clLogs_Success,
            this.clLogs_Message});
			dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle12.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle12.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle12.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle12.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle12.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.gvLogs.DefaultCellStyle = dataGridViewCellStyle12;
			this.gvLogs.Location = new System.Drawing.Point(3, 33);
			this.gvLogs.MultiSelect = false;
			this.gvLogs.Name = "gvLogs";
			this.gvLogs.ReadOnly = true;
			dataGridViewCellStyle17.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle17.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle17.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle17.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle17.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle17.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle17.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.gvLogs.RowHeadersDefaultCellStyle = dataGridViewCellStyle17;
			this.gvLogs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.gvLogs.Size = new System.Drawing.Size(633, 486);
			this.gvLogs.TabIndex = 6;
			// 
			// clLogs_Date
			// 
			this.clLogs_Date.HeaderText = "Date";
			this.clLogs_Date.Name = "clLogs_Date";
			this.clLogs_Date.ReadOnly = true;
			// 
			// clLogs_Event
			// 
			this.clLogs_Event.HeaderText = "Event";
			this.clLogs_Event.Name = "clLogs_Event";
			this.clLogs_Event.ReadOnly = true;
			// 
			// clLogs_Priority
			// 
			this.clLogs_Priority.HeaderText = "Priority";
			this.clLogs_Priority.Name = "clLogs_Priority";
			this.clLogs_Priority.ReadOnly = true;
			// 
			// clLogs_Success
			// 
			this.clLogs_Success.HeaderText = "Success";
			this.clLogs_Success.Name = "clLogs_Success";
			this.clLogs_Success.ReadOnly = true;
			// 
			// clLogs_Message
			// 
			this.clLogs_Message.HeaderText = "Message";
			this.clLogs_Message.Name = "clLogs_Message";
			this.clLogs_Message.ReadOnly = true;
			// 
			// cbMiFormsUser_Logs
			// 
			this.cbMiFormsUser_Logs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbMiFormsUser_Logs.FormattingEnabled = true;
			this.cbMiFormsUser_Logs.Location = new System.Drawing.Point(89, 6);
			this.cbMiFormsUser_Logs.Name = "cbMiFormsUser_Logs";
			this.cbMiFormsUser_Logs.Size = new System.Drawing.Size(236, 21);
			this.cbMiFormsUser_Logs.Sorted = true;
			this.cbMiFormsUser_Logs.TabIndex = 2;
			this.cbMiFormsUser_Logs.SelectedIndexChanged += new System.EventHandler(this.cbMiFormsUser_Logs_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 6);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(77, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Mi-Forms User:";
			// 
			// tpOutbox
			// 
			this.tpOutbox.Controls.Add(this.gvOutbox);
			this.tpOutbox.Controls.Add(this.cbMiFormsUser_Outbox);
			this.tpOutbox.Controls.Add(this.label4);
			this.tpOutbox.Location = new System.Drawing.Point(4, 22);
			this.tpOutbox.Name = "tpOutbox";
			this.tpOutbox.Size = new System.Drawing.Size(639, 519);
			this.tpOutbox.TabIndex = 3;
			this.tpOutbox.Text = "Outbox";
			this.tpOutbox.UseVisualStyleBackColor = true;
			// 
			// gvOutbox
			// 
			this.gvOutbox.AllowUserToAddRows = false;
			this.gvOutbox.AllowUserToDeleteRows = false;
			this.gvOutbox.AllowUserToResizeRows = false;
			this.gvOutbox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			dataGridViewCellStyle23.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle23.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle23.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle23.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle23.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle23.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle23.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.gvOutbox.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle23;
			this.gvOutbox.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.gvOutbox.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.clOutbox_Status,
            this.clOutbox_Descriptor,
            this.clOutbox_FormName,
            this.clOutbox_InitialDate,
            this.clOutbox_NumAttempts,
            this.clOutbox_LastUpload});
			dataGridViewCellStyle24.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle24.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle24.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle24.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle24.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle24.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle24.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.gvOutbox.DefaultCellStyle = dataGridViewCellStyle24;
			this.gvOutbox.Location = new System.Drawing.Point(3, 33);
			this.gvOutbox.MultiSelect = false;
			this.gvOutbox.Name = "gvOutbox";
			this.gvOutbox.ReadOnly = true;
			dataGridViewCellStyle27.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle27.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle27.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle27.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle27.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle27.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle27.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.gvOutbox.RowHeadersDefaultCellStyle = dataGridViewCellStyle27;
			this.gvOutbox.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.gvOutbox.Size = new System.Drawing.Size(633, 486);
			this.gvOutbox.TabIndex = 5;
			// 
			// clOutbox_Status
			// 
			this.clOutbox_Status.HeaderText = "Status";
			this.clOutbox_Status.Name = "clOutbox_Status";
			this.clOutbox_Status.ReadOnly = true;
			// 
			// clOutbox_Descriptor
			// 
			this.clOutbox_Descriptor.HeaderText = "Descriptor";
			this.clOutbox_Descriptor.Name = "clOutbox_Descriptor";
			this.clOutbox_Descriptor.ReadOnly = true;
			// 
			// clOutbox_FormName
			// 
			this.clOutbox_FormName.HeaderText = "Form Name";
			this.clOutbox_FormName.Name = "clOutbox_FormName";
			this.clOutbox_FormName.ReadOnly = true;
			// 
			// clOutbox_InitialDate
			// 
			this.clOutbox_InitialDate.HeaderText = "Initial Outbox Date";
			this.clOutbox_InitialDate.Name = "clOutbox_InitialDate";
			this.clOutbox_InitialDate.ReadOnly = true;
			// 
			// clOutbox_NumAttempts
			// 
			this.clOutbox_NumAttempts.HeaderText = "Upload Attempts";
			this.clOutbox_NumAttempts.Name = "clOutbox_NumAttempts";
			this.clOutbox_NumAttempts.ReadOnly = true;
			// 
			// clOutbox_LastUpload
			// 
			this.clOutbox_LastUpload.HeaderText = "Last Upload Time";
			this.clOutbox_LastUpload.Name = "clOutbox_LastUpload";
			this.clOutbox_LastUpload.ReadOnly = true;
			// 
			// cbMiFormsUser_Outbox
			// 
			this.cbMiFormsUser_Outbox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbMiFormsUser_Outbox.FormattingEnabled = true;
			this.cbMiFormsUser_Outbox.Location = new System.Drawing.Point(89, 6);
			this.cbMiFormsUser_Outbox.Name = "cbMiFormsUser_Outbox";
			this.cbMiFormsUser_Outbox.Size = new System.Drawing.Size(236, 21);
			this.cbMiFormsUser_Outbox.Sorted = true;
			this.cbMiFormsUser_Outbox.TabIndex = 4;
			this.cbMiFormsUser_Outbox.SelectedIndexChanged += new System.EventHandler(this.cbMiFormsUser_Outbox_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(6, 6);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(77, 13);
			this.label4.TabIndex = 3;
			this.label4.Text = "Mi-Forms User:";
			// 
			// tpUsers
			// 
			this.tpUsers.Controls.Add(this.gvUsers);
			this.tpUsers.Location = new System.Drawing.Point(4, 22);
			this.tpUsers.Name = "tpUsers";
			this.tpUsers.Size = new System.Drawing.Size(639, 519);
			this.tpUsers.TabIndex = 4;
			this.tpUsers.Text = "Users";
			this.tpUsers.UseVisualStyleBackColor = true;
			// 
			// gvUsers
			// 
			this.gvUsers.AllowUserToAddRows = false;
			this.gvUsers.AllowUserToDeleteRows = false;
			this.gvUsers.AllowUserToResizeRows = false;
			this.gvUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			dataGridViewCellStyle28.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle28.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle28.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle28.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle28.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle28.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle28.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.gvUsers.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle28;
			this.gvUsers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.gvUsers.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.clUsers_Name,
            this.clUsers_ChangePassword});
			dataGridViewCellStyle13.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle13.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle13.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle13.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle13.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle13.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.gvUsers.DefaultCellStyle = dataGridViewCellStyle13;
			this.gvUsers.Location = new System.Drawing.Point(4, 3);
			this.gvUsers.MultiSelect = false;
			this.gvUsers.Name = "gvUsers";
			this.gvUsers.ReadOnly = true;
			dataGridViewCellStyle14.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle14.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle14.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle14.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle14.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle14.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.gvUsers.RowHeadersDefaultCellStyle = dataGridViewCellStyle14;
			this.gvUsers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.gvUsers.Size = new System.Drawing.Size(632, 513);
			this.gvUsers.TabIndex = 7;
			this.gvUsers.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvUsers_CellClick);
			// 
			// clUsers_Name
			// 
			this.clUsers_Name.HeaderText = "Name";
			this.clUsers_Name.Name = "clUsers_Name";
			this.clUsers_Name.ReadOnly = true;
			// 
			// clUsers_ChangePassword
			// 
			this.clUsers_ChangePassword.HeaderText = "Change Password";
			this.clUsers_ChangePassword.Name = "clUsers_ChangePassword";
			this.clUsers_ChangePassword.ReadOnly = true;
			this.clUsers_ChangePassword.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.clUsers_ChangePassword.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// tpAbout
			// 
			this.tpAbout.Controls.Add(this.pbLogo);
			this.tpAbout.Controls.Add(this.panel1);
			this.tpAbout.Controls.Add(this.btnCopy);
			this.tpAbout.Location = new System.Drawing.Point(4, 22);
			this.tpAbout.Name = "tpAbout";
			this.tpAbout.Size = new System.Drawing.Size(639, 519);
			this.tpAbout.TabIndex = 5;
			this.tpAbout.Text = "About";
			this.tpAbout.UseVisualStyleBackColor = true;
			// 
			// pbLogo
			// 
			this.pbLogo.Location = new System.Drawing.Point(6, 4);
			this.pbLogo.Name = "pbLogo";
			this.pbLogo.Size = new System.Drawing.Size(500, 152);
			this.pbLogo.TabIndex = 6;
			this.pbLogo.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.lbExpiration);
			this.panel1.Controls.Add(this.label8);
			this.panel1.Controls.Add(this.lbCLR);
			this.panel1.Controls.Add(this.label7);
			this.panel1.Controls.Add(this.lbOS);
			this.panel1.Controls.Add(this.label9);
			this.panel1.Controls.Add(this.lbLicense);
			this.panel1.Controls.Add(this.label10);
			this.panel1.Controls.Add(this.lbCopyright);
			this.panel1.Controls.Add(this.lbDemo);
			this.panel1.Controls.Add(this.lbNumSeats);
			this.panel1.Controls.Add(this.lbLicensee);
			this.panel1.Controls.Add(this.lbVersion);
			this.panel1.Controls.Add(this.label11);
			this.panel1.Controls.Add(this.label12);
			this.panel1.Controls.Add(this.label13);
			this.panel1.ForeColor = System.Drawing.Color.White;
			this.panel1.Location = new System.Drawing.Point(14, 164);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(488, 216);
			this.panel1.TabIndex = 7;
			// 
			// lbExpiration
			// 
			this.lbExpiration.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lbExpiration.Location = new System.Drawing.Point(88, 156);
			this.lbExpiration.Name = "lbExpiration";
			this.lbExpiration.Size = new System.Drawing.Size(392, 16);
			this.lbExpiration.TabIndex = 16;
			// 
			// label8
			// 
			this.label8.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label8.Location = new System.Drawing.Point(8, 156);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(72, 16);
			this.label8.TabIndex = 15;
			this.label8.Text = "Expires:";
			// 
			// lbCLR
			// 
			this.lbCLR.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lbCLR.Location = new System.Drawing.Point(88, 68);
			this.lbCLR.Name = "lbCLR";
			this.lbCLR.Size = new System.Drawing.Size(396, 16);
			this.lbCLR.TabIndex = 14;
			// 
			// label7
			// 
			this.label7.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label7.Location = new System.Drawing.Point(8, 68);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(72, 16);
			this.label7.TabIndex = 13;
			this.label7.Text = "CLR Version:";
			// 
			// lbOS
			// 
			this.lbOS.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lbOS.Location = new System.Drawing.Point(88, 48);
			this.lbOS.Name = "lbOS";
			this.lbOS.Size = new System.Drawing.Size(396, 16);
			this.lbOS.TabIndex = 12;
			// 
			// label9
			// 
			this.label9.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label9.Location = new System.Drawing.Point(8, 48);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(72, 16);
			this.label9.TabIndex = 11;
			this.label9.Text = "OS Version:";
			// 
			// lbLicense
			// 
			this.lbLicense.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lbLicense.Location = new System.Drawing.Point(88, 136);
			this.lbLicense.Name = "lbLicense";
			this.lbLicense.Size = new System.Drawing.Size(392, 16);
			this.lbLicense.TabIndex = 10;
			// 
			// label10
			// 
			this.label10.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label10.Location = new System.Drawing.Point(8, 136);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(72, 16);
			this.label10.TabIndex = 9;
			this.label10.Text = "License:";
			// 
			// lbCopyright
			// 
			this.lbCopyright.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lbCopyright.Location = new System.Drawing.Point(88, 28);
			this.lbCopyright.Name = "lbCopyright";
			this.lbCopyright.Size = new System.Drawing.Size(396, 16);
			this.lbCopyright.TabIndex = 8;
			// 
			// lbDemo
			// 
			this.lbDemo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbDemo.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.lbDemo.Location = new System.Drawing.Point(8, 188);
			this.lbDemo.Name = "lbDemo";
			this.lbDemo.Size = new System.Drawing.Size(472, 16);
			this.lbDemo.TabIndex = 6;
			// 
			// lbNumSeats
			// 
			this.lbNumSeats.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lbNumSeats.Location = new System.Drawing.Point(88, 116);
			this.lbNumSeats.Name = "lbNumSeats";
			this.lbNumSeats.Size = new System.Drawing.Size(56, 16);
			this.lbNumSeats.TabIndex = 5;
			// 
			// lbLicensee
			// 
			this.lbLicensee.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lbLicensee.Location = new System.Drawing.Point(88, 96);
			this.lbLicensee.Name = "lbLicensee";
			this.lbLicensee.Size = new System.Drawing.Size(396, 16);
			this.lbLicensee.TabIndex = 4;
			// 
			// lbVersion
			// 
			this.lbVersion.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lbVersion.Location = new System.Drawing.Point(88, 8);
			this.lbVersion.Name = "lbVersion";
			this.lbVersion.Size = new System.Drawing.Size(76, 16);
			this.lbVersion.TabIndex = 3;
			// 
			// label11
			// 
			this.label11.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label11.Location = new System.Drawing.Point(8, 8);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(48, 16);
			this.label11.TabIndex = 2;
			this.label11.Text = "Version:";
			// 
			// label12
			// 
			this.label12.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label12.Location = new System.Drawing.Point(8, 116);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(72, 16);
			this.label12.TabIndex = 1;
			this.label12.Text = "No. of Seats:";
			// 
			// label13
			// 
			this.label13.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label13.Location = new System.Drawing.Point(8, 96);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(72, 16);
			this.label13.TabIndex = 0;
			this.label13.Text = "Licensed to:";
			// 
			// btnCopy
			// 
			this.btnCopy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCopy.Location = new System.Drawing.Point(14, 388);
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.Size = new System.Drawing.Size(120, 32);
			this.btnCopy.TabIndex = 9;
			this.btnCopy.Text = "Copy to Clipboard";
			this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
			// 
			// tpClientUpdates
			// 
			this.tpClientUpdates.Controls.Add(this.btnInstallUpdate);
			this.tpClientUpdates.Controls.Add(this.lblClientUpdate);
			this.tpClientUpdates.Location = new System.Drawing.Point(4, 22);
			this.tpClientUpdates.Name = "tpClientUpdates";
			this.tpClientUpdates.Size = new System.Drawing.Size(639, 519);
			this.tpClientUpdates.TabIndex = 6;
			this.tpClientUpdates.Text = "Client Updates";
			this.tpClientUpdates.UseVisualStyleBackColor = true;
			// 
			// btnInstallUpdate
			// 
			this.btnInstallUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnInstallUpdate.Location = new System.Drawing.Point(6, 54);
			this.btnInstallUpdate.Name = "btnInstallUpdate";
			this.btnInstallUpdate.Size = new System.Drawing.Size(120, 32);
			this.btnInstallUpdate.TabIndex = 10;
			this.btnInstallUpdate.Text = "Install Update";
			this.btnInstallUpdate.Click += new System.EventHandler(this.btnInstallUpdate_Click);
			// 
			// lblClientUpdate
			// 
			this.lblClientUpdate.Location = new System.Drawing.Point(3, 9);
			this.lblClientUpdate.Name = "lblClientUpdate";
			this.lblClientUpdate.Size = new System.Drawing.Size(626, 42);
			this.lblClientUpdate.TabIndex = 0;
			this.lblClientUpdate.Text = "label14";
			// 
			// FrmAgent
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(792, 523);
			this.Controls.Add(this.tcPanels);
			this.Controls.Add(this.tsIcons);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FrmAgent";
			this.Text = "Mi-Forms Agent";
			this.Load += new System.EventHandler(this.FrmAgent_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmAgent_FormClosing);
			this.Resize += new System.EventHandler(this.FrmAgent_Resize);
			this.cmNotifyIcon.ResumeLayout(false);
			this.tsIcons.ResumeLayout(false);
			this.tsIcons.PerformLayout();
			this.tcPanels.ResumeLayout(false);
			this.tpServerConfiguration.ResumeLayout(false);
			this.groupBox8.ResumeLayout(false);
			this.groupBox8.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.tpNotifications.ResumeLayout(false);
			this.groupBox7.ResumeLayout(false);
			this.groupBox7.PerformLayout();
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.tpLogs.ResumeLayout(false);
			this.tpLogs.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gvLogs)).EndInit();
			this.tpOutbox.ResumeLayout(false);
			this.tpOutbox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gvOutbox)).EndInit();
			this.tpUsers.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gvUsers)).EndInit();
			this.tpAbout.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
			this.panel1.ResumeLayout(false);
			this.tpClientUpdates.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Owns the tray icon and its context menu.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Visible from the start; its text and icon are replaced by the branding at load.
		/// </summary>
		private System.Windows.Forms.NotifyIcon notifyIcon;
		/// <summary>
		/// The vertical toolbar docked left that replaces the tab headers for navigation.
		/// </summary>
		private System.Windows.Forms.ToolStrip tsIcons;
		/// <summary>
		/// Checked at load to match the first tab.
		/// </summary>
		private System.Windows.Forms.ToolStripButton tsbServer;
		/// <summary>
		/// The designer places it at y -22 while its pages start 22 pixels down, so the tab headers
		/// sit above the form and navigation is done with the toolbar.
		/// </summary>
		private System.Windows.Forms.TabControl tcPanels;
		/// <summary>
		/// The first tab, shown at start.
		/// </summary>
		private System.Windows.Forms.TabPage tpServerConfiguration;
		/// <summary>
		/// The log viewer for the chosen user.
		/// </summary>
		private System.Windows.Forms.TabPage tpLogs;
		private System.Windows.Forms.ToolStripButton tsbNotifications;
		private System.Windows.Forms.ToolStripButton tsbLogs;
		private System.Windows.Forms.ToolStripButton tsbOutbox;
		private System.Windows.Forms.TabPage tpNotifications;
		private System.Windows.Forms.TabPage tpOutbox;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// The URL prefix box, default MFS.
		/// </summary>
		private System.Windows.Forms.TextBox iePath;
		/// <summary>
		/// The server host name box.
		/// </summary>
		private System.Windows.Forms.TextBox ieServerHostname;
		/// <summary>
		/// The customer name box.
		/// </summary>
		private System.Windows.Forms.TextBox ieCustomerID;
		/// <summary>
		/// Disabled in the designer and enabled only while HTTPS is checked.
		/// </summary>
		private System.Windows.Forms.TextBox ieSecurePort;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblSecurePort;
		/// <summary>
		/// The main port box, validated before saving.
		/// </summary>
		private System.Windows.Forms.TextBox iePort;
		private System.Windows.Forms.Label lblPort;
		/// <summary>
		/// Switches HTTPS and enables the secure port box.
		/// </summary>
		private System.Windows.Forms.CheckBox cbSecureCxn;
		private System.Windows.Forms.Label lblCustomerID;
		private System.Windows.Forms.Label lblHostname;
		private System.Windows.Forms.GroupBox groupBox2;
		/// <summary>
		/// Validated only when the default proxy is off.
		/// </summary>
		private System.Windows.Forms.TextBox ieProxyPort;
		private System.Windows.Forms.Label lblProxyPort;
		private System.Windows.Forms.TextBox ieProxyServer;
		private System.Windows.Forms.Label lblProxyServer;
		/// <summary>
		/// When checked, the four manual proxy fields are disabled.
		/// </summary>
		private System.Windows.Forms.CheckBox cbDefaultProxy;
		/// <summary>
		/// Masked with '*'.
		/// </summary>
		private System.Windows.Forms.TextBox tbProxyPassword;
		private System.Windows.Forms.Label lblProxyPassword;
		/// <summary>
		/// Enabled only while the default proxy is off.
		/// </summary>
		private System.Windows.Forms.TextBox ieProxyUsername;
		private System.Windows.Forms.Label lblProxyUsername;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label lblSeconds;
		/// <summary>
		/// Timeout in seconds, validated before saving.
		/// </summary>
		private System.Windows.Forms.TextBox ieTimeout;
		private System.Windows.Forms.Label lblTimeout;
		/// <summary>
		/// A sorted DropDownList of server users; its SelectedItem picks the log store.
		/// </summary>
		private System.Windows.Forms.ComboBox cbMiFormsUser_Logs;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.CheckBox cbClientUpdateNotifications;
		private System.Windows.Forms.CheckBox cbLicenseUpdateNotifications;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.CheckBox cbRevisedFormTemplateNotifications;
		private System.Windows.Forms.CheckBox cbNewFormTemplateNotification;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.CheckBox cbNotificationIndividualSession;
		private System.Windows.Forms.CheckBox cbEmptyOutboxNotifications;
		private System.Windows.Forms.CheckBox cbFailedSessionNumberNotifications;
		/// <summary>
		/// The failed-upload count threshold.
		/// </summary>
		private System.Windows.Forms.TextBox ieFailedSessionNumberNotifications;
		/// <summary>
		/// The failed-upload age threshold in minutes.
		/// </summary>
		private System.Windows.Forms.TextBox ieFailedSessionTimeNotifications;
		private System.Windows.Forms.CheckBox cbFailedSessionTimeNotification;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.CheckBox cbMyQueueDownload;
		private System.Windows.Forms.CheckBox cbGroupQueueNotifications;
		private System.Windows.Forms.CheckBox cbMyQueueNotifications;
		private System.Windows.Forms.CheckBox cbGroupQueueDownload;
		private System.Windows.Forms.GroupBox groupBox8;
		/// <summary>
		/// Shows the result of the last connection test.
		/// </summary>
		private System.Windows.Forms.Label lblConnectionInfo;
		/// <summary>
		/// Saves the settings and then runs the test.
		/// </summary>
		private System.Windows.Forms.Button btnTestConnection;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Interval in seconds, stored straight to agent.xml on every change.
		/// </summary>
		private System.Windows.Forms.TextBox ieRetry;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// A sorted DropDownList of server users; its SelectedItem picks the outbox file.
		/// </summary>
		private System.Windows.Forms.ComboBox cbMiFormsUser_Outbox;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// Its column order fixes the dr[] indices used in PopulateOutboxGrid.
		/// </summary>
		private System.Windows.Forms.DataGridView gvOutbox;
		/// <summary>
		/// Column 0; it must hold a Bitmap.
		/// </summary>
		private System.Windows.Forms.DataGridViewImageColumn clOutbox_Status;
		private System.Windows.Forms.DataGridViewTextBoxColumn clOutbox_Descriptor;
		private System.Windows.Forms.DataGridViewTextBoxColumn clOutbox_FormName;
		private System.Windows.Forms.DataGridViewTextBoxColumn clOutbox_InitialDate;
		private System.Windows.Forms.DataGridViewTextBoxColumn clOutbox_NumAttempts;
		private System.Windows.Forms.DataGridViewTextBoxColumn clOutbox_LastUpload;
		/// <summary>
		/// Its column order fixes the dr[] indices used in PopulateLogsGrid.
		/// </summary>
		private System.Windows.Forms.DataGridView gvLogs;
		/// <summary>
		/// Items High, Normal and All, at the indices the filter switch tests.
		/// </summary>
		private System.Windows.Forms.ComboBox cbLogLevel;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.DataGridViewTextBoxColumn clLogs_Date;
		private System.Windows.Forms.DataGridViewTextBoxColumn clLogs_Event;
		private System.Windows.Forms.DataGridViewTextBoxColumn clLogs_Priority;
		private System.Windows.Forms.DataGridViewTextBoxColumn clLogs_Success;
		private System.Windows.Forms.DataGridViewTextBoxColumn clLogs_Message;
		private System.Windows.Forms.ToolStripButton tsbUsers;
		private System.Windows.Forms.TabPage tpUsers;
		/// <summary>
		/// Read-only grid; clicks on column 1 open the password dialog.
		/// </summary>
		private System.Windows.Forms.DataGridView gvUsers;
		private System.Windows.Forms.DataGridViewTextBoxColumn clUsers_Name;
		/// <summary>
		/// Column 1, whose clicks gvUsers_CellClick handles.
		/// </summary>
		private System.Windows.Forms.DataGridViewButtonColumn clUsers_ChangePassword;
		private System.Windows.Forms.CheckBox cbSendSessions;
		private System.Windows.Forms.CheckBox cbCheckTemplates;
		private System.Windows.Forms.CheckBox cbCheckClientLicense;
		private System.Windows.Forms.CheckBox cbRemovedFormTemplateNotifications;
		/// <summary>
		/// Holds Show, a separator and Stop.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip cmNotifyIcon;
		/// <summary>
		/// Labelled "Stop"; it asks before ending the process.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem cmNotifyExit;
		/// <summary>
		/// Labelled "Show"; it opens the window.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem cmNotifyShow;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton tsbAbout;
		private System.Windows.Forms.TabPage tpAbout;
		/// <summary>
		/// Filled with the branded logo by SetupAboutPane.
		/// </summary>
		private System.Windows.Forms.PictureBox pbLogo;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lbExpiration;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label lbCLR;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label lbOS;
		private System.Windows.Forms.Label label9;
		/// <summary>
		/// Shows the licence signature grouped in fours.
		/// </summary>
		private System.Windows.Forms.Label lbLicense;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label lbCopyright;
		/// <summary>
		/// Bold text, cleared unless the licence is a demo.
		/// </summary>
		private System.Windows.Forms.Label lbDemo;
		private System.Windows.Forms.Label lbNumSeats;
		/// <summary>
		/// Shows the licensee with ampersands doubled.
		/// </summary>
		private System.Windows.Forms.Label lbLicensee;
		private System.Windows.Forms.Label lbVersion;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		/// <summary>
		/// Copies the About details as text.
		/// </summary>
		private System.Windows.Forms.Button btnCopy;
		/// <summary>
		/// Opens the update offer tab.
		/// </summary>
		private System.Windows.Forms.ToolStripButton tsbClientUpdates;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.TabPage tpClientUpdates;
		/// <summary>
		/// Enabled only while an update version is stored.
		/// </summary>
		private System.Windows.Forms.Button btnInstallUpdate;
		/// <summary>
		/// Its designer text is replaced by SetupClientUpdatesPane.
		/// </summary>
		private System.Windows.Forms.Label lblClientUpdate;
		/// <summary>
		/// Reloads the Logs grid on demand.
		/// </summary>
		private System.Windows.Forms.Button btnRefresh;
		#endregion

	}
}
