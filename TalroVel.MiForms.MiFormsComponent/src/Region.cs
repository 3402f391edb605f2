/*
 * Models several serializable form objects that write themselves to XML and read their attributes
 * back one name at a time. These are a Region covering an area of a page, a picklist item, user
 * credentials, crypto preferences, a custom recognition lexicon and a Data record for a captured
 * value. Each BuildXML writes nothing when _IncludeInXML is false; otherwise it opens an element,
 * calls WriteXMLAttributes, adds any contents and closes the element. Each AddAttribute first
 * offers the name to the base class and handles it only when the base returns false; it returns
 * false for names neither of them knows. A Region acts on every control whose bounds, scaled by
 * 1000, overlap its own, and it applies its parsed lock and visibility flags only when
 * FinishObject runs. A CustomLexicon reloads or recompiles its resource through
 * HandleSettingsChange whenever one of its settings is assigned.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Schema;

using System.Drawing;




namespace TalroVel.MiForms
{
#region Region

    /// <summary>
    /// Region membership is purely geometric: a control on the same page belongs to the region when
    /// their rectangles, each scaled by 1000 to integers, overlap. Locking, clearing values,
    /// clearing ink and covering all act on that set.
    /// </summary>
    [Serializable()]
    public class Region : FormControl
    {

        /// <summary>
        /// A region is created as a non-tab-stop, so keyboard navigation passes over it.
        /// </summary>
        internal Region()
        {
            m_bTabStop = false;
        }


        internal override void Close()
        {
            base.Close();
        }



        /// <summary>
        /// Raised with a null EventArgs by Hide, Show and ClearControlValues so the host can
        /// repaint. Having no handlers is allowed because each raise checks for null first.
        /// </summary>
        internal override event EventHandler ControlNeedsRedraw;




        /// <summary>
        /// Only another Region is merged; any other FormObject is ignored. Geometry is cloned from
        /// the source, and the highlight rectangle is then refreshed from Position and Size. Web
        /// layout captions and descriptions are copied. The data and ink lists are handed, together
        /// with the source's lists, to the parent form, and the merged, sorted result is stored
        /// back here.
        /// </summary>
        internal override void MergeFrom(FormObject xObj)
        {
            Region xsource = xObj as Region;
            if (xsource != null)
            {
                this.Geometry = Geometry.Clone(xsource.Geometry);
                _HighlightRectangle.Location.X = Position.X;
                _HighlightRectangle.Location.Y = Position.Y;
                _HighlightRectangle.Size.Width = Size.Width;
                _HighlightRectangle.Size.Height = Size.Height;

                WebLayout.CaptionDisplay = xsource.WebLayout.CaptionDisplay;
                WebLayout.DescriptionDisplay = xsource.WebLayout.DescriptionDisplay;
                WebLayout.WebDescription = xsource.WebLayout.WebDescription;
                WebLayout.WebGroup = xsource.WebLayout.WebGroup;
                m_xData = ParentForm.MergeAndSortData(m_xData, xsource.Data);
                m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData, xsource.InkData);
            }
        }



        /// <summary>
        /// Base attributes are written first, and if that fails nothing Region-specific is written
        /// and false reaches BuildXML. POSITION and SIZE are left out of the mergeable version,
        /// while lock, visibility and hide color are always written. HIDECOLOR is the signed 32-bit
        /// ARGB value in decimal, so opaque white becomes -1, which AddAttribute turns back into a
        /// color with Color.FromArgb.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
            {
                return false;
            }

            if (!bMergeableVersion)
            {
                xXMLWriter.WriteAttributeString("POSITION", Geometry.Position);
                xXMLWriter.WriteAttributeString("SIZE", Geometry.Size);
            }
            xXMLWriter.WriteAttributeString("LOCKCONTROLS", XMLBuilder.BoolToYesNo(_ControlsAreLocked));
            xXMLWriter.WriteAttributeString("VISIBLE", XMLBuilder.BoolToYesNo(_Visible));
            xXMLWriter.WriteAttributeString("HIDECOLOR", _HideColor.ToArgb().ToString());

            return true;
        }



        /// <summary>
        /// Children are written only when the attributes succeeded, but the end element is always
        /// written so the writer's element nesting stays balanced when false is returned.
        /// </summary>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bRetValue = true;

            if (!_IncludeInXML)
            {
                return true;
            }

            xXMLWriter.WriteStartElement("REGION");
            bRetValue = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bRetValue)
            {
                bRetValue = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }
            xXMLWriter.WriteEndElement();

            return bRetValue;
        }



        /// <summary>
        /// Called once all attributes are parsed, to apply the stored state to the display. Both
        /// highlight colors take the hide color, Highlight follows _Visible, and intersecting
        /// controls are locked when the flag was read as yes. A false flag does not unlock anything
        /// here, and because this goes through ParentPage the region must already be attached to
        /// its page.
        /// </summary>
        internal override FormObject FinishObject()
        {
            HighlightColor = _HideColor;
            HighlightRectangleColor = _HideColor;
            Highlight = _Visible;
            if (_ControlsAreLocked)
            {
                LockControls();
            }
            return this;
        }



        /// <summary>
        /// Attribute names are compared case-sensitively, and this method only stores fields;
        /// nothing changes on screen until FinishObject. A non-numeric HIDECOLOR makes
        /// Convert.ToInt32 throw a FormatException.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "LOCKCONTROLS")
                {
                    _ControlsAreLocked = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "VISIBLE")
                {
                    _Visible = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "HIDECOLOR")
                {
                    _HideColor = System.Drawing.Color.FromArgb(Convert.ToInt32(strValue));
                }
                else
                {
                    return false;
                }
            }
            return true;
        }






        /// <summary>
        /// Also written by LockControls and UnlockControls, so it always reflects the last lock
        /// action taken.
        /// </summary>
        private bool _ControlsAreLocked = false;
        /// <summary>
        /// Assigning the flag immediately locks or unlocks every intersecting control on the page,
        /// even when the value is unchanged.
        /// </summary>
        public bool ControlsAreLocked
        {
            get { return _ControlsAreLocked; }
            set
            {
                _ControlsAreLocked = value;
                if (_ControlsAreLocked)
                {
                    LockControls();
                }
                else
                {
                    UnlockControls();
                }
            }
        }

        /// <summary>
        /// True is the state that Hide sets, where the region is painted over in the hide color;
        /// false is the state that Show sets.
        /// </summary>
        private bool _Visible = false;
        /// <summary>
        /// The setter does not store the value directly: true runs Hide and false runs Show. Each
        /// of those sets _Visible itself and raises a redraw.
        /// </summary>
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                if (_Visible)
                {
                    Hide();
                }
                else
                {
                    Show();
                }
            }
        }

        /// <summary>
        /// Used for both the highlight color and the highlight rectangle color whenever the region
        /// is covered; white by default.
        /// </summary>
        private System.Drawing.Color _HideColor = System.Drawing.Color.White;
        /// <summary>
        /// A new color is copied to both highlight colors, and Hide or Show is then run again
        /// according to _Visible. As a result a redraw is always raised, and when the region is
        /// covered, pending recognition is also flushed.
        /// </summary>
        public System.Drawing.Color HideColor
        {
            get { return _HideColor; }
            set
            {
                _HideColor = value;
                HighlightColor = _HideColor;
                HighlightRectangleColor = _HideColor;
                if (_Visible)
                {
                    Hide();
                }
                else
                {
                    Show();
                }
            }
        }



        /// <summary>
        /// Rebuilt on every read from the controls on the parent page. It lists each intersecting
        /// control whose exact type is not Region, and puts the names of a CheckboxGroup's or
        /// CTextField's boxes right after the group's own name. The check is on the exact type, so
        /// a subclass of Region would be listed.
        /// </summary>
        public List<String> listFormControls
        {

            get
            {
            List<string> FormControlsList = new List<string>();
            foreach (FormControl frmCtrl in ParentPage.Controls) {
                if (typeof(Region) != frmCtrl.GetType()) {
		          if (RegionIntersectsFormControl(frmCtrl)) {
                    FormControlsList.Add(frmCtrl.Name);
                    if (frmCtrl is CheckboxGroup) {
                        CheckboxGroup TempChkBxGrp = (CheckboxGroup) frmCtrl;
                        foreach (Checkbox chkBx in TempChkBxGrp.Boxes) {
                            FormControlsList.Add(chkBx.Name);
                        }
                    }

                    if (frmCtrl is CTextField) {
                        CTextField TempCTxtFld = (CTextField)frmCtrl;
                        foreach (CTextBox TempCTxtBx in TempCTxtFld.Boxes) {
                            FormControlsList.Add(TempCTxtBx.Name);
                        }
                    }

		          }
		        }
             }
             return FormControlsList;
            }

            }

        /// <summary>
        /// Turns the control's fractional position and size into an integer rectangle by
        /// multiplying by 1000 and truncating toward zero. For example, X 0.8195 and width 0.1 give
        /// X 819 and width 100, so differences finer than a thousandth of a unit are lost.
        /// </summary>
        private System.Drawing.Rectangle RectFromFormControl(FormControl FrmCtrl)
        {
            System.Drawing.Size FrmCrtlSize = new System.Drawing.Size((int) (FrmCtrl.Size.Width *1000), (int) (FrmCtrl.Size.Height * 1000));
            System.Drawing.Point FrmCrtlPos = new System.Drawing.Point((int) (FrmCtrl.Position.X *1000), (int) (FrmCtrl.Position.Y * 1000));
            return new System.Drawing.Rectangle(FrmCrtlPos, FrmCrtlSize);
        }

        /// <summary>
        /// Returns true at the first point that lies inside the region; a stroke with no points
        /// returns false.
        /// </summary>
        public bool StrokeInRegion(Stroke s)
        {
            foreach (Point p in s.Points) {
                if (PointInRegion(p)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The point is scaled by the same factor of 1000 as the region rectangle, so both are in
        /// the same integer units. Rectangle.Contains includes the left and top edges but not the
        /// right and bottom ones: a region at X 100 with width 50 contains x from 100 to 149, but
        /// not 150.
        /// </summary>
        public bool PointInRegion(Point p)
        {
            System.Drawing.Rectangle RgnRect = RectFromFormControl(this);
            //There seems to be a convert issue going from 0.819 to 819 so intersect not working
            int x = (int)(p.X * 1000);
            int y = (int)(p.Y * 1000);
            return RgnRect.Contains(x, y);
        }


        /// <summary>
        /// A CTextBox or Checkbox is judged by its parent CTextField or CheckboxGroup, so a box
        /// counts as a member exactly when its group does; the cast throws InvalidCastException if
        /// the parent is some other type. All other controls, regions included, are tested by
        /// rectangle overlap.
        /// </summary>
        private bool RegionIntersectsFormControl(FormControl frmCtrl)
        {
            if (frmCtrl is CTextBox)
            {
                return (RegionIntersectsFormControl((CTextField)frmCtrl.Parent));
            }
            if (frmCtrl is Checkbox)
            {
                return (RegionIntersectsFormControl((CheckboxGroup)frmCtrl.Parent));
            }

            System.Drawing.Rectangle regionRect = RectFromFormControl(this);
            System.Drawing.Rectangle frmCtrlRect = RectFromFormControl(frmCtrl);

            // IntersectsWith needs a positive overlap, so rectangles that only share an edge, such
            // as one ending at x 150 and another starting at 150, are not members. A zero-width or
            // zero-height rectangle never intersects anything.
            return regionRect.IntersectsWith(frmCtrlRect);

        }


        /// <summary>
        /// Locks every intersecting control on the page without filtering by type. That can include
        /// other regions and this region itself, since a region with any area intersects its own
        /// rectangle. It then records the locked flag.
        /// </summary>
        public void LockControls()
        {
            System.Drawing.Rectangle regionRect = RectFromFormControl(this);

            foreach (FormControl frmCtrl in ParentPage.Controls)
            {
                if (RegionIntersectsFormControl(frmCtrl))
                {
                    frmCtrl.Locked = true;
                }
            }
            _ControlsAreLocked = true;
        }


        /// <summary>
        /// Mirrors LockControls, unlocking the same set of controls, including any regions, and
        /// then clears the flag.
        /// </summary>
        public void UnlockControls()
        {
            foreach (FormControl frmCtrl in ParentPage.Controls)
            {
                if (RegionIntersectsFormControl(frmCtrl))
                {
                  frmCtrl.Locked = false;
                }
            }
            _ControlsAreLocked = false;
        }

        /// <summary>
        /// Covers the region. It marks the region as covered and flushes any recognition still
        /// queued on the loaded form before turning on the highlight. It then paints both highlight
        /// colors with the hide color and raises a redraw.
        /// </summary>
        public void Hide()
        {
            _Visible = true;

            //Clear outstanding recognition operations
            if (ParentForm.LoadedForm != null)
            {
                ParentForm.LoadedForm.Component.FlushReco();
            }

            HighlightColor = _HideColor;
            HighlightRectangleColor = _HideColor;
            Highlight = true;

            if (ControlNeedsRedraw != null)
            {
              ControlNeedsRedraw(this, null);
            }
        }


        /// <summary>
        /// Uncovers the region by turning off the highlight only. The highlight colors keep the
        /// hide color so the next Hide reuses it, and no recognition flush is done.
        /// </summary>
        public void Show()
        {
            _Visible = false;
            Highlight = false;

            if (ControlNeedsRedraw != null)
            {
              ControlNeedsRedraw(this, null);
            }
        }




        /// <summary>
        /// Looks the name up across the whole form, then requires the control to be on this
        /// region's page before testing overlap. Without the page check, a control on another page
        /// at the same coordinates would count as a member.
        /// </summary>
        public bool IsFormControlMember(string FormControlName)
        {
            FormControl ctrl = ParentForm.GetFormControlByName(FormControlName);
            return (ctrl.ParentPage == ParentPage) && RegionIntersectsFormControl(ctrl);
        }



        /// <summary>
        /// Clears the values of intersecting non-Region controls according to their exact runtime
        /// type. Grid, ImageAnnotation, AudioAnnotation and CheckboxGroup each get their own
        /// handling, and every other type, including subclasses of those four, just has Value set
        /// to an empty string. Ink is not touched; ClearControlInk does that.
        /// </summary>
        public void ClearControlValues()
        {
            foreach (FormControl frmCtrl in ParentPage.Controls) {
		        if (typeof(Region) != frmCtrl.GetType()) {
		          if (RegionIntersectsFormControl(frmCtrl)) {
		            if (typeof(Grid) == frmCtrl.GetType()) {
		                Grid TempGrid = (Grid) frmCtrl;
		                // Only a grid whose Value is exactly a DataTable is cleared: its rows are
		                // removed, keeping its columns, and the same table is assigned back
		                // through the Value setter. Any other kind of value is left as it is.
		                if (typeof(DataTable) == TempGrid.Value.GetType()) {
		                    DataTable dtTemp = (DataTable)TempGrid.Value;
                            dtTemp.Rows.Clear();
                            TempGrid.Value = dtTemp;
                        }
                    }
                    else if (typeof(ImageAnnotation) == frmCtrl.GetType()) {
                        ImageAnnotation TempIAnnot = (ImageAnnotation) frmCtrl;
                        TempIAnnot.ClearImage();
                        //Clear out the Value
                        TempIAnnot.Value = "";
                    }
                    else if (typeof(AudioAnnotation) == frmCtrl.GetType()) {
                        AudioAnnotation tmpAAnnot = (AudioAnnotation) frmCtrl;
                        // Recording names are copied into a separate list before deleting, so the
                        // deletions run over a snapshot instead of over the sequence from
                        // ListRecordings while it is being enumerated.
                        List<string> RecFileList = new List<string>();
                        //Get Files to delete
                        foreach (string s in tmpAAnnot.ListRecordings()) {
                            RecFileList.Add(s);
                        }
                        foreach (string s in RecFileList) {
                            tmpAAnnot.Delete(s);
                        }
                        //Clear out the Value
                        tmpAAnnot.Value = "";
                    }
                    else if (typeof(CheckboxGroup) == frmCtrl.GetType()) {
                        CheckboxGroup ChkBoxGrp = (CheckboxGroup) frmCtrl;
                        //mutually exclusive groups can be cleared with Ctrl.Value
                        if (ChkBoxGrp.MutuallyExclusive) {
                            ChkBoxGrp.Value = "";
                        //non mutually exclusive groups are a different story
                        } else {
                            // Each box in a non-exclusive group is emptied one by one through its
                            // own Value.
                            foreach(Checkbox ChkBox in ChkBoxGrp.Boxes) {
                                ChkBox.Value = "";
                            }
                        }
                    } else {
                        //For anything else we can just clear the data
                        frmCtrl.Value = "";

		            }
		          } else {
                    continue;
		          }
		        } else {
                    continue;

		        }
		      }

            // A second pass raises ControlNeedsRedraw, with this region as sender, once for each
            // Region on the page that intersects this one. Because a region with any area
            // intersects itself, at least one redraw normally follows the clearing.
            foreach (FormControl frmCtrl in ParentPage.Controls) {
                if (typeof(Region) == frmCtrl.GetType()) {
                    if (RegionIntersectsFormControl(frmCtrl)) {
                        if (ControlNeedsRedraw != null) {
                            ControlNeedsRedraw(this, null);
                        }
		            }
		        }
		    }

        }




        /// <summary>
        /// Removes the strokes from every intersecting non-Region control. Values are left in place
        /// and no redraw event is raised.
        /// </summary>
        public void ClearControlInk()
        {
            foreach (FormControl frmCtrl in ParentPage.Controls) {
                if (typeof(Region) != frmCtrl.GetType()) {
                    if (RegionIntersectsFormControl(frmCtrl)) {
                        frmCtrl.ClearStrokes();
                    }
                }
            }
        }


    }
#endregion









#region PicklistValueTupleItem

    /// <summary>
    /// Holds a single string that Value, Contents and ContentsRW all read from and write to, so
    /// setting any one of them changes all three.
    /// </summary>
    [Serializable()]
    public class PicklistValueTupleItem : FormObject
    {
        private string _Value = string.Empty;
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }


        public override string Contents
        {
            get
            {
                return _Value;
            }
        }


        internal override string ContentsRW
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }





        /// <summary>
        /// The value becomes the element's text, with markup characters escaped by WriteString. No
        /// attributes are written, and the result is always true.
        /// </summary>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bRetValue = true;

            if (!_IncludeInXML)
            {
                return true;
            }

            xXMLWriter.WriteStartElement("PICKLIST_VALUETUPLE_ITEM");
            xXMLWriter.WriteString(_Value);
            xXMLWriter.WriteEndElement();

            return bRetValue;
        }
    }

#endregion




#region Credentials

    /// <summary>
    /// Holds a user's identity and device. Every field starts as an empty string, and all setters
    /// are internal, so outside code fills the fields through the constructors or through XML via
    /// AddAttribute.
    /// </summary>
    [Serializable()]
    public class Credentials : FormObject
    {

        private string m_strCustomerID = "";
        public string CustomerID
        {
            get { return m_strCustomerID; }
            internal set { m_strCustomerID = value; }
        }


        private string m_strUsername = "";
        public string Username
        {
            get { return m_strUsername; }
            internal set { m_strUsername = value; }
        }



        private string _FirstName = "";
        public string FirstName
        {
            get { return _FirstName; }
            internal set { _FirstName = value; }
        }



        private string _MiddleName = "";
        public string MiddleName
        {
            get { return _MiddleName; }
            internal set { _MiddleName = value; }
        }



        private string _LastName = "";
        public string LastName
        {
            get { return _LastName; }
            internal set { _LastName = value; }
        }



        private string _Email = "";
        public string Email
        {
            get { return _Email; }
            internal set { _Email = value; }
        }



        /// <summary>
        /// Stores whatever string was passed as strPassword or read from the PASSWORD attribute,
        /// and writes it back unchanged; nothing in this class hashes it.
        /// </summary>
        private string m_strPasswordHash = "";
        public string PasswordHash
        {
            get { return m_strPasswordHash; }
            internal set { m_strPasswordHash = value; }
        }



        private string m_strDeviceID = "";
        public string DeviceID
        {
            get { return m_strDeviceID; }
            internal set { m_strDeviceID = value; }
        }


        /// <summary>
        /// The device ID defaults to the local machine name.
        /// </summary>
        public Credentials()
        {
            m_strDeviceID = System.Environment.MachineName;
        }

        /// <summary>
        /// A null or empty device ID is replaced with the machine name; every other argument, null
        /// included, is stored exactly as given.
        /// </summary>
        public Credentials(string customerID, string strUsername, string strPassword, string strDeviceID, string firstName, string middleName, string lastName, string email)
        {
            m_strCustomerID = customerID;
            if (string.IsNullOrEmpty(strDeviceID))
            {
                m_strDeviceID = System.Environment.MachineName;
            }
            else
            {
                m_strDeviceID = strDeviceID;
            }
            m_strPasswordHash = strPassword;
            m_strUsername = strUsername;
            _FirstName = firstName;
            _MiddleName = middleName;
            _LastName = lastName;
            _Email = email;
        }

        /// <summary>
        /// Chains to the full constructor, passing empty strings for the three names and the email.
        /// </summary>
        public Credentials(string customerID, string strUsername, string strPassword, string strDeviceID)
            : this(customerID, strUsername, strPassword, strDeviceID, "", "", "", "")
        {
        }

        /// <summary>
        /// Chains to the full constructor, passing an empty email.
        /// </summary>
        public Credentials(string customerID, string strUsername, string strPassword, string strDeviceID, string firstName, string middleName, string lastName)
          : this(customerID, strUsername, strPassword, strDeviceID, firstName, middleName, lastName, "")
        {
        }

        /// <summary>
        /// Copies through the full constructor, so a source with an empty DeviceID gets the current
        /// machine name instead.
        /// </summary>
        internal Credentials(Credentials xCredentials)
            : this(xCredentials.CustomerID, xCredentials.Username, xCredentials.PasswordHash, xCredentials.DeviceID, xCredentials.FirstName, xCredentials.MiddleName, xCredentials.LastName, xCredentials.Email)
        {
        }



        /// <summary>
        /// Writes all eight attributes whether or not the mergeable version is requested, and does
        /// not call the base class, so base attributes are not part of the element.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("CUSTOMERID", m_strCustomerID);
            xXMLWriter.WriteAttributeString("USERNAME", m_strUsername);
            xXMLWriter.WriteAttributeString("FIRSTNAME", _FirstName);
            xXMLWriter.WriteAttributeString("MIDDLENAME", _MiddleName);
            xXMLWriter.WriteAttributeString("LASTNAME", _LastName);
            xXMLWriter.WriteAttributeString("EMAIL", _Email);
            xXMLWriter.WriteAttributeString("PASSWORD", m_strPasswordHash);
            xXMLWriter.WriteAttributeString("DEVICE_ID", m_strDeviceID);
            return true;
        }



        /// <summary>
        /// The CREDENTIALS element holds attributes only and has no text content.
        /// </summary>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bRetValue = true;

            if (!_IncludeInXML)
            {
                return true;
            }

            xXMLWriter.WriteStartElement("CREDENTIALS");
            bRetValue = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            xXMLWriter.WriteEndElement();

            return bRetValue;
        }



        /// <summary>
        /// Attribute names are matched case-sensitively, one to each field. A DEVICE_ID read from
        /// XML replaces the machine name set by the default constructor.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "CUSTOMERID")
                {
                    m_strCustomerID = strValue;
                }
                else if (strName == "USERNAME")
                {
                    m_strUsername = strValue;
                }
                else if (strName == "FIRSTNAME")
                {
                    _FirstName = strValue;
                }
                else if (strName == "MIDDLENAME")
                {
                    _MiddleName = strValue;
                }
                else if (strName == "LASTNAME")
                {
                    _LastName = strValue;
                }
                else if (strName == "EMAIL")
                {
                    _Email = strValue;
                }
                else if (strName == "PASSWORD")
                {
                    m_strPasswordHash = strValue;
                }
                else if (strName == "DEVICE_ID")
                {
                    m_strDeviceID = strValue;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }

#endregion




#region CryptPrefs

    /// <summary>
    /// Encryption is on by default and HTTPS defaults to WhenAvailable. UseHTTPS has no setter, so
    /// only AddAttribute and MergeFrom can change it.
    /// </summary>
    [Serializable()]
    public class CryptPrefs : FormObject
    {

        private bool m_bEncryption = true;
        public bool Encryption
        {
            get { return m_bEncryption; }
            internal set { m_bEncryption = value; }
        }




        private HTTPSValues m_xHTTPS = HTTPSValues.WhenAvailable;
        public HTTPSValues UseHTTPS
        {
            get { return m_xHTTPS; }
        }


        internal CryptPrefs()
        {
        }




        /// <summary>
        /// The HTTPS value is upper-cased before comparing, so "always" maps to Always. Any value
        /// other than WHEN_AVAILABLE or ALWAYS, for example "sometimes", maps to Never.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "ENCRYPTION")
                {
                    m_bEncryption = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "HTTPS")
                {
                    if (strValue.ToUpper() == "WHEN_AVAILABLE")
                    {
                        m_xHTTPS = HTTPSValues.WhenAvailable;
                    }
                    else if (strValue.ToUpper() == "ALWAYS")
                    {
                        m_xHTTPS = HTTPSValues.Always;
                    }
                    else
                    {
                        m_xHTTPS = HTTPSValues.Never;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }



        /// <summary>
        /// Copies both settings from another CryptPrefs; any other object type is ignored.
        /// </summary>
        internal override void MergeFrom(FormObject xObj)
        {
            CryptPrefs xsource = xObj as CryptPrefs;
            if (xsource != null)
            {
                m_bEncryption = xsource.Encryption;
                m_xHTTPS = xsource.UseHTTPS;
            }
        }



        /// <summary>
        /// The mergeable version writes no attributes, so the element comes out empty. In the full
        /// version an HTTPS value outside the three cases is written as an empty string, which
        /// AddAttribute later reads back as Never.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!bMergeableVersion)
            {
                string strHTTPS = "";
                xXMLWriter.WriteAttributeString("ENCRYPTION", XMLBuilder.BoolToYesNo(m_bEncryption));

                switch (m_xHTTPS)
                {
                    case HTTPSValues.Always:
                        strHTTPS = "ALWAYS";
                        break;
                    case HTTPSValues.Never:
                        strHTTPS = "NEVER";
                        break;
                    case HTTPSValues.WhenAvailable:
                        strHTTPS = "WHEN_AVAILABLE";
                        break;
                }
                xXMLWriter.WriteAttributeString("HTTPS", strHTTPS);
            }
            return true;
        }




        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bRetValue = true;

            if (!_IncludeInXML)
            {
                return true;
            }

            xXMLWriter.WriteStartElement("CRYPT_PREFS");
            bRetValue = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            xXMLWriter.WriteEndElement();

            return bRetValue;
        }

    }

#endregion


#region CustomLexicon

    [Serializable()]
    public class CustomLexicon : FormObject
    {
        /// <summary>
        /// The recognizer is not serialized, so after deserialization it stays null until Reco is
        /// set. Until then Compile returns false.
        /// </summary>
        [NonSerialized()]
        private Recognizer m_xReco;
        private string m_strName;
        private CustomLexiconType m_xType;
        private byte[] m_baResource;
        private string _strResourceFilename = "";
        private string m_strWordlist = "";
        private string m_strRegex = "";



        internal CustomLexicon()
        {
        }


        /// <summary>
        /// The text for both Wordlist and RegularExpression goes into the word-list field, while
        /// for Resource it is taken as a file name. HandleSettingsChange then loads or compiles the
        /// lexicon right away.
        /// </summary>
        internal CustomLexicon(Recognizer xreco, string strName, CustomLexiconType xType, string strContents)
        {
            m_xReco = xreco;
            m_strName = strName;
            m_xType = xType;

            switch (m_xType)
            {
                case CustomLexiconType.Wordlist:
                    m_strWordlist = strContents;
                    break;
                case CustomLexiconType.RegularExpression:
                    m_strWordlist = strContents;
                    break;
                case CustomLexiconType.Resource:
                    _strResourceFilename = strContents;
                    break;
            }
            HandleSettingsChange();
        }



        /// <summary>
        /// For a Resource type whose file exists, reads the whole file into the resource bytes;
        /// otherwise the bytes are left as they are. It then calls Compile, whose result is
        /// ignored. For Resource, Compile does nothing; for the other types it recompiles and, when
        /// a file name is set, saves the result.
        /// </summary>
        private void HandleSettingsChange()
        {
            if (m_xType == CustomLexiconType.Resource && !string.IsNullOrEmpty(_strResourceFilename) && File.Exists(_strResourceFilename))
            {
                FileStream fs = new FileStream(_strResourceFilename, FileMode.Open, FileAccess.Read);
                m_baResource = new byte[fs.Length];
                fs.Seek(0, SeekOrigin.Begin);
                fs.Read(m_baResource, 0, (int)fs.Length);
                fs.Close();
            }
            Compile();
        }



        internal Recognizer Reco
        {
            get
            {
                return m_xReco;
            }
            set
            {
                m_xReco = value;
            }
        }

        public string Name
        {
            get
            {
                return m_strName;
            }
        }

        /// <summary>
        /// Assigning a file name runs HandleSettingsChange. For Resource it reloads from the new
        /// file, and for the other types any freshly compiled bytes are written to that file.
        /// </summary>
        public string ResourceFilename
        {
            get
            {
                return _strResourceFilename;
            }
            set
            {
                _strResourceFilename = value;
                HandleSettingsChange();
            }
        }

        /// <summary>
        /// Changing the type also runs HandleSettingsChange, so switching to Resource loads from
        /// the current file name, and switching away recompiles the current text.
        /// </summary>
        public CustomLexiconType LexType
        {
            get
            {
                return m_xType;
            }
            set
            {
                m_xType = value;
                HandleSettingsChange();
            }
        }

        /// <summary>
        /// Assigning a word list also switches the type to Wordlist and recompiles.
        /// </summary>
        public string Wordlist
        {
            get
            {
                return m_strWordlist;
            }
            set
            {
                m_xType = CustomLexiconType.Wordlist;
                m_strWordlist = value;
                HandleSettingsChange();
            }
        }

        /// <summary>
        /// Shares the word-list field with Wordlist: after setting Regex to "[0-9]+", Wordlist also
        /// returns "[0-9]+". Assigning it switches the type to RegularExpression and recompiles.
        /// </summary>
        public string Regex
        {
            get
            {
                return m_strWordlist;
            }
            set
            {
                m_xType = CustomLexiconType.RegularExpression;
                m_strWordlist = value;
                HandleSettingsChange();
            }
        }

        /// <summary>
        /// Assigned bytes can be replaced straight away. For Resource with an existing file, the
        /// file contents overwrite them, and for the other types Compile overwrites them whenever a
        /// recognizer is set.
        /// </summary>
        public byte[] Resource
        {
            get
            {
                return m_baResource;
            }
            set
            {
                m_baResource = value;
                HandleSettingsChange();
            }
        }

        /// <summary>
        /// Returns false without changing anything for the Resource type or when no recognizer is
        /// set. Otherwise it replaces the resource bytes with the output of the static
        /// Recognizer.CompileCustomLexicon for the current type and text. It then saves those bytes
        /// when a file name is set and returns true.
        /// </summary>
        public bool Compile()
        {
            if (m_xType == CustomLexiconType.Resource)
            {
                return false;
            }

            if (m_xReco == null)
            {
                return false;
            }

            m_baResource = Recognizer.CompileCustomLexicon(m_xType, m_strWordlist);
            if (!string.IsNullOrEmpty(_strResourceFilename)) { SaveResourceToFile(_strResourceFilename); }
            return true;
        }

        /// <summary>
        /// Creates the directory when the path names one and overwrites the file with the raw
        /// bytes. BinaryWriter.Write on a byte array adds no length prefix, so the chosen encoding
        /// has no effect on the output. The path is then recorded as the resource file name.
        /// </summary>
        internal void SaveResourceToFile(string strFilename)
        {
            if (!string.IsNullOrEmpty(Path.GetDirectoryName(strFilename))) { Directory.CreateDirectory(Path.GetDirectoryName(strFilename)); }
            FileStream fs = new FileStream(strFilename, FileMode.Create);
            BinaryWriter sw = new BinaryWriter(fs, Encoding.Default);
            sw.Write(m_baResource);
            sw.Close();
            fs.Close();
            _strResourceFilename = strFilename;
        }







        /// <summary>
        /// Writes only NAME and TYPE, without calling the base class. The lexicon's contents go
        /// into the element text in BuildXML.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            xXMLWriter.WriteAttributeString("NAME", m_strName);
            switch (m_xType)
            {
                case CustomLexiconType.Wordlist:
                    xXMLWriter.WriteAttributeString("TYPE", "WORDLIST");
                    break;
                case CustomLexiconType.RegularExpression:
                    xXMLWriter.WriteAttributeString("TYPE", "REGEX");
                    break;
                case CustomLexiconType.Resource:
                    xXMLWriter.WriteAttributeString("TYPE", "RESOURCE");
                    break;
            }

            return true;
        }




        /// <summary>
        /// Word-list and regex text is written as plain element text, and resource bytes as Base64,
        /// which ContentsRW decodes again when reading. A null resource writes an empty element.
        /// </summary>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bRetValue = true;

            if (!_IncludeInXML)
            {
                return true;
            }

            xXMLWriter.WriteStartElement("CUSTOM_LEXICON");
            bRetValue = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bRetValue)
            {
                switch (m_xType)
                {
                    case CustomLexiconType.Wordlist:
                    case CustomLexiconType.RegularExpression:
                        xXMLWriter.WriteString(m_strWordlist);
                        break;
                    case CustomLexiconType.Resource:
                        if (m_baResource != null) { xXMLWriter.WriteBase64(m_baResource, 0, m_baResource.Length); }
                        break;
                }
            }
            xXMLWriter.WriteEndElement();

            return true;
        }




        /// <summary>
        /// Unlike the other classes here, the attribute name is upper-cased after the base call, so
        /// NAME and TYPE match in any case; because the name is passed by ref, the caller also sees
        /// the upper-cased name. TYPE values are still compared case-sensitively, and an unknown
        /// one leaves the type unchanged while still counting as handled.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                strName = strName.ToUpper();
                if (strName == "NAME")
                {
                    m_strName = strValue;
                }
                else if (strName == "TYPE")
                {
                    if (strValue == "WORDLIST")
                    {
                        m_xType = CustomLexiconType.Wordlist;
                    }
                    else if (strValue == "REGEX")
                    {
                        m_xType = CustomLexiconType.RegularExpression;
                    }
                    else if (strValue == "RESOURCE")
                    {
                        m_xType = CustomLexiconType.Resource;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }





        /// <summary>
        /// Which way the value is stored depends on the type at the moment of the call, so TYPE
        /// must be applied before the contents for resource text to be decoded from Base64 instead
        /// of being kept as a word list. Invalid Base64 throws a FormatException, and nothing is
        /// recompiled here.
        /// </summary>
        internal override string ContentsRW
        {
            set
            {
                if (m_xType == CustomLexiconType.Resource)
                {
                    m_baResource = Convert.FromBase64String(value);
                }
                else
                {
                    m_strWordlist = value;
                }
            }
        }

    }
#endregion







#region Data

    /// <summary>
    /// One captured value together with its timestamp, recognition engine and confidence, entry
    /// mode, user and tag. Value reads and writes the same contents field that Clone copies and
    /// BuildXML writes.
    /// </summary>
    [Serializable()]
    public class Data : FormObject
    {
        internal Data()
        {
            // Building the DateTime from ticks gives the local time with DateTimeKind.Unspecified.
            m_xTimestamp = new DateTime(DateTime.Now.Ticks);
        }




        /// <summary>
        /// The object initializer runs after the constructor, so the constructor's current-time
        /// timestamp is replaced by a copy of the source's. ParentForm and Parent are shared
        /// references, not copies, so the clone belongs to the same form and parent.
        /// </summary>
        internal static Data Clone(Data xdata)
        {
            return new Data()
            {
                m_xTimestamp = new DateTime(xdata.Timestamp.Ticks),
                m_strRecoEngine = xdata.RecoEngine,
                m_dRecoConfidence = xdata.RecoConfidence,
                m_xEntryMode = xdata.EntryMode,
                m_strUser = xdata.User,
                _strTag = xdata.Tag,
                m_strContents = xdata.Contents,
                m_strDescription = xdata.Description,
                m_xParentForm = xdata.ParentForm,
                m_xParent = xdata.Parent
            };
        }




        private DateTime m_xTimestamp = default(DateTime);
        /// <summary>
        /// The getter returns a new DateTime built from the ticks, which always has Kind
        /// Unspecified; the setter stores the value as given, Kind included.
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                return new DateTime(m_xTimestamp.Ticks);
            }
            set
            {
                m_xTimestamp = value;
            }
        }


        private string m_strRecoEngine = "";
        public string RecoEngine
        {
            get
            {
                return m_strRecoEngine;
            }
            set
            {
                m_strRecoEngine = value;
            }
        }




        /// <summary>
        /// Zero is the default, and it is left out of mergeable XML.
        /// </summary>
        private double m_dRecoConfidence = 0;
        public double RecoConfidence
        {
            get
            {
                return m_dRecoConfidence;
            }
            set
            {
                m_dRecoConfidence = value;
            }
        }



        /// <summary>
        /// Ink is the entry mode used when none is set or parsed.
        /// </summary>
        private DataEntryMode m_xEntryMode = DataEntryMode.Ink;
        public DataEntryMode EntryMode
        {
            get
            {
                return m_xEntryMode;
            }
            set
            {
                m_xEntryMode = value;
            }
        }



        private string m_strUser = "";
        public string User
        {
            get
            {
                return m_strUser;
            }
            set
            {
                m_strUser = value;
            }
        }



        private string _strTag = "";
        public string Tag
        {
            get
            {
                return _strTag;
            }
            set
            {
                _strTag = value;
            }
        }






        public string Value
        {
            get
            {
                return m_strContents;
            }
            set
            {
                m_strContents = value;
            }
        }






        /// <summary>
        /// TIMESTAMP is written as a Unix timestamp through DateTimeUtils. RECO_CONFIDENCE uses the
        /// pattern 0.00; it is always written in full output, but in the mergeable version only
        /// when above zero, so a confidence of 0 is left out. ENTRY_MODE is the upper-case name of
        /// the mode, and TAG appears only when it is not empty.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            string strEntryMode = "";
            xXMLWriter.WriteAttributeString("TIMESTAMP", DateTimeUtils.DateTimeToUnixTimestamp(m_xTimestamp).ToString());
            xXMLWriter.WriteAttributeString("RECO_ENGINE", m_strRecoEngine);
            if ((!bMergeableVersion) || (m_dRecoConfidence > 0))
            {
                xXMLWriter.WriteAttributeString("RECO_CONFIDENCE", Culture.DoubleToString(m_dRecoConfidence, "0.00"));
            }
            xXMLWriter.WriteAttributeString("USER", m_strUser);

            switch (m_xEntryMode)
            {
                case DataEntryMode.Audio:
                    strEntryMode = "AUDIO";
                    break;
                case DataEntryMode.Barcode:
                    strEntryMode = "BARCODE";
                    break;
                case DataEntryMode.Carryover:
                    strEntryMode = "CARRYOVER";
                    break;
                case DataEntryMode.External:
                    strEntryMode = "EXTERNAL";
                    break;
                case DataEntryMode.GPS:
                    strEntryMode = "GPS";
                    break;
                case DataEntryMode.Ink:
                    strEntryMode = "INK";
                    break;
                case DataEntryMode.Picklist:
                    strEntryMode = "PICKLIST";
                    break;
                case DataEntryMode.Preload:
                    strEntryMode = "PRELOAD";
                    break;
                case DataEntryMode.Stylus:
                    strEntryMode = "STYLUS";
                    break;
                case DataEntryMode.Verification:
                    strEntryMode = "VERIFICATION";
                    break;
                case DataEntryMode.Keyboard:
                    strEntryMode = "KEYBOARD";
                    break;
            }
            xXMLWriter.WriteAttributeString("ENTRY_MODE", strEntryMode);
            if (!string.IsNullOrEmpty(_strTag)) { xXMLWriter.WriteAttributeString("TAG", _strTag); }
            return true;
        }



        /// <summary>
        /// The DATA element holds the metadata as attributes and the value as escaped text.
        /// </summary>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bRetValue = true;

            if (!_IncludeInXML) {
                return true;
            }

            xXMLWriter.WriteStartElement("DATA");
            bRetValue = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            xXMLWriter.WriteString(m_strContents);
            xXMLWriter.WriteEndElement();

            return bRetValue;
        }






        /// <summary>
        /// Attribute names are matched case-sensitively, but the ENTRY_MODE value is upper-cased
        /// first, so "keyboard" maps to Keyboard. An unknown mode keeps the previous one, which is
        /// Ink by default, and still counts as handled.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "TIMESTAMP")
                {
                    m_xTimestamp = DateTimeUtils.UnixTimestampToDateTime(strValue);
                }
                else if (strName == "RECO_ENGINE")
                {
                    m_strRecoEngine = strValue;
                }
                else if (strName == "RECO_CONFIDENCE")
                {
                    m_dRecoConfidence = Culture.ConvertToDouble(strValue);
                }
                else if (strName == "ENTRY_MODE")
                {
                    string strTemp = strValue.ToUpper();
                    if (strTemp == "INK")
                    {
                        m_xEntryMode = DataEntryMode.Ink;
                    }
                    else if (strTemp == "STYLUS")
                    {
                        m_xEntryMode = DataEntryMode.Stylus;
                    }
                    else if (strTemp == "BARCODE")
                    {
                        m_xEntryMode = DataEntryMode.Barcode;
                    }
                    else if (strTemp == "GPS")
                    {
                        m_xEntryMode = DataEntryMode.GPS;
                    }
                    else if (strTemp == "PICKLIST")
                    {
                        m_xEntryMode = DataEntryMode.Picklist;
                    }
                    else if (strTemp == "CARRYOVER")
                    {
                        m_xEntryMode = DataEntryMode.Carryover;
                    }
                    else if (strTemp == "PRELOAD")
                    {
                        m_xEntryMode = DataEntryMode.Preload;
                    }
                    else if (strTemp == "EXTERNAL")
                    {
                        m_xEntryMode = DataEntryMode.External;
                    }
                    else if (strTemp == "AUDIO")
                    {
                        m_xEntryMode = DataEntryMode.Audio;
                    }
                    else if (strTemp == "VERIFICATION")
                    {
                        m_xEntryMode = DataEntryMode.Verification;
                    }
                    else if (strTemp == "KEYBOARD")
                    {
                        m_xEntryMode = DataEntryMode.Keyboard;
                    }
                }
                else if (strName == "USER")
                {
                    m_strUser = strValue;
                }
                else if (strName == "TAG")
                {
                    _strTag = strValue;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

    }

#endregion






}
