/*
 * Database record of one user, tagged with type "User". Each setter first stores its value and
 * then calls the base's TriggerEvent, so every assignment, even of an unchanged value, raises that
 * hook once.
 */
using System;

namespace TalroVel.MiForms.Storage.Database
{
	/// <summary>
	/// Record of one user of the client: the local account and, for server users, the server login.
	/// </summary>
	public class UserRecord : MiFormsDatabaseRecord
	{
		public UserRecord()
		{
			// Sets the type tag before any property is assigned.
			_strType = "User";
		}

		/// <summary>
		/// Strings start empty rather than null; the flags start false and IconNum at 0.
		/// </summary>
		private string		_strUserName = "";
		private string		_strPassword = "";
		private bool		_bServerUser;
		private int			_iIconNum;
		private string		_strFirstName = "";
		private string		_strMiddleName = "";
		private string		_strLastName = "";
		private string		_strEmail = "";
		private bool		_bHidden;
		/// <summary>
		/// Starts at DateTime.MinValue until a login time is assigned.
		/// </summary>
		private DateTime	_LastLogin = DateTime.MinValue;

		public string	UserName	{	get	{	return _strUserName;	}	set	{	_strUserName = value;	TriggerEvent();	}	}
		/// <summary>
		/// Stores the given string as it is; this class neither hashes nor encodes it.
		/// </summary>
		public string	Password	{	get	{	return _strPassword;	}	set	{	_strPassword = value;	TriggerEvent();	}	}
		public bool		ServerUser	{	get	{	return _bServerUser;	}	set	{	_bServerUser = value;	TriggerEvent();	}	}
		public int		IconNum		{	get	{	return _iIconNum;		}	set	{	_iIconNum = value;		TriggerEvent();	}	}
		public string	FirstName	{	get	{	return _strFirstName;	}	set	{	_strFirstName = value;	TriggerEvent();	}	}
		public string	MiddleName	{	get	{	return _strMiddleName;	}	set	{	_strMiddleName = value;	TriggerEvent();	}	}
		public string	LastName	{	get	{	return _strLastName;	}	set	{	_strLastName = value;	TriggerEvent();	}	}
		public string	Email		{	get	{	return _strEmail;		}	set	{	_strEmail = value;		TriggerEvent();	}	}
		public bool		Hidden		{	get	{	return _bHidden;		}	set	{	_bHidden = value;		TriggerEvent();	}	}
		public DateTime	LastLogin	{	get	{	return _LastLogin;		}	set	{	_LastLogin = value;		TriggerEvent();	}	}
	}
}
