/*
 * Extends a data path with a file name and an attachment ID, both taken from the parent data
 * path's attribute table at construction. MergeFrom copies both from another instance of this type
 * after the base merge. In the full version, WriteXMLAttributes appends them as DATABASENAME and
 * ATTACHMENT_ID after the base attributes.
 */
namespace TalroVel.MiForms
{
    /// <summary>
    /// Data Path structure
    /// </summary>
    public class CDISC_ODMDataPath : DataPath
    {
        private string _strFileName = "";
        private string _strAttachmentID = "";

        internal CDISC_ODMDataPath(DataPath xParent)
	    {
            // Parent attributes are copied first, and keys absent from the parent's table leave
            // the two fields empty rather than null.
            CopyAttributesFromParentDataPath(xParent);

            if (xParent._AttributeHash.ContainsKey("DATABASENAME"))
            {
                _strFileName = (string)xParent._AttributeHash["DATABASENAME"];
            }

            if (xParent._AttributeHash.ContainsKey("ATTACHMENT_ID"))
            {
                _strAttachmentID = (string)xParent._AttributeHash["ATTACHMENT_ID"];
            }
	    }

        public string FileName
        {
            get
            {
                return _strFileName;
            }
        }

        public string AttachmentID
        {
            get
            {
                return _strAttachmentID;
            }
            internal set
            {
                _strAttachmentID = value;
            }
        }

        internal override void MergeFrom(FormObject xObj)
        {
            CDISC_ODMDataPath xIn = xObj as CDISC_ODMDataPath;

            // A merge source of any other type is ignored entirely, including its base part.
            if (xIn != null)
            {
                base.MergeFrom(xObj);
                _strFileName = xIn.FileName;
                _strAttachmentID = xIn.AttachmentID;
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bSuccess = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            // The two extra attributes are skipped if the base attributes failed or if the
            // mergeable version is requested.
            if (bSuccess && !bMergeableVersion)
            {
                xXMLWriter.WriteAttributeString("DATABASENAME", _strFileName);
                xXMLWriter.WriteAttributeString("ATTACHMENT_ID", _strAttachmentID);
            }
            return bSuccess;
        }
    }
}
