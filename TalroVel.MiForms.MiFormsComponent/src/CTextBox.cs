/*
 * Represents one character box inside a text field: its Parent is cast to CTextField, and that
 * field's Parent is cast to FormPage. Pen strokes arrive through AddInk and go into the ink
 * history and the UnrecoBoxStrokes list. Pending value, confidence and engine wait until
 * AcceptPendingData turns them into an Ink-mode Data record. Every stored value goes through
 * SetBoxData, which keeps or drops earlier history depending on the audit-trail setting of both
 * the box and its field; SetCurrentData and EraseCurrentData then ask the field to rebuild its
 * value from its boxes. The box also writes and reads itself as a CTEXT XML element with
 * RECO_GUESS children.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace TalroVel.MiForms
{
	/// <summary> 
    /// Summary description for CTextBox.
	/// </summary>
    [Serializable]
	public class CTextBox : FormControl
	{
		#region Public Events

		internal override event EventHandler DataChanged;
		internal override event EventHandler InkAdded;
		internal override event EventHandler ControlNeedsRedraw;
		internal override event EventHandler HighlightChanged;

		#endregion

		#region Private Variables
        /// <summary>
        /// Strokes added since the last AcceptPendingData; AddInk appends every non-scribble stroke
        /// here and AcceptPendingData empties it.
        /// </summary>
        private ArrayList m_xUnrecoBoxStrokes = new ArrayList();
        /// <summary>
        /// PendingValue, PendingConfidence and PendingRecoEngine are held until AcceptPendingData
        /// copies them into a Data record; an empty value means nothing is pending and -1 is the
        /// reset confidence.
        /// </summary>
        private String m_strPendingValue = "";
        /// <summary>
        /// Cleared by AddInk on every non-scribble stroke and by AcceptPendingData; nothing in this
        /// class adds to it.
        /// </summary>
        private ArrayList m_xUnrecoGroupStrokes = new ArrayList();
        private double m_nPendingConfidence = -1;
        private String m_strPendingRecoEngine = "";

        /// <summary>
        /// Written as the CHARSET attribute and read back by AddAttribute; CharSpec uses it for
        /// Unicode and other unlisted box types.
        /// </summary>
        private String m_strCustomCharset = "";

        /// <summary>
        /// Guess objects read from RECO_GUESS children; each is closed by Close and written back as
        /// a child by WriteXMLChildren.
        /// </summary>
        private ArrayList _RecoGuesses = new ArrayList();

		#endregion

		#region Properties to Keep Editor Happy

		public uint			SequenceNumber
		{
			get { return m_nSeqNum;  }
			internal set {m_nSeqNum = value;}
		}

		public CTextBoxType	Type
		{
			get { return m_xType; }
			internal set { m_xType = value; }
		}

		#endregion

		#region Internal Properties To Make The Control/Editor/Etc. Work

		internal ArrayList	UnrecoBoxStrokes
		{
			get	{ return m_xUnrecoBoxStrokes; }
			set	{ m_xUnrecoBoxStrokes = value; }
		}

		internal String		PendingValue
		{
			get { return m_strPendingValue; }
			set { m_strPendingValue = value; }
		}

		internal ArrayList	UnrecoGroupStrokes
		{
			get	{ return m_xUnrecoGroupStrokes; }
			set	{ m_xUnrecoGroupStrokes = value; }
		}

		internal double		PendingConfidence
		{
			get	{ return m_nPendingConfidence; }
			set	{ m_nPendingConfidence = value; }
		}

		internal String		PendingRecoEngine
		{
			get	{ return m_strPendingRecoEngine; }
			set { m_strPendingRecoEngine = value; }
		}

		#endregion

		#region Public Properties

		public String		CustomCharset
		{
			get					   { return m_strCustomCharset; }
            internal set           { m_strCustomCharset = value;}
		}

		/// <summary>
		/// Returns at most one element: the newest InkData entry. It is returned only when the
		/// current data was entered by ink, or by verification with a value other than a single
		/// space, and that entry holds at least one stroke. Every other case, including no current
		/// data, gives an empty list.
		/// </summary>
		public ArrayList CleanInkData
		{
			get
			{
				ArrayList l = new ArrayList();
				Data dx = CurrentData;
				if (dx != null)
				{
					if (dx.EntryMode == DataEntryMode.Ink || (dx.EntryMode == DataEntryMode.Verification && dx.Value != " "))
					{
						if (m_xInkData.Count > 0 && ((InkData)m_xInkData[m_xInkData.Count - 1]).Strokes.Count > 0)
						{
							l.Add(m_xInkData[m_xInkData.Count - 1]);
						}
					}
				}
				return l;
			}
		}

		/// <summary>
		/// Callers get a read-only wrapper over the live list, so they see later additions but
		/// cannot change it; code inside the assembly changes it through RecoGuesses_RW.
		/// </summary>
		public ArrayList RecoGuesses { get { return ArrayList.ReadOnly( _RecoGuesses ); } }
		internal ArrayList RecoGuesses_RW { get { return _RecoGuesses; } }

		internal override Rect HighlightRectangle
		{
			set 
			{ 
				// The new rectangle is stored first, then ControlNeedsRedraw and HighlightChanged
				// fire in that order. They fire only when both the highlight flag and the
				// highlight-change flag are set; HighlightColor and HighlightRectangleColor follow
				// the same rule.
				base.HighlightRectangle = value;
				if( _bHighlight && _bHighlightChange )
				{
					if (ControlNeedsRedraw != null)
						ControlNeedsRedraw(this, null);
					if (HighlightChanged != null)
						HighlightChanged(this, null);
				}
			}
			get {	return base.HighlightRectangle;}
		}

        public override System.Drawing.Color HighlightColor
        {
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
            get { return base.HighlightColor; }
        }

        public override System.Drawing.Color HighlightRectangleColor
        {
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
            get { return base.HighlightRectangleColor; }
        }

        public override bool Highlight
        {
            set
            {
                // Unlike the other highlight setters, this one ignores the highlight-change flag
                // and fires the two events only when the value actually changes, so setting the
                // same value twice raises nothing.
                if (base.Highlight != value)
                {
                    base.Highlight = value;
                    if (ControlNeedsRedraw != null)
                        ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null)
                        HighlightChanged(this, null);
                }
            }
            get { return base.Highlight; }
        }

        public override FormPage ParentPage
        {
            // The box sits two levels below the page: Parent is its text field, and that field's
            // Parent must be a FormPage, otherwise the cast throws InvalidCastException.
            get { return (FormPage)Parent.Parent; }
        }
		#endregion

		#region Constructors/Destructors
		/// <summary>
		/// Initialization
		/// </summary>
		internal CTextBox() 
		{
            // Marks the box as able to take ink, erase and touch tests; the flags are held by the
            // base class.
            m_bInkTestCapable = true;
            m_bEraseTestCapable = true;
            m_bTouchTestCapable = true;
		}

		internal override void Close()
		{
			base.Close();
			// Each guess is closed before the list is cleared and set to null, so RecoGuesses,
			// WriteXMLChildren and a second Close must not be called on this box afterwards.
			foreach(RecoGuess rg in _RecoGuesses)
				rg.Close();
			_RecoGuesses.Clear();
			_RecoGuesses = null;
		}
		#endregion

		#region Public Methods

        /// <summary>
        /// Ink a single stroke into the CTextBox
        /// </summary>
        /// <param name="xStroke">Stroke to add</param>
        /// <remarks>
        /// If Stroke being added is a ScribbleOut, this will erase the 
        /// data fom the CTextBox
        /// </remarks>
        public override void AddInk(Stroke xStroke) 
		{
			// The first stroke after a reset opens a new InkData entry tagged with the current
			// user's name. Unless both the box and its field keep an audit trail, older entries
			// are dropped first, so only this entry remains.
			if (m_xCurrentInkData == null)
			{
                m_xCurrentInkData = new InkData(this.ParentForm.CurrentCredentials.Username);
                if (!this.KeepAuditTrail || !((CTextField)Parent).KeepAuditTrail)
				{
					m_xInkData.Clear();
				}
				m_xInkData.Add(m_xCurrentInkData);
			}

            // Even a scribble-out stroke is recorded in the ink history before the erase below
            // runs; the gesture is read from the caller's stroke.
            Stroke xCloneStroke = Stroke.Clone(xStroke);
			m_xCurrentInkData.AddStroke(ref xCloneStroke);

			if(xStroke.Gesture == Stroke.GestureType.ScribbleOut)
			{
                // A scribble-out discards any pending value and erases the box with a fresh
                // Ink-mode Data record; EraseCurrentData then has the field rebuild its value.
                PendingValue = "";

                Data nd = ParentForm.CreateData();
                nd.EntryMode = DataEntryMode.Ink;
                EraseCurrentData(nd);
			}
			else
			{
                // Any other stroke empties UnrecoGroupStrokes and adds a clone to
                // UnrecoBoxStrokes, which stays there until AcceptPendingData clears it.
                m_xUnrecoGroupStrokes.Clear();
                m_xUnrecoBoxStrokes.Add(Stroke.Clone(xStroke));
			}

			// We have added InkData, so notify the user
			//
			if (InkAdded != null)
				InkAdded(this, null);
		}

        /// <summary>
        /// Erases the data in this TextBox
        /// </summary>
		public override bool EraseCurrentData(Data xData)
		{
			// The field is rebuilt only when the base erase reports success; that result is
			// returned unchanged.
			bool b = base.EraseCurrentData (xData);
			if (b)
				((CTextField)Parent).SetCurrentDataFromBoxes();
			return b;
		}

        /// <summary>
        /// Sets the value of the Textbox Object
        /// </summary>
		public override void SetCurrentData(Data xData)
		{
            // The comparison is made before storing, so DataChanged fires only on a real change:
            // writing "A" over "A" stores a new record but raises nothing.
            bool bDataChanged = this.Value != xData.Value;

            // A clone is stored, while the event arguments carry the caller's own object; the
            // field is rebuilt before the event, so handlers see the updated field value.
            SetBoxData(TalroVel.MiForms.Data.Clone(xData));

            DataChangedEventArgs dataEventArgs = new DataChangedEventArgs();
            dataEventArgs.Data = xData;

            ((CTextField)Parent).SetCurrentDataFromBoxes();

            if (bDataChanged && this.DataChanged != null)
                DataChanged(this, dataEventArgs);
		}

        internal void SetBoxData(Data xData)
        {
            // History is cleared unless both this box and its CTextField keep an audit trail; if
            // either one turns it off, only the record appended next remains.
            if (!this.KeepAuditTrail || !((CTextField)Parent).KeepAuditTrail)
            {
                m_xData.Clear();
            }

            m_xData.Add(xData);
        }

        internal void AcceptPendingData()
        {
            // Nothing happens when no value is pending, so a pending confidence or engine without
            // a value stays in place.
            if (!string.IsNullOrEmpty(m_strPendingValue))
            {
                Data xData = ParentForm.CreateData();
                
                xData.EntryMode = DataEntryMode.Ink;
                xData.RecoConfidence = m_nPendingConfidence;
                xData.RecoEngine = m_strPendingRecoEngine;
                xData.Value = m_strPendingValue;
                // The pending fields and both stroke lists are reset before storing, so a second
                // call without new input does nothing. This path raises no DataChanged and does
                // not rebuild the parent field.
                m_nPendingConfidence = -1;
                m_strPendingRecoEngine = "";
                m_strPendingValue = "";

                m_xUnrecoBoxStrokes.Clear();
                m_xUnrecoGroupStrokes.Clear();

                SetBoxData(xData);
            }
        } // AcceptPendingData

        #endregion



		#region Mergeable Methods

		//
		// Copy position, rectangle, description, data, and inkdata from xObj
		//
		internal override void MergeFrom(FormObject xObj)
		{
            // Objects that are not CTextBox instances are ignored without error.
            CTextBox xBox = xObj as CTextBox;

            if (xBox != null)
            {
                this.Geometry = Geometry.Clone(xBox.Geometry);

                // Position and Size are read only after Geometry has been replaced by the clone
                // from the other box.
                this._HighlightRectangle.Location.X = this.Position.X;
                this._HighlightRectangle.Location.Y = this.Position.Y;
                this._HighlightRectangle.Size.Width = this.Size.Width;
                this._HighlightRectangle.Size.Height = this.Size.Height;

                m_strDescription = xBox.Description;
                m_nSeqNum = xBox.SequenceNumber;
                m_xType = xBox.Type;
                m_strCustomCharset = xBox.CustomCharset;

                this.WebLayout.CaptionDisplay = xBox.WebLayout.CaptionDisplay;
                this.WebLayout.DescriptionDisplay = xBox.WebLayout.DescriptionDisplay;
                this.WebLayout.WebDescription = xBox.WebLayout.WebDescription;
                this.WebLayout.WebGroup = xBox.WebLayout.WebGroup;

                // Data and ink histories from both boxes are combined by the parent form rather
                // than overwritten.
                m_xData = this.ParentForm.MergeAndSortData(m_xData, xBox.Data);
                m_xInkData = this.ParentForm.MergeAndSortInkData(m_xInkData, xBox.InkData);
			}
		}

		#endregion

		#region Writing XML

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter,
			bool				bMergeableVersion)
		{

			// A base failure stops writing at once. The mergeable version writes only the base
			// attributes.
			if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
				return false;

			if (!bMergeableVersion)
			{
				string strType = "";

				xXMLWriter.WriteAttributeString("REQUIRED", 
					XMLBuilder.BoolToYesNo(Required));
				xXMLWriter.WriteAttributeString("POSITION",	
					Geometry.Position);
				xXMLWriter.WriteAttributeString("SIZE",		
					Geometry.Size);
				xXMLWriter.WriteAttributeString("DESCRIPTION",		
					m_strDescription);
				xXMLWriter.WriteAttributeString("SEQ_NUM",		
					m_nSeqNum.ToString());

                // The type is written as the upper-case name that AddAttribute reads back. A type
                // with no case here writes an empty TYPE, which AddAttribute ignores, so a
                // reloaded box keeps the Alpha default.
                switch (m_xType)
                {
                    case CTextBoxType.Alpha:
                        strType = "ALPHA";
                        break;
                    case CTextBoxType.AlphaExt:
                        strType = "ALPHAEXT";
                        break;
                    case CTextBoxType.AlphaExtNumeric:
                        strType = "ALPHAEXTNUMERIC";
                        break;
                    case CTextBoxType.AlphaNumeric:
                        strType = "ALPHANUMERIC";
                        break;
                    case CTextBoxType.Numeric:
                        strType = "NUMERIC";
                        break;
                    case CTextBoxType.NumericExt:
                        strType = "NUMERICEXT";
                        break;
                    case CTextBoxType.Unicode:
                        strType = "UNICODE";
                        break;
                    default:
                        break;
                }

				xXMLWriter.WriteAttributeString("TYPE",		
					strType);
                xXMLWriter.WriteAttributeString("CHARSET", m_strCustomCharset);
			}
			return true;
		}

		internal override bool WriteXMLChildren(ref XmlTextWriterMF	xXMLWriter, 
													bool				bMergeableVersion)
		{
			// bSuccess is true while writing goes well. Guesses stop being
			// written after the first failure.
			bool bSuccess;

			bSuccess = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			if (bSuccess)
			{
				foreach (RecoGuess rg in this._RecoGuesses)
					if( bSuccess == true )
						bSuccess = rg.BuildXML(ref xXMLWriter, bMergeableVersion);
			}

			return bSuccess;
		}

		internal override bool BuildXML(ref XmlTextWriterMF	xXMLWriter, 
											bool				bMergeableVersion)
		{
			
			// A box excluded from XML writes nothing yet reports success, so the caller carries on
			// with its other objects.
			if (!_IncludeInXML) return true;

			bool				bSuccess;

			xXMLWriter.WriteStartElement("CTEXT");

			// attributes
			bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

			// children
			if (bSuccess)
				bSuccess = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			// The CTEXT element is closed even when attributes or children failed, which keeps the
			// writer's element nesting balanced.
			xXMLWriter.WriteEndElement();
			return bSuccess;
		}

		internal override FormObject CreateChild(String strObjectType)
		{
			// The type name is matched case-insensitively; anything other than RECO_GUESS is left
			// to the base class.
			strObjectType = strObjectType.ToUpper();

			if (strObjectType == "RECO_GUESS")
				return new RecoGuess();

			return base.CreateChild(strObjectType);
		}

		internal override bool AddObject(FormObject xObj)
		{
			// The base class gets the first chance. Only when it declines is an object whose exact
			// type is RecoGuess kept, so subclasses of RecoGuess are refused.
			if(!base.AddObject(xObj))
			{
				if(xObj.GetType() == typeof(RecoGuess))
					_RecoGuesses.Add(xObj);
				else
					return false;
			}
			return true;
		}
            
		internal override bool AddAttribute(ref String strName, String strValue)
		{
            // Only names the base class did not handle reach this point, and they are compared
            // case-sensitively, while TYPE values are compared after upper-casing. A TYPE value
            // with no match still returns true and keeps the current type.
            if (!base.AddAttribute(ref strName, strValue))
            {
                // Convert.ToUInt32 throws on non-numeric or negative SEQ_NUM text.
                if (strName == "SEQ_NUM")
                    m_nSeqNum = Convert.ToUInt32(strValue);
                else if (strName == "TYPE")
                {
                    String strUC = strValue.ToUpper();
                    if (strUC == "ALPHA")
                        m_xType = CTextBoxType.Alpha;
                    else if (strUC == "ALPHAEXT")
                        m_xType = CTextBoxType.AlphaExt;
                    else if (strUC == "ALPHANUMERIC")
                        m_xType = CTextBoxType.AlphaNumeric;
                    else if (strUC == "ALPHAEXTNUMERIC")
                        m_xType = CTextBoxType.AlphaExtNumeric;
                    else if (strUC == "NUMERIC")
                        m_xType = CTextBoxType.Numeric;
                    else if (strUC == "NUMERICEXT")
                        m_xType = CTextBoxType.NumericExt;
                    else if (strUC == "UNICODE")
                        m_xType = CTextBoxType.Unicode;
                }
                else if (strName == "CHARSET")
                    m_strCustomCharset = strValue;
                else
                    return false;
            }

			return true;
		}

		#endregion

		#region Private Members

		/// <summary>
		/// See description for <see cref="SequenceNumber"/>.
		/// </summary>
		private	uint		m_nSeqNum			= 0;
        /// <summary>
        /// Alpha stays the type until a TYPE attribute or MergeFrom sets another.
        /// </summary>
        private CTextBoxType m_xType = CTextBoxType.Alpha;

		#endregion Private Members
	}
}
