/*
 * One image entry: a GUID and the content string it names. It is written as an ITEM element with
 * GUID and CONTENT attributes and read back through AddAttribute. The GUID is generated when the
 * object is created and is replaced if a GUID attribute is parsed.
 */
using System;

namespace TalroVel.MiForms
{
    public class ImageLibraryItem : FormObject
    {
        public string Guid { get { return _Guid; } set { _Guid = value; } }
        public string Content { get; set; }

        /// <summary>
        /// Inherited attributes go first; if they fail, this item's own attributes are skipped and
        /// false is returned.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
                return false;

            xXMLWriter.WriteAttributeString("GUID", Guid);
            xXMLWriter.WriteAttributeString("CONTENT", Content);

            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!this._IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("ITEM");

            // An item has no children, so only attributes are written between the start and end
            // tags.
            bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);


            xXMLWriter.WriteEndElement();

            return bResult;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // Attribute names match without regard to case here, so "guid" and "GUID" both set
            // Guid.
            if (!base.AddAttribute(ref strName, strValue))
            {
                //Look for attributes specific to this node.
                if (String.Compare(strName, "GUID", StringComparison.OrdinalIgnoreCase) == 0)
                    Guid = strValue;
                else if (String.Compare(strName, "CONTENT", StringComparison.OrdinalIgnoreCase) == 0)
                    Content = strValue;
                else
                    return false;
            }

            return true;
        }

        // Use public.
        private string _Guid = System.Guid.NewGuid().ToString();
    }
}
