/*
 * Holds one picklist entry tagged Picklist, so Read rebuilds it as this class. Every setter raises
 * the change event, so with auto-commit on, each assignment can rewrite the database file. Commit
 * writes each public property as an element by reflection, including the obsolete FormVersion, and
 * SetValue restores them by name.
 */
using System;

namespace TalroVel.MiForms.Storage.Database
{
	public class PicklistRecord : MiFormsDatabaseRecord
	{
		public string FormID {get { return _strFormID; } set {_strFormID = value; TriggerEvent(); } }
		[Obsolete("This property is deprecated, use FormRevision instead.", false)]
		public string FormVersion { get { return _strFormVersion; } set { _strFormVersion = value; TriggerEvent(); } }
		/// <summary>
		/// Written with ToString and parsed back with Convert.ToInt32, so a non-numeric value in
		/// the file makes Read fail.
		/// </summary>
		public int FormRevision { get { return _iFormRevision; } set { _iFormRevision = value; TriggerEvent(); } }
		public string PicklistName {get { return _strPicklistName; } set {_strPicklistName = value; TriggerEvent(); } }
		public bool ServerPopulated {get { return _bServerPopulated; } set {_bServerPopulated = value; TriggerEvent(); } }
		public long LastDownloadTime {get { return _nLastDownloadTime; } set {_nLastDownloadTime = value; TriggerEvent(); } }
		public string Data {get { return _strData; } set {_strData = value; TriggerEvent(); } }
		public long TTL {get { return _nTTL; } set {_nTTL = value; TriggerEvent(); } }

		private string		_strFormID				=	"";
		private string		_strFormVersion			=	"";
		private int			_iFormRevision;
		private string		_strPicklistName		=	"";
		private bool		_bServerPopulated;
		private long		_nLastDownloadTime;
		private string		_strData				=	"";

		private long		_nTTL;


		public PicklistRecord()
		{
			_strType = "Picklist";
		}
	}
}
