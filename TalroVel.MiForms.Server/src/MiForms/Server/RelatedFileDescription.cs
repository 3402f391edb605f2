/*
 * Serializable description of a related file: ID starts at 0, file name starts empty rather than
 * null, and upload date stays DateTime.MinValue until set.
 */
using System;

namespace TalroVel.MiForms.Server {
	[Serializable]
	public sealed class RelatedFileDescription {
		private string _FileName	= "";
		private DateTime _UploadDate;
		private int _ID				= 0;

		public int ID {
			get { 
				return _ID;
			} 
			set { 
				_ID = value;
			}
		}

		public string FileName {
			get { 
				return _FileName;
			} 
			set { 
				_FileName = value;
			}
		}

		public DateTime UploadDate {
			get { 
				return _UploadDate;
			} 
			set { 
				_UploadDate = value;
			}
		}
	}
}
