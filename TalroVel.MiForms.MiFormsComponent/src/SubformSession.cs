using System;

namespace TalroVel.MiForms
{
    /// <summary>
    /// Inbuilt class for linking to sub-forms.
    /// 
    /// A sub-form is another form stored as an attachment on a form,
    /// or loaded separately as a separate FORM_XML instance.
    /// 
    /// SubformSession objects represent actual instances of templates and are reference equivalents
    /// of the model defined by SubformTemplate.
    /// To obtain a reference to the sub-form instance, after having created a SubformSession object,
    /// use <see cref="Form.SubformSessions"/> on the containing form.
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
    public class SubformSession : FormObject
    {
        #region "Declarations"
        /// <summary>
        /// see <see cref="SubformSession.FormID"/>
        /// </summary>
        private string _FormID = "";
        /// <summary>
        /// see <see cref="SubformSession.FormName"/>
        /// </summary>
        private string _FormName = "";
        /// <summary>
        /// see <see cref="SubformSession.AttachmentID"/>
        /// </summary>
        private string _AttachmentID = "";
        /// <summary>
        /// see <see cref="SubformSession.SubformIdentity"/>
        /// </summary>
        private string _SubformIdentity = "";
        /// <summary>
        /// Optionally read-only reference to the parent-form of this sub-form.
        /// </summary>
        private Form _ParentForm = null;
        /// <summary>
        /// A reference  to the object, if it is loaded, in a form with other objects,
        /// using the <see cref="LoadedForm.LoadSubform(string,string,bool)"/>
        /// or <see cref="FormsManager.LoadSubform(string,string,bool)"/> functions.
        /// 
        /// If the sub-form has not been loaded, this will be Nothing.
        /// </summary>
        private Form _Form = null;
        /// <summary>
        /// A reference of a LoadedForm, if loaded
        /// </summary>
        private LoadedForm _LoadedForm = null;
        #endregion
        #region "Properties Public"
        /// <summary>
        /// ID of the sub-form attachment.
        /// (Should match <see cref="SubformTemplate.FormID"/>)
        /// </summary>
        public string FormID { get { return _FormID; } }
        /// <summary>
        /// Name of the sub-form attachment.
        /// (Should match <see cref="SubformTemplate.FormName"/>)
        /// </summary>
        public string FormName { get { return _FormName; } }
        /// <summary>
        /// Attachment ID of the sub-form attachment.
        /// (Should match <see cref="SubformTemplate.AttachmentID"/>)
        /// </summary>
        public string AttachmentID { get { return _AttachmentID; } }
        /// <summary>
        /// Property used to store an optional identity.
        /// This is a simple way of having more than one instance of the attachment open simultaneously.
        /// </summary>
        public string SubformIdentity { get { return _SubformIdentity; } }
        #endregion
        #region "Internal Methods"
        /// <summary>
        /// Copies the identifiers only. The parent, form and loaded-form references of this object
        /// are left unchanged.
        /// </summary>
        internal void CopyFrom(SubformSession sfs)
        {
            _FormID = sfs.FormID;
            _FormName = sfs.FormName;
            _AttachmentID = sfs.AttachmentID;
            _SubformIdentity = sfs.SubformIdentity;
        }

        /// <summary>
        /// Optionally read-only reference to the parent-form of this sub-form.
        /// </summary>
        public Form ParentForm { get { return _ParentForm; } }
        /// <summary>
        /// The public ParentForm has no setter, so this method and the constructor are the only
        /// ways to set it.
        /// </summary>
        internal void SetParentForm(Form parentForm)
        {
            _ParentForm = parentForm;
        }

        /// <summary>
        /// A reference  to the object, if it is loaded, in a form with other objects,
        /// using the <see cref="LoadedForm.LoadSubform(string,string,bool)"/>
        /// or <see cref="FormsManager.LoadSubform(string,string,bool)"/> functions.
        /// 
        /// If the sub-form has not been loaded, this will be Nothing.
        /// </summary>
        public Form Form{ get { return _Form; } }
        /// <summary>
        /// A reference of a LoadedForm, if loaded
        /// </summary>
        public LoadedForm LoadedForm { get { return _LoadedForm; } }

        
        #endregion
        #region "Constructors"
        internal SubformSession()
        {

        }
        /// <summary>
        /// Builds a session bound to its parent form. The form and loaded form stay null until they
        /// are set after loading.
        /// </summary>
        internal SubformSession(Form parentForm, string formID, string formName, string attachmentID, string identity)
        {
            _ParentForm = parentForm;
            _FormID = formID;
            _FormName = formName;
            _AttachmentID = attachmentID;
            _SubformIdentity = identity;
        }
        #endregion
        #region "Methods Internal"
        /// <summary>
        /// Called once the sub-form is loaded. Until then Form stays null.
        /// </summary>
        internal void SetForm(Form form)
        {
            _Form = form;
        }

        /// <summary>
        /// This loaded form is owned by the session. Close closes it.
        /// </summary>
        internal void SetLoadedForm(LoadedForm loadedForm)
        {
            _LoadedForm = loadedForm;
        }



        /// <summary>
        /// The loaded sub-form is closed before the base cleanup. Clearing the reference stops a
        /// second Close from closing it again.
        /// </summary>
        internal override void Close()
        {
            if (_LoadedForm != null)
            {
                _LoadedForm.Close(true);
                _LoadedForm = null;
            }
            base.Close();
        }

        /// <summary>
        /// Like CopyFrom, a merge takes the incoming identifiers but keeps this session's form
        /// references. Non-session input is ignored.
        /// </summary>
        internal override void MergeFrom(FormObject xObj)
        {
            SubformSession xSubformSession = xObj as SubformSession;
            if (xSubformSession != null)
            {
                _FormID = xSubformSession.FormID;
                _FormName = xSubformSession.FormName;
                _AttachmentID = xSubformSession.AttachmentID;
                _SubformIdentity = xSubformSession.SubformIdentity;
            }
        }

        /// <summary>
        /// All four identifiers are always written, as empty strings when they are unset. Base
        /// attributes are not written.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("FORM_ID", _FormID);
            xXMLWriter.WriteAttributeString("FORM_NAME", _FormName);
            xXMLWriter.WriteAttributeString("ATTACHMENT_ID", _AttachmentID);
            xXMLWriter.WriteAttributeString("SUBFORM_IDENTITY", _SubformIdentity);

            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (_IncludeInXML == false) return true;

            xXMLWriter.WriteStartElement("SUBFORM_SESSION");
            bool bWrite = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            xXMLWriter.WriteEndElement();

            return bWrite;
        }


        /// <summary>
        /// Every name is reported as handled, so names other than these four are consumed here and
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

                else if (strName == "SUBFORM_IDENTITY")
                    _SubformIdentity = strValue;
            }
            return true;
        }

        #endregion

    }
}
