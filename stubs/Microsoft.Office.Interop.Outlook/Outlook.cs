// Stand-in for the Outlook interop assembly (Microsoft.Office.Interop.Outlook) that 017's OutlookExporter drives. Outlook is a host program that is not rebuilt: creating its Application fails as on a machine without Outlook, so the exporter reports a failed result.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// Outlook's OlItemType also has journal, note, post and distribution-list items (4 to 7),
	/// which this stub leaves out; the values it does define match Outlook's.
	/// </summary>
	public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3 }
	public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }
	public enum OlSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }
	public enum OlTaskStatus { olTaskNotStarted = 0, olTaskInProgress = 1, olTaskComplete = 2, olTaskWaiting = 3, olTaskDeferred = 4 }
	/// <summary>
	/// Outlook's OlMeetingStatus also has olMeetingReceivedAndCanceled (7), which is missing here.
	/// </summary>
	public enum OlMeetingStatus { olNonMeeting = 0, olMeeting = 1, olMeetingReceived = 3, olMeetingCanceled = 5 }
	public enum OlGender { olGenderUnspecified = 0, olGenderFemale = 1, olGenderMale = 2 }

	/// <summary>
	/// Each item interface here declares only a subset of Outlook's members; Outlook's MailItem,
	/// for one, also has Body, Recipients, Attachments, Send and Save.
	/// </summary>
	public interface MailItem
	{
		string EntryID { get; }
		string BCC { get; set; }
		string BillingInformation { get; set; }
		string CC { get; set; }
		string Categories { get; set; }
		string Companies { get; set; }
		string FlagRequest { get; set; }
		OlImportance Importance { get; set; }
		string Mileage { get; set; }
		bool ReadReceiptRequested { get; set; }
		string ReminderSoundFile { get; set; }
		OlSensitivity Sensitivity { get; set; }
		string SentOnBehalfOfName { get; set; }
		string Subject { get; set; }
		string To { get; set; }
		string VotingOptions { get; set; }
		void Display(object Modal);
	}

	public interface TaskItem
	{
		string EntryID { get; }
		int ActualWork { get; set; }
		string BillingInformation { get; set; }
		string CardData { get; set; }
		string Categories { get; set; }
		string Companies { get; set; }
		string ContactNames { get; set; }
		DateTime DueDate { get; set; }
		OlImportance Importance { get; set; }
		string Mileage { get; set; }
		int Ordinal { get; set; }
		string ReminderSoundFile { get; set; }
		string Role { get; set; }
		string SchedulePlusPriority { get; set; }
		OlSensitivity Sensitivity { get; set; }
		OlTaskStatus Status { get; set; }
		string StatusOnCompletionRecipients { get; set; }
		string StatusUpdateRecipients { get; set; }
		string Subject { get; set; }
		bool TeamTask { get; set; }
		int TotalWork { get; set; }
		void Display(object Modal);
	}

	public interface AppointmentItem
	{
		string EntryID { get; }
		bool AllDayEvent { get; set; }
		string BillingInformation { get; set; }
		string Categories { get; set; }
		string Companies { get; set; }
		int Duration { get; set; }
		DateTime End { get; set; }
		OlImportance Importance { get; set; }
		bool IsOnlineMeeting { get; set; }
		string Location { get; set; }
		OlMeetingStatus MeetingStatus { get; set; }
		string Mileage { get; set; }
		bool NetMeetingAutoStart { get; set; }
		string NetMeetingDocPathName { get; set; }
		string NetMeetingOrganizerAlias { get; set; }
		string NetMeetingServer { get; set; }
		string NetShowURL { get; set; }
		string OptionalAttendees { get; set; }
		string ReminderSoundFile { get; set; }
		string RequiredAttendees { get; set; }
		string Resources { get; set; }
		bool ResponseRequested { get; set; }
		OlSensitivity Sensitivity { get; set; }
		DateTime Start { get; set; }
		string Subject { get; set; }
		void Display(object Modal);
	}

	public interface ContactItem
	{
		string EntryID { get; }
		string Account { get; set; }
		string AssistantName { get; set; }
		string AssistantTelephoneNumber { get; set; }
		string BillingInformation { get; set; }
		string Business2TelephoneNumber { get; set; }
		string BusinessAddress { get; set; }
		string BusinessAddressCity { get; set; }
		string BusinessAddressCountry { get; set; }
		string BusinessAddressPostOfficeBox { get; set; }
		string BusinessAddressPostalCode { get; set; }
		string BusinessAddressState { get; set; }
		string BusinessAddressStreet { get; set; }
		string BusinessFaxNumber { get; set; }
		string BusinessHomePage { get; set; }
		string BusinessTelephoneNumber { get; set; }
		string CallbackTelephoneNumber { get; set; }
		string CarTelephoneNumber { get; set; }
		string Categories { get; set; }
		string Children { get; set; }
		string Companies { get; set; }
		string CompanyMainTelephoneNumber { get; set; }
		string CompanyName { get; set; }
		string ComputerNetworkName { get; set; }
		string CustomerID { get; set; }
		string Department { get; set; }
		string Email1Address { get; set; }
		string Email1AddressType { get; set; }
		string Email2Address { get; set; }
		string Email2AddressType { get; set; }
		string Email3Address { get; set; }
		string Email3AddressType { get; set; }
		string FTPSite { get; set; }
		string FileAs { get; set; }
		string FirstName { get; set; }
		string FullName { get; set; }
		OlGender Gender { get; set; }
		string GovernmentIDNumber { get; set; }
		string Hobby { get; set; }
		string Home2TelephoneNumber { get; set; }
		string HomeAddress { get; set; }
		string HomeAddressCity { get; set; }
		string HomeAddressCountry { get; set; }
		string HomeAddressPostOfficeBox { get; set; }
		string HomeAddressPostalCode { get; set; }
		string HomeAddressState { get; set; }
		string HomeAddressStreet { get; set; }
		string HomeFaxNumber { get; set; }
		string HomeTelephoneNumber { get; set; }
		string ISDNNumber { get; set; }
		OlImportance Importance { get; set; }
		string Initials { get; set; }
		string InternetFreeBusyAddress { get; set; }
		string JobTitle { get; set; }
		string Language { get; set; }
		string LastName { get; set; }
		string MailingAddress { get; set; }
		string MailingAddressCity { get; set; }
		string MailingAddressCountry { get; set; }
		string MailingAddressPostOfficeBox { get; set; }
		string MailingAddressPostalCode { get; set; }
		string MailingAddressState { get; set; }
		string MailingAddressStreet { get; set; }
		string ManagerName { get; set; }
		string Mileage { get; set; }
		string MobileTelephoneNumber { get; set; }
		string NetMeetingAlias { get; set; }
		string NetMeetingServer { get; set; }
		string NickName { get; set; }
		string OfficeLocation { get; set; }
		string OrganizationalIDNumber { get; set; }
		string OtherAddress { get; set; }
		string OtherAddressCity { get; set; }
		string OtherAddressCountry { get; set; }
		string OtherAddressPostOfficeBox { get; set; }
		string OtherAddressPostalCode { get; set; }
		string OtherAddressState { get; set; }
		string OtherAddressStreet { get; set; }
		string OtherFaxNumber { get; set; }
		string OtherTelephoneNumber { get; set; }
		string PagerNumber { get; set; }
		string PersonalHomePage { get; set; }
		string PrimaryTelephoneNumber { get; set; }
		string Profession { get; set; }
		string RadioTelephoneNumber { get; set; }
		string ReferredBy { get; set; }
		OlSensitivity Sensitivity { get; set; }
		string Spouse { get; set; }
		string Subject { get; set; }
		string Suffix { get; set; }
		string TTYTDDTelephoneNumber { get; set; }
		string TelexNumber { get; set; }
		string WebPage { get; set; }
		void Display(object Modal);
	}

	public interface NameSpace
	{
		void Logon(object Profile, object Password, object ShowDialog, object NewSession);
		object GetItemFromID(string EntryIDItem, object EntryIDStore);
	}

	/// <summary>
	/// Outlook's Application has many more members, such as Quit, Version and ActiveExplorer; only
	/// these three are imitated.
	/// </summary>
	public interface Application
	{
		NameSpace GetNamespace(string Type);
		NameSpace Session { get; }
		object CreateItem(OlItemType ItemType);
	}

	public class ApplicationClass : Application
	{
		/// <summary>Outlook is not installed here: fails as COM does for an unregistered class.</summary>
		public ApplicationClass()
		{
			throw new COMException("Outlook is not installed (class not registered).", unchecked((int)0x80040154));
		}

		/// <summary>
		/// These return null, whereas Outlook gives the MAPI NameSpace, the session's NameSpace and
		/// a new item of the asked type; none of them can run, since the constructor throws before
		/// any instance exists.
		/// </summary>
		public NameSpace GetNamespace(string Type) { return null; }
		public NameSpace Session { get { return null; } }
		public object CreateItem(OlItemType ItemType) { return null; }
	}
}
