/*
 * A serializable data-contract record of a user account: identity, names, type, active flag,
 * privileges, subscriptions and groups. The main logic is in Password. Setting a non-empty value
 * stores only an RC4-then-Base64 form in EncryptedPassword and then blanks the clear text, so
 * Password reads back empty.
 */
using System;
using TalroVel.CalreTo.DataReplication;
using System.Text;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server {
	[Serializable]
	[DataContract]
	public sealed class ServerCredentials {
		private string	_User		= "";
		private string	_UserID		= "";
		private bool _Active		= true;
		private int _UserType		= 0;
		private string	_CID		= "";
		private string	_Password	= "";
		private string	_EncryptedPassword	= "";
		private string	_FirstName	= "";
		private string	_MiddleName	= "";
		private string	_LastName	= "";
		/// <summary>
		/// Defaults to the name of the machine that creates the object, until DeviceID is set.
		/// </summary>
		private string	_DeviceID	= System.Environment.MachineName;
		private string	_Email		= "";

		[DataMember]
		public string UserName {
			get { 
				return _User;
			} 
			set { 
				_User = value;
			}
		}

		[DataMember]
		public string UserID {
			get { 
				return _UserID;
			} 
			set { 
				_UserID = value;
			}
		}

		[DataMember]
		public bool Active {
			get { 
				return _Active;
			} 
			set { 
				_Active = value;
			}
		}

		[DataMember]
		public int UserType {
			get { 
				return _UserType;
			} 
			set { 
				_UserType = value;
			}
		}

		/// <summary>
		/// CustomerName is stored in _CID; the two refer to the same value.
		/// </summary>
		[DataMember]
		public string CustomerName {
			get { 
				return _CID;
			} 
			set { 
				_CID = value;
			}
		}

		[DataMember]
		public string Password {
			get { 
				return _Password;
			} 
			set { 
				// Null or empty input is ignored, and any previous EncryptedPassword is kept
				// rather than cleared.
				if (!String.IsNullOrEmpty(value)) { 
					_Password			= value;
					// The RC4 result is a string; its UTF-8 bytes are then Base64-encoded.
					// Example: setting "abc" leaves Password as "" and EncryptedPassword as the
					// Base64 of the UTF-8 bytes of RC4("abc").
					_EncryptedPassword	= EncryptionProvider.EncryptPassword(_Password);
					_EncryptedPassword	= Convert.ToBase64String (Encoding.UTF8.GetBytes(_EncryptedPassword));
					// Blanking the field means the clear text is not kept or serialized, so the
					// getter returns "" after any successful set.
					_Password 			= "";
				}
			}
		}

		[DataMember]
		public string EncryptedPassword {
			get { 
				return _EncryptedPassword;
			} 
			// Stores the value as given, without the RC4 or Base64 steps that the Password setter
			// applies.
			set { 
				_EncryptedPassword = value;
			}
		}

		[DataMember]
		public string FirstName {
			get { 
				return _FirstName;
			} 
			set { 
				_FirstName = value;
			}
		}

		[DataMember]
		public string MiddleName {
			get { 
				return _MiddleName;
			} 
			set { 
				_MiddleName = value;
			}
		}

		[DataMember]
		public string LastName {
			get { 
				return _LastName;
			} 
			set { 
				_LastName = value;
			}
		}

		[DataMember]
		public string DeviceID {
			get { 
				return _DeviceID;
			} 
			set { 
				_DeviceID = value;
			}
		}

		[DataMember]
		public string Email {
			get { 
				return _Email;
			} 
			set { 
				_Email = value;
			}
		}

		[DataMember]
		public string[] Privileges { get; set; }

		[DataMember]
		public Subscription[] Subscriptions { get; set; }

		[DataMember]
		public string CreationDate { get; set; }

		[DataMember]
		public GroupDetails[] Groups { get; set; }
	}
}
