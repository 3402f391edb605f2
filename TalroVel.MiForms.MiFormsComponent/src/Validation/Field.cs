/*
 * Describes one form field for building validation expressions. It holds a name, display text, and
 * accessor snippets for each value kind (string, numeric, date, ink, image, file attachment,
 * recording), plus flags saying which kinds the field supports. Each JS accessor is stored as a
 * template in which <Name> is replaced by the current Name whenever the property is read. Init
 * fills the members and derives the support flags from the plain accessors; Clone copies each
 * member into a new instance.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;

namespace TalroVel.MiForms.Validation
{
	/// <summary>
	/// Summary description for Field.
	/// </summary>
	[DataContract]
	[Serializable]
	public class Field
	{		
		/// <summary>
		/// Default templates. The &lt;Name&gt; placeholder is filled in on read, not on write, so
		/// changing Name later changes every accessor that still holds the placeholder.
		/// </summary>
		private string _StringAccessorJS = "_form.getValue('<Name>')";

		private string _NumericAccessorJS = "_form.getNumericValue('<Name>')";

		private string _DateAccessorJS = "_form.getDateValue('<Name>')";

		private string _InkAccessorJS = "_form.hasInk('<Name>')";

		private string _ImageAccessorJS = "_form.hasImage('<Name>')";

		private string _FileAttachmentAccessorJS = "_form.hasFileAttachment('<Name>')";

		private string _RecordingAccessorJS = "_form.hasRecording('<Name>');";

		[DataMember]
		public string Name { get; set; }				

		[DataMember]
		public string Display { get; set; }

		/// <summary>
		/// The plain accessors carry no DataMember attribute, so the JSON serializer neither writes
		/// nor restores them.
		/// </summary>
		public string StringAccessor { get; set; }

		[DataMember]
		public string StringAccessorJS {
			// Example: with Name "Age", the default template reads as _form.getValue('Age').
			get { return _StringAccessorJS.Replace("<Name>", Name); }
			set { _StringAccessorJS = value; }
		}

		public string NumericAccessor { get; set; }
						
		[DataMember]
		public string NumericAccessorJS {
			get { return _NumericAccessorJS.Replace("<Name>", Name); }
			set { _NumericAccessorJS = value; }
		}

		/// <summary>
		/// Unlike WriteDateAccessor, this flag is not a data member and is lost in a JSON round
		/// trip.
		/// </summary>
		public bool WriteNumericAccessor {
	        get;
	        set;
	    }

	    public string DateAccessor {
	        get;
	        set;
	    }

		[DataMember]
		public string DateAccessorJS {
			get { return _DateAccessorJS.Replace("<Name>", Name); }
			set { _DateAccessorJS = value; }
		}

		[DataMember]
		public bool WriteDateAccessor { get; set; }

		public string InkAccessor { get; set; }
				
		[DataMember]
		public string InkAccessorJS {
			get { return _InkAccessorJS.Replace("<Name>", Name); }
			set { _InkAccessorJS = value; }
		}

		public string ImageAccessor { get; set; }

		[DataMember]
		public string ImageAccessorJS {
			get { return _ImageAccessorJS.Replace("<Name>", Name); }
			set { _ImageAccessorJS = value; }
		}

		public string FileAttachmentAccessor { get; set; }
		
		[DataMember]
		public string FileAttachmentAccessorJS {
			// Unlike the other JS accessors, a null template reads here as an empty string.
			get { if (_FileAttachmentAccessorJS == null) return ""; return _FileAttachmentAccessorJS.Replace("<Name>", Name); }
			set { _FileAttachmentAccessorJS = value; }
		}

		public string RecordingAccessor {
			get;
			set;
		}

		[DataMember]
		public string RecordingAccessorJS {
			get { return _RecordingAccessorJS.Replace("<Name>", Name); }
			set { _RecordingAccessorJS = value; }
		}
		
		[DataMember]
		public bool IsDateSafe { get; set; }

		[DataMember]
		public bool IsNumericSafe { get; set; }

		[DataMember]
		public bool IsInkSafe { get; set; }

		[DataMember]
		public bool IsImageSafe { get; set; }

		[DataMember]
		public bool IsFileAttachmentSafe { get; set; }

		[DataMember]
		public bool IsRecordingSafe { get; set; }

		[DataMember]
		public bool IsInternalField { get; set; }

		/// <summary>
		/// Copies through the public properties, so each JS accessor is read with &lt;Name&gt;
		/// already replaced. The clone stores that resolved text, and its JS accessors keep the old
		/// name if the clone is renamed afterwards.
		/// </summary>
		public static Field Clone(Field xfield)
		{
			return new Field
			{
				Name = xfield.Name,
				StringAccessor = xfield.StringAccessor,
				StringAccessorJS = xfield.StringAccessorJS,
				NumericAccessor = xfield.NumericAccessor,
				NumericAccessorJS = xfield.NumericAccessorJS,
				WriteNumericAccessor = xfield.WriteNumericAccessor,
				DateAccessor = xfield.DateAccessor,
				DateAccessorJS = xfield.DateAccessorJS,
				WriteDateAccessor = xfield.WriteDateAccessor,
				InkAccessor = xfield.InkAccessor,
				InkAccessorJS = xfield.InkAccessorJS,
				ImageAccessor = xfield.ImageAccessor,
				ImageAccessorJS = xfield.ImageAccessorJS,
                FileAttachmentAccessor = xfield.FileAttachmentAccessor,
                FileAttachmentAccessorJS = xfield.FileAttachmentAccessorJS,
				RecordingAccessor = xfield.RecordingAccessor,
                RecordingAccessorJS = xfield.RecordingAccessorJS,
				IsNumericSafe = xfield.IsNumericSafe,
				IsDateSafe = xfield.IsDateSafe,
				IsInkSafe = xfield.IsInkSafe,
				IsImageSafe = xfield.IsImageSafe,
				IsFileAttachmentSafe = xfield.IsFileAttachmentSafe,
				IsRecordingSafe = xfield.IsRecordingSafe,
				IsInternalField = xfield.IsInternalField,
				Display = xfield.Display
			};
		}

		public Field()
		{
		}

		/// <summary>
		/// Convenience constructor that passes every argument to Init.
		/// </summary>
		public Field(string strName, string strStringAccessor, string strStringAccessorJS, string strNumericAccessor, string strNumericAccessorJS, bool bWriteNumericAccessor, string strDateAccessor, string strDateAccessorJS, bool bWriteDateAccessor,
			string strInkAccessor, string strInkAccessorJS, string strImageAccessor, string strImageAccessorJS, string strFileAttachmentAccessor, string strFileAttachmentAccessorJS, string strRecordingAccessor, string strRecordingAccessorJS, string strDisplay)
		{
			Init(strName, strStringAccessor, strStringAccessorJS, strNumericAccessor, strNumericAccessorJS, bWriteNumericAccessor, strDateAccessor, strDateAccessorJS, bWriteDateAccessor,
			strInkAccessor, strInkAccessorJS, strImageAccessor, strImageAccessorJS, strFileAttachmentAccessor, strFileAttachmentAccessorJS, strRecordingAccessor, strRecordingAccessorJS, strDisplay);
		}

        /// <summary>
        /// Sets each accessor and the display text. A value kind is then marked as supported when
        /// its plain accessor is anything other than the empty string, null included. Flags are
        /// only set to true here and never cleared, so calling Init again with "" keeps any flag
        /// raised earlier. IsInternalField is left untouched.
        /// </summary>
        public void Init(string strName, string strStringAccessor, string strStringAccessorJS, string strNumericAccessor, string strNumericAccessorJS, bool bWriteNumericAccessor, string strDateAccessor, string strDateAccessorJS, bool bWriteDateAccessor,
			string strInkAccessor, string strInkAccessorJS, string strImageAccessor, string strImageAccessorJS, string strFileAttachmentAccessor, string strFileAttachmentAccessorJS, string strRecordingAccessor, string strRecordingAccessorJS, string strDisplay)
		{
            Name = strName;
            StringAccessor = strStringAccessor;
            StringAccessorJS = strStringAccessorJS;
            NumericAccessor = strNumericAccessor;
            NumericAccessorJS = strNumericAccessorJS;
			DateAccessor = strDateAccessor;
			DateAccessorJS = strDateAccessorJS;
			InkAccessor = strInkAccessor;
			InkAccessorJS = strInkAccessorJS;
			ImageAccessor = strImageAccessor;
			ImageAccessorJS = strImageAccessorJS;
            FileAttachmentAccessor = strFileAttachmentAccessor;
            FileAttachmentAccessorJS = strFileAttachmentAccessorJS;
			RecordingAccessor = strRecordingAccessor;
			RecordingAccessorJS = strRecordingAccessorJS;
			Display = strDisplay;
			WriteNumericAccessor = bWriteNumericAccessor;
			WriteDateAccessor = bWriteDateAccessor;

			if (InkAccessor != "")
			{
				IsInkSafe = true;
			}

			if (ImageAccessor != "")
			{
				IsImageSafe = true;
			}

            if (FileAttachmentAccessor != "")
            {
                IsFileAttachmentSafe = true;
            }
			
			if (RecordingAccessor != "")
			{
				IsRecordingSafe = true;
			}

			if (NumericAccessor != "")
			{
			    IsNumericSafe = true;
			}

			if (DateAccessor != "")
			{
			    IsDateSafe = true;
			}
		}

		/// <summary>
		/// Returns the display text, or null when none was set.
		/// </summary>
		public override string ToString()
		{
			return Display;
		}
	}
}
