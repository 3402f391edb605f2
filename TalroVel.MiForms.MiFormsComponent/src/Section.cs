
/*
 * Models a form section with a name and a hidden flag, and round-trips both through NAME and
 * HIDDEN XML attributes. AddAttribute fills the properties while loading, and BuildXML with
 * WriteXMLAttributes writes them back. MergeFrom copies both values from another section.
 */
namespace TalroVel.MiForms
{
    /// <summary>
    /// A named section of a form that can be hidden.
    /// </summary>
    public class Section : FormObject
    {
		#region Public properties
        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                _Name = value;
            }
        }
        public bool Hidden
        {
            get;
            set;
        }
		#endregion

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "NAME")
				{
					Name = strValue;
				}
				else if (strName == "HIDDEN")
				{
					// HIDDEN is read with XMLParser.YesNoToBool here and written with the matching
					// XMLBuilder.BoolToYesNo in WriteXMLAttributes.
					Hidden = XMLParser.YesNoToBool(strValue);
				}
				else
				{
					return false; // did not assign attribute
				}
			}
			return true;
		}

		/// <summary>
		/// Only a Section source is merged. Any other FormObject, or null, leaves this section
		/// unchanged.
		/// </summary>
		internal override void MergeFrom(FormObject xObj)
		{
			// Cast to correct form type
			Section xMergeFrom = xObj as Section;

			// Ensure it is the correct form type before continuing.
			if (xMergeFrom != null)
			{
				Hidden = xMergeFrom.Hidden;
				Name = xMergeFrom.Name;
			}
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!_IncludeInXML)
			{
				return true;
			}
			// Children are written only if the attributes succeed, but the end element is always
			// written so the output stays balanced.
			xXMLWriter.WriteStartElement("SECTION");
			bool Ok = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (Ok)
			{
				Ok = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			}
			xXMLWriter.WriteEndElement(); 
			return Ok;
		}
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
			{
				return false;
			}
			xXMLWriter.WriteAttributeString("NAME", Name);
			xXMLWriter.WriteAttributeString("HIDDEN", XMLBuilder.BoolToYesNo(Hidden));
			return true;
		}

		private string _Name = "";
    }
}
