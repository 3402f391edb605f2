/*
 * Holds a form control's history of image attachments, one ImageData entry per image, each with
 * its own ink and rotation; the methods that add or select an image mark only that entry as
 * current. Images come in through AddImage, which resizes the file, stores it as a form attachment
 * and appends an entry, or through the AttachmentID setter. Removal is soft: the entry stays in
 * the list, stamped with a removal time and user. Changes are announced through the DataChanged,
 * ControlNeedsRedraw, InkAdded and InkRemoved events. The XML methods write and parse attributes
 * plus ImageData and ImageTag children, and FinishObject runs after parsing; MergeFrom combines
 * another instance into this one through the parent form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.IO;

namespace TalroVel.MiForms
{
    // This class implements a MiForm image annotation control. It can display multiple images, which allows it to
    // be used as an enumerated control as well.
    [Serializable]
    public class ImageAnnotation : FormControl
    {
        /// <summary>
        /// Read by HandleControlKey and written as SHOW_BUTTONS in the non-mergeable XML.
        /// </summary>
        private bool m_bShowButtons = true;
        /// <summary>
        /// Width limit applied by CalcNewDimensions when an image is added; zero or a negative
        /// value means no limit.
        /// </summary>
        private int m_nMaxWidth;
        /// <summary>
        /// Height limit, used the same way as m_nMaxWidth.
        /// </summary>
        private int m_nMaxHeight;
        /// <summary>
        /// Backing value for ButtonHeight; this class only stores it and asks for a redraw when it
        /// changes.
        /// </summary>
        private double m_nButtonHeight = 1.25;

        /// <summary>
        /// Attachment ID of the image most recently made current; empty means none. HasImage tests
        /// it, it is written as ATTACHMENT_ID, and the AttachmentID getter fills it lazily when it
        /// is empty.
        /// </summary>
        private string m_strAttachmentID = "";

        /// <summary>
        /// Style settings for the four buttons. The constructor subscribes to their PropertyChanged
        /// events, and Close releases them and sets the fields to null.
        /// </summary>
        private ButtonProperties _ImportButtonProperties = new ButtonProperties();
        private ButtonProperties _CaptureButtonProperties = new ButtonProperties();
        private ButtonProperties _RotateButtonProperties = new ButtonProperties();
        private ButtonProperties _ClearButtonProperties = new ButtonProperties();

        // OneNote-like features buttons.
        [NonSerializedAttribute]
        private System.Windows.Controls.Button m_xImportButton;
        /// <summary>
        /// Excluded from binary serialization, so after deserialization the button references are
        /// null until they are assigned again through the internal properties. The PropertyChanged
        /// handlers check for that null.
        /// </summary>
        [NonSerializedAttribute]
        private System.Windows.Controls.Button m_xCaptureButton;
        [NonSerializedAttribute]
        private System.Windows.Controls.Button m_xRotateButton;
        [NonSerializedAttribute]
        private System.Windows.Controls.Button m_xClearButton;

        /// <summary>
        /// Control-level rotation in degrees. Rotate steps it by 90, AddImage resets it to 0, and
        /// it is read and written as ROTATION.
        /// </summary>
        private int m_nRotation;

        /// <summary>
        /// Web display options, written and parsed as the WEB* attributes and copied field by field
        /// in MergeFrom.
        /// </summary>
        protected ExpandableTextFieldWebLayout _WebLayout = new ExpandableTextFieldWebLayout();

        /// <summary>
        /// Full image history, including removed entries. Those keep their place in the list and
        /// have RemovedTimestamp set.
        /// </summary>
        private List<ImageData> _ImageData = new List<ImageData>();

        /// <summary>
        /// ImageTag children read from XML; MergeFrom replaces this list with the other instance's
        /// list object.
        /// </summary>
        List<ImageTag> _FilterTags = new List<ImageTag>();
        bool _SaveToPhotoAlbum;
        /// <summary>
        /// When false, adding a new image soft-removes every existing entry, so at most one entry
        /// stays unremoved.
        /// </summary>
        bool _AllowsMultipleImages;

        /// <summary>
        /// Makes ink visible by default and links each ButtonProperties change to a redraw request.
        /// </summary>
        internal ImageAnnotation()
        {
            this._bInkVisibleOnScreen = true;

            _ImportButtonProperties.PropertyChanged += new EventHandler(ImportButtonProperties_PropertyChanged);
            _CaptureButtonProperties.PropertyChanged += new EventHandler(CaptureButtonProperties_PropertyChanged);
            _RotateButtonProperties.PropertyChanged += new EventHandler(RotateButtonProperties_PropertyChanged);
            _ClearButtonProperties.PropertyChanged += new EventHandler(ClearButtonProperties_PropertyChanged);
        }

        /// <summary>
        /// The base class is closed first, then each ButtonProperties is closed and dropped. After
        /// this, the ButtonProperties getters return null.
        /// </summary>
        internal override void Close()
        {
            base.Close();
            _ImportButtonProperties.Close();
            _ImportButtonProperties = null;
            _CaptureButtonProperties.Close();
            _CaptureButtonProperties = null;
            _RotateButtonProperties.Close();
            _RotateButtonProperties = null;
            _ClearButtonProperties.Close();
            _ClearButtonProperties = null;
        }

        #region Public Properties

        /// <summary>
        /// Only code inside the library can set this. AddAttribute and MergeFrom write the field
        /// directly.
        /// </summary>
        public int MaxWidth
        {
            get { return (m_nMaxWidth); }
            internal set { m_nMaxWidth = value; }
        }

        public int MaxHeight
        {
            get { return (m_nMaxHeight); }
            internal set { m_nMaxHeight = value; }
        }

        /// <summary>
        /// The setter raises ControlNeedsRedraw on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool ShowButtons
        {
            get
            {
                return m_bShowButtons;
            }
            set
            {
                m_bShowButtons = value;
                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);
            }
        }

        /// <summary>
        /// Live button instances assigned from outside this class. A null value suppresses the
        /// redraw in the matching PropertyChanged handler.
        /// </summary>
        internal System.Windows.Controls.Button ImportButton
        {
            get { return (m_xImportButton); }
            set { m_xImportButton = value; }
        }

        internal System.Windows.Controls.Button CaptureButton
        {
            get { return (m_xCaptureButton); }
            set { m_xCaptureButton = value; }
        }

        internal System.Windows.Controls.Button RotateButton
        {
            get { return (m_xRotateButton); }
            set { m_xRotateButton = value; }
        }

        internal System.Windows.Controls.Button ClearButton
        {
            get { return (m_xClearButton); }
            set { m_xClearButton = value; }
        }

        /// <summary>
        /// Like ShowButtons, this requests a redraw on every assignment.
        /// </summary>
        public double ButtonHeight
        {
            get
            {
                return m_nButtonHeight;
            }
            set
            {
                m_nButtonHeight = value;
                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);
            }
        }

        /// <summary>
        /// The getter runs the lazy lookup only when the cached ID is empty: it scans every entry
        /// and keeps the last one that is current and has no RemovedUser. For example, with B and C
        /// both current and C removed, it returns B. The setter selects an existing entry with the
        /// same ID, or else appends a new one.
        /// </summary>
        public string AttachmentID
        {
            get
            {
                if (m_strAttachmentID == "")
                {
                    foreach (ImageData data in _ImageData)
                    {
                        if (data.Current && (String.IsNullOrEmpty(data.RemovedUser)))
                            m_strAttachmentID = data.AttachmentID;
                    }
                }
                return m_strAttachmentID;
            }
            set
            {
                // An ID already in the history is reselected through SetCurrentImage, which raises
                // its own events, so the method returns here.
                for (int i = 0; i < _ImageData.Count; i++)
                {
                    if (_ImageData[i].AttachmentID == value)
                    {
                        SetCurrentImage(i);
                        return;
                    }
                }
                // A new ID demotes every entry. In single-image mode each entry is also
                // soft-removed, without events, because events are raised once at the end.
                foreach (ImageData data in _ImageData)
                {
                    data.Current = false;
                    if (!AllowsMultipleImages)
                    {
                        RemoveImage(data, false);
                    }
                }
                // Only the reference is recorded. No AttachmentData is created or looked up for
                // this ID.
                ImageData newData = new ImageData();
                newData.AttachmentID = value;
                m_strAttachmentID = value;
                // Requires ParentForm and its CurrentCredentials to be set; the user name is
                // stamped on the entry.
                newData.AddedUser = ParentForm.CurrentCredentials.Username;
                newData.Current = true;
                newData.AddedTimestamp = DateTime.Now;
                _ImageData.Add(newData);

                if (DataChanged != null)
                    DataChanged(this, null);
                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);
            }
        }

        /// <summary>
        /// Control-wide value, separate from each entry's own ImageData.Rotation; it has no public
        /// setter.
        /// </summary>
        public int Rotation
        {
            get { return (m_nRotation); }
        }

        /// <summary>
        /// Events fire only when the value actually changes: ControlNeedsRedraw first, then
        /// LockChanged.
        /// </summary>
        public override bool Locked
        {
            get
            {
                return base.Locked;
            }
            set
            {
                if (base.Locked != value)
                {
                    base.Locked = value;
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                    if (LockChanged != null)
                        LockChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Events fire only when both base flags, _bHighlight and _bHighlightChange, are set; the
        /// two color setters below follow the same rule.
        /// </summary>
        internal override Rect HighlightRectangle
        {
            get
            {
                return base.HighlightRectangle;
            }
            set
            {
                base.HighlightRectangle = value;
                if (_bHighlight && _bHighlightChange)
                {
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null)
                        HighlightChanged(this, null);
                }
            }
        }

        public override System.Drawing.Color HighlightColor
        {
            get
            {
                return base.HighlightColor;
            }
            set
            {
                base.HighlightColor = value;
                if (_bHighlight && _bHighlightChange)
                {
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null)
                        HighlightChanged(this, null);
                }
            }
        }

        public override System.Drawing.Color HighlightRectangleColor
        {
            get
            {
                return base.HighlightRectangleColor;
            }
            set
            {
                base.HighlightRectangleColor = value;
                if (_bHighlight && _bHighlightChange)
                {
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null)
                        HighlightChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Unlike the rectangle and color setters, this one fires its events only on a real change,
        /// whatever the flags are.
        /// </summary>
        public override bool Highlight
        {
            get
            {
                return base.Highlight;
            }
            set
            {
                if (base.Highlight != value)
                {
                    base.Highlight = value;
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null)
                        HighlightChanged(this, null);
                }
            }
        }

        /// <summary>
        /// All four ButtonProperties getters return the live object, or null after Close.
        /// </summary>
        public ButtonProperties ImportButtonProperties
        {
            get
            {
                return _ImportButtonProperties;
            }
        }

        public ButtonProperties CaptureButtonProperties
        {
            get
            {
                return _CaptureButtonProperties;
            }
        }

        public ButtonProperties RotateButtonProperties
        {
            get
            {
                return _RotateButtonProperties;
            }
        }

        public ButtonProperties ClearButtonProperties
        {
            get
            {
                return _ClearButtonProperties;
            }
       }

        /// <summary>
        /// The setter is internal so outside callers can change options but not swap the layout
        /// object.
        /// </summary>
        public ExpandableTextFieldWebLayout WebLayout
        {
            get { return _WebLayout; }
            internal set { _WebLayout = value; }
        }

        /// <summary>
        /// Only stored, serialized and merged here; nothing in this class acts on it.
        /// </summary>
        public bool SaveToPhotoAlbum
        {
            get { return _SaveToPhotoAlbum; }
            set { _SaveToPhotoAlbum = value; }
        }

        /// <summary>
        /// Every assignment raises ControlNeedsRedraw, including the one AddAttribute makes while
        /// parsing ALLOWS_MULTIPLE.
        /// </summary>
        public bool AllowsMultipleImages
        {
            get { return (_AllowsMultipleImages); }
            set
            {
                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);
                _AllowsMultipleImages = value;
            }
        }

        /// <summary>
        /// A read-only view over the live list, so later additions show through. It includes
        /// soft-removed entries.
        /// </summary>
        public ReadOnlyCollection<ImageData> ImageData
        {
            get { return _ImageData.AsReadOnly(); }
        }

        /// <summary>
        /// Direct access for library code; the setter replaces the whole history list.
        /// </summary>
        internal List<ImageData> ImageData_RW
        {
            get { return _ImageData; }
            set { _ImageData = value; }
        }

        /// <summary>
        /// Reads the cached field, not the AttachmentID getter, so it does not trigger the lazy
        /// lookup and reports false once ClearImage has emptied the cache.
        /// </summary>
        public bool HasImage
        {
            get
            {
                if (!String.IsNullOrEmpty(m_strAttachmentID))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// A read-only view; library code changes the list through FilterTagsRW.
        /// </summary>
        public ReadOnlyCollection<ImageTag> FilterTags
        {
            get { return (_FilterTags.AsReadOnly()); }
        }

        internal List<ImageTag> FilterTagsRW
        {
            get { return (_FilterTags); }
        }

        #endregion

        #region Real-Time Collaboration event handling

        /// <summary>
        /// Each raise passes null arguments, except the DataChanged raised by SetCurrentData, which
        /// passes a DataChangedEventArgs.
        /// </summary>
        internal override event EventHandler DataChanged;
        internal override event EventHandler LockChanged;
        internal override event EventHandler InkAdded;
        internal override event EventHandler InkRemoved;
        internal override event EventHandler ControlNeedsRedraw;
        internal override event EventHandler HighlightChanged;

        #endregion

        #region Public Functions

        // Use a dialog to import the image.

        internal void HandleImportImage()
        {
            // Shows a modal file dialog and returns with no change when it is cancelled. When a
            // file is chosen, it goes through SetImage to AddImage, whose returned ID is
            // discarded, so a file that fails to load leaves no trace.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Image Files (PNG, JPEG, TIFF, GIF, BMP)|*.png;*.jpg;*.jpeg;*.tif;*.tiff;*.gif;*.bmp;";
            if (dialog.ShowDialog() != DialogResult.OK)
                return;

			SetImage(dialog.FileName);
        }

        /// <summary>
        /// Takes the first current entry whose ID matches an attachment in ParentForm.Attachments
        /// and decodes that attachment's bytes into a new Bitmap. It returns null when no entry is
        /// current, when no ID matches, or when decoding throws.
        /// </summary>
        public System.Drawing.Bitmap GetImage()
        {
            foreach (var img in _ImageData)
            {
                if (img.Current)
                {
                    foreach (AttachmentData data in ParentForm.Attachments)
                    {
                        if (data.ID == img.AttachmentID)
                        {
                            try
                            {
                                var ms = new System.IO.MemoryStream(data.BinaryData);
                                var bmp = new System.Drawing.Bitmap(ms);

                                return bmp;
                            }
                            catch
                            {
                                return null;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// An index at or past Count returns false; a negative index makes the list indexer throw
        /// ArgumentOutOfRangeException. Unlike ClearImage, this neither clears the cached ID nor
        /// chooses a new current image.
        /// </summary>
        public bool RemoveImageAt(int imgNum)
        {
            if ((imgNum >= _ImageData.Count) || (RemoveImage(_ImageData[imgNum], true) == false))
                return false;
            return true;
        }

        /// <summary>
        /// Only the first entry with the ID is stamped. An entry that was already removed matches
        /// again and gets a fresh removal time and user.
        /// </summary>
        public bool RemoveImage(string attachmentID)
        {
            for (int i = 0; i < _ImageData.Count; i++)
            {
                if (_ImageData[i].AttachmentID == attachmentID)
                {
                    return RemoveImage(_ImageData[i], true);
                }
            }
            return (false);
        }

        // This function encapsulates the "reset" that has to occur upon removal of an attachment.  Since we're "faking" removal (by setting
        // a removal timestamp), we need to trigger a ControlNeedsRedraw event so that the image gets cleared off the screen if it's the one being removed.
        internal bool RemoveImage(ImageData imgData, bool triggerEvents)
        {
            // A null entry returns false and raises no events. Callers pass triggerEvents false
            // when they raise DataChanged and ControlNeedsRedraw themselves after a batch of
            // changes, as AddImage does.
            if (imgData != null)
            {
                imgData.RemovedTimestamp = DateTime.Now;
                imgData.RemovedUser = ParentForm.CurrentCredentials.Username;
                imgData.Current = false;
                if (triggerEvents)
                {
                    if (DataChanged != null)
                        DataChanged(this, null);
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                }
                return (true);
            }
            return (false);
        }

        // Set the AttachmentID property to the AttachmentID of the specified item index in the ImageData array.
        public bool SetCurrentImage(int imgNum)
        {
            if (imgNum < _ImageData.Count)
            {
                foreach (var img in _ImageData)
                {
                    img.Current = false;
                }
                _ImageData[imgNum].Current = true;
                m_strAttachmentID = _ImageData[imgNum].AttachmentID;
                if (DataChanged != null)
                    DataChanged(this, null);
                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);
                return (true);
            }
            return (false);
        }

        // Adds an image represented by the file path to the FormObject.
        public string AddImage(string imageFile)
        {
            return (AddImage(imageFile, ""));
        }
        /// <summary>
        /// Loads the file, shrinks it when it exceeds the limits, stores its bytes as a new form
        /// attachment and appends a current entry that refers to it. It returns the attachment ID,
        /// or an empty string if any step throws, since every exception is caught.
        /// </summary>
        public string AddImage(string imageFile, string attachmentId)
        {
            try
            {
                Bitmap bmp = new Bitmap(imageFile);

                // Resize image.
                int nw = 0;
                int nh = 0;
                // A newly added image starts unrotated at the control level.
                m_nRotation = 0;
                // When resizing is needed, the smaller copy is saved to a temporary file with the
                // same extension, and that file, not the original, is attached. For example,
                // 1600x1200 with MaxWidth 800 becomes 800x600.
                if (CalcNewDimensions(bmp.Width, bmp.Height, ref nw, ref nh) == true)
                {
                    Bitmap newbmp = new Bitmap(nw, nh);
                    Graphics g = Graphics.FromImage(newbmp);
                    g.DrawImage(bmp, 0, 0, nw, nh);
                    bmp.Dispose();
                    bmp = newbmp;
                    string strExt = Path.GetExtension(imageFile).ToLower();
                    imageFile = TempFileHandler.GetTempFileName(strExt);
                    bmp.Save(imageFile);
                }

                AttachmentData attachData;
                if (String.IsNullOrEmpty(attachmentId))
                    attachData = ParentForm.CreateAttachmentData();
                else
                    attachData = ParentForm.CreateAttachmentData(attachmentId);

                // The attachment takes the control's Caption as its name and is flagged as
                // system-added.
                attachData.Name = Caption;
                attachData.SystemAdded_RW = true;

                // The attachment is registered with the form before any entry refers to its ID.
                attachData.SetBinaryDataFromFile(imageFile);
                ParentForm.AddAttachment(attachData);

                // Demotes earlier images; in single-image mode they are also soft-removed, with
                // events held back until the end.
                foreach (var img in _ImageData)
                {
                    img.Current = false;
                    if (!AllowsMultipleImages)
                    {
                        RemoveImage(img, false);
                    }
                }
                ImageData newData = new ImageData();
                newData.AttachmentID = attachData.ID;
                newData.AddedUser = ParentForm.CurrentCredentials.Username;
                newData.Current = true;
                newData.AddedTimestamp = DateTime.Now;
                _ImageData.Add(newData);

                // Caches the new ID so HasImage and the ATTACHMENT_ID attribute reflect it at
                // once.
                m_strAttachmentID = attachData.ID;

                if (bmp != null)
                    bmp.Dispose();

                if (DataChanged != null)
                    DataChanged(this, null);

                if (ControlNeedsRedraw != null)
                    ControlNeedsRedraw(this, null);

                return attachData.ID;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Kept for callers of the old name; the ID returned by AddImage is discarded.
        /// </summary>
        [Obsolete("This function has been obsoleted. Please use AddImage instead.", false)]
        public void SetImage(string strFilename)
        {
            AddImage(strFilename);
        }

        /// <summary>
        /// Soft-deletes every stroke in every ink group of each current entry, stamping the time
        /// and user; the strokes stay stored. All three events fire even when no entry is current,
        /// and the control-level ink is not touched.
        /// </summary>
        public override void ClearStrokes()
        {
            foreach (var img in _ImageData)
            {
                if (img.Current)
                {
                    foreach (var ink in img.InkData)
                    {
                        foreach(Stroke stroke in ink.Strokes)
                        {
                            stroke.Deleted = true;
                            stroke.DeletedDate = DateTime.Now;
                            stroke.DeletingUser = ParentForm.CurrentCredentials.Username;
                        }
                    }
                }
            }
            if (DataChanged != null)
                DataChanged(this, null);
            if (InkRemoved != null)
                InkRemoved(this, null);
            if (ControlNeedsRedraw != null)
                ControlNeedsRedraw(this, null);
        }

        /// <summary>
        /// Soft-removes the current entry and then makes another image current, looking first at
        /// later entries and then at earlier ones. With [A, B, C current, D], D is selected; with
        /// [A removed, B, C current], B is selected. If every other entry is removed, none stays
        /// current and the cached ID stays empty.
        /// </summary>
        public void ClearImage()
        {
            m_strAttachmentID = "";
            for (int i = 0; i < _ImageData.Count; i++)
            {
                if (_ImageData[i].Current)
                {
                    RemoveImage(_ImageData[i], true);
                    // Forward search: the first later entry without a removal timestamp wins, and
                    // the method ends there.
                    for (int j = i + 1; j < _ImageData.Count; j++)
                    {
                        if (_ImageData[j].RemovedTimestamp == null)
                        {
                            SetCurrentImage(j);
                            return;
                        }
                    }
                    // Reached only when no later entry qualifies; takes the nearest earlier entry
                    // that has not been removed.
                    for (int j = i - 1; j >= 0; j--)
                    {
                        if (_ImageData[j].RemovedTimestamp == null)
                        {
                            SetCurrentImage(j);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds 90 degrees modulo 360 to each current entry, so 270 wraps to 0. The control-level
        /// value steps once per current entry. Events fire even when no entry is current.
        /// </summary>
        public void Rotate()
        {
            foreach (var img in _ImageData)
            {
                if (img.Current)
                {
                    img.Rotation = ((img.Rotation + 90) % 360);
                    m_nRotation = ((m_nRotation + 90) % 360);
                }
            }
            if (DataChanged != null)
                DataChanged(this, null);
            if (ControlNeedsRedraw != null)
                ControlNeedsRedraw(this, null);
        }

        /// <summary>
        /// For each current entry, appends the stroke to the last ink group if that group belongs
        /// to the current user, and otherwise starts a new group. With groups [user A, user B], a
        /// stroke from user B joins B's group, while a stroke from user A adds a third group. It
        /// raises InkAdded but not DataChanged.
        /// </summary>
        public override void AddInk(Stroke xStroke)
        {
            for (int ctr = 0; ctr <= this.ImageData.Count - 1; ctr++)
            {
                ImageData data = this.ImageData[ctr];
                if (data.Current)
                {
                    InkData iData = null;
                    if (data.InkData.Count == 0)
                    {
                        iData = new InkData(ParentForm.CurrentCredentials.Username);
                    }
                    else if (data.InkData[data.InkData.Count - 1].User == ParentForm.CurrentCredentials.Username)
                    {
                        iData = data.InkData[data.InkData.Count - 1];
                    }
                    else
                    {
                        iData = new InkData(ParentForm.CurrentCredentials.Username);
                    }
                    // Stores the result of Stroke.Clone rather than the caller's instance.
                    Stroke strokecopy = Stroke.Clone(xStroke);
                    iData.AddStroke(ref strokecopy);
                    // Adds iData to the list only when it is a new group, not the last group reused
                    // above.
                    if ((data.InkData.Count == 0) || !object.ReferenceEquals(data.InkData[data.InkData.Count - 1], iData))
                        data.InkDataRW.Add(iData);

                    if (InkAdded != null)
                        InkAdded(this, null);
                }
            }
        }

        internal void HandleCaptureImage(object sender, EventArgs e)
        {
        }

        #endregion

        #region XML functions

        // Calculate new image dimensions, resized downward to the max sizes specified.
        private bool CalcNewDimensions(int ow, int oh, ref int nw, ref int nh)
        {
            int _nw = ow;
            int _nh = oh;
            if ((m_nMaxWidth > 0) && (_nw > m_nMaxWidth))
            {
                _nh = (int)(((double)_nh / (double)_nw) * m_nMaxWidth);
                _nw = m_nMaxWidth;
            }
            if ((m_nMaxHeight > 0) && (_nh > m_nMaxHeight))
            {
                _nw = (int)(((double)_nw / (double)_nh) * m_nMaxHeight);
                _nh = m_nMaxHeight;
            }
            nw = _nw;
            nh = _nh;
            // Returns false when both sizes are within the limits, which tells AddImage to attach
            // the original file unchanged.
            if ((nw != ow) || (nh != oh))
                return true;
            return false;
        }

        /// <summary>
        /// The result depends only on m_bShowButtons; xkey and xctl are neither read nor changed.
        /// </summary>
        internal override bool HandleControlKey(Keys xkey, ref FormControl xctl)
        {
            // If the buttons are invisible, then we need to handle arrow and return keys to navigate ourselves.
            if (m_bShowButtons == false)
            {
                // Pass this message on. 
                return true;
            }

            return false; // Indicate that we aren't handling this keystroke.
        }

        /// <summary>
        /// Does nothing unless the other object is an ImageAnnotation. Settings are copied from it;
        /// the data, ink and image histories are merged through ParentForm; the filter tag list is
        /// taken over by reference. The cached attachment ID and the rotation are left as they
        /// were.
        /// </summary>
        internal override void MergeFrom(FormObject xObj)
        {
            ImageAnnotation xAnnotation = xObj as ImageAnnotation;
            if (xAnnotation != null)
            {
                this.Geometry = TalroVel.MiForms.Geometry.Clone(xAnnotation.Geometry);
                // The highlight rectangle is moved to match the geometry just cloned, so it must
                // be set after the Geometry assignment.
                this._HighlightRectangle.Location.X = this.Position.X;
                this._HighlightRectangle.Location.Y = this.Position.Y;
                this._HighlightRectangle.Size.Width = this.Size.Width;
                this._HighlightRectangle.Size.Height = this.Size.Height;
                this.m_nTabOrder = xAnnotation.TabOrder;
                this.m_strDescription = xAnnotation.Description;
                this.m_strCaption = xAnnotation.Caption;
                this.m_nMaxWidth = xAnnotation.MaxWidth;
                this.m_nMaxHeight = xAnnotation.MaxHeight;
                this.m_bShowButtons = xAnnotation.ShowButtons;
                this._AllowsMultipleImages = xAnnotation.AllowsMultipleImages;
                this._SaveToPhotoAlbum = xAnnotation.SaveToPhotoAlbum;
                this.WebLayout.AutoCapitalization = xAnnotation.WebLayout.AutoCapitalization;
                this.WebLayout.AutoCorrect = xAnnotation.WebLayout.AutoCorrect;
                this.WebLayout.AutoExpand = xAnnotation.WebLayout.AutoExpand;
                this.WebLayout.CaptionDisplay = xAnnotation.WebLayout.CaptionDisplay;
                this.WebLayout.DescriptionDisplay = xAnnotation.WebLayout.DescriptionDisplay;
                this.WebLayout.DisplayTextBox = xAnnotation.WebLayout.DisplayTextBox;
                this.WebLayout.WebDescription = xAnnotation.WebLayout.WebDescription;
                this.WebLayout.WebGroup = xAnnotation.WebLayout.WebGroup;
                // Each history is merged and sorted by ParentForm rather than copied, so entries
                // from both instances are combined.
                this.m_xData = ParentForm.MergeAndSortData(m_xData, xAnnotation.Data);
                this.m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData, xAnnotation.InkData);
                this._ImageData = ParentForm.MergeAndSortImageData(_ImageData, xAnnotation.ImageData);
                this._FilterTags = xAnnotation.FilterTagsRW;
            }
        }

        /// <summary>
        /// Runs the base attributes first and stops with false if they fail. The mergeable form
        /// leaves out the layout and settings attributes and keeps only the image state below.
        /// Display enum values other than the ones matched in the two switches write no attribute,
        /// so on reading back the layout keeps its default.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
                return (false);

            if (!bMergeableVersion)
            {
                xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
                xXMLWriter.WriteAttributeString("POSITION", this.Geometry.Position);
                xXMLWriter.WriteAttributeString("SIZE", this.Geometry.Size);
                xXMLWriter.WriteAttributeString("TAB_ORDER", m_nTabOrder.ToString());
                xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
                xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);
                xXMLWriter.WriteAttributeString("ALLOWS_MULTIPLE", XMLBuilder.BoolToYesNo(AllowsMultipleImages));
                xXMLWriter.WriteAttributeString("SAVE_TO_PHOTO_ALBUM", XMLBuilder.BoolToYesNo(SaveToPhotoAlbum));
                xXMLWriter.WriteAttributeString("WEBGROUP", this.WebLayout.WebGroup);
                xXMLWriter.WriteAttributeString("WEBDESCRIPTION", this.WebLayout.WebDescription);
                switch (this.WebLayout.DescriptionDisplay)
                {
                    case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above:
                        xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "ABOVE");
                        break;
                    case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below:
                        xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "BELOW");
                        break;
                    default:
                        break;
                }

                switch (this.WebLayout.CaptionDisplay)
                {
                    case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display:
                        xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "DISPLAY");
                        break;
                    case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide:
                        xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "HIDE");
                        break;
                    default:
                        break;
                }

                xXMLWriter.WriteAttributeString("WEB_DISPLAY_TEXT_BOX", XMLBuilder.BoolToYesNo(this.WebLayout.DisplayTextBox));
                xXMLWriter.WriteAttributeString("WEBAUTOCORRECT", XMLBuilder.BoolToYesNo(this.WebLayout.AutoCorrect));
                xXMLWriter.WriteAttributeString("WEBAUTOCAPS", XMLBuilder.BoolToYesNo(this.WebLayout.AutoCapitalization));
                xXMLWriter.WriteAttributeString("WEBAUTOEXPAND", XMLBuilder.BoolToYesNo(this.WebLayout.AutoExpand));
                xXMLWriter.WriteAttributeString("MAX_WIDTH", m_nMaxWidth.ToString());
                xXMLWriter.WriteAttributeString("MAX_HEIGHT", m_nMaxHeight.ToString());
                xXMLWriter.WriteAttributeString("SHOW_BUTTONS", XMLBuilder.BoolToYesNo(m_bShowButtons));
            }

            // Written from the field, not the getter, so an empty cache is written as empty
            // without the lazy lookup.
            xXMLWriter.WriteAttributeString("ATTACHMENT_ID", m_strAttachmentID);
            xXMLWriter.WriteAttributeString("ROTATION", m_nRotation.ToString());

            return (true);
        }

        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Writes the base children, then every ImageData entry including removed ones, then
            // the filter tags. After the first failure, the remaining BuildXML calls are skipped.
            bool bSuccess = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            if (bSuccess)
            {
                foreach (ImageData data in _ImageData)
                {
                    if (bSuccess)
                        bSuccess = data.BuildXML(ref xXMLWriter, bMergeableVersion);
                }
            }
            if (bSuccess)
            {
                foreach (ImageTag tag in _FilterTags)
                {
                    if (bSuccess)
                        bSuccess = tag.BuildXML(ref xXMLWriter, bMergeableVersion);
                }
            }
            return (bSuccess);
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Don't include this element in the XML file if we aren't supposed to.
            if (this._IncludeInXML == false)
                return (true);
            // The end element is written even when attributes or children fail, so the element is
            // still closed before the failure is reported.
            xXMLWriter.WriteStartElement("IMAGE_ANNOTATION");
            bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            if (bResult)
            {
                bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }

            xXMLWriter.WriteEndElement();

            return (bResult);
        }

        // Finish this object, indicating that we are done adding attributes from it.
        internal override FormObject FinishObject()
        {
            // Handles XML that has an ATTACHMENT_ID attribute but no IMAGE_DATA children by
            // building one current entry. The added time, user and ID come from the matching form
            // attachment; if none matches, the entry gets only its Current flag. Any control-level
            // ink is moved to the parent page and cleared from the control.
            if (!String.IsNullOrEmpty(this.AttachmentID) && (this.ImageData.Count == 0))
            {
                ImageData imgData = new ImageData();
                foreach(AttachmentData data in this.ParentForm.Attachments)
                {
                    if (data.ID == this.AttachmentID)
                    {
                        imgData.AddedTimestamp = data.Timestamp;
                        imgData.AddedUser = data.User;
                        imgData.AttachmentID = data.ID;
                    }
                }

                if (this.InkData.Count > 0)
                {
                    foreach(InkData data in this.InkData)
                    {
                        this.ParentPage.InkData_RW.Add(data);
                    }
                    this.m_xInkData.Clear();
                }

                imgData.Current = true;
                this._ImageData.Add(imgData);
            }

            return this;
        }

        internal override FormObject CreateChild(string strObjectType)
        {
            // Child names are matched case-insensitively. The empty objects returned here are
            // filled by the parser and handed back through AddObject.
            if (String.Compare(strObjectType, "IMAGE_DATA", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return (new ImageData());
            }
            else if (String.Compare(strObjectType, "IMAGE_TAG", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return (new ImageTag());
            }
            else
            {
                return (base.CreateChild(strObjectType));
            }
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // The base class gets the first chance at each attribute. The names below are matched
            // case-sensitively, and an unknown name returns false. The integer attributes use
            // Convert.ToInt32, which throws on text that is not numeric.
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "SHOW_BUTTONS")
                {
                    m_bShowButtons = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "MAX_WIDTH")
                {
                    m_nMaxWidth = Convert.ToInt32(strValue);
                }
                else if (strName == "MAX_HEIGHT")
                {
                    m_nMaxHeight = Convert.ToInt32(strValue);
                }
                else if (strName == "ROTATION")
                {
                    m_nRotation = Convert.ToInt32(strValue);
                }
                else if (strName == "ATTACHMENT_ID")
                {
                    m_strAttachmentID = strValue;
                }
                else if (strName == "WEB_DISPLAY_TEXT_BOX")
                {
                    this.WebLayout.DisplayTextBox = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "WEBAUTOCORRECT")
                {
                    this.WebLayout.AutoCorrect = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "WEBAUTOCAPS")
                {
                    this.WebLayout.AutoCapitalization = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "WEBAUTOEXPAND")
                {
                    this.WebLayout.AutoExpand = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "WEBGROUP")
                {
                    this.WebLayout.WebGroup = strValue;
                }
                else if (strName == "WEBDESCRIPTION")
                {
                    this.WebLayout.WebDescription = strValue;
                }
                else if (strName == "WEBDESCRIPTION_DISPLAY")
                {
                    // Values other than ABOVE or BELOW leave the setting unchanged, yet the
                    // attribute still counts as handled.
                    if (strValue == "ABOVE")
                    {
                        this.WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above;
                    }
                    else if (strValue == "BELOW")
                    {
                        this.WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below;
                    }
                }
                else if (strName == "WEBCAPTION_DISPLAY")
                {
                    if (strValue == "DISPLAY")
                    {
                        this.WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display;
                    }
                    else if (strValue == "HIDE")
                    {
                        this.WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide;
                    }
                }
                else if (strName == "ALLOWS_MULTIPLE")
                {
                    // Goes through the property rather than the field, so parsing this attribute
                    // also raises ControlNeedsRedraw.
                    AllowsMultipleImages = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "SAVE_TO_PHOTO_ALBUM")
                {
                    _SaveToPhotoAlbum = XMLParser.YesNoToBool(strValue);
                }
                else
                    return false;
            }
            return true;
        }

        internal override bool AddObject(FormObject xObj)
        {
            // Types are compared exactly, so subclasses of ImageData or ImageTag are not accepted
            // here. The base class is asked first.
            if (!base.AddObject(xObj))
            {
                if (xObj.GetType() == typeof(ImageData))
                {
                    _ImageData.Add((ImageData)xObj);
                    return true;
                }
                else if (xObj.GetType() == typeof(ImageTag))
                {
                    _FilterTags.Add((ImageTag)xObj);
                    return true;
                }
                else
                    return (false);
            }
            return (true);
        }

        #region Customizable Button Events

        /// <summary>
        /// The four handlers ask for a redraw only when the matching button instance exists and
        /// someone listens.
        /// </summary>
        void ImportButtonProperties_PropertyChanged(object sender, EventArgs e)
        {
            if ((ImportButton != null) && (ControlNeedsRedraw != null))
                ControlNeedsRedraw(this, null);
        }

        void CaptureButtonProperties_PropertyChanged(object sender, EventArgs e)
        {
            if ((CaptureButton != null) && (ControlNeedsRedraw != null))
                ControlNeedsRedraw(this, null);
        }

        void RotateButtonProperties_PropertyChanged(object sender, EventArgs e)
        {
            if ((RotateButton != null) && (ControlNeedsRedraw != null))
                ControlNeedsRedraw(this, null);
        }

        void ClearButtonProperties_PropertyChanged(object sender, EventArgs e)
        {
            if ((ClearButton != null) && (ControlNeedsRedraw != null))
                ControlNeedsRedraw(this, null);
        }

        #endregion

        /// <summary>
        /// Compares against the old value before storing. When KeepAuditTrail is off, the history
        /// is cleared so only the new clone remains. A redraw is always requested, but DataChanged
        /// fires, carrying the data, only when the value differs.
        /// </summary>
        public override void SetCurrentData(Data xData)
        {
            bool bChange = (this.Value != xData.Value);
            if (!KeepAuditTrail)
                m_xData.Clear();
            m_xData.Add(MiForms.Data.Clone(xData));
            if (this.ControlNeedsRedraw != null)
                ControlNeedsRedraw(this, null);
            if (bChange && (DataChanged != null))
            {
                DataChangedEventArgs xArgs = new DataChangedEventArgs();
                xArgs.Data = xData;
                DataChanged(this, xArgs);
            }
        }

        /// <summary>
        /// Events can be raised only from their declaring class, so these methods let other library
        /// code raise InkAdded and InkRemoved.
        /// </summary>
        internal void TriggerInkAdded()
        {
            if (InkAdded != null)
                InkAdded(this, null);
        }
        internal void TriggerInkRemoved()
        {
            if (InkRemoved != null)
                InkRemoved(this, null);
        }
        #endregion
    }
}
