/*
 * Models an ink-capable text field on a form. It holds layout, font, color and pen settings and
 * pushes them onto a Microsoft.Ink.InkEdit and a Panel once those are attached through
 * WindowsInkEdit and WindowsPanel, raising ControlNeedsRedraw so the host repaints. Text typed
 * into the attached edit reaches HandleTextChanged, which wraps it in a Data entry and records it
 * through SetCurrentData. XML loading calls AddAttribute once per attribute, parking the font
 * parts in raw fields, and FinishObject then builds the Font from them; WriteXMLAttributes writes
 * the same names back. MergeFrom copies settings from another InkEdit and merges its data and ink
 * histories through the parent form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Ink;

namespace TalroVel.MiForms
{
	/// <summary>
	/// This class defines an InkEdit control.
	/// </summary>
	[Serializable]
	public class InkEdit : FormControl
	{
		#region Fields

		/// <summary>
		/// Dictionary name; read from and written as the LEXICON attribute and copied by MergeFrom.
		/// </summary>
		private string m_strLexicon			= "";
		private bool _SingleLine			= false;
		private bool _bInkEnabled			= true;
		private System.Drawing.Color _BackColor			= SystemColors.Window;
		private BorderStyle _BorderStyle	= BorderStyle.FixedSingle;
		private System.Drawing.Color _ForeColor			= SystemColors.WindowText;
        /// <summary>
        /// These four style flags are set only by AddAttribute and read only by FinishObject to
        /// compose a FontStyle. Setting Font directly does not update them, which is why
        /// WriteXMLAttributes reads the style back from Font instead.
        /// </summary>
        private bool _Bold = false;
        private bool _Italics = false;
        private bool _Strike = false;
        private bool _Underline = false;

		/// <summary>
		/// _Font and _RenderFont are separate instances. The Font setter gives each its own copy,
		/// and Close disposes both and sets them to null, so both properties return null after
		/// Close.
		/// </summary>
		private Font _Font					= new Font("Arial", 12);
		private Font _RenderFont			= new Font("Arial", 12);

		/// <summary>
		/// Follows ForeColor whenever the ForeColor setter runs, but it can also be set on its own
		/// through RenderColor.
		/// </summary>
		private System.Drawing.Color _RenderColor			= SystemColors.WindowText;

		private System.Drawing.Color _InkColor				= System.Drawing.Color.Black;
		/// <summary>
		/// Pen settings for new ink. They reach the attached edit's DrawingAttributes only when
		/// assigned through the InkColor and InkWidth setters.
		/// </summary>
		private float _InkWidth				= 53;

		protected ExpandableTextFieldWebLayout _WebLayout = new ExpandableTextFieldWebLayout();

		/// <summary>
		/// These hold the TYPEFACE and TYPESIZE attributes between parsing and FinishObject. If
		/// neither attribute is present, FinishObject still builds Arial 10 from these defaults,
		/// replacing the Arial 12 field initializer.
		/// </summary>
		private string _strTypeFace			= "Arial";
		private int _nTypeSize				= 10;

	    #endregion Fields 

		#region Delegates and Events

        /// <summary>
        /// Every event here is raised with null EventArgs, and each is null-checked first so that
        /// no subscriber is needed.
        /// </summary>
        internal override event EventHandler ControlNeedsRedraw;

        internal override event EventHandler HighlightChanged;

        internal override event EventHandler LockChanged;

		internal event EventHandler PropertyChanged;

		#endregion Delegates and Events 

		#region Constructors

		/// <summary>
		/// Marks the control as taking part in the base class's erase and touch testing.
		/// </summary>
		internal InkEdit()
		{
			m_bEraseTestCapable = true;
			m_bTouchTestCapable = true;
		}
 
		#endregion Constructors 

		#region Properties

		/// <summary>
		/// Kept out of serialization and null until a host assigns it through WindowsInkEdit, which
		/// is why every setter that touches it checks for null first.
		/// </summary>
		[NonSerialized]private Microsoft.Ink.InkEdit m_xInkEdit;

		[NonSerialized]private System.Windows.Forms.Panel m_xPanel;

		/// <summary>
		/// Copied from _bSuppressRedraw at the start of SetCurrentData, so redraw handlers can tell
		/// a keyboard-driven update (true) from other updates.
		/// </summary>
		internal bool _bHighlightOnly = false;

		internal override Rect HighlightRectangle
		{
			get{return base.HighlightRectangle;}
			// The base value always changes, but redraw and HighlightChanged fire only when
			// _bHighlight and _bHighlightChange are both true; otherwise the change is silent
			// until the next redraw.
			set
			{
				base.HighlightRectangle = value;
				if((_bHighlight == true) && (_bHighlightChange == true))
				{
					if(ControlNeedsRedraw != null)
					{
						ControlNeedsRedraw(this, null);
					}

					if(HighlightChanged != null)
					{
						HighlightChanged(this, null);
					}
				}
			}
		}

		/// <summary>
		/// Color of highlight over the field.
		/// </summary>
		public override System.Drawing.Color HighlightColor
		{
            get{return base.HighlightColor;}
            set
            {
                base.HighlightColor = value;
                if((_bHighlight == true) && (_bHighlightChange == true))
                {
					if(ControlNeedsRedraw != null)
					{
						ControlNeedsRedraw(this, null);
					}

					if(HighlightChanged != null)
					{
						HighlightChanged(this, null);
					}
                }
            }
		}

		/// <summary>
		/// Color of rectangle highlight.
		/// </summary>
		public override System.Drawing.Color HighlightRectangleColor
		{
            get{return base.HighlightRectangleColor;}
            set
            {
                base.HighlightRectangleColor = value;
                if((_bHighlight == true) && (_bHighlightChange == true))
                {
					if(ControlNeedsRedraw != null)
					{
						ControlNeedsRedraw(this, null);
					}

					if(HighlightChanged != null)
					{
						HighlightChanged(this, null);
					}
                }
            }
		}

		/// <summary>
		/// True when field is highlighted.
		/// </summary>
		public override bool Highlight
		{
			get{return base.Highlight;}
			set
			{
				// Fires only on an actual change; unlike the rectangle and color setters, it does
				// not consult _bHighlightChange.
				if(base.Highlight != value)
				{
					base.Highlight = value;

					// Caution this is not a mistake
					if(ControlNeedsRedraw != null)
					{
						ControlNeedsRedraw(this, null);
					}

					if(HighlightChanged != null)
					{
						HighlightChanged(this, null);
					}
				}
			}
		}

		/// <summary>
		/// Name of the dictionary for this field.
		/// </summary>
		public string Lexicon
		{
            get { return m_strLexicon;}
            internal set{m_strLexicon = value;}
		}

		/// <summary>
		/// Locks the field so it cannot be changed.
		/// </summary>
		public override bool Locked
		{
			get{return base.Locked;}
			set
			{
				// Setting the same value again does nothing, so LockChanged fires only on real
				// transitions.
				if(base.Locked != value)
				{
					base.Locked = value;

					if(ControlNeedsRedraw != null)
					{
						ControlNeedsRedraw(this, null);
					}

					if(LockChanged != null)
					{
						LockChanged(this, null);
					}
				}
			}
		}

		/// <summary>
		/// Whether edit box is single line.
		/// </summary>
		[Obsolete("This property is obsolete, plesae use SingleLine", false)]
		public bool SingeLine
		{
			// Forwards to SingleLine, so both names share one flag and raise the same redraw.
			get{return SingleLine;}
			set{SingleLine = value;}
		}

		/// <summary>
		/// Whether edit box is single line.
		/// </summary>
        public bool SingleLine
        {
            get { return _SingleLine; }
            set
            {
                // Stores the flag and always requests a redraw, even if the value is unchanged;
                // the attached edit is not touched here.
                _SingleLine = value;

				if(ControlNeedsRedraw != null)
				{
					ControlNeedsRedraw(this, null);
				}
            }
        }

		/// <summary>
		/// Whether ink is enabled in the edit box.
		/// </summary>
		public bool InkEnabled
		{
			get{return _bInkEnabled;}
			set
			{
				if(_bInkEnabled != value)
				{
					_bInkEnabled = value;

					if(m_xInkEdit != null)
					{
						// True maps to InkAndGesture and false to Disabled. The redraw below is
						// raised whether or not an edit is attached.
						if(_bInkEnabled == true)
						{
							m_xInkEdit.InkMode = Microsoft.Ink.InkMode.InkAndGesture;
						}
						else
						{
							m_xInkEdit.InkMode = Microsoft.Ink.InkMode.Disabled;
						}
					}

					if(ControlNeedsRedraw != null)
					{
						ControlNeedsRedraw(this, null);
					}
				}
			}
		}

		/// <summary>
		/// Background color of the edit box.
		/// </summary>
		public System.Drawing.Color BackColor
		{
			get { return _BackColor; }
			set
			{
				_BackColor = value;

				// Unlike InkEnabled, the redraw is raised only when an edit is attached; before
				// that the color is just stored.
				if(m_xInkEdit != null)
				{
					m_xInkEdit.BackColor = _BackColor;

					if(ControlNeedsRedraw != null)
					{
						ControlNeedsRedraw(this, null);
					}
				}
			}
		}

		/// <summary>
		/// Border style for the edit box.
		/// </summary>
		public BorderStyle BorderStyle
		{
			get { return _BorderStyle; }
			set
			{
				_BorderStyle = value;

				if(m_xPanel != null)
				{
					m_xPanel.BorderStyle = _BorderStyle;

					if(ControlNeedsRedraw != null)
					{
						ControlNeedsRedraw(this, null);
					}
				}
			}
		}

		/// <summary>
		/// Foregournd color for the edit box.
		/// </summary>
		public System.Drawing.Color ForeColor
		{
			get { return _ForeColor; }
			set
			{
				_ForeColor = value;
				// This overwrites RenderColor, so a distinct render color must be assigned after
				// ForeColor to survive.
				_RenderColor = value;

				if(m_xInkEdit != null)
				{
					m_xInkEdit.ForeColor = _ForeColor;

					if(ControlNeedsRedraw != null)
					{
						ControlNeedsRedraw(this, null);
					}
				}
			}
		}

		/// <summary>
		/// Font for the edit box.
		/// </summary>
		public Font Font
		{
			get { return _Font; }
			set
			{
				// Copies the name, size and style into a new Font so that the caller may dispose
				// its own instance. RenderFont receives its own separate copy. A null value throws
				// before any field changes.
				_Font = new Font(value.Name, value.Size, value.Style);
				RenderFont = value;

				// PropertyChanged fires before the attached edit receives the new font, so
				// handlers see the updated Font property but the old edit font.
				if(PropertyChanged != null)
				{
					PropertyChanged(this, null);
				}

				if(m_xInkEdit != null)
				{
					m_xInkEdit.Font = _Font;
				}

				if(ControlNeedsRedraw != null)
				{
					ControlNeedsRedraw(this, null);
				}
			}
		}

		/// <summary>
		/// Font for rendering the customer response into an image.
		/// </summary>
		public Font RenderFont
		{
			get { return _RenderFont; }
			// Each assignment makes a fresh copy, as Font does.
			set { _RenderFont = new Font(value.Name, value.Size, value.Style); }
		}

		/// <summary>
		/// Color for rendering the customer response into an image.
		/// </summary>
		public System.Drawing.Color RenderColor
		{
			get { return _RenderColor; }
			set { _RenderColor = value; }
		}

		/// <summary>
		/// Ink color for new ink input.
		/// </summary>
		public System.Drawing.Color InkColor
		{
            get { return _InkColor;}
			set
			{
				_InkColor = value;
                if (m_xInkEdit != null)
                {
                    m_xInkEdit.DrawingAttributes.Color = value;
                }
			}
		}

		/// <summary>
		/// Ink pen width for new ink input.
		/// </summary>
        public float InkWidth
        {
            get { return _InkWidth; }
            set
            {
                _InkWidth = value;
				if (m_xInkEdit != null)
                {
                    m_xInkEdit.DrawingAttributes.Width = value;
                }
            }
        }

		/// <summary>
		/// Weblayout object for the field.
		/// </summary>
        public ExpandableTextFieldWebLayout WebLayout
        {
            // Read and written through the WEB* attributes, and copied field by field in MergeFrom
            // rather than by reference.
            get { return _WebLayout; }
            internal set { _WebLayout = value; }
        }

		internal override bool SupportsClipboard
		{
			// Tells the base class that this field takes part in clipboard operations.
			get { return true; }
		}

		internal Microsoft.Ink.InkEdit WindowsInkEdit
		{
			get { return m_xInkEdit; }
			set { m_xInkEdit = value; }
		}

		internal System.Windows.Forms.Panel WindowsPanel
		{
			get { return m_xPanel; }
			set { m_xPanel = value; }
		}
		#endregion Properties 

		#region Methods

		internal override void Close()
		{
			// The base close runs first, and the fonts are then disposed; any read of Font or
			// RenderFont after this returns null.
			base.Close(); 

			_Font.Dispose();
			_Font = null;

			_RenderFont.Dispose();
			_RenderFont = null;
		}

		internal override bool HandleControlKey(Keys xkey, ref FormControl xctl)
		{
			// No control key is handled here, and xctl is left unchanged.
			return false;
		}

		internal void HandleTextChanged(object sender, EventArgs e)
		{
			// Data is created before the comparison, so it is allocated even when the text has not
			// changed.
			Data xData = m_xParentForm.CreateData();
			// The sender must be a Microsoft.Ink.InkEdit; any other sender throws
			// InvalidCastException.
			Microsoft.Ink.InkEdit xEdit = (Microsoft.Ink.InkEdit)sender;

			// Skips text equal to the current Value, so pushing the stored value back into the
			// edit does not record a second identical entry.
			if(xEdit.Text != Value)
			{
				xData.Value = xEdit.Text;
				xData.EntryMode = DataEntryMode.Keyboard;
				// Set before SetCurrentData so that _bHighlightOnly becomes true for this
				// keyboard-driven update.
				_bSuppressRedraw = true;
				SetCurrentData(xData);
			}
		}

		public override void SetCurrentData(Data xData)
		{
			// Captures the flag as it stands on entry, before the base call stores the data and
			// before the redraw below is raised.
			_bHighlightOnly = _bSuppressRedraw;
			base.SetCurrentData(xData);
			if(ControlNeedsRedraw != null)
			{
				ControlNeedsRedraw(this, null);
			}
		}

		/// <summary>
		/// Anything other than an InkEdit is ignored without error. Font, colors, SingleLine and
		/// InkEnabled are not copied, only geometry, text settings, web layout, data and ink.
		/// </summary>
		internal override void MergeFrom(FormObject xObj)
		{
			// make sure it's the right kind of object
			InkEdit xInkEdit = xObj as InkEdit;
			if(xInkEdit != null)
			{
                // Geometry
                this.Geometry = TalroVel.MiForms.Geometry.Clone(xInkEdit.Geometry);
                // Rebuilt from the freshly cloned geometry so that the highlight rectangle sits
                // exactly over the merged position and size.
                _HighlightRectangle.Location.X = this.Position.X;
                _HighlightRectangle.Location.Y = this.Position.Y;
                _HighlightRectangle.Size.Width = this.Size.Width;
                _HighlightRectangle.Size.Height = this.Size.Height;

				m_nTabOrder = xInkEdit.TabOrder;
				m_strDescription = xInkEdit.Description;
				m_strCaption = xInkEdit.Caption;
				m_strLexicon = xInkEdit.Lexicon;

                // Web Layout
                WebLayout.AutoCapitalization = xInkEdit.WebLayout.AutoCapitalization;
                WebLayout.AutoCorrect = xInkEdit.WebLayout.AutoCorrect;
                WebLayout.AutoExpand = xInkEdit.WebLayout.AutoExpand;
                WebLayout.CaptionDisplay = xInkEdit.WebLayout.CaptionDisplay;
                WebLayout.DescriptionDisplay = xInkEdit.WebLayout.DescriptionDisplay;
                WebLayout.WebDescription = xInkEdit.WebLayout.WebDescription;
                WebLayout.WebGroup = xInkEdit.WebLayout.WebGroup;

				// Data
				m_xData = this.ParentForm.MergeAndSortData(m_xData, xInkEdit.Data);

				// Ink
				m_xInkData = this.ParentForm.MergeAndSortInkData(m_xInkData, xInkEdit.InkData);
			}
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
// Warning!!! Do not change the attribute order without changing the merge  !!
// WriteXMLAttributes() and AddAttribute() code!!
			if(base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion) == false)
			{
				return false;
			}
			// The mergeable form leaves out identity, geometry, web-layout and lexicon attributes
			// and keeps only the display settings below.
			if( ! bMergeableVersion)
            {
                xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(this.Required));
                xXMLWriter.WriteAttributeString("POSITION", this.Geometry.Position);
                xXMLWriter.WriteAttributeString("SIZE", this.Geometry.Size);
                xXMLWriter.WriteAttributeString("TAB_ORDER", this.m_nTabOrder.ToString());
                xXMLWriter.WriteAttributeString("DESCRIPTION", this.m_strDescription);
                xXMLWriter.WriteAttributeString("CAPTION", this.m_strCaption);

//!!!
// WEB LAYOUT
//!!!
                xXMLWriter.WriteAttributeString("WEBGROUP", this.WebLayout.WebGroup);
                xXMLWriter.WriteAttributeString("WEBDESCRIPTION", this.WebLayout.WebDescription);
                // Only the two known display values are written; any other value omits the
                // attribute, so loading leaves the default in place.
                if(this.WebLayout.DescriptionDisplay == TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above)
                    xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "ABOVE");
                else if(this.WebLayout.DescriptionDisplay == TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below)
                    xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "BELOW");
                if(this.WebLayout.CaptionDisplay == TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display)
                    xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "DISPLAY");
                else if(this.WebLayout.CaptionDisplay == TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide)
                    xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "HIDE");
                xXMLWriter.WriteAttributeString("WEBAUTOCORRECT", XMLBuilder.BoolToYesNo(this.WebLayout.AutoCorrect));
                xXMLWriter.WriteAttributeString("WEBAUTOCAPS", XMLBuilder.BoolToYesNo(this.WebLayout.AutoCapitalization));
                xXMLWriter.WriteAttributeString("WEBAUTOEXPAND", XMLBuilder.BoolToYesNo(this.WebLayout.AutoExpand));

                xXMLWriter.WriteAttributeString("LEXICON", m_strLexicon);
            }

			xXMLWriter.WriteAttributeString("SINGLE_LINE", XMLBuilder.BoolToYesNo(_SingleLine));
			xXMLWriter.WriteAttributeString("INK_ENABLED", XMLBuilder.BoolToYesNo(_bInkEnabled));

			xXMLWriter.WriteAttributeString("TYPEFACE", Font.Name);
			// Truncated to a whole number through uint, so a 10.5 point font is written as "10".
			xXMLWriter.WriteAttributeString("TYPESIZE", ((uint)Font.SizeInPoints).ToString());
			// Written as "R,G,B" with alpha dropped; for example, Color.FromArgb(255,0,0) becomes
			// "255,0,0".
			xXMLWriter.WriteAttributeString("COLOR", ForeColor.R.ToString() + ',' + ForeColor.G.ToString() + ',' + ForeColor.B.ToString());
			xXMLWriter.WriteAttributeString("BOLD", XMLBuilder.BoolToYesNo(Font.Bold));
			xXMLWriter.WriteAttributeString("ITALICS", XMLBuilder.BoolToYesNo(Font.Italic));
			xXMLWriter.WriteAttributeString("STRIKE", XMLBuilder.BoolToYesNo(Font.Strikeout));
			xXMLWriter.WriteAttributeString("UNDERLINE", XMLBuilder.BoolToYesNo(Font.Underline));

			return true;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// An excluded field reports success without writing anything, so the surrounding build
			// continues.
			if(_IncludeInXML == false)
			{
				return true;
			}
			xXMLWriter.WriteStartElement("INKEDIT");
			
			bool bRetVal = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if(bRetVal == true)
			{
				bRetVal = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			}

			// The end element is written even when the attributes or children failed, which keeps
			// the XML nesting balanced.
			xXMLWriter.WriteEndElement();

			return bRetVal;
		}

		internal override bool AddAttribute(
            ref string strName, 
            string strValue)
		{
			// The base class gets each attribute first; the names below are checked only when it
			// does not recognize one.
			if(base.AddAttribute(ref strName, strValue) == false)
			{
				if(strName == "LEXICON")
				{
					m_strLexicon = strValue;
				}
				else if(strName == "SINGLE_LINE")
				{
					_SingleLine = XMLParser.YesNoToBool(strValue);
				}
				else if(strName == "INK_ENABLED")
				{
					_bInkEnabled = XMLParser.YesNoToBool(strValue);
				}
//!!!
// WEB LAYOUT
//!!!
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
                    // Unrecognized values leave the current display setting unchanged and still
                    // count as handled.
                    if (strValue == "ABOVE")
                        this.WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above;
                    else if (strValue == "BELOW")
                        this.WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below;
                }
                else if (strName == "WEBCAPTION_DISPLAY")
                {
                    if (strValue == "DISPLAY")
                        this.WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display;
                    else if (strValue == "HIDE")
                        this.WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide;
                }
				else if(strName == "TYPEFACE")
				{
					_strTypeFace = strValue;
				}
				else if(strName == "TYPESIZE")
				{
					// Convert.ToInt32 throws on a non-integer such as "10.5", even though a value
					// written by this class is always whole.
					_nTypeSize = Convert.ToInt32(strValue);
				}
				else if(strName == "COLOR")
				{
					TalroVel.MiForms.Color xColor = new TalroVel.MiForms.Color();
					xColor.SetFromString(strValue);

					// Written straight to the field, bypassing the ForeColor setter, so no redraw
					// is raised and RenderColor keeps its value.
					_ForeColor = System.Drawing.Color.FromArgb((int)xColor.Red, (int)xColor.Green, (int)xColor.Blue);
				}
				else if(strName == "BOLD")
				{
					_Bold = XMLParser.YesNoToBool(strValue);
				}
				else if(strName == "ITALICS")
				{
					_Italics = XMLParser.YesNoToBool(strValue);
				}
				else if(strName == "STRIKE")
				{
					_Strike = XMLParser.YesNoToBool(strValue);
				}
				else if(strName == "UNDERLINE")
				{
					_Underline = XMLParser.YesNoToBool(strValue);
				}
				else
				{
					// Reports an unknown attribute to the caller; every recognized name falls
					// through to return true.
					return false;
				}
			}
			return true;
		}

		internal override FormObject FinishObject()
		{
			// A size of zero or less, or an empty face, keeps the existing Font.
			if((_nTypeSize > 0) && (string.IsNullOrEmpty(_strTypeFace) == false))
			{
				FontStyle xStyle = FontStyle.Regular;
				// The flags are ORed together; for example, BOLD=YES and UNDERLINE=YES give Bold |
				// Underline.
				if(_Bold == true)
				{
					xStyle |= FontStyle.Bold;
				}
				if(_Italics == true)
				{
					xStyle |= FontStyle.Italic;
				}
				if(_Strike == true)
				{
					xStyle |= FontStyle.Strikeout;
				}
				if(_Underline == true)
				{
					xStyle |= FontStyle.Underline;
				}
				try
				{
					// Goes through the Font setter, so RenderFont is refreshed, PropertyChanged
					// and ControlNeedsRedraw fire, and an attached edit is updated.
					Font = new Font(_strTypeFace, _nTypeSize, xStyle);
				}
				catch(System.Exception e)
				{
					// A failed font construction is logged and the previous Font stays in place,
					// so loading still completes.
					Globals.LogException(e);
				}
			}

			return this;
		}
		#endregion Methods 
	}
}
