/*
 * Carries a server failure in a form that can be serialized and sent back to a client.
 * ServerException copies an Exception's message, source, help link and stack trace, and it builds
 * a nested copy for each inner exception. ServerError holds one ServerException, and its
 * subclasses add what a caller can check without reading that text: authentication and licence
 * flags, a network status, or free-text details. Each property has a public getter and setter, so
 * an XML serializer can rebuild these objects from their data alone.
 */
using System;

namespace TalroVel.MiForms.Server.Error
{
    #region ServerException and children
    /// <summary>
    /// ServerException has no base class, so it cannot be thrown. It only holds copies of the
    /// strings taken from an exception.
    /// </summary>
    [Serializable]
    public class ServerException
    {
        private ServerException _InnerException;
        private String _HelpLink;
        private String _Message;
        private String _Source;
        private String _StackTrace;

        /// <summary>
        /// The values are copied once, so later changes to ex do not show here. A null ex throws
        /// NullReferenceException when its first property is read.
        /// </summary>
        public ServerException(Exception ex)
        {
            _HelpLink = ex.HelpLink;
            _Message = ex.Message;
            _Source = ex.Source;
            // StackTrace is null for an exception that was created but never thrown, and the copy
            // keeps that null.
            _StackTrace = ex.StackTrace;
            // Each level calls this same constructor. A chain of outer, middle and inner
            // exceptions becomes three nested ServerExceptions, and the nesting stops where an
            // InnerException is null.
            if (ex.InnerException != null)
            {
                _InnerException = new ServerException(ex.InnerException);
            }
        }

        /// <summary>
        /// Only for the XML serializer, which needs a public parameterless constructor.
        /// </summary>
        public ServerException() { }

        /// <summary>
        /// This is null when the copied exception had no inner exception. The setter lets the XML
        /// serializer rebuild the chain.
        /// </summary>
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
    /// Base class of every typed error. New subclasses must be added to the XmlInclude attributes
    /// on ServerResponse.
    /// </summary>
    [Serializable]
    public class ServerError
    {
        /// <summary>
        /// This stays null unless it is set. A typed error can therefore carry its flags or status
        /// without any exception text.
        /// </summary>
        private ServerException _Exception;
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

    [Serializable]
    public class AuthenticationError : ServerError
    {
        /// <summary>
        /// Each flag starts false and is set on its own. Nothing here makes them exclusive, so
        /// several of them can be true at once.
        /// </summary>
        private bool _CustomerNotFound;
        private bool _UsernamePasswordFailure;
        private bool _AccountInactive;
        private bool _AccountLocked;
        private bool _PasswordChangeRequired;
        private bool _PasswordExpired;
        private bool _NotAdmin;
        private bool _NotAuthorized;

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
    }

    [Serializable]
    public class NetworkError : ServerError
    {
        /// <summary>
        /// The default is UnknownError, not the enum's zero value, Success. An error whose status
        /// is never set therefore still does not read as success.
        /// </summary>
        private System.Net.WebExceptionStatus _Status = System.Net.WebExceptionStatus.UnknownError;

        public System.Net.WebExceptionStatus Status { get { return _Status; } set { _Status = value; } }
    }


    [Serializable]
    public class ExpectedError : ServerError
    {
        /// <summary>
        /// This is free text, null unless set. It is the only data this subclass adds to the base
        /// ServerError.
        /// </summary>
        private string _Details;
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
    /// This subclass adds no members. Its type is what marks the failure, and any detail sits in
    /// the inherited Exception.
    /// </summary>
    [Serializable]
    public class InternalError : ServerError { }

    /// <summary>
    /// NotAuthorized here concerns licence access, while AuthenticationError has its own
    /// NotAuthorized flag for the sign-in check.
    /// </summary>
    [Serializable]
    public class LicenseError : ServerError
    {
        /// <summary>
        /// Indicates that an applicable license does not exist.
        /// </summary>
        public bool NoValidLicense { get; set; }

        /// <summary>
        /// Indicates that the attempted user does not have access to the requested application.
        /// </summary>
        public bool NotAuthorized { get; set; }
    }
    #endregion
}
