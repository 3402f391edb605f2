/*
 * A serializable data-contract record for one entry in a form template's related-file list: a
 * numeric ID, a file name and an upload date. These start as 0 and empty strings, and the date is
 * kept as text with no format enforced.
 */
using System;
using TalroVel.CalreTo.DataReplication;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server {
	[Serializable]
	[DataContract]
	public sealed class RelatedFileDescription {
		private string _FileName	= "";
		private string _UploadDate	= "";
		private int _ID				= 0;

		[DataMember]
		public int ID {
			get { 
				return _ID;
			} 
			set { 
				_ID = value;
			}
		}

		[DataMember]
		public string FileName {
			get { 
				return _FileName;
			} 
			set { 
				_FileName = value;
			}
		}

		[DataMember]
		public string UploadDate {
			get { 
				return _UploadDate;
			} 
			set { 
				_UploadDate = value;
			}
		}
	}
}
