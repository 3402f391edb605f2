/*
 * These data contracts travel inside ServerResponse: History entries, SessionDescription records
 * and the error hierarchy. ServerException copies a .NET Exception into a serializable form and
 * repeats this for each inner exception. ServerError wraps one ServerException, and its subclasses
 * add fields describing authentication, network, expected, internal or license failures. All of
 * these types are property bags whose DataMember attributes drive serialization.
 * ServerResponse.Error is declared as the base type, so the subclasses round-trip only because
 * they are listed as known and included types there.
 */
using TalroVel.CalreTo.Server.ServerInterface.DRS;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO.Compression;
using TalroVel.CalreTo.Server.Error;

namespace TalroVel.CalreTo.Server
{
	#region Data Contracts
	/// <summary>
	/// Every member is a string, including Date, so no date parsing or validation happens in this
	/// type.
	/// </summary>
	[DataContract]
	[Serializable]
	public class History
	{
	    public History() { }

		[DataMember]
		public String Date { get; set; }

		[DataMember]
		public String Description { get; set; }

		[DataMember]
		public String Details { get; set; }

		[DataMember]
		public String Queue { get; set; }

		[DataMember]
		public String User { get; set; }
    }

	[DataContract]
    [Serializable]
	public class SessionDescription
	{
		/// <summary>
		/// The string members start as "" for objects built with new. Deserialization skips
		/// constructors and initializers, so any member missing from the JSON arrives as null
		/// instead.
		/// </summary>
		public SessionDescription()  { }
		private String _FormID = "";
		private String _FormName = "";
		private int _FormRevision;
		private bool _Active;
		private String _Descriptor = "";
		private int _SessionID;
		private String _Queue = "";
		private bool _Locked;
		private String _LockUser = "";
		private String _LockDate = "";
		private AttachmentDescription[] _Attachments;
		/// <summary>
		/// Maps here is a plain string array, unlike ServerResponse.Maps, which holds
		/// MapDescription objects.
		/// </summary>
		private string[] _Maps;

		[DataMember]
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

		[DataMember]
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

		[DataMember]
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

		[DataMember]
		public bool Active
		{
			get
			{
				return _Active;
			}

			set
			{
				_Active = value;
			}
		}

		[DataMember]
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

		[DataMember]
		public int SessionID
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

        /// <summary>
        /// These auto-properties have no initializer, so they start null, unlike the other string
        /// members, which default to "".
        /// </summary>
        [DataMember]
        public String SessionUUID { get; set; }

        [DataMember]
        public String ParentSessionUUID { get; set; }

		[DataMember]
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

		/// <summary>
		/// Locked, LockUser and LockDate are independent setters. Clearing Locked does not clear
		/// the lock user or lock date.
		/// </summary>
		[DataMember]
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

		[DataMember]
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

		[DataMember]
		public String LockDate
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

		[DataMember]
		public AttachmentDescription[] Attachments
		{
			get
			{
				return _Attachments;
			}

			set
			{
				_Attachments = value;
			}
		}

		[DataMember]
		public string[] Maps
		{
			get
			{
				return _Maps;
			}
			set
			{
				_Maps = value;
			}
		}
	}
	#endregion
}

namespace TalroVel.CalreTo.Server.Error
{
    #region ServerException and children
    [DataContract]
    [Serializable]
    public class ServerException
    {
        private ServerException _InnerException;
        private String _HelpLink;
        private String _Message;
        private String _Source;
        private String _StackTrace;

        /// <summary>
        /// The constructor recurses once per level of the inner exception chain, so the copy has
        /// the same depth as the original. A null ex throws on first access. StackTrace is null for
        /// an exception that was never thrown.
        /// </summary>
        public ServerException(Exception ex)
        {
            _HelpLink = ex.HelpLink;
            _Message = ex.Message;
            _Source = ex.Source;
            _StackTrace = ex.StackTrace;
            if (ex.InnerException != null)
            {
                _InnerException = new ServerException(ex.InnerException);
            }
        }

        /// <summary>
        /// Marking the constructor obsolete as an error makes any call to it in source fail to
        /// compile. Reflection-based creators, such as XmlSerializer, can still use it, which is
        /// why it stays public.
        /// </summary>
        [Obsolete("This constructor is only used for serialization. Do not explicitly use.", true)]
        public ServerException() { }

        [DataMember]
        public ServerException InnerException
        {
            get
            {
                return _InnerException;
            }
            set
            {
                _InnerException = value;
            }
        }

        [DataMember]
        public String HelpLink
        {
            get
            {
                return _HelpLink;
            }
            set
            {
                _HelpLink = value;
            }
        }
      
        [DataMember]
        public String Message
        {
            get
            {
                return _Message;
            }
            set
            {
                _Message = value;
            }
        }

        [DataMember]
        public String Source
        {
            get
            {
                return _Source;
            }
            set
            {
                _Source = value;
            }
        }

        [DataMember]
        public String StackTrace
        {
            get
            {
                return _StackTrace;
            }
            set
            {
                _StackTrace = value;
            }
        }
    }

    /// <summary>
    /// ServerError adds no data beyond the wrapped exception. The concrete subclass is what tells
    /// the receiver what kind of failure occurred.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ServerError
    {
        private ServerException _Exception;
        [DataMember]
        public ServerException Exception
        {
            get
            {
                return _Exception;
            }
            set
            {
                _Exception = value;
            }
        }
    }

    [DataContract]
    [Serializable]
    public class AuthenticationError : ServerError
    {
        /// <summary>
        /// Each flag is independent and defaults to false. Several can be true at once, and none
        /// being set is also valid.
        /// </summary>
        private bool _CustomerNotFound;
        private bool _UsernamePasswordFailure;
        private bool _AccountInactive;
        private bool _AccountLocked;
        private bool _PasswordChangeRequired;
        private bool _PasswordExpired;
        private bool _NotAdmin;
        private bool _NotAuthorized;

        [DataMember]
        public bool CustomerNotFound
        {
            get
            {
                return _CustomerNotFound;
            }
            set
            {
                _CustomerNotFound = value;
            }
        }

        [DataMember]
        public bool UsernamePasswordFailure
        {
            get
            {
                return _UsernamePasswordFailure;
            }
            set
            {
                _UsernamePasswordFailure = value;
            }
        }

        [DataMember]
        public bool AccountInactive
        {
            get
            {
                return _AccountInactive;
            }
            set
            {
                _AccountInactive = value;
            }
        }

        [DataMember]
        public bool AccountLocked
        {
            get
            {
                return _AccountLocked;
            }
            set
            {
                _AccountLocked = value;
            }
        }

        [DataMember]
        public bool PasswordChangeRequired
        {
            get
            {
                return _PasswordChangeRequired;
            }
            set
            {
                _PasswordChangeRequired = value;
            }
        }

        [DataMember]
        public bool PasswordExpired
        {
            get
            {
                return _PasswordExpired;
            }
            set
            {
                _PasswordExpired = value;
            }
        }

        [DataMember]
        public bool NotAdmin
        {
            get
            {
                return _NotAdmin;
            }
            set
            {
                _NotAdmin = value;
            }
        }

        [DataMember]
        public bool NotAuthorized
        {
            get
            {
                return _NotAuthorized;
            }
            set
            {
                _NotAuthorized = value;
            }
        }

        /// <summary>
        /// These two flags are auto-properties, but they serialize exactly like the field-backed
        /// flags above.
        /// </summary>
        [DataMember]
        public bool TokenExpired { get; set;  }

        [DataMember]
        public bool TokenMaxExceeded { get; set; }

        public AuthenticationError()
        {
            // No Errors to set
        }
    }

    [DataContract]
    [Serializable]
    public class NetworkError : ServerError
    {
        /// <summary>
        /// Status starts as UnknownError only for objects built with new. A deserialized
        /// NetworkError whose JSON lacks Status gets the enum's zero value,
        /// WebExceptionStatus.Success.
        /// </summary>
        private System.Net.WebExceptionStatus _Status = System.Net.WebExceptionStatus.UnknownError;

        [DataMember]
        public System.Net.WebExceptionStatus Status { get { return _Status; } set { _Status = value; } }
    }


    [DataContract]
    [Serializable]
    public class ExpectedError : ServerError
    {
        /// <summary>
        /// Details is free text chosen by whoever raises the error; nothing here checks or formats
        /// it.
        /// </summary>
        private string _Details;
        [DataMember]
        public string Details
        {
            get
            {
                return _Details;
            }
            set
            {
                _Details = value;
            }
        }
    }

    /// <summary>
    /// InternalError adds no members; its type alone marks the failure, and it still carries the
    /// inherited Exception.
    /// </summary>
    [DataContract]
    [Serializable]
    public class InternalError : ServerError { }

    /// <summary>
    /// This NotAuthorized is a separate member from AuthenticationError.NotAuthorized. A receiver
    /// must check the concrete error type to know which one applies.
    /// </summary>
    [DataContract]
    [Serializable]
    public class LicenseError : ServerError
    {
        /// <summary>
        /// Indicates that an applicable license does not exist.
        /// </summary>
        [DataMember]
        public bool NoValidLicense { get; set; }

        /// <summary>
        /// Indicates that the attempted user does not have access to the requested application.
        /// </summary>
        [DataMember]
        public bool NotAuthorized { get; set; }
    }
    #endregion
}
