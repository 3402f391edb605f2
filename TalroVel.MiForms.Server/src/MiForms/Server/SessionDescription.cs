/*
 * Serializable summary of one server session: the form it belongs to (ID, name, revision), its
 * descriptor, session ID and queue, and its lock state (flag, user and date).
 */
using System;

namespace TalroVel.MiForms.Server
{
	/// <summary>
	/// Describes one session on the server. The string fields default to empty rather than null,
	/// but deserialization may still set them to null.
	/// </summary>
	[Serializable]
	public class SessionDescription
	{
		/// <summary>
		/// Public parameterless constructor, as XmlSerializer needs; the field initializers below
		/// still run, so strings start empty.
		/// </summary>
		public SessionDescription()  { }
		private String _FormID = "";
		private String _FormName = "";
		/// <summary>
		/// Starts at 0 until a revision is assigned.
		/// </summary>
		private int _FormRevision;
		private String _Descriptor = "";
		private String _SessionID = "";
		private String _Queue = "";
		/// <summary>
		/// Locked, LockUser and LockDate are independent: LockUser stays empty and LockDate stays
		/// DateTime.MinValue unless set, even when Locked is true.
		/// </summary>
		private bool _Locked;
		private String _LockUser = "";
		private DateTime _LockDate;

		public String FormID
		{
			get
			{
				return _FormID;
			}

			set
			{
				_FormID = value;
			}
		}

		public String FormName
		{
			get
			{
				return _FormName;
			}

			set
			{
				_FormName = value;
			}
		}

		public int FormRevision
		{
			get
			{
				return _FormRevision;
			}

			set
			{
				_FormRevision = value;
			}
		}

		public String Descriptor
		{
			get
			{
				return _Descriptor;
			}

			set
			{
				_Descriptor = value;
			}
		}

		public String SessionID
		{
			get
			{
				return _SessionID;
			}

			set
			{
				_SessionID = value;
			}
		}

		public String Queue
		{
			get
			{
				return _Queue;
			}

			set
			{
				_Queue = value;
			}
		}

		public bool Locked
		{
			get
			{
				return _Locked;
			}

			set
			{
				_Locked = value;
			}
		}

		public String LockUser
		{
			get
			{
				return _LockUser;
			}

			set
			{
				_LockUser = value;
			}
		}

		public DateTime LockDate
		{
			get
			{
				return _LockDate;
			}

			set
			{
				_LockDate = value;
			}
		}
	}
}
