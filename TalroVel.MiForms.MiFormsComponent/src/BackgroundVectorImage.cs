/*
 * Holds a background vector image of a form as a TYPE attribute plus text contents, written as a
 * BACKGROUND_VECTOR_IMAGE element whose contents follow the attribute.
 */
using System;

namespace TalroVel.MiForms
{
    ///<summary>
    ///Background Vector Image</summary>
    [Serializable]
    public class BackgroundVectorImage : FormObject
    {
        private string _Type = "";

        internal BackgroundVectorImage() : base()
	    {
	    }

        /// <summary>
        /// The override keeps only a getter and returns the base value unchanged.
        /// </summary>
        public override string Contents
        {
            get
            {
                return base.Contents;
            }
        }

        public string Type
        {
            get
            {
                return _Type;
            }
            internal set
            {
                _Type = value;
            }
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            bool bRetVal = base.AddAttribute(ref strName, strValue);
            if (!bRetVal)
            {
                // The name is compared as given, without upper-casing, and unlike the sibling
                // classes an unknown name returns false with no debug assertion.
                if (strName == "TYPE")
                {
                    _Type = strValue;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("TYPE", Type);

            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Excluded images write nothing and report success.
            if (!_IncludeInXML) { return true; }

            bool bSuccess = true;

            xXMLWriter.WriteStartElement("BACKGROUND_VECTOR_IMAGE");
            bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            // Contents are written only after the TYPE attribute succeeded, and they are written
            // even when empty.
            if (bSuccess)
            {
                xXMLWriter.WriteString(Contents);
            }
            xXMLWriter.WriteEndElement();

            return bSuccess;
        }
    }
}
