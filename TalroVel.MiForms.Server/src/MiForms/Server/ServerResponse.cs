/*
 * Generic reply envelope: a Success flag, an optional typed error and several typed payload slots
 * (bool, int, string, date, one blob, a list of blobs, template and session lists, credentials,
 * features). Each slot is a plain get/set property with no checks, so an unset slot keeps its
 * default: false, 0, DateTime.MinValue or null. Nothing links the slots to one another, so readers
 * must know which slot a given reply uses.
 */
using System;
using System.Xml.Serialization;

using TalroVel.MiForms.Server.Error;

namespace TalroVel.MiForms.Server
{
    /// <summary>
    /// Reply of every ServerInterfaceEx call. XmlSerializer only writes the error subtypes if they
    /// are declared here, because Error holds a ServerError that may really be any of its subclasses.
    /// </summary>
    [XmlInclude(typeof(ServerError))]
    [XmlInclude(typeof(NetworkError))]
    [XmlInclude(typeof(AuthenticationError))]
    [XmlInclude(typeof(ExpectedError))]
    [XmlInclude(typeof(InternalError))]
    [XmlInclude(typeof(LicenseError))]
    [Serializable]
    public class ServerResponse
    {
        /// <summary>
        /// False by default, so a response that is built but never marked successful reads as a
        /// failure.
        /// </summary>
        private bool _Success;
        private bool _BoolData;
        /// <summary>
        /// Defaults to DateTime.MinValue, so a reader cannot tell an unset date from one that
        /// really holds that value.
        /// </summary>
        private DateTime _DateTimeData;
        /// <summary>
        /// May be null; ServerCredentials' Password getter returns an empty string, so only the
        /// EncryptedPassword form of a password can travel in a response.
        /// </summary>
        private ServerCredentials _ServerCredentials;
        /// <summary>
        /// May be null; a freshly created ServerFeatures reports Compression as false.
        /// </summary>
        private ServerFeatures _ServerFeatures;
        private int _IntegerData;
        private String _StringData;
        /// <summary>
        /// Two separate slots: BinaryData for one blob and BinaryDataArray for several; either may
        /// be null, and the inner arrays of the second may be null too.
        /// </summary>
        private byte[] _BinaryData;
        private byte[][] _BinaryDataArray;
        private FormTemplateDescription[] _FormTemplates;
        private SessionDescription[] _Sessions;
        /// <summary>
        /// Null when no error was recorded.
        /// </summary>
        private ServerError _Error;

        /// <summary>
        /// Success and Error are set independently; nothing here keeps them in agreement, so a
        /// response may carry Success with an Error set, or a failure with Error null.
        /// </summary>
        public bool Success
        {
            get
            {
                return _Success;
            }
            set
            {
                _Success = value;
            }
        }

        public bool BoolData
        {
            get
            {
                return _BoolData;
            }
            set
            {
                _BoolData = value;
            }
        }

        public ServerCredentials ServerCredentials
        {
            get
            {
                return _ServerCredentials;
            }
            set
            {
                _ServerCredentials = value;
            }
        }

        public ServerFeatures ServerFeatures
        {
            get
            {
                return _ServerFeatures;
            }
            set
            {
                _ServerFeatures = value;
            }
        }

        /// <summary>
        /// Defaults to 0, which cannot be told apart from a real count or ID of 0.
        /// </summary>
        public int IntegerData
        {
            get
            {
                return _IntegerData;
            }
            set
            {
                _IntegerData = value;
            }
        }

        public String StringData
        {
            get
            {
                return _StringData;
            }
            set
            {
                _StringData = value;
            }
        }

        public byte[] BinaryData
        {
            get
            {
                return _BinaryData;
            }
            set
            {
                _BinaryData = value;
            }
        }

        public byte[][] BinaryDataArray
        {
            get
            {
                return _BinaryDataArray;
            }
            set
            {
                _BinaryDataArray = value;
            }
        }

        public FormTemplateDescription[] FormTemplates
        {
            get
            {
                return _FormTemplates;
            }
            set
            {
                _FormTemplates = value;
            }
        }

        public SessionDescription[] Sessions
        {
            get
            {
                return _Sessions;
            }
            set
            {
                _Sessions = value;
            }
        }

        public DateTime DateTimeData
        {
            get
            {
                return _DateTimeData;
            }
            set
            {
                _DateTimeData = value;
            }
        }

        /// <summary>
        /// Declared as the base type. At run time this may hold AuthenticationError, LicenseError,
        /// NetworkError, ExpectedError or InternalError.
        /// </summary>
        public ServerError Error
        {
            get
            {
                return _Error;
            }
            set
            {
                _Error = value;
            }
        }
    }
}
