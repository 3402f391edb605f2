/*
 * Serializable holder of a user's server login: user and customer name, the password kept only in
 * encoded form, personal names, e-mail and a device ID. Every string starts empty except DeviceID.
 */
using System;
using System.Text;

namespace TalroVel.MiForms.Server {
	[Serializable]
	public sealed class ServerCredentials {
		private string	_User		= "";
		private string	_CID		= "";
		private string	_EncryptedPassword	= "";
		private string	_FirstName	= "";
		private string	_MiddleName	= "";
		private string	_LastName	= "";
		/// <summary>
		/// Filled with the local machine's name when the object is constructed; a caller or the
		/// serializer may overwrite it afterwards.
		/// </summary>
		private string	_DeviceID	= System.Environment.MachineName;
		private string	_Email		= "";

		public string User {
			get { 
				return _User;
			} 
			set { 
				_User = value;
			}
		}

		/// <summary>
		/// Backed by the _CID field; there is no separate customer-ID property, so CustomerName is
		/// the only way to read or write it.
		/// </summary>
		public string CustomerName {
			get { 
				return _CID;
			} 
			set { 
				_CID = value;
			}
		}

		/// <summary>
		/// Takes the password as Encryption.EncryptPassword gives it (its callers encrypt first) and
		/// keeps only its wire form, Base64 of the UTF-8 bytes, in EncryptedPassword. Reads as empty.
		/// </summary>
		public string Password {
			get { 
				// Always empty, so a serialized object carries no value under Password; the value
				// is only in EncryptedPassword.
				return "";
			} 
			set { 
				// A null or empty value leaves any earlier encoded password in place rather than
				// clearing it. Example: "ab" gives UTF-8 bytes 0x61 0x62 and is stored as "YWI=".
				if (!String.IsNullOrEmpty(value)) { 
					_EncryptedPassword	= Convert.ToBase64String (Encoding.UTF8.GetBytes(value));
				}
			}
		}

		public string EncryptedPassword {
			get { 
				return _EncryptedPassword;
			} 
			set { 
				_EncryptedPassword = value;
			}
		}

		public string FirstName {
			get { 
				return _FirstName;
			} 
			set { 
				_FirstName = value;
			}
		}

		public string MiddleName {
			get { 
				return _MiddleName;
			} 
			set { 
				_MiddleName = value;
			}
		}

		public string LastName {
			get { 
				return _LastName;
			} 
			set { 
				_LastName = value;
			}
		}

		public string DeviceID {
			get { 
				return _DeviceID;
			} 
			set { 
				_DeviceID = value;
			}
		}

		public string Email {
			get { 
				return _Email;
			} 
			set { 
				_Email = value;
			}
		}
	}
}
