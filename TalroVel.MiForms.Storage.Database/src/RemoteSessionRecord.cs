/*
 * Holds one session entry tagged RemoteSession, so Read rebuilds it as this class, and every
 * setter raises the change event that drives auto-commit. Commit writes each public property by
 * reflection: strings as text, Locked as True or False, and dates as MM/dd/yyyy HH:mm:ss in the
 * invariant culture.
 */
using System;

namespace TalroVel.MiForms.Storage.Database
{
	public class RemoteSessionRecord : MiFormsDatabaseRecord
	{
		public RemoteSessionRecord()
		{
			_strType = "RemoteSession";
		}

		public string FormID { get { return _FormID; } set { _FormID = value; 	TriggerEvent();} }
		public string FormName { get { return _FormName; } set { _FormName = value; 	TriggerEvent();} }
		public int FormRevision { get { return _FormRevision; } set { _FormRevision = value; 	TriggerEvent();} }
		public string Descriptor { get { return _Descriptor; } set { _Descriptor = value; 	TriggerEvent();} }
		public string SessionID { get { return _SessionID; } set { _SessionID = value; 	TriggerEvent();} }
		public string Queue { get { return _Queue; } set { _Queue = value; 	TriggerEvent();} }
		/// <summary>
		/// On read, Convert.ToBoolean accepts the True and False that Commit writes, ignoring case.
		/// </summary>
		public bool Locked { get { return _Locked; } set { _Locked = value; 	TriggerEvent();} }
		public string LockUser { get { return _LockUser; } set { _LockUser = value; 	TriggerEvent();} }
		public System.DateTime LockDate { get { return _LockDate; } set { _LockDate = value; 	TriggerEvent();} }
		public System.DateTime NotifiedDate { get { return _NotifedDate; } set { _NotifedDate = value; 	TriggerEvent();} }
		public string Thumbnail { get { return _Thumbnail; } set { _Thumbnail = value; 	TriggerEvent();} }

		private string _FormID = "";
		private string _FormName = "";
		private int _FormRevision;
		private string _Descriptor = "";
		private string _SessionID = "";
		private string _Queue = "";
		private bool _Locked;
		private string _LockUser = "";
		/// <summary>
		/// Both dates start at MinValue, which Commit writes as 01/01/0001 00:00:00.
		/// </summary>
		private System.DateTime _LockDate = System.DateTime.MinValue;
		private System.DateTime _NotifedDate = System.DateTime.MinValue;
		private string _Thumbnail="";
	}
}
