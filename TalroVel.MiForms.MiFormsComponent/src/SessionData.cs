using System;
using System.Collections;
using System.Xml;
using System.Security.AccessControl;
using System.Security.Principal;
#if MF_FRAMEWORK_VERSION_V4_1
	using ICSharpCode.SharpZipLib.GZip;
#endif

namespace TalroVel.MiForms
{
	/// <summary>
	/// SessionData is the class that summarizes a data capture session.
	/// Typically a session is established before any form processing begins.
	/// The primary responsibility of the <see cref="SessionData"/> class is to store comprehensive
	/// session results, such as session duration and the person/device/location that
	/// generated the results.
	/// </summary>
	/// <remarks>
	/// Access to SessionData objects is through the <see cref="SessionManager"/> class.
	/// Reports created with the MiForms API webForms package include a session element,
	/// which can be referenced to retrieve report session values.
	/// </remarks>
	[Serializable]
	public class SessionData : FormObject
	{
		internal SessionData()
		{
			m_strSessionID = System.Environment.MachineName + "_" + DateTime.Now.Ticks.ToString();
		}

		/// <summary>
		/// Constructor with key parameters
		/// </summary>
		/// <param name="strSessionID"></param>
		/// <param name="serverSesssionID"></param>
		internal SessionData(string strSessionID, string serverSesssionID)
		{
			m_strSessionID = strSessionID;
			m_serverSessionID = serverSesssionID;

		}
		private DateTime m_xStartTime = DateTimeUtils.UnixTimestampToDateTime(0);
		/// <summary>
		/// StartTime - the time that the session was started.
		/// </summary>
		public DateTime StartTime
		{
			get { return m_xStartTime; }
		}

		/// <summary>
		/// Internal property StartTime
		/// </summary>
		internal DateTime StartTime_RW
		{
			get { return m_xStartTime; }
			set { m_xStartTime = value; }
		}

		private DateTime m_xEndTime = DateTimeUtils.UnixTimestampToDateTime(0);
		/// <summary>
		/// EndTime - the time that the session was ended.
		/// </summary>
		public DateTime EndTime
		{
			get { return m_xEndTime; }
		}

		/// <summary>
		/// Internal property EndTime, same as EndTime
		/// </summary>
		internal DateTime EndTime_RW
		{
			get { return m_xEndTime; }
			set { m_xEndTime = value; }
		}

		private DateTime m_xTransmitTime = DateTimeUtils.UnixTimestampToDateTime(0);
		/// <summary>
		/// TransmitTime - the time that the session was successfully transmitted.
		/// This time only applies to the server session.
		/// </summary>
		public DateTime TransmitTime
		{
			get { return m_xTransmitTime; }
            set { m_xTransmitTime = value; }
        }

        private string m_strSessionID = "";
        /// <summary>
        /// SessionID - the string that identifies this object.
        /// </summary>
        public string SessionID
        {
            get { return m_strSessionID; }
            internal set { m_strSessionID = value; }
        }

        private string m_serverSessionID = "";
        /// <summary>
        /// ServerSessionID - A session is is established wit the server to add results to a study.
        /// </summary>
        public string ServerSessionID
        {
            get { return m_serverSessionID; }
            set { m_serverSessionID = value; }
        }

        /// <summary>
        /// ParentSessionID - The parent ID if this is a shared session.
        /// </summary>
        public string ParentSessionID
        {
            get;
            set;
        }

        // Status values
        public enum Status { Normal, Temporary };
        public Status SessionStatus { get; set; } = Status.Normal;

        private uint m_nNumRetries;
		/// <summary>
		/// Internal property NumRetries
		/// </summary>
		internal uint NumRetries
		{
			get { return m_nNumRetries; }
			set { m_nNumRetries = value; }
		}

		private bool m_bSync;
		/// <summary>
		/// Internal property Sync
		/// </summary>
		internal bool Sync
		{
			get { return m_bSync; }
			set { m_bSync = value; }
		}

		private Credentials m_xCredentials;
		/// <summary>
		/// Credentials - the site, group, user associated with the session.
		/// </summary>
		public Credentials Credentials
		{
			get { return m_xCredentials; }
		}

		/// <summary>
		/// Internal property Credentials
		/// </summary>
		internal Credentials Credentials_RW
		{
			get { return m_xCredentials; }
			set { m_xCredentials = value; }
		}

		private DeviceState m_xDeviceState;
		/// <summary>
		/// DeviceState - properties of the data capture device.
		/// </summary>
		public DeviceState DeviceState
		{
			get { return m_xDeviceState; }
			set { m_xDeviceState = value; }
		}

		private Calibration m_xCalibration;
		/// <summary>
		/// Internal property Calibration
		/// </summary>
		internal Calibration Calibration
		{
			get { return m_xCalibration; }
		}
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Add properties
			xXMLWriter.WriteAttributeString("START_TIME", DateTimeUtils.DateTimeToUnixTimestamp(m_xStartTime).ToString());
			xXMLWriter.WriteAttributeString("END_TIME", DateTimeUtils.DateTimeToUnixTimestamp(m_xEndTime).ToString());
			xXMLWriter.WriteAttributeString("TRANSMIT_TIME", DateTimeUtils.DateTimeToUnixTimestamp(m_xTransmitTime).ToString());
			xXMLWriter.WriteAttributeString("SESSION_ID", m_strSessionID);
			xXMLWriter.WriteAttributeString("SERVER_SESSION_ID", m_serverSessionID);
			xXMLWriter.WriteAttributeString("NUM_RETRIES", m_nNumRetries.ToString());
			xXMLWriter.WriteAttributeString("SYNC", XMLBuilder.BoolToYesNo(m_bSync));

			return true;
		}

        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bRtn = true;

			if (m_xCredentials != null)
				bRtn = m_xCredentials.BuildXML(ref xXMLWriter, bMergeableVersion);

			if (bRtn && m_xDeviceState != null)
				bRtn = m_xDeviceState.BuildXML(ref xXMLWriter, bMergeableVersion);

			if (bRtn && m_xCalibration != null)
				bRtn = m_xCalibration.BuildXML(ref xXMLWriter, bMergeableVersion);

			return bRtn;
		}

		/// <summary>
		/// BuildXML override
		/// </summary>
		/// <param name="xXMLWriter">XmlTextWriter</param>
		/// <returns>success or failure as bool</returns>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Only log if flagged
			if (!_IncludeInXML)
				return true;

			xXMLWriter.WriteStartElement("SESSION_DATA");

			// Add Attributes
			bool bRtn = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (bRtn)
				bRtn = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			xXMLWriter.WriteEndElement();

			return bRtn;
		}

        internal override bool AddAttribute(ref string strName, string strValue)
		{
			// Check base class first
			if (!base.AddAttribute(ref strName, strValue))
			{
				// Attributes for FormObject
				if (strName == "START_TIME")
					m_xStartTime = DateTimeUtils.UnixTimestampToDateTime(strValue);

				else if (strName == "END_TIME")
					m_xEndTime = DateTimeUtils.UnixTimestampToDateTime(strValue);

				else if (strName == "TRANSMIT_TIME")
					m_xTransmitTime = DateTimeUtils.UnixTimestampToDateTime(strValue);

				else if (strName == "SESSION_ID")
					m_strSessionID = strValue;

				else if (strName == "SERVER_SESSION_ID")
					m_serverSessionID = strValue;

				else if (strName == "NUM_RETRIES")
					m_nNumRetries = Convert.ToUInt32(strValue);

				else if (strName == "SYNC")
					m_bSync = XMLParser.YesNoToBool(strValue);

				else
					return false;
			}

			return true;
		}

        internal override FormObject CreateChild(string strObjectType)
		{
			if (string.Compare(strObjectType, "CREDENTIALS", StringComparison.OrdinalIgnoreCase) == 0)
				return new Credentials();

			else if (string.Compare(strObjectType, "DEVICE_STATE", StringComparison.OrdinalIgnoreCase) == 0)
				return new DeviceState();

			else if (string.Compare(strObjectType, "CALIBRATION", StringComparison.OrdinalIgnoreCase) == 0)
				return new Calibration();

			else
				return base.CreateChild(strObjectType);	// Pass up to base class
		}

        internal override bool AddObject(FormObject xObj)
		{
			Type xType = xObj.GetType();

			if (xType == typeof(Credentials))
				m_xCredentials = (Credentials)xObj;

			else if (xType == typeof(DeviceState))
				m_xDeviceState = (DeviceState)xObj;

			else if (xType == typeof(Calibration))
				m_xCalibration = (Calibration)xObj;

			else
				return false;

			return true;
		}


	} // class SessionData



	/// <summary>
	/// Low Battery setting for incomplete transmissions.
	/// </summary>
	public enum LowBatteryValue
	{
        /// <summary>Save incomplete session data</summary>
        Save,
        /// <summary>Discard incomplete session data</summary>
        Discard,
        /// <summary>Do nothing with incomplete session data - no response</summary>
        Nothing
	}

	/// <summary>
	/// Picklist items transmitted to the server normally remain for use in the device's application.
	/// If those items expire while away from the server, this is the action that would occur.
	/// </summary>
	public enum PicklistExpiredValue
	{
        /// <summary>Abort session.</summary>
        Abort,
        /// <summary>Discard picklist entries.</summary>
        Discard,
        /// <summary>Do nothing with expired items from device's user shown list.</summary>
        Nothing,
        /// <summary>Warn the user about the expired items in device's user shown list.</summary>
        Warn
	}

	/// <summary>
	/// SessionPrefs is a class for configuring a session before it is started or resumed.
	/// SessionPrefs may be set from configuration management files in any number of ways.
	/// The configuration management files, given a security mechanism, are simple ways to
	/// control the device fleet.
	/// </summary>
	/// <remarks>
	/// In addition to reading the prefs from a ConfigXML text file, SessioPrefs may also be passed to the
	/// <see cref="SessionManager.Start"/> method.  For example the AuthPrefs class may be configured to
	/// require a specific passcode rather than one typed manually by the user.  Experienced codesmiths may
	/// alternatively use alternate *Kit forms, by modifying the vScribe login form.
	/// </remarks>
	/// <example>
	/// This example shows the minimum preparation to create a new session object, we assume
	/// that the security object already exists.
	/// <code>
	/// SessionPrefs sp = new SessionPrefs();
	/// uint sessionID = SessionManager.Instance.Start(sp); // Start the form at the default page (1)
	/// </code>
	/// </example>
	[Serializable]
	public class SessionPrefs : FormObject
	{
		internal SessionPrefs() {}

		private bool m_bAllowIncompleteTransmission = false;
		internal bool AllowIncompleteTransmission
		{
			get { return m_bAllowIncompleteTransmission; }
		}

		/// <summary>
		/// SharedSession - configures the device to allow data capture from a shared session.  Typically if
		/// the data is collected offsite, and subsequently when the session is complete, it is returned to
		/// the home server for parent study "sharing".
		/// </summary>
		public bool AllowSharedSession
		{
			get { return m_bAllowIncompleteTransmission; }
			internal set { m_bAllowIncompleteTransmission = value; }
		}

        private PicklistExpiredValue m_xPicklistExpired = PicklistExpiredValue.Discard;
		/// <summary>
		/// PicklistExpired - the action to occur if picklist values are found to have expired.
		/// </summary>
		public PicklistExpiredValue PicklistExpired
		{
			get { return m_xPicklistExpired; }
			internal set { m_xPicklistExpired = value; }
		}

        private LowBatteryValue m_xLowBattery = LowBatteryValue.Save;
		/// <summary>
		/// Internal property LowBattery
		/// </summary>
		internal LowBatteryValue LowBattery
		{
			get { return m_xLowBattery; }
		}

		private bool m_bAutoExport = false;
		/// <summary>
		/// AutoExport results when session is complete.
		/// </summary>
		public bool AutoExport
		{
			get	{ return m_bAutoExport; }
			internal set { m_bAutoExport = value; }
		}

		private bool m_bAutoShare = false;
		/// <summary>
		/// Autoshare results when session is complete.  Note that sharing (for external devices)
		/// must be enabled.
		/// </summary>
		public bool AutoShare
		{
			get	{ return m_bAutoShare; }
			internal set { m_bAutoShare = value; }
		}

		private bool _AllowValidationNavigationToHiddenPages = false;
		/// <summary>
		/// AllowValidationNavigationToHiddenPages controls how MiForms handles validation errors and page navigation.
		/// See scripting language for tag usage.
		/// </summary>
		public bool AllowValidationNavigationToHiddenPages
		{
			get { return _AllowValidationNavigationToHiddenPages; }
			set { _AllowValidationNavigationToHiddenPages = value; }
		}

		private bool m_bAllowErase = false;
		/// <summary>
		/// AllowErase - if action is Nothing, give the user a chance to erase the current data.
		/// Critically important for applications that begin just using form data to show "I'm Alive".
		/// </summary>
		public bool AllowErase
		{
			get { return m_bAllowErase; }
			internal set { m_bAllowErase = value; }
		}

		private CryptPrefs m_xCryptPrefs;
		/// <summary>
		/// Gets and sets the <see cref="CryptPrefs"/>, a security aspect to form processing.
		/// Passing CryptPrefs to the StartSession provides a mechanism to completely disable encryption.
		/// Really a testing tool only.
		/// </summary>
		public CryptPrefs CryptPrefs
		{
			get { return m_xCryptPrefs; }
			internal set { m_xCryptPrefs = value; }
		}

		private AuthPrefs m_xAuthPrefs;
		/// <summary>
		/// Gets and sets the <see cref="AuthPrefs"/>, a security aspect to form processing.
		/// Passing AuthPrefs to the StartSession provides a mechanism to establish a strong
		/// login process, irrespective of permission groups or privilege level.
		/// </summary>
		public AuthPrefs AuthPrefs
		{
			get { return m_xAuthPrefs; }
			internal set { m_xAuthPrefs = value; }
		}

		private ServerPrefs m_xServerPrefs;
		/// <summary>
		/// Gets and sets the <see cref="ServerPrefs"/>, a security aspect to form processing.
		/// Passing AuthPrefs to the StartSession provides security around which server to use.
		/// </summary>
		public ServerPrefs ServerPrefs
		{
			get { return m_xServerPrefs; }
			internal set { m_xServerPrefs = value; }
		}

		private WebPrefs _WebPrefs;
		/// <summary>
		/// Internal property WebPrefs
		/// </summary>
		internal WebPrefs WebPrefs
		{
			get { return _WebPrefs; }
		}

		private FeedbackPrefs m_xFeedbackPrefs;
		/// <summary>
		/// Gets the <see cref="FeedbackPrefs"/> to determine how session feedback is
		/// to be controlled and reported.
		/// </summary>
		internal FeedbackPrefs FeedbackPrefs
		{
			get { return m_xFeedbackPrefs; }
		}

		private ArrayList m_xNotifications = new ArrayList();
		/// <summary>
		/// Gets the list of <see cref="Notification"/> objects. 
		/// </summary>
		internal ArrayList Notifications
		{
			get { return ArrayList.ReadOnly(m_xNotifications); }
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// Check base class first
			if (!base.AddAttribute(ref strName, strValue))
			{
				// Attributes for SessionPrefs
				if (strName == "ALLOW_INCOMPLETE_TRANSMISSION")
					m_bAllowIncompleteTransmission = XMLParser.YesNoToBool(strValue);

				else if (strName == "PICKLIST_EXPIRED")
				{
					string strUpper = strValue.ToUpper();
					if (strUpper == "NOTHING")
						m_xPicklistExpired = PicklistExpiredValue.Nothing;

					else if (strUpper == "WARN")
						m_xPicklistExpired = PicklistExpiredValue.Warn;

					else if (strUpper == "DISCARD")
						m_xPicklistExpired = PicklistExpiredValue.Discard;

					else if (strUpper == "ABORT")
						m_xPicklistExpired = PicklistExpiredValue.Abort;
					}
				else if (strName == "LOW_BATT")
				{
					string strUpper = strValue.ToUpper();
					if (strUpper == "SAVE")
						m_xLowBattery = LowBatteryValue.Save;

					else if (strUpper == "DISCARD")
						m_xLowBattery = LowBatteryValue.Discard;

					else if (strUpper == "NOTHING")
						m_xLowBattery = LowBatteryValue.Nothing;
				}

				else if (strName == "AUTO_EXPORT")
					m_bAutoExport = XMLParser.YesNoToBool(strValue);

				else if (strName == "AUTO_SHARE")
					m_bAutoShare = XMLParser.YesNoToBool(strValue);

				else if (strName == "ALLOW_ERASE")
					m_bAllowErase = XMLParser.YesNoToBool(strValue);

				else if (strName == "ALLOW_VALIDATION_NAVIGATION_TO_HIDDEN_PAGES")
					_AllowValidationNavigationToHiddenPages = XMLParser.YesNoToBool(strValue);

				else
					return false;
			}

			return true;
		}

        internal override FormObject CreateChild(string strObjectType)
		{
			strObjectType = strObjectType.ToUpper();
			if (strObjectType == "CRYPT_PREFS")
				return new CryptPrefs();

			else if (strObjectType == "AUTH_PREFS")
				return new AuthPrefs();

			else if (strObjectType == "FEEDBACK_PREFS")
				return new FeedbackPrefs();

			else if (strObjectType == "SERVER_PREFS")
				return new ServerPrefs();

			else if (strObjectType == "NOTIFICATION")
				return new Notification();

			else if (strObjectType == "WEB_PREFS")
				return new WebPrefs();

			else
				return base.CreateChild(strObjectType);	// Pass up to base class
		}

        internal override bool AddObject(FormObject xObj)
		{
			Type xType = xObj.GetType();

			if (xType == typeof(CryptPrefs))
				m_xCryptPrefs = (CryptPrefs)xObj;

			else if (xType == typeof(AuthPrefs))
				m_xAuthPrefs = (AuthPrefs)xObj;

			else if (xType == typeof(FeedbackPrefs))
				m_xFeedbackPrefs = (FeedbackPrefs)xObj;

			else if (xType == typeof(ServerPrefs))
				m_xServerPrefs = (ServerPrefs)xObj;

			else if (xType == typeof(Notification))
				m_xNotifications.Add((Notification)xObj);

			else if (xType == typeof(WebPrefs))
				_WebPrefs = (WebPrefs)xObj;

			else
				return false;

			return true;
		}

        internal override void MergeFrom(FormObject xObj)
		{
			SessionPrefs xSessionPrefs = xObj as SessionPrefs;
			if (xSessionPrefs != null)
			{
				m_bAllowIncompleteTransmission = xSessionPrefs.AllowIncompleteTransmission;
				m_xPicklistExpired = xSessionPrefs.PicklistExpired;
				m_xLowBattery = xSessionPrefs.LowBattery;
				m_bAutoExport = xSessionPrefs.AutoExport;
				m_bAutoShare = xSessionPrefs.AutoShare;
				m_bAllowErase = xSessionPrefs.AllowErase;
				_AllowValidationNavigationToHiddenPages = xSessionPrefs.AllowValidationNavigationToHiddenPages;

				// Merge Children
				if (m_xCryptPrefs != null && xSessionPrefs.CryptPrefs != null)
					m_xCryptPrefs.MergeFrom(xSessionPrefs.CryptPrefs);

				if (m_xAuthPrefs != null && xSessionPrefs.AuthPrefs != null)
					m_xAuthPrefs.MergeFrom(xSessionPrefs.AuthPrefs);

				if (m_xServerPrefs != null && xSessionPrefs.ServerPrefs != null)
					m_xServerPrefs.MergeFrom(xSessionPrefs.ServerPrefs);

				if (m_xFeedbackPrefs != null && xSessionPrefs.FeedbackPrefs != null)
					m_xFeedbackPrefs.MergeFrom(xSessionPrefs.FeedbackPrefs);

				if (_WebPrefs != null && xSessionPrefs.WebPrefs != null)
					_WebPrefs.MergeFrom(xSessionPrefs.WebPrefs);
			}
		}

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (bMergeableVersion)
				return true;

			string strValue = "";

			// Add properties
			xXMLWriter.WriteAttributeString("ALLOW_INCOMPLETE_TRANSMISSION", 
				XMLBuilder.BoolToYesNo(m_bAllowIncompleteTransmission));

			switch (m_xPicklistExpired)
			{
				case PicklistExpiredValue.Abort:
					strValue = "ABORT";
					break;

				case PicklistExpiredValue.Discard:
					strValue = "DISCARD";
					break;

				case PicklistExpiredValue.Nothing:
					strValue = "NOTHING";
					break;

				case PicklistExpiredValue.Warn:
					strValue = "WARN";
					break;
			}
			xXMLWriter.WriteAttributeString("PICKLIST_EXPIRED", strValue);
				
			switch (m_xLowBattery)
			{
				case LowBatteryValue.Discard:
					strValue = "DISCARD";
					break;

				case LowBatteryValue.Nothing:
					strValue = "NOTHING";
					break;

				case LowBatteryValue.Save:
					strValue = "SAVE";
					break;
			}
			xXMLWriter.WriteAttributeString("LOW_BATT", strValue);

			xXMLWriter.WriteAttributeString("AUTO_EXPORT", XMLBuilder.BoolToYesNo(m_bAutoExport));
			xXMLWriter.WriteAttributeString("AUTO_SHARE", XMLBuilder.BoolToYesNo(m_bAutoShare));
			xXMLWriter.WriteAttributeString("ALLOW_ERASE", XMLBuilder.BoolToYesNo(m_bAllowErase));
			xXMLWriter.WriteAttributeString("ALLOW_VALIDATION_NAVIGATION_TO_HIDDEN_PAGES", XMLBuilder.BoolToYesNo(_AllowValidationNavigationToHiddenPages));

			return true;
		}

        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bRtn = true;

			if (m_xCryptPrefs != null)
				bRtn = m_xCryptPrefs.BuildXML(ref xXMLWriter, bMergeableVersion);

			if (bRtn && m_xAuthPrefs != null)
				bRtn = m_xAuthPrefs.BuildXML(ref xXMLWriter, bMergeableVersion);

			if (bRtn && m_xServerPrefs != null)
				bRtn = m_xServerPrefs.BuildXML(ref xXMLWriter, bMergeableVersion);

			if (bRtn && m_xFeedbackPrefs != null)
				bRtn = m_xFeedbackPrefs.BuildXML(ref xXMLWriter, bMergeableVersion);

			if (bRtn && _WebPrefs != null)
				bRtn = _WebPrefs.BuildXML(ref xXMLWriter, bMergeableVersion);

			if (bRtn)
			{
				// Write each object
				for (int i=0; i < m_xNotifications.Count; i++)
				{
					if (bRtn)
						bRtn = ((Notification)m_xNotifications[i]).BuildXML(ref xXMLWriter, bMergeableVersion);
				}
			}

			return bRtn;
		}

		/// <summary>
		/// BuildXML override
		/// </summary>
		/// <param name="xXMLWriter">XmlTextWriter</param>
		/// <returns>success or failure as bool</returns>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Only log if flagged
			if (!_IncludeInXML)
				return true;

			xXMLWriter.WriteStartElement("SESSION_PREFS");

			// Add Attributes
			bool bRtn = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (bRtn)
				bRtn = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			xXMLWriter.WriteEndElement();

			return bRtn;
		}


	} // class SessionPrefs
}
