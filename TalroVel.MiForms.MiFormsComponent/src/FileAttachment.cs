/*
 * Models a form control that holds a list of attached file records, settings for multiple
 * attachments and allowed extensions, and web layout options. When the control is read from XML,
 * CreateChild builds a FileData for each FILE_DATA element, AddObject appends it, and AddAttribute
 * stores the control's own attributes. BuildXML writes a FILE_ATTACHMENT element by calling
 * WriteXMLAttributes and then WriteXMLChildren. Property setters raise ControlNeedsRedraw and,
 * where they apply, the lock, highlight or data events. MergeFrom copies settings from another
 * instance and combines both instances' data and file lists through the parent form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TalroVel.MiForms
{
    [Serializable]
    public class FileAttachment : FormControl
    {
        public WebLayout WebLayout
        {
            get { return _WebLayout; }
            internal set { _WebLayout = value; }
        }
        /// <summary>
        /// The redraw event is raised after the new value is stored, so a handler that reads this
        /// property during the event sees the new value.
        /// </summary>
        public bool AllowsMultipleFileAttachments { get { return _AllowsMultipleFileAttachments; } set { _AllowsMultipleFileAttachments = value; if (m_ControlNeedsRedraw != null) m_ControlNeedsRedraw(this, null); } }
        /// <summary>
        /// The redraw event is raised after the new value is stored, the same as in
        /// AllowsMultipleFileAttachments. The string goes to and from the ALLOWED_EXTENSIONS
        /// attribute exactly as it stands.
        /// </summary>
        public string AllowedExtensions { get { return _AllowedExtensions; } set { _AllowedExtensions = value; if (m_ControlNeedsRedraw != null) m_ControlNeedsRedraw(this, null); } }
        /// <summary>
        /// Returns a read-only wrapper over the internal list, so callers cannot add or remove
        /// entries through it, but later changes made through FileData_RW show through it.
        /// </summary>
        public ReadOnlyCollection<FileData> FileData { get { return _FileData.AsReadOnly(); } }
        internal List<FileData> FileData_RW { get { return _FileData; } set { _FileData = value; } }
        /// <summary>
        /// Returns false both when the list is null and when it is empty.
        /// </summary>
        public bool HasFileAttachment { get { return _FileData != null && 0 < _FileData.Count; } }
        #region DataChanged
        event EventHandler m_DataChanged;
        internal override event EventHandler DataChanged { add { m_DataChanged += value; } remove { m_DataChanged -= value; } }
        #endregion
        #region LockChanged
        event EventHandler m_LockChanged;
        internal override event EventHandler LockChanged { add { m_LockChanged += value; } remove { m_LockChanged -= value; } }
        /// <summary>
        /// Events fire only when the value actually changes. Setting the same value twice raises
        /// nothing the second time. Redraw is raised before LockChanged.
        /// </summary>
        public override bool Locked
        {
            get { return base.Locked; }
            set
            {
                if (base.Locked != value)
                {
                    base.Locked = value;

                    if (m_ControlNeedsRedraw != null) m_ControlNeedsRedraw(this, null);
                    if (m_LockChanged != null) m_LockChanged(this, null);
                }
            }
        }
        #endregion
        #region ControlNeedsRedraw
        event EventHandler m_ControlNeedsRedraw;
        internal override event EventHandler ControlNeedsRedraw { add { m_ControlNeedsRedraw += value; } remove { m_ControlNeedsRedraw -= value; } }
        #endregion
        #region HighlightChanged
        event EventHandler m_HighlightChanged;
        internal override event EventHandler HighlightChanged { add { m_HighlightChanged += value; } remove { m_HighlightChanged -= value; } }
        #endregion
        /// <summary>
        /// The new rectangle is always stored. Redraw and HighlightChanged are raised only when
        /// both _bHighlight and _bHighlightChange are set.
        /// </summary>
        internal override Rect HighlightRectangle
        {
            get { return base.HighlightRectangle; }
            set
            {
                base.HighlightRectangle = value;
                if (_bHighlight && _bHighlightChange)
                {
                    if (m_ControlNeedsRedraw != null) m_ControlNeedsRedraw(this, null);
                    if (m_HighlightChanged != null) m_HighlightChanged(this, null);
                }
            }
        }
        /// <summary>
        /// Uses the same rule as HighlightRectangle: the color is stored every time, but events
        /// need both highlight flags.
        /// </summary>
        public override System.Drawing.Color HighlightColor
        {
            get { return base.HighlightColor; }
            set
            {
                base.HighlightColor = value;
                if (_bHighlight && _bHighlightChange)
                {
                    if (m_ControlNeedsRedraw != null) m_ControlNeedsRedraw(this, null);
                    if (m_HighlightChanged != null) m_HighlightChanged(this, null);
                }
            }
        }
        public override System.Drawing.Color HighlightRectangleColor
        {
            get { return base.HighlightRectangleColor; }
            set
            {
                base.HighlightRectangleColor = value;
                if (_bHighlight && _bHighlightChange)
                {
                    if (m_ControlNeedsRedraw != null) m_ControlNeedsRedraw(this, null);
                    if (m_HighlightChanged != null) m_HighlightChanged(this, null);
                }
            }
        }
        /// <summary>
        /// Unlike the color and rectangle setters, this does not check the highlight flags and
        /// raises both events on any real change of value.
        /// </summary>
        public override bool Highlight
        {
            get { return base.Highlight; }
            set
            {
                if (base.Highlight != value)
                {
                    base.Highlight = value;
                    if (m_ControlNeedsRedraw != null) m_ControlNeedsRedraw(this, null);
                    if (m_HighlightChanged != null) m_HighlightChanged(this, null);
                }
            }
        }     
        protected WebLayout _WebLayout = new WebLayout();
        private bool _AllowsMultipleFileAttachments;
        private string _AllowedExtensions = ""; 
        private List<FileData> _FileData = new List<FileData>();

        internal FileAttachment()
            : base()
        {
        }
        /// <summary>
        /// Does nothing when xObj is not a FileAttachment. The geometry is cloned first, and the
        /// highlight rectangle is then copied from Position and Size, so the rectangle follows the
        /// merged geometry. Tab order, description and caption are written to fields without
        /// raising events. The two attachment settings go through their setters, so each raises a
        /// redraw.
        /// </summary>
        internal override void MergeFrom(FormObject xObj)
        {
            FileAttachment fa = xObj as FileAttachment;
            if (fa != null)
            {
                Geometry = Geometry.Clone(fa.Geometry);
                _HighlightRectangle.Location.X = Position.X;
                _HighlightRectangle.Location.Y = Position.Y;
                _HighlightRectangle.Size.Width = Size.Width;
                _HighlightRectangle.Size.Height = Size.Height;
                m_nTabOrder = fa.TabOrder;
                m_strDescription = fa.Description;
                m_strCaption = fa.Caption;
                AllowsMultipleFileAttachments = fa.AllowsMultipleFileAttachments;
                AllowedExtensions = fa.AllowedExtensions;
                WebLayout.CaptionDisplay = fa.WebLayout.CaptionDisplay;
                WebLayout.DescriptionDisplay = fa.WebLayout.DescriptionDisplay;
                WebLayout.WebDescription = fa.WebLayout.WebDescription;
                WebLayout.WebGroup = fa.WebLayout.WebGroup;
                // Data and file entries are combined with the existing lists rather than replaced,
                // and the sorting is done by the parent form.
                m_xData = ParentForm.MergeAndSortData(m_xData, fa.Data);
                _FileData = ParentForm.MergeAndSortFileData(_FileData, fa.FileData);
            }
        }
        /// <summary>
        /// Returns false without writing anything more when the base attributes fail. For the
        /// mergeable version, only what the base writes is emitted.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // do not write XMl Attibutes if it is not needed        
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion)) return false;

            if (!bMergeableVersion)
            {
                xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
                xXMLWriter.WriteAttributeString("POSITION", Geometry.Position);
                xXMLWriter.WriteAttributeString("SIZE", Geometry.Size);
                xXMLWriter.WriteAttributeString("TAB_ORDER", m_nTabOrder.ToString());
                xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
                xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);
                xXMLWriter.WriteAttributeString("ALLOWS_MULTIPLE", XMLBuilder.BoolToYesNo(AllowsMultipleFileAttachments));
                xXMLWriter.WriteAttributeString("ALLOWED_EXTENSIONS", AllowedExtensions);
                xXMLWriter.WriteAttributeString("WEBGROUP", WebLayout.WebGroup);
                xXMLWriter.WriteAttributeString("WEBDESCRIPTION", WebLayout.WebDescription);

                // A display value other than the two listed cases writes no attribute at all, so a
                // reader keeps whatever default it has.
                switch (WebLayout.DescriptionDisplay)
                {
                    case WebLayout.DescriptionDisplayValue.Above: xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "ABOVE"); break;
                    case WebLayout.DescriptionDisplayValue.Below: xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "BELOW"); break;
                }
                switch (WebLayout.CaptionDisplay)
                {
                    case WebLayout.CaptionDisplayValue.Display: xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "DISPLAY"); break;
                    case WebLayout.CaptionDisplayValue.Hide: xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "HIDE"); break;
                }
            }
            return true;
        }
        /// <summary>
        /// After the first FileData that fails, the loop keeps running but skips every remaining
        /// entry, and false is returned.
        /// </summary>
        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bSuccess = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            // write all data elements - If any                     
            if (bSuccess)
            {
                foreach (FileData d in _FileData)
                {
                    if (bSuccess)
                    {
                        bSuccess = d.BuildXML(ref xXMLWriter, bMergeableVersion);
                    }
                }
            }
            return bSuccess;
        }
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // A control excluded from XML reports success without writing any element.
            if (!_IncludeInXML) return true;

            xXMLWriter.WriteStartElement("FILE_ATTACHMENT");
            bool bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            if (bSuccess)
            {
                bSuccess = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }
            // The end element is written even when attributes or children failed, so the open
            // element is always closed.
            xXMLWriter.WriteEndElement();

            return bSuccess;
        }
        /// <summary>
        /// The type name match ignores case, so "file_data" also yields a FileData. Every other
        /// name is passed to the base class.
        /// </summary>
        internal override FormObject CreateChild(string strObjectType)
        {
            if (string.Compare(strObjectType, "FILE_DATA", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return new FileData();
            }
            return base.CreateChild(strObjectType);
        }

        /// <summary>
        /// Base attributes take priority. A name is tried here only when the base rejects it. Name
        /// and value comparisons are case-sensitive, so WEBDESCRIPTION_DISPLAY="below" matches
        /// neither case and leaves the setting unchanged, yet still returns true. Only names
        /// unknown to both this class and the base return false.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "WEBGROUP")
                {
                    WebLayout.WebGroup = strValue;
                }

                else if (strName == "WEBDESCRIPTION")
                {
                    WebLayout.WebDescription = strValue;
                }

                else if (strName == "WEBDESCRIPTION_DISPLAY")
                {
                    if (strValue == "ABOVE") WebLayout.DescriptionDisplay = WebLayout.DescriptionDisplayValue.Above;
                    else if (strValue == "BELOW") WebLayout.DescriptionDisplay = WebLayout.DescriptionDisplayValue.Below;
                }
                else if (strName == "WEBCAPTION_DISPLAY")
                {
                    if (strValue == "DISPLAY") WebLayout.CaptionDisplay = WebLayout.CaptionDisplayValue.Display;
                    else if (strValue == "HIDE") WebLayout.CaptionDisplay = WebLayout.CaptionDisplayValue.Hide;
                }
                else if (strName == "ALLOWS_MULTIPLE")
                {
                  AllowsMultipleFileAttachments = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "ALLOWED_EXTENSIONS")
                {
                  // The value is stored through the setter, so loading this attribute raises a
                  // redraw.
                  AllowedExtensions = strValue;
                }
                else
                    return false;
            }
            return true;
        }
        /// <summary>
        /// A FileData is accepted only when its runtime type is exactly FileData. A derived type
        /// would be rejected and return false.
        /// </summary>
        internal override bool AddObject(FormObject xObj)
        {
            if (!base.AddObject(xObj))
            {
                Type xType = xObj.GetType();
                if (xType == typeof(FileData))
                {
                    _FileData.Add((FileData)xObj);
                    return true;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// The change test runs before m_xData is modified, comparing the current Value with the
        /// incoming one. Without an audit trail, the history is cleared so only the new entry
        /// remains. With an audit trail, each call appends another entry.
        /// </summary>
        public override void SetCurrentData(Data xData)
        {
            bool bChanged = Value != xData.Value;
            if (!KeepAuditTrail) m_xData.Clear();
            // A clone is stored, so later changes to the caller's xData object do not alter the
            // stored entry.
            m_xData.Add(TalroVel.MiForms.Data.Clone(xData));

           
                // Redraw is raised on every call, even when the value is unchanged.
                if (m_ControlNeedsRedraw != null) m_ControlNeedsRedraw(this, null);
     

            // DataChanged fires only for a real change of value, and its arguments carry the
            // caller's xData rather than the stored clone.
            if (bChanged && m_DataChanged != null)
            {
                DataChangedEventArgs args = new DataChangedEventArgs();
                args.Data = xData;
                m_DataChanged(this, args);
            }
        }
    }
}
