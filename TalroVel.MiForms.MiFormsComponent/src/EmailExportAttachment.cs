/*
 * Describes one attachment of an email export by a single data path name and writes or reads it as
 * an EMAIL_EXPORT_ATTACHMENT element with a DATA_PATH_NAME attribute; EmailExport creates these,
 * adds them to its Attachments list and calls BuildXML on each.
 */
namespace TalroVel.MiForms
{
    public class EmailExportAttachment : FormObject
    {
        private string _DataPathName = "";
        public string DataPathName
        {
            get { return _DataPathName; }
            set { _DataPathName = value; }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
                return false;

            xXMLWriter.WriteAttributeString("DATA_PATH_NAME", DataPathName);
            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("EMAIL_EXPORT_ATTACHMENT");

            bool bStatus = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            // The element is closed even when writing attributes failed, keeping the writer's
            // nesting balanced.
            xXMLWriter.WriteEndElement();

            return bStatus;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // Add the attribute

            if (
                !base.AddAttribute(ref strName, strValue)
                )
            {
                // Only tried after the base class declines the name; any other name returns false.
                if (strName == "DATA_PATH_NAME")
                    DataPathName = strValue;
                else
                    return false;
            }

            return true;
        }
    }
}
