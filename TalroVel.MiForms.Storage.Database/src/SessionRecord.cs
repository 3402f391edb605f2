/*
 * Holds one local form session as typed properties that MiFormsDatabase saves inside its XML file.
 * On commit, the base class writes every public property of this record by reflection as a child
 * element named after the property. On read, SetValue uses each element name to find the property
 * and converts the text back to its type. While Read fills in a new record it has not yet been
 * added, so ValueChanged has no subscriber and the setters it calls trigger no commits.
 */
using System;

namespace TalroVel.MiForms.Storage.Database
{
	/// <summary>
	/// Record of a local form session. Most setters raise a change and so may autocommit.
	/// Temporary, AnotoInkFile, LockedMachine and UseNonPODPattern do not raise one, so setting
	/// them alone does not save. They are still written whenever any other change or explicit
	/// commit saves the file.
	/// </summary>
	public class SessionRecord : MiFormsDatabaseRecord
	{
		/// <summary>
		/// The Type attribute written for this record is "Session", and Read compares it
		/// case-insensitively to create a SessionRecord again, so changing this string stops
		/// earlier files from loading as sessions.
		/// </summary>
		public SessionRecord()
		{
			_strType = "Session";
		}

		/// <summary>
		/// Each setter stores the value before raising the change, so an autocommit writes the new
		/// value. Once the record is added to an open database with AutoCommit on, each set can
		/// rewrite the whole file, unless the commit interval holds it back.
		/// </summary>
		public string	Descriptor	{	get	{	return _strDescriptor;	}	set	{	_strDescriptor = value;	TriggerEvent();	}	}
		public string	SessionID		{	get	{	return _strSessionID;		}	set	{	_strSessionID = value;		TriggerEvent();	}	}
		public string	FileName		{	get	{	return _strFileName;		}	set	{	_strFileName = value;		TriggerEvent();	}	}
		public string FormID			{	get	{	return _strFormID;		}	set	{	_strFormID = value;		TriggerEvent();	}	}
		public string FormName		{	get	{	return _strFormName;		}	set	{	_strFormName = value;	TriggerEvent();	}	}
		/// <summary>
		/// Reflection still finds this deprecated property, so it keeps being written to and read
		/// from the file.
		/// </summary>
		[Obsolete("This property is deprecated, use FormRevision instead.", false)]
		public string FormVersion	{	get	{	return _strFormVersion;	}	set	{	_strFormVersion = value;	TriggerEvent();	}	}
		/// <summary>
		/// Read converts this with Convert.ToInt32, so any non-numeric text in the element makes
		/// the read throw.
		/// </summary>
		public int FormRevision		{	get	{	return _iFormRevision;	}	set	{	_iFormRevision = value;	TriggerEvent();	}	}
		public string FormDescription {	get	{	return _strFormDescription;	}	set	{	_strFormDescription = value;	TriggerEvent();	}	}

		/// <summary>
		/// Written as "True" or "False" and read back with Convert.ToBoolean.
		/// </summary>
		public bool HasValidationErrors {get { return _bValidationErrors; } set { _bValidationErrors = value; TriggerEvent(); } }
		public bool HasCriticalValidationErrors {get { return _bCriticalValidationErrors; } set { _bCriticalValidationErrors = value; TriggerEvent(); } }
		public bool HasNonCriticalValidationErrors {get { return _bNonCriticalValidationErrors; } set { _bNonCriticalValidationErrors = value; TriggerEvent(); } }

		public bool	AllowShare		{	get	{	return _bAllowShare;		}	set	{	_bAllowShare = value;		TriggerEvent();	}	}
		/// <summary>
		/// Written with ToString and restored with Convert.ToInt64.
		/// </summary>
		public long ServerDownloadTime	{	get	{	return _nServerDownloadTime;	}	set	{	_nServerDownloadTime = value;	TriggerEvent();	}	}
		public long LastModifiedTime	{	get	{	return _nLastModifiedTime;	}	set	{	_nLastModifiedTime = value;	TriggerEvent();	}	}
		public bool	DatapathsRun	{	get	{	return _bDatapathsRun;		}	set	{	_bDatapathsRun = value;		TriggerEvent();	}	}
		public bool	AutoExport	{	get	{	return _bAutoExport;		}	set	{	_bAutoExport = value;	TriggerEvent();	}	}
		public bool	AutoShare	{	get	{	return _bAutoShare;		}	set	{	_bAutoShare = value;	TriggerEvent();	}	}
		public string	ThumbnailFileName	{	get	{	return _strThumbnailFileName;	}	set	{	_strThumbnailFileName = value;	TriggerEvent();	}	}
		public bool	SharedSession		{	get	{	return _bSharedSession;	}	set	{	_bSharedSession = value;		TriggerEvent();	}	}
		public bool ReadOnly {get { return _bReadOnly; } set { _bReadOnly = value; TriggerEvent(); } }
		public int OutboxStatus	{	get	{	return _OutboxStatus;	}	set	{	_OutboxStatus = value;	TriggerEvent();	}	}
		public bool NonAutoSaved {	get	{	return _NonAutoSaved;	}	set	{	_NonAutoSaved = value;	TriggerEvent();	}	}
		/// <summary>
		/// Save, autosave and outbox dates default to DateTime.MinValue to mean not yet set. They
		/// are stored to the second only, so sub-second parts are lost on a round trip.
		/// </summary>
		public System.DateTime SaveDate	{	get	{	return _SaveDate;	}	set	{	_SaveDate = value;	TriggerEvent();	}	}
		public System.DateTime AutosaveDate	{	get	{	return _AutosaveDate;	}	set	{	_AutosaveDate = value;	TriggerEvent();	}	}
		public System.DateTime OutboxInitialDate	{	get	{	return _OutboxInitialDate;	}	set	{	_OutboxInitialDate = value;	TriggerEvent();	}	}
		public int OutboxAttempts {	get	{	return _OutboxAttempts;	}	set	{	_OutboxAttempts = value;	TriggerEvent();	}	}
		public System.DateTime OutboxLastDate	{	get	{	return _OutboxLastDate;	}	set	{	_OutboxLastDate = value;	TriggerEvent();	}	}


		public bool Temporary {	get	{	return _Temporary;	}	set	{	_Temporary = value; } }

		public string AnotoInkFile {get { return _AnotoInkFile; } set { _AnotoInkFile = value;}}

		public string LockedMachine {get { return _LockedMachine; } set { _LockedMachine = value;}}

		/// <summary>
		/// The XML element takes the property name UseNonPODPattern, not the field name, so
		/// renaming the field leaves the file format unchanged.
		/// </summary>
		public bool UseNonPODPattern
		{
			get { return _Use_NonPOD_Pattern; }
			set { _Use_NonPOD_Pattern = value; }
		}

		/// <summary>
		/// Strings start as "" rather than null. The base Commit writes an empty string as an empty
		/// element, which gives Read no Text node, so the property keeps this "" default on reload.
		/// </summary>
		private string _strDescriptor		="";
		private string _strSessionID			="";
		private string _strFileName			="";
		private string _strFormID				="";
		private string _strFormName			="";
		private string _strFormVersion		="";
		/// <summary>
		/// An unset revision is stored and reloaded as 0.
		/// </summary>
		private int _iFormRevision;
		private string _strFormDescription	="";
		private string _strThumbnailFileName= "";

		private bool _bValidationErrors;
		private bool _bCriticalValidationErrors;
		private bool _bNonCriticalValidationErrors;

		private bool _bAllowShare;
		private long _nServerDownloadTime;
		private long _nLastModifiedTime;
		private bool _bDatapathsRun;
		private bool _bAutoExport;
		private bool _bAutoShare;
		private bool _bSharedSession;
		private bool _bReadOnly;

		private bool			_Temporary;
		private System.DateTime	_SaveDate = System.DateTime.MinValue;
		private System.DateTime	_AutosaveDate = System.DateTime.MinValue;
		private int				_OutboxStatus;
		private bool			_NonAutoSaved;
		private int				_OutboxAttempts;
		private System.DateTime _OutboxInitialDate = System.DateTime.MinValue;   // the time this session was initially added to the outbox
		private System.DateTime _OutboxLastDate = System.DateTime.MinValue;      // the time of the most recent attempt to process the outbox
		private string			_AnotoInkFile =	"";
		private string			_LockedMachine= "";

		private bool			_Use_NonPOD_Pattern;
	}
}
