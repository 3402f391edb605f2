using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using TalroVel.MiForms.Storage.Database;

namespace TalroVel.MiForms.Client
{
	/// <summary>
	/// The client's shared state: folders, preferences, the current user, the user's databases,
	/// the component and the pen processor.
	/// </summary>
	internal static class Globals
	{
		internal static Logger Logger;
		internal static XMLValueStore Prefs;
		internal static XMLValueStore SuperPrefs;
		internal static MiFormsComponent Component;
		internal static CommandLineArgs CommandLineArgs;
		internal static UserRecord CurrentUser;
		internal static string Username = "";
		internal static LicenseLevel FeatureLevel = LicenseLevel.Enterprise;

		internal static UserDatabase UserDatabase;
		internal static SessionDatabase SessionDatabase;
		internal static TemplateDatabase TemplateDatabase;
		internal static RemoteSessionDatabase RemoteDatabase;
		internal static SentSessionDatabase SentSessionDatabase;
		internal static PicklistDatabase PicklistDatabase;

		internal static string BaseDir = "";
		internal static string LicenseDir = "";
		internal static string TemplateDir = "";
		internal static string SessionDir = "";
		internal static string AnotoDir = "";
		internal static string BackgroundImagesDir = "";
		internal static string TemplateThumbnailDir = "";
		internal static string SessionThumbnailDir = "";
		internal static string RemoteSessionThumbnailDir = "";
		internal static string HelpFile = Path.Combine(Application.StartupPath, "Help.chm");

		// True while the registry's BaseDirectory names one shared folder for all users (its
		// Templates, Sessions and Anoto folders are set in SetupBaseDir); the default folders set it false.
		internal static bool _OverrideDir = true;
		// Sessions are written encrypted (.mfse) unless the licence is of the roaming tier, as the agent does.
		internal static bool AllowEncryption
		{
			get { return FeatureLevel != LicenseLevel.LICENSE_ROAMING; }
		}

		// Setup uses the processor before any user is chosen.
		internal static AnotoProcessor AnotoProcessor = new AnotoProcessor();
		internal static AnotoFileHandler AnotoFileHandler;

		/// <summary>
		/// Opens users.xml in the base folder; a damaged file is reported and left null.
		/// </summary>
		internal static List<CorruptedDatabase> SetupUserDatabase()
		{
			List<CorruptedDatabase> corrupted = new List<CorruptedDatabase>();
			Directory.CreateDirectory(BaseDir);
			try
			{
				UserDatabase = new UserDatabase("User", BaseDir + "users.xml");
			}
			catch (Exception ex)
			{
				UserDatabase = null;
				corrupted.Add(Corrupted("users.xml", ex));
			}
			return corrupted;
		}

		/// <summary>
		/// Sets the current user's folders and opens their databases under BaseDir\user\. Each
		/// damaged database is left null and reported by its file name.
		/// </summary>
		internal static List<CorruptedDatabase> SetupDatabases()
		{
			List<CorruptedDatabase> corrupted = new List<CorruptedDatabase>();
			string strUserDir = BaseDir + Username + "\\";
			if (!_OverrideDir)
			{
				TemplateDir = strUserDir + "Templates\\";
				SessionDir = strUserDir + "Sessions\\";
				AnotoDir = strUserDir + "Anoto\\";
			}
			BackgroundImagesDir = TemplateDir + "Images\\";
			TemplateThumbnailDir = TemplateDir + "Thumbnails\\";
			SessionThumbnailDir = SessionDir + "Thumbnails\\";
			RemoteSessionThumbnailDir = strUserDir + "RemoteThumbnails\\";
			foreach (string strDir in new string[] { strUserDir, TemplateDir, SessionDir, AnotoDir, BackgroundImagesDir, TemplateThumbnailDir, SessionThumbnailDir, RemoteSessionThumbnailDir })
				Directory.CreateDirectory(strDir);

			try { TemplateDatabase = new TemplateDatabase("Template", strUserDir + "template.xml"); }
			catch (Exception ex) { TemplateDatabase = null; corrupted.Add(Corrupted("template.xml", ex)); }
			try { SessionDatabase = new SessionDatabase("Session", strUserDir + "session.xml"); }
			catch (Exception ex) { SessionDatabase = null; corrupted.Add(Corrupted("session.xml", ex)); }
			try { RemoteDatabase = new RemoteSessionDatabase("RemoteSessions", strUserDir + "remotesessions.xml"); }
			catch (Exception ex) { RemoteDatabase = null; corrupted.Add(Corrupted("remotesessions.xml", ex)); }
			try { SentSessionDatabase = new SentSessionDatabase("SentSessions", strUserDir + "sentsessions.xml"); }
			catch (Exception ex) { SentSessionDatabase = null; corrupted.Add(Corrupted("sentsessions.xml", ex)); }
			try { PicklistDatabase = new PicklistDatabase("Picklist", strUserDir + "picklist.xml"); }
			catch (Exception ex) { PicklistDatabase = null; corrupted.Add(Corrupted("picklist.xml", ex)); }
			return corrupted;
		}

		private static CorruptedDatabase Corrupted(string strName, Exception ex)
		{
			CorruptedDatabase db = new CorruptedDatabase();
			db.DatabaseName = strName;
			db.Exception = ex.Message;
			db.IsOverrideDir = _OverrideDir;
			return db;
		}

		/// <summary>
		/// Writes the user's defaults for every preference not yet set.
		/// </summary>
		internal static void InitializePrefs()
		{
			string[] defaults = {
				"AutoSave", "True", "AutoSaveInterval", "5", "AutoExport_Notify", "True",
				"PenColor", "Black", "PenWidth", "2", "PenHighlighter", "False", "EraserWidth", "10",
				"CTextRecoDelay", "1000", "FreeformRecoDelay", "1000", "PrintMode", "0",
				"DataReview_AllFields", "True", "DataReview_Validation", "True", "DataReview_Verification", "True",
				"LandscapeFitToHeight", "False", "PortraitFitToHeight", "False",
				"TabStrip_Attachment", "True", "TabStrip_AutoHide", "False", "TabStrip_AutoHideTime", "3",
				"TabStrip_Close", "True", "TabStrip_Eraser", "True", "TabStrip_Finish", "True",
				"TabStrip_Fullscreen", "True", "TabStrip_Keyboard", "True", "TabStrip_Next", "True",
				"TabStrip_Open", "True", "TabStrip_Pen", "True", "TabStrip_Prev", "True",
				"TabStrip_Print", "True", "TabStrip_Save", "True", "Taskbar_Location", "0",
				"DigitalPenSessions_Choice", "0", "DigitalPenSessions_MaxSessions", "5",
				"VerificationDisplayMode", "0", "VerificationTabBehavior", "0", "VerificationTabCTextBehavior", "0",
				"FrmAttachment_Width", "600", "FrmAttachment_Height", "400", "FrmAttachment_ViewMode", "1",
				"FrmAttachment_NameColumnWidth", "150", "FrmAttachment_FileNameColumnWidth", "150",
				"FrmAttachment_SizeColumnWidth", "80", "FrmAttachment_DateColumnWidth", "120",
				"FrmOpen_Width", "700", "FrmOpen_Height", "500", "FrmOpen_TemplateViewMode", "1", "FrmOpen_SessionViewMode", "1",
				"FrmOpen_TemplateList_NameColumnWidth", "200", "FrmOpen_TemplateList_IDColumnWidth", "80",
				"FrmOpen_TemplateList_VersionColumnWidth", "60", "FrmOpen_TemplateList_DescriptionColumnWidth", "200",
				"FrmOpen_TemplateList_DateColumnWidth", "120", "FrmOpen_TemplateList_SortColumn", "0", "FrmOpen_TemplateList_SortOrder", "Ascending",
				"FrmOpen_SessionList_NameColumnWidth", "200", "FrmOpen_SessionList_DescriptorColumnWidth", "200",
				"FrmOpen_SessionList_DateColumnWidth", "120", "FrmOpen_SessionList_ValidationErrorsColumnWidth", "100",
				"FrmOpen_SessionList_PartiallyExportedColumnWidth", "100", "FrmOpen_SessionList_SortColumn", "0", "FrmOpen_SessionList_SortOrder", "Ascending",
				"FrmOpen_RemoteSessionList_ViewMode", "1", "FrmOpen_RemoteSessionList_FormNameColumnWidth", "200",
				"FrmOpen_RemoteSessionList_DescriptorColumnWidth", "200", "FrmOpen_RemoteSessionList_LockedDateColumnWidth", "120",
				"FrmOpen_RemoteSessionList_QueueColumnWidth", "100", "FrmOpen_RemoteSessionList_GroupColumn", "100",
				"FrmOpen_RemoteSessionList_LockingUserColumn", "100",
				"FrmUserIcon_Width", "400", "FrmUserIcon_Height", "300",
			};
			SetDefaults(Prefs, defaults);
		}

		/// <summary>
		/// Writes the machine-wide defaults (network, login, security) for every preference not yet set.
		/// </summary>
		internal static void InitializeSuperPrefs()
		{
			string[] defaults = {
				"Network_UseServer", "False", "Network_UseAgent", "False", "Network_AlwaysConnected", "False",
				"Network_HostName", "", "Network_Port", "80", "Network_SecurePort", "443", "Network_UseHTTPS", "False",
				"Network_Path", "MFS", "Network_Timeout", "90", "Network_DefaultProxy", "True",
				"Network_ProxyPort", "8080", "Network_UseSingleSignOn", "False",
				"RequireLogin", "False", "ShowHiddenUsers", "False", "FrmLogin_UserViewMode", "1",
				"Security_WarnInvalid", "True", "Security_WarnUnverified", "True",
			};
			SetDefaults(SuperPrefs, defaults);
		}

		private static void SetDefaults(XMLValueStore store, string[] defaults)
		{
			bool bAutoCommit = store.AutoCommit;
			store.AutoCommit = false;
			for (int i = 0; i < defaults.Length; i += 2)
			{
				if (store.Get(defaults[i]) == "")
					store.Set(defaults[i], defaults[i + 1]);
			}
			store.Commit();
			store.AutoCommit = bAutoCommit;
		}

		internal static void DumpException(Exception ex)
		{
			try
			{
				File.AppendAllText(Path.Combine(BaseDir, "exception.txt"), DateTime.Now + "\r\n" + ex + "\r\n\r\n");
			}
			catch
			{
			}
		}

		/// <summary>
		/// Puts data on the clipboard; the clipboard may be held by another program, so a failure is logged only.
		/// </summary>
		internal static void SafeSetClipboardData(object data, bool bCopy)
		{
			try
			{
				Clipboard.SetDataObject(data, bCopy);
			}
			catch (Exception ex)
			{
				if (Logger != null)
					Logger.LogException(ex);
			}
		}

		// Machine-wide switches under HKLM Software\<Registry_Key>\Client (as Debug and BaseDirectory): "0" turns
		// network setup or automatic (single sign-on) login off; unset allows them.
		internal static bool AllowNetworkSetup()
		{
			return ClientSetting("AllowNetworkSetup") != "0";
		}

		internal static bool AllowAutoLogin()
		{
			return ClientSetting("AllowAutoLogin") != "0";
		}

		private static string ClientSetting(string strName)
		{
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + Resources.Branding.Get("Registry_Key") + "\\Client"))
			{
				object value = key != null ? key.GetValue(strName) : null;
				return value != null ? value.ToString() : null;
			}
		}

		/// <summary>
		/// A server user may change the password when the server allows password changes.
		/// </summary>
		internal static bool AllowPasswordChange()
		{
			if (SuperPrefs == null || !SuperPrefs.GetBool("Network_UseServer") || CurrentUser == null || !CurrentUser.ServerUser)
				return false;
			Server.ServerResponse response = NetworkUtil.NetworkRequest(NetworkUtil.Method.AllowPasswordChanges, null, "", false, false);
			return response.Success && response.BoolData;
		}
	}
}
