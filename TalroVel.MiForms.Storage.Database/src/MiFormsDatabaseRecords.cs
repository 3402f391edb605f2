/*
 * Holds the stored details of a form template and converts its two list fields to and from
 * delimited strings. Each property setter stores its value and then calls TriggerEvent. ImageList
 * and RelatedFileList skip that call when the new string is ordinally equal to the old one. The
 * Set methods write a list as comma-separated entries of '|'-separated fields, and the matching
 * Get methods split that same layout back into objects. FormRevision and FormRevisionString
 * combine the integer revision with the older FormVersion string.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TalroVel.MiForms.Storage.Database {
	public class TemplateRecord : MiFormsDatabaseRecord {
		private string _strFormID = "";
		private string _strFormName = "";
		private string _strFormVersion = "";
		private int _iFormRevision = 0;
		private string _strFormDescription = "";
		private long _nDownloadDate = 0;
		private string _strFileName = "";
		private string _strThumbnailFileName = "";
		private long _nFutureDeploymentDate = 0;
		private bool _bHide = false;
		private string _strImageList = "";
		private string _strRelatedFileList = "";

		public TemplateRecord() {
			// Sets the inherited _strType field so the base record identifies this record as a
			// template.
			this._strType = "Template";
		}

		public string FormID {
			get { return _strFormID; }
			set { _strFormID = value; TriggerEvent(); }
		}
		
		public string FormName {
			get { return _strFormName; }
			set { _strFormName = value; TriggerEvent(); }
		}
		
		[Obsolete("This property is deprecated, use FormRevision instead.")]
		public string FormVersion {
			get { return _strFormVersion; }
			set { _strFormVersion = value; TriggerEvent(); }
		}

		/// <summary>
		/// A nonzero stored revision wins, so an explicit revision of 0 looks the same as an unset
		/// one and falls through to the legacy string.
		/// </summary>
		public int FormRevision {
			get {
				if (_iFormRevision != 0)
					return _iFormRevision;

				if (!string.IsNullOrEmpty(_strFormVersion))
					return Convert.ToInt32(Culture.ConvertToDouble(_strFormVersion));

				return 0;
			}
			set { _iFormRevision = value; TriggerEvent(); }
		}

		/// <summary>
		/// This uses the opposite precedence from FormRevision: a non-empty legacy version string
		/// is returned even when a numeric revision is also set.
		/// </summary>
		public string FormRevisionString() {
			if (string.IsNullOrEmpty(_strFormVersion))
				return Convert.ToString(_iFormRevision);
			return _strFormVersion;
		}

		public string FormDescription {
			get { return _strFormDescription; }
			set { _strFormDescription = value; TriggerEvent(); }
		}

		public long DownloadDate {
			get { return _nDownloadDate; }
			set { _nDownloadDate = value; TriggerEvent(); }
		}

		public string FileName {
			get { return _strFileName; }
			set { _strFileName = value; TriggerEvent(); }
		}

		public string ThumbnailFileName {
			get { return _strThumbnailFileName; }
			set { _strThumbnailFileName = value; TriggerEvent(); }
		}

		public long FutureDeploymentDate {
			get { return _nFutureDeploymentDate; }
			set { _nFutureDeploymentDate = value; TriggerEvent(); }
		}

		public bool Hide {
			get { return _bHide; }
			set { _bHide = value; TriggerEvent(); }
		}

		public string ImageList {
			get { return _strImageList; }
			set {
				// An ordinally equal value returns early, so TriggerEvent is not called when
				// nothing changed.
				if (string.Compare(_strImageList, value, StringComparison.Ordinal) == 0)
					return;
				_strImageList = value; TriggerEvent();
			}
		}

		/// <summary>
		/// Every item must be an ImageEntry, because the foreach casts each element. One entry is
		/// written as Page|Resolution|Width|Height|Original|FileName, with no escaping.
		/// GetImageList splits on ',' and '|', so a file name containing either character will not
		/// read back the same way.
		/// </summary>
		public void SetImageList(ArrayList xList) {
			string strValue = "";
			foreach (ImageEntry xEntry in xList) {
				strValue += xEntry.Page.ToString();
				strValue += '|';
				strValue += Culture.DoubleToString(xEntry.Resolution);
				strValue += '|';
				strValue += xEntry.Width.ToString();
				strValue += '|';
				strValue += xEntry.Height.ToString();
				strValue += '|';
				// A bool is written as "True" or "False", which Convert.ToBoolean in GetImageList
				// parses back.
				strValue += xEntry.Original.ToString();
				strValue += '|';
				strValue += xEntry.FileName;
				strValue += ',';
			}
			// Removes the trailing comma. An empty list leaves "" and therefore clears ImageList.
			if (strValue.Length > 0)
				strValue = strValue.Substring(0, strValue.Length - 1);

			ImageList = strValue;
		}

		/// <summary>
		/// An empty or null ImageList returns an empty list. An entry with fewer than six fields
		/// throws when a missing index is read.
		/// </summary>
		public ArrayList GetImageList() {
			ArrayList xList = new ArrayList();

			if (string.IsNullOrEmpty(ImageList))
				return xList;

			string[] strValues = ImageList.Split(',');
			foreach (string strValue in strValues) {
				string[] strFields = strValue.Split('|');
				var xEntry = new ImageEntry();
				xEntry.Page = Convert.ToInt32(strFields[0]);
				xEntry.Resolution = Culture.ConvertToDouble(strFields[1]);
				xEntry.Width = Convert.ToInt32(strFields[2]);
				xEntry.Height = Convert.ToInt32(strFields[3]);
				xEntry.Original = Convert.ToBoolean(strFields[4]);
				xEntry.FileName = strFields[5];
				xList.Add(xEntry);
			}
			return xList;
		}

		public string RelatedFileList {
			get { return _strRelatedFileList; }
			set {
				if (string.Compare(_strRelatedFileList, value, StringComparison.Ordinal) == 0)
					return;
				_strRelatedFileList = value; TriggerEvent();
			}
		}

		/// <summary>
		/// Each entry is written as ID|UploadDate|FileName. A null list throws when the foreach
		/// starts.
		/// </summary>
		public void SetRelatedFileList(List<RelatedFileEntry> relatedFiles) {
			string strValue = "";
			foreach (var xEntry in relatedFiles) {
				strValue += xEntry.ID.ToString();
				strValue += '|';
				strValue += Culture.DateTimeToString(xEntry.UploadDate);
				strValue += '|';
				strValue += xEntry.FileName.ToString();
				strValue += ',';
			}
			if (strValue.Length > 0)
				strValue = strValue.Substring(0, strValue.Length - 1);

			RelatedFileList = strValue;
		}

		/// <summary>
		/// Parses the layout written by SetRelatedFileList. Empty input gives an empty list, and an
		/// entry with fewer than three fields throws.
		/// </summary>
		public List<RelatedFileEntry> GetRelatedFileList() {
			var relatedFiles = new List<RelatedFileEntry>();

			if (string.IsNullOrEmpty(RelatedFileList))
				return relatedFiles;

			string[] strValues = RelatedFileList.Split(',');
			foreach (string strValue in strValues) {
				string[] strFields = strValue.Split('|');
				var xEntry = new RelatedFileEntry();
				xEntry.ID = Convert.ToInt32(strFields[0]);
				xEntry.UploadDate = Culture.ParseDate(strFields[1]);
				xEntry.FileName = strFields[2];
				relatedFiles.Add(xEntry);
			}
			return relatedFiles;
		}
	}

	/// <summary>
	/// Plain holder for one related file. UploadDate stays DateTime.MinValue until it is assigned.
	/// </summary>
	public class RelatedFileEntry {
		private int _ID = 0;
		private DateTime _UploadDate = DateTime.MinValue;
		private string _FileName = "";

		public int ID {
			get { return _ID; }
			set { _ID = value; }
		}

		public DateTime UploadDate {
			get { return _UploadDate; }
			set { _UploadDate = value; }
		}

		public string FileName {
			get { return _FileName; }
			set { _FileName = value; }
		}
	}
}
