/*
 * ServerResponse is one envelope for every server reply: a Success flag, an optional ServerError,
 * a few scalar slots (bool, int, string, date string) and many typed arrays, most of which stay
 * null in any one reply. FromJSON and ToJSON convert it to and from UTF-8 JSON with
 * DataContractJsonSerializer. Both pass a list of known types so that a derived error class in
 * Error keeps its real type through a round trip. The constructors stamp a UTC ResponseDate and a
 * ServerInformation block; the longer one also builds ServerCredentials from user details. The
 * properties only store and return their fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using System.Reflection;

using TalroVel.CalreTo.Server.Error;
using TalroVel.CalreTo.Server.ServerInterface;
using TalroVel.CalreTo.Server.ServerInterface.DRS;

namespace TalroVel.CalreTo.Server
{
    /// <summary>
    /// XmlSerializer needs each derived type that may sit in a base-typed member, here Error,
    /// declared up front. The same error classes therefore appear both here and in the known-type
    /// lists in FromJSON and ToJSON. A new ServerError subclass must be added in all three places,
    /// or it fails to serialize.
    /// </summary>
    [XmlInclude(typeof(ServerError))]
    [XmlInclude(typeof(NetworkError))]
    [XmlInclude(typeof(AuthenticationError))]
    [XmlInclude(typeof(ExpectedError))]
    [XmlInclude(typeof(InternalError))]
    [XmlInclude(typeof(LicenseError))]
    [XmlInclude(typeof(ServerException))]
    [DataContract]
    [Serializable]
    public class ServerResponse
    {
        /// <summary>
        /// Field initializers apply only to objects built with a constructor.
        /// DataContractJsonSerializer creates objects without running constructors or initializers.
        /// A deserialized reply whose JSON lacks ResponseVersion therefore reads 0, not 1, and one
        /// lacking ResponseDate reads null.
        /// </summary>
        private int _ResponseVersion = 1;
        /// <summary>
        /// Both constructors overwrite this value, so the empty string is never seen on an instance
        /// built with new.
        /// </summary>
        private String _ResponseDate = "";
        private bool _Success;
        private bool _BoolData;
        /// <summary>
        /// The date is kept as a string, so no parsing or time zone conversion happens here; the
        /// producer chooses the format.
        /// </summary>
        private String _DateTimeData = "";
        private ServerCredentials _ServerCredentials;
        private int _IntegerData;
        private String _StringData;
        private String[] _StringDataArray;
        private FormTemplateDescription[] _FormTemplates;
        private SessionDescription[] _Sessions;
        private DemographicField[] _Demographics;
        private ServerError _Error;
        private AuthToken _AuthToken;
        private ServerInformation _ServerInfo;
        private Key _Key;
        private AppDescription[] _Apps;
        private AppFileDescription[] _AppFiles;
        private CustomerDetails[] _Customers;
        private ServerCredentials[] _Users;
        private GroupDetails[] _Groups;
        private History[] _History;
        private DataExchange _DataExchange;
        private DataExchange[] _DataExchanges;
        private AppDataBundleDescription[] _AppDataBundle;
        private DRSResponse _DRSResponse;
        /// <summary>
        /// A reply can nest another whole ServerResponse, which serializes recursively with the
        /// same rules and known types.
        /// </summary>
        private ServerResponse _ChildResponse;
        private ProductDescription[] _Products;
        private MailNotification[] _MailNotifications;
        private MailDetail[] _MailDetail;
        private DataResourceDescription[] _DataResources;
        private CompilerError[] _CompilerErrors;
        private ScriptReferenceDescription[] _ScriptReferences;
        private ReportPageImage[] _ReportPageImages;
        private BrandingInformation _BrandingInformation;
        private MapDescription[] _Maps;

        /// <summary>
        /// The string is encoded to UTF-8 bytes and read back through a MemoryStream, because the
        /// serializer reads streams, not strings. A null json throws from Encoding.GetBytes.
        /// Malformed JSON, or a type hint outside the known-type list, throws from ReadObject.
        /// </summary>
        public static ServerResponse FromJSON(String json)
        {
            byte[] jsonbytes = Encoding.UTF8.GetBytes(json);
            using (MemoryStream mem = new MemoryStream(jsonbytes))
            {
                // The order differs from the list in ToJSON, but only the set of types matters.
                // The two sets must stay equal, or text written by ToJSON may not read back here.
                List<Type> knownTypes = new List<Type>();
                knownTypes.Add(typeof(ServerCredentials));
                knownTypes.Add(typeof(AuthenticationError));
                knownTypes.Add(typeof(ExpectedError));
                knownTypes.Add(typeof(InternalError));
                knownTypes.Add(typeof(LicenseError));
                knownTypes.Add(typeof(NetworkError));
                knownTypes.Add(typeof(ServerException));
                knownTypes.Add(typeof(ServerError));
                // A fresh serializer is built on every call, so calls share no serializer state.
                DataContractJsonSerializer dcj = new DataContractJsonSerializer(typeof(ServerResponse),knownTypes);
                return (ServerResponse)dcj.ReadObject(mem);
            }
        }

        /// <summary>
        /// The reply is written to an in-memory stream, then decoded as UTF-8, which is the
        /// encoding DataContractJsonSerializer writes by default. The result is the same kind of
        /// text that FromJSON accepts.
        /// </summary>
        public static String ToJSON(ServerResponse svrResponse)
        {
            using (MemoryStream mem = new MemoryStream())
            {
                List<Type> knownTypes = new List<Type>();
                knownTypes.Add(typeof(ServerCredentials));
                knownTypes.Add(typeof(ServerError));
                knownTypes.Add(typeof(InternalError));
                knownTypes.Add(typeof(AuthenticationError));
                knownTypes.Add(typeof(ExpectedError));
                knownTypes.Add(typeof(LicenseError));
                knownTypes.Add(typeof(NetworkError));
                knownTypes.Add(typeof(ServerException));
                DataContractJsonSerializer dcj = new DataContractJsonSerializer(typeof(ServerResponse),knownTypes);
                dcj.WriteObject(mem, svrResponse);
                // ToArray copies only the bytes actually written, not the unused capacity of the
                // stream's buffer, so no trailing zero bytes end up in the string.
                return Encoding.UTF8.GetString(mem.ToArray());
            }
        }

        /// <summary>
        /// Each DataMember takes its JSON key from the property name, not the field name. Renaming
        /// a property changes the wire format for every client reading these replies.
        /// </summary>
        [DataMember]
        public int ResponseVersion
        {
            get
            {
                return _ResponseVersion;
            }
            set
            {
                _ResponseVersion = value;
            }
        }

        [DataMember]
        public String ResponseDate
        {
            get
            {
                return _ResponseDate;
            }
            set
            {
                _ResponseDate = value;
            }
        }

        [DataMember]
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

        [DataMember]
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

        [DataMember]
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

        [DataMember]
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

        [DataMember]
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

        [DataMember]
        public String[] StringDataArray
        {
            get
            {
                return _StringDataArray;
            }
            set
            {
                _StringDataArray = value;
            }
        }

        [DataMember]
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

        [DataMember]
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

        [DataMember]
        public DemographicField[] Demographics
        {
            get
            {
                return _Demographics;
            }
            set
            {
                _Demographics = value;
            }
        }

        [DataMember]
        public String DateTimeData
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

        [DataMember]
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

        /// <summary>
        /// The JSON key is "Token", while the backing field is _AuthToken.
        /// </summary>
        [DataMember]
        public AuthToken Token
        {
            get
            {
                return _AuthToken;
            }
            set
            {
                _AuthToken = value;
            }
        }

        /// <summary>
        /// Every constructor fills this block, so a reply built with new always carries a
        /// ServerInformation, even when other members are null.
        /// </summary>
        [DataMember]
        public ServerInformation ServerInformation
        {
            get
            {
                return _ServerInfo;
            }
            set
            {
                _ServerInfo = value;
            }
        }

        [DataMember]
        public Key Key
        {
            get
            {
                return _Key;
            }
            set
            {
                _Key = value;
            }
        }

        [DataMember]
        public AppDescription[] Apps
        {
            get
            {
                return _Apps;
            }
            set
            {
                _Apps = value;
            }
        }

        [DataMember]
        public AppFileDescription[] AppFiles
        {
            get
            {
                return _AppFiles;
            }
            set
            {
                _AppFiles = value;
            }
        }

        [DataMember]
        public CustomerDetails[] Customers
        {
            get
            {
                return _Customers;
            }
            set
            {
                _Customers = value;
            }
        }

        [DataMember]
        public ServerCredentials[] Users
        {
            get
            {
                return _Users;
            }
            set
            {
                _Users = value;
            }
        }

        [DataMember]
        public GroupDetails[] Groups
        {
            get
            {
                return _Groups;
            }
            set
            {
                _Groups = value;
            }
        }

        [DataMember]
        public History[] History
        {
            get
            {
                return _History;
            }
            set
            {
                _History = value;
            }
        }

        [DataMember]
        public DataExchange DataExchange
        {
            get
            {
                return _DataExchange;
            }
            set
            {
                _DataExchange = value;
            }
        }

        [DataMember]
        public DataExchange[] DataExchanges
        {
            get
            {
                return _DataExchanges;
            }
            set
            {
                _DataExchanges = value;
            }
        }

        [DataMember]
        public AppDataBundleDescription[] AppDataBundle
        {
            get
            {
                return _AppDataBundle;
            }
            set
            {
                _AppDataBundle = value;
            }
        }

        [DataMember]
        public DRSResponse DRSResponse
        {
            get
            {
                return _DRSResponse;
            }
            set
            {
                _DRSResponse = value;
            }
        }

        /// <summary>
        /// Nesting has no depth limit here; the serializer walks the chain until it reaches a null
        /// ChildResponse.
        /// </summary>
        [DataMember]
        public ServerResponse ChildResponse
        {
            get
            {
                return _ChildResponse;
            }
            set
            {
                _ChildResponse = value;
            }
        }

        [DataMember]
        public ProductDescription[] Products
        {
            get
            {
                return _Products;
            }
            set
            {
                _Products = value;
            }
        }

        [DataMember]
        public MailNotification[] MailNotifications
        {
            get
            {
                return _MailNotifications;
            }
            set
            {
                _MailNotifications = value;
            }
        }

        /// <summary>
        /// The plural key "MailDetails" is backed by the singular field _MailDetail.
        /// </summary>
        [DataMember]
        public MailDetail[] MailDetails
        {
            get
            {
                return _MailDetail;
            }
            set
            {
                _MailDetail = value;
            }
        }

		[DataMember]
		public DataResourceDescription[] DataResources
		{
			get
			{
				return _DataResources;
			}
			set
			{
				_DataResources = value;
			}
		}

        [DataMember]
        public CompilerError[] CompilerErrors
        {
            get
            {
                return _CompilerErrors;
            }
            set
            {
                _CompilerErrors = value;
            }
        }

        [DataMember]
        public ScriptReferenceDescription[] ScriptReferences
        {
            get
            {
                return _ScriptReferences;
            }
            set
            {
                _ScriptReferences = value;
            }
        }

        [DataMember]
        public ReportPageImage[] ReportPageImages
        {
            get
            {
                return _ReportPageImages;
            }
            set
            {
                _ReportPageImages = value;
            }
        }

        [DataMember]
        public BrandingInformation BrandingInformation
        {
            get
            {
                return _BrandingInformation;
            }
            
            set
            {
                _BrandingInformation = value;
            }
        }

        [DataMember]
        public MapDescription[] Maps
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


        /// <summary>
        /// DateTime.Now.ToUniversalTime() gives the current UTC time, and "+00:00" is appended as
        /// literal text. For example, a local time of 14:05:09 on a machine at UTC+2 becomes
        /// "...T12:05:09+00:00". The value is truncated to whole seconds.
        /// </summary>
        public ServerResponse(string dataReplicationEndpoint = "", List<AuthorizedApp> apps = null, String brandingDate = null, string mapboxAPIKey = "")
        {
            _ResponseDate = DateTime.Now.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss+00:00");
            // Version comes from the assembly that defines the runtime type of this object. Empty
            // strings for the endpoint and the map key become null. A null apps list gives a null
            // License; otherwise the License wraps the list passed in. brandingDate passes through
            // unchanged, so an empty string stays empty rather than becoming null.
            _ServerInfo = new ServerInformation()
            {
                Version = System.Reflection.Assembly.GetAssembly(this.GetType()).GetName().Version.ToString(),
                DataReplicationEndpoint = !string.IsNullOrEmpty(dataReplicationEndpoint) ? dataReplicationEndpoint : null,
                License = apps == null ? null : new License { Apps = apps },
                BrandingLastUpdated = brandingDate != null ? brandingDate : null,
                MapboxAPIKey = (!string.IsNullOrEmpty(mapboxAPIKey) ? mapboxAPIKey : null)
            };
        }

        /// <summary>
        /// This constructor chains to the first one for ResponseDate and ServerInformation, then
        /// adds ServerCredentials. privileges, subscriptions, groupMembership and otherDemographics
        /// must not be null, because ToArray and Keys are called on them. ToArray copies each list,
        /// so later changes to the caller's lists do not reach the credentials.
        /// </summary>
        public ServerResponse(
            string customerName, 
            string userId, 
            string userName, 
            int userType, 
            string firstName, 
            string middleName, 
            string lastName, 
            Dictionary<string, string> otherDemographics, 
            List<string> privileges, 
            List<Subscription> subscriptions,
			string dataReplicationEndpoint,
			List<AuthorizedApp> authorizedApps,
            List<GroupDetails> groupMembership,
            String brandingDate,
            string mapboxAPIKey) : this(dataReplicationEndpoint, authorizedApps, brandingDate, mapboxAPIKey)
        {
            _ServerCredentials = new ServerCredentials() {
                CustomerName = customerName,
                UserID = userId,
                UserName = userName,
                UserType = userType,
                FirstName = firstName,
                MiddleName = middleName,
                LastName = lastName,
				Privileges = privileges.ToArray(),
				Subscriptions = subscriptions.ToArray(),
                Groups = groupMembership.ToArray()
            };

            // Every demographic key is scanned, but only a key equal to "email" ignoring case is
            // copied; all other entries are dropped. With no such key, Email stays unset. If a
            // case-sensitive dictionary holds both "Email" and "EMAIL", the one enumerated last
            // wins.
            foreach (String key in otherDemographics.Keys)
            {
                if (String.Compare(key, "email", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    _ServerCredentials.Email = otherDemographics[key];
                }
            }
        }
    }
}
