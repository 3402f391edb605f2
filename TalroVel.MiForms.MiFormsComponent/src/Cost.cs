/*
 * Holds three integer cost values of a form object and moves them to and from XML attributes.
 * AddAttribute reads OPEN_LEVEL, PROCESS_LEVEL and PROCESS_COST after the base has handled
 * DESCRIPTION. MergeFrom copies the values from another Cost, and BuildXML writes a COST element
 * that leaves these attributes out of the mergeable version.
 */
using System;
using System.Xml.Serialization;

namespace TalroVel.MiForms
{
    public class Cost : FormObject
	{
        private int _OpenLevel;
        private int _ProcessLevel;
        private int _ProcessCost;

		public int OpenLevel
		{
			get { return _OpenLevel; }
            internal set { _OpenLevel = value; }
		}

        public int ProcessLevel
		{
            get { return _ProcessLevel; }
            internal set { _ProcessLevel = value; }
		}

        public int ProcessCost
		{
            get { return _ProcessCost; }
            internal set { _ProcessCost = value; }
		}

	
		/// <summary>
		/// The base call upper-cases strName through the ref parameter, so these comparisons match
		/// any casing in the input. Convert.ToInt32 throws on text that isn't a whole number within
		/// Int32 range, and it gives 0 for null.
		/// </summary>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			//Set the attribute
			if(!base.AddAttribute(ref strName, strValue))
			{
                if (strName == "OPEN_LEVEL")
                {
                    _OpenLevel = Convert.ToInt32(strValue);
                }
                else if (strName == "PROCESS_LEVEL")
                {
                    _ProcessLevel = Convert.ToInt32(strValue);
                }
                else if (strName == "PROCESS_COST")
                {
                    _ProcessCost = Convert.ToInt32(strValue);
                }
                else
                {
					//We didn't set the attribute, return false
					return false;
				}
			}

			//We found a way to set the attribute, return true
			return true;
		}

		/// <summary>
		/// Objects that aren't a Cost are ignored and leave the values unchanged.
		/// </summary>
		internal override void MergeFrom(FormObject xObj)
		{
			if(xObj is Cost)
			{
				Cost xCost = (Cost)xObj;

				OpenLevel = xCost.OpenLevel;
                ProcessLevel = xCost.ProcessLevel;
                _ProcessCost = xCost.ProcessCost;
			}
		}

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// In the mergeable version the COST element is written with none of the three values.
			if(!bMergeableVersion)
			{
                xXMLWriter.WriteAttributeString("OPEN_LEVEL", OpenLevel.ToString());
                xXMLWriter.WriteAttributeString("PROCESS_LEVEL", ProcessLevel.ToString());
                xXMLWriter.WriteAttributeString("PROCESS_COST", ProcessCost.ToString());
			}
		
			return true;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			//If this object isn't available to be in the XML, leave
			if(!_IncludeInXML)
				return true;

			//Create the main tag
			xXMLWriter.WriteStartElement("COST");

			//Write the attributes
            bool bRetVal = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

			//Write the children
            if (bRetVal)
                bRetVal = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            // The end tag is written even when the attributes or children fail, which keeps the
            // XML balanced. The failure is passed on through the return value.
            xXMLWriter.WriteEndElement();

			return bRetVal;
		}
	}
}
