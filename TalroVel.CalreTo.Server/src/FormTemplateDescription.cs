/*
 * A serializable data-contract record that describes a form template: its identity, revision,
 * pages, image resolutions, related files, attachments, publishing details, groups and maps. Each
 * property reads or writes its backing field with no checks. Strings start empty and lists start
 * as empty collections, but the array members start null, so readers must null-check Attachments,
 * Groups and Maps.
 */
using System;
using System.Collections.Generic;
using TalroVel.CalreTo.DataReplication;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server {
	[Serializable]
	[DataContract]
	public sealed class FormTemplateDescription {
		private string _FormID = "";
		private string _Name = "";
		private string _Description = "";
		/// <summary>
		/// Starts at -1 rather than 0, so a description whose revision was never assigned reads
		/// back as -1.
		/// </summary>
		private int _Revision = -1;
		private int _Pages = 0;
		private List<double> _ImageResolutions = new List<double>();
		private List<RelatedFileDescription> _RelatedFiles = new List<RelatedFileDescription>();
		private int _ID = 0;
		/// <summary>
		/// Unlike the list fields above, this array starts null.
		/// </summary>
		private AttachmentDescription[] _Attachments = null;
		private bool _Active = true;
		private string _PublishDate = "";
		private string _PublshingUser = "";
		private string[] _Groups = null;
		private string[] _Maps = null;


		[DataMember]
		public string FormID {
			get { 
				return _FormID;
			} 
			set { 
				_FormID = value;
			}
		}

		[DataMember]
		public string Name {
			get { 
				return _Name;
			} 
			set { 
				_Name = value;
			}
		}

		[DataMember]
		public string Description {
			get { 
				return _Description;
			} 
			set { 
				_Description = value;
			}
		}

		[DataMember]
		public int Revision {
			get { 
				return _Revision;
			} 
			set { 
				_Revision = value;
			}
		}

		[DataMember]
		public int Pages {
			get { 
				return _Pages;
			} 
			set { 
				_Pages = value;
			}
		}

		/// <summary>
		/// The getter returns the live list, so callers can change it in place. The setter swaps
		/// the whole reference and accepts null.
		/// </summary>
		[DataMember]
		public List<double> ImageResolutions {
			get { 
				return _ImageResolutions;
			} 
			set { 
				_ImageResolutions = value;
			}
		}

		[DataMember]
		public List<RelatedFileDescription> RelatedFiles {
			get { 
				return _RelatedFiles;
			} 
			set { 
				_RelatedFiles = value;
			}
		}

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
		public AttachmentDescription[] Attachments {
			get { 
				return _Attachments;
			} 
			set { 
				_Attachments = value;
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

		/// <summary>
		/// This auto-property has no explicit field, so it holds the null character '\0' until it
		/// is assigned.
		/// </summary>
		[DataMember]
		public Char Visibility { get; set; }

		[DataMember]
		public string PublishDate {
			get { 
				return _PublishDate;
			} 
			set { 
				_PublishDate = value;
			}
		}

		[DataMember]
		public string PublishingUser {
			get { 
				return _PublshingUser;
			} 
			set { 
				_PublshingUser = value;
			}
		}

		[DataMember]
		public string[] Groups {
			get { 
				return _Groups;
			} 
			set { 
				_Groups = value;
			}
		}

		[DataMember]
		public string[] Maps {
			get { 
				return _Maps;
			} 
			set { 
				_Maps = value;
			}
		}

	}
}
