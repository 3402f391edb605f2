using System;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Inbuilt class for linking to sub-forms.
    /// 
    /// A sub-form is another form stored as an attachment on a form.
    /// 
    /// Features:
    /// <list type="bullet">
    /// <item>
    /// Can be linked to a parent form element via a Rules &lt; &gt; evaluation or by default as a field.
    /// </item>
    /// <item>
    /// Can be associated on another form element that is then used to link parent to sub-form.
    /// </item>
    /// </list>
    /// </summary>
    [Serializable()]
    public class SubformTemplate : FormObject
    {
        #region "Declarations"
        private string _FormID = "";
        private string _FormName = "";
        private string _AttachmentID = "";
        #endregion
        #region "Constructors"
        public SubformTemplate() { }
        #endregion
        #region "Methods Internal"

        /// <summary>
        /// Copies only the three identifiers, not any FormObject base state.
        /// </summary>
        internal void CopyFrom(SubformTemplate sft)
        {
            _FormID = sft.FormID;
            _FormName = sft.FormName;
            _AttachmentID = sft.AttachmentID;
        }

        /// <summary>
        /// The base attributes are not written, so only these three identifiers appear on the
        /// element. Each defaults to an empty string.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("FORM_ID", _FormID);
            xXMLWriter.WriteAttributeString("FORM_NAME", _FormName);
            xXMLWriter.WriteAttributeString("ATTACHMENT_ID", _AttachmentID);
            return true;
        }

        /// <summary>
        /// The element has attributes only. No children are written.
        /// </summary>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML) return true;

            xXMLWriter.WriteStartElement("SUBFORM_TEMPLATE");
            bool bWrite = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            xXMLWriter.WriteEndElement();

            return bWrite;
        }


        /// <summary>
        /// Every name is reported as handled, so names other than these three are consumed here and
        /// ignored.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!(base.AddAttribute(ref strName, strValue)))
            {
                if (strName == "FORM_ID")
                    _FormID = strValue;

                else if (strName == "FORM_NAME")
                    _FormName = strValue;

                else if (strName == "ATTACHMENT_ID")
                    _AttachmentID = strValue;
            }
            return true;
        }
        #endregion


        #region "Properties Public"
        /// <summary>
        /// ID of the sub-form #Attachment.
        /// (Should match FormInfo property)
        /// </summary>
        public string FormID { get { return _FormID; } }
        /// <summary>
        /// Name of the sub-form #Attachment.
        /// (Should match FormInfo property)
        /// </summary>
        public string FormName { get { return _FormName; } }
        /// <summary>
        /// Attachment ID of the sub-form #Attachment.
        /// </summary>
        public string AttachmentID { get { return _AttachmentID; } }
        #endregion

    }
}
