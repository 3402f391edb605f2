/*
 * Models a form field that holds text from barcode scans or ink text edits, along with its
 * appearance, web layout settings and XML form. Scanned strings enter through AcceptScan and
 * edited text through HandleTextChanged. Both build a Data object from the parent form and pass it
 * to SetCurrentData, which stores it and raises ControlNeedsRedraw. Appearance and highlight
 * setters raise ControlNeedsRedraw and, where relevant, HighlightChanged or LockChanged, always
 * with null event args. BuildXML writes a BARCODE element through WriteXMLAttributes, AddAttribute
 * reads the same attribute names back, and MergeFrom copies settings and combines data from
 * another Barcode.
 */
using System;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Timers;



namespace TalroVel.MiForms
{
	[Serializable]
	public class Barcode : FormControl
	{
		/// <summary>
		/// These are raised by the overriding setters below with null event args, so listeners must
		/// not read the EventArgs.
		/// </summary>
		internal override event EventHandler ControlNeedsRedraw;
		internal override event EventHandler HighlightChanged;
		internal override event EventHandler LockChanged;


		internal override TalroVel.MiForms.Rect HighlightRectangle
		{
			get
			{
				return base.HighlightRectangle;
			}
			set
			{
				base.HighlightRectangle = value;

				// Redraw and HighlightChanged fire only when both base-class flags are set, so
				// changing the rectangle otherwise stores the value silently. The two colour
				// setters below follow the same rule.
				if((_bHighlight == true) && (_bHighlightChange == true))
				{
					if(ControlNeedsRedraw != null)
						ControlNeedsRedraw(this,null);

					if(HighlightChanged != null)
						HighlightChanged(this,null);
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

				if((_bHighlight == true) && (_bHighlightChange == true))
				{
					if(ControlNeedsRedraw != null)
						ControlNeedsRedraw(this,null);

					if(HighlightChanged != null)
						HighlightChanged(this,null);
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

				if((_bHighlight == true) && (_bHighlightChange == true))
				{
					if(ControlNeedsRedraw != null)
						ControlNeedsRedraw(this,null);

					if(HighlightChanged != null)
						HighlightChanged(this,null);
				}
			}
		}


		public override bool Highlight
		{
			get
			{
				return base.Highlight;
			}

			set
			{
				// Unlike the rectangle and colour setters, this fires the events only on an actual
				// change, so assigning the current value does nothing.
				if(base.Highlight != value)
				{
					base.Highlight = value;

					if(ControlNeedsRedraw != null)
						ControlNeedsRedraw(this,null);

					if(HighlightChanged != null)
						HighlightChanged(this,null);
				}
			}
		}


		/// <summary>
		/// Joins successive scans when MultipleInput is true. Both values are serialized as
		/// DATA_SEPARATOR and MULTIPLE_INPUT and are copied by MergeFrom.
		/// </summary>
		private string m_strDataSeparator = ";";
		private bool m_bMultipleInput = false;



		public bool MultipleInput
		{
			get
			{
				return m_bMultipleInput;
			}

			internal set
			{
				m_bMultipleInput = value;
			}
		}


		public string DataSeparator
		{
			get
			{
				return m_strDataSeparator;
			}

			internal set
			{
				m_strDataSeparator = value;
			}
		}


		public override bool Locked
		{
			get
			{
				return base.Locked;
			}

			set
			{
				// Same change-only rule as Highlight, with LockChanged raised after the redraw
				// event.
				if(base.Locked != value)
				{
					base.Locked = value;

					if(ControlNeedsRedraw != null)
						ControlNeedsRedraw(this,null);

					if(LockChanged != null)
						LockChanged(this,null);
				}
			}
		}



		private System.Drawing.Color _BackColor = SystemColors.Window;
		private System.Drawing.Color _ForeColor = SystemColors.WindowText;

		private System.Drawing.Font _Font = new System.Drawing.Font("Microsoft Sans Serif",10);

		private System.Drawing.Color _InkColor = System.Drawing.Color.Black;
		private float _InkWidth = 53;

		public System.Drawing.Color BackColor
		{
			get
			{
				return _BackColor;
			}
			set
			{
				_BackColor = value;

				if(ControlNeedsRedraw != null)
					ControlNeedsRedraw(this,null);
			}
		}

		public System.Drawing.Color ForeColor
		{
			get
			{
				return _ForeColor;
			}
			set
			{
				_ForeColor = value;
				// Setting ForeColor also overwrites any RenderColor set earlier. Setting
				// RenderColor alone changes neither ForeColor nor raises a redraw.
				_RenderColor = value;

				if(ControlNeedsRedraw != null)
					ControlNeedsRedraw(this,null);
			}
		}


		public System.Drawing.Font Font
		{
			get
			{
				return _Font;
			}
			set
			{
				// Stores a new Font built from the value's name, size and style rather than
				// keeping the caller's instance, so the caller may dispose its own font.
				// Properties other than these three are not carried over. RenderFont receives its
				// own separate copy.
				_Font = new System.Drawing.Font(value.Name,value.Size,value.Style);
				RenderFont = value;
				if(ControlNeedsRedraw != null)
				{
					ControlNeedsRedraw(this,null);
				}
			}
		}

		public System.Drawing.Color InkColor
		{
			get
			{
				return _InkColor;
			}
			set
			{
				_InkColor = value;

				if(ControlNeedsRedraw != null)
					ControlNeedsRedraw(this,null);
			}
		}

		public float InkWidth
		{
			get
			{
				return _InkWidth;
			}
			set
			{
				_InkWidth = value;

				if(ControlNeedsRedraw != null)
					ControlNeedsRedraw(this,null);
			}
		}

		public System.Drawing.Font RenderFont
		{
			get
			{
				return _RenderFont;
			}
			set
			{
				// Unlike Font, this setter raises no redraw event.
				_RenderFont = new System.Drawing.Font(value.Name,value.Size,value.Style);
			}
		}

		public System.Drawing.Color RenderColor
		{
			get
			{
				return _RenderColor;
			}
			set
			{
				_RenderColor = value;
			}
		}

		private System.Drawing.Font _RenderFont = new System.Drawing.Font("Microsoft Sans Serif",10);
		private System.Drawing.Color _RenderColor = SystemColors.WindowText;

		protected ExpandableTextFieldWebLayout _WebLayout = new ExpandableTextFieldWebLayout();

		public ExpandableTextFieldWebLayout WebLayout
		{
			get
			{
				return _WebLayout;
			}

			internal set
			{
				_WebLayout = value;
			}
		}
		internal Barcode()
		{
			m_bEraseTestCapable = true;
			m_bTouchTestCapable = true;
		}



		/// <summary>
		/// Disposes both owned fonts and sets them to null, so Font and RenderFont return null
		/// afterwards. The setters still work because they read only the incoming value.
		/// </summary>
		internal override void Close()
		{
			base.Close();
			_Font.Dispose();
			_Font = null;
			_RenderFont.Dispose();
			_RenderFont = null;
		}

		/// <summary>
		/// Handles no control keys: it always returns false and leaves xctl unchanged.
		/// </summary>
		internal override bool HandleControlKey(Keys xkey, ref FormControl xctl)
		{
			return(false);
		}

		internal override bool SupportsClipboard
		{
			get
			{
				return(true);
			}
		}



		/// <summary>
		/// Event handler for an ink edit box. The sender must be a Microsoft.Ink.InkEdit, or the
		/// cast throws InvalidCastException.
		/// </summary>
		internal void HandleTextChanged(Object sender, EventArgs e)
		{
			Data NewData = m_xParentForm.CreateData();
			Microsoft.Ink.InkEdit textbox = (Microsoft.Ink.InkEdit) sender;

			NewData.Value = textbox.Text;
			// Set before SetCurrentData, which copies it into _bHighlightOnly before raising
			// ControlNeedsRedraw. AcceptScan does not set it.
			_bSuppressRedraw = true;
			SetCurrentData(NewData);
		}

		/// <summary>
		/// Builds a Data entry tagged as barcode input. If MultipleInput is false, or the current
		/// Value is null or empty, the scan replaces the value. Otherwise it is appended: current
		/// "A1", separator ";" and scan "B2" give "A1;B2".
		/// </summary>
		internal void AcceptScan(string strval)
		{
			Data NewData = ParentForm.CreateData();

			NewData.EntryMode = DataEntryMode.Barcode;

			NewData.Value = strval;

			if(m_bMultipleInput && !string.IsNullOrEmpty(this.Value))
			{
				NewData.Value = this.Value + m_strDataSeparator + strval;
			}

			SetCurrentData(NewData);
		}

		public override void SetCurrentData(Data xData)
		{
			// The flag is copied from _bSuppressRedraw before the base stores the data, so it is
			// already in place when ControlNeedsRedraw fires just after.
			_bHighlightOnly = _bSuppressRedraw;
			base.SetCurrentData(xData);

			if(ControlNeedsRedraw != null)
				ControlNeedsRedraw(this,null);
		}

		internal bool _bHighlightOnly = false;

		/// <summary>
		/// Inputs that are not Barcode objects are ignored. Geometry is cloned rather than shared,
		/// and the highlight rectangle is then reset to the new position and size.
		/// </summary>
		internal override void MergeFrom(FormObject xObj)
		{
			Barcode xBarcode = xObj as Barcode;
			if(xBarcode != null)
			{
				Geometry = TalroVel.MiForms.Geometry.Clone (xBarcode.Geometry);

				_HighlightRectangle.Location.X = Position.X;
				_HighlightRectangle.Location.Y = Position.Y;

				_HighlightRectangle.Size.Width = Size.Width;
				_HighlightRectangle.Size.Height = Size.Height;

				m_nTabOrder = xBarcode.TabOrder;

				m_strDescription = xBarcode.Description;
				m_strCaption = xBarcode.Caption;
				m_bMultipleInput = xBarcode.MultipleInput;
				m_strDataSeparator = xBarcode.DataSeparator;

				WebLayout.AutoCapitalization = xBarcode.WebLayout.AutoCapitalization;
				WebLayout.AutoCorrect = xBarcode.WebLayout.AutoCorrect;
				WebLayout.AutoExpand = xBarcode.WebLayout.AutoExpand;
				WebLayout.CaptionDisplay = xBarcode.WebLayout.CaptionDisplay;
				WebLayout.DescriptionDisplay = xBarcode.WebLayout.DescriptionDisplay;
				WebLayout.DisplayTextBox = xBarcode.WebLayout.DisplayTextBox;
				WebLayout.WebDescription = xBarcode.WebLayout.WebDescription;
				WebLayout.WebGroup = xBarcode.WebLayout.WebGroup;

				// Data and ink data are combined through the parent form's merge methods rather
				// than replaced by the other control's values.
				m_xData = ParentForm.MergeAndSortData(m_xData,xBarcode.Data);
				m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData,xBarcode.InkData);				
			}
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
				return false;

			// In the mergeable version only the base attributes are written, leaving out layout,
			// web settings and the multiple-input pair.
			if (!bMergeableVersion)
			{
				xXMLWriter.WriteAttributeString("REQUIRED",XMLBuilder.BoolToYesNo(Required));
				xXMLWriter.WriteAttributeString("POSITION",this.Geometry.Position);
				xXMLWriter.WriteAttributeString("SIZE",this.Geometry.Size);
				xXMLWriter.WriteAttributeString("TAB_ORDER",m_nTabOrder.ToString());
				xXMLWriter.WriteAttributeString("DESCRIPTION",m_strDescription);
				xXMLWriter.WriteAttributeString("CAPTION",m_strCaption);

				xXMLWriter.WriteAttributeString("WEBGROUP",WebLayout.WebGroup);
				xXMLWriter.WriteAttributeString("WEBDESCRIPTION",WebLayout.WebDescription);
				// DescriptionDisplay and CaptionDisplay values other than the two listed produce
				// no attribute, so on reading AddAttribute leaves whatever WebLayout already
				// holds.
				switch(WebLayout.DescriptionDisplay)
				{
					case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above:
						xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY","ABOVE");
						break;
					case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below:
						xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY","BELOW");
						break;
				}

				switch(WebLayout.CaptionDisplay)
				{
					case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY","DISPLAY");
						break;
					case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY","HIDE");
						break;
				}
				xXMLWriter.WriteAttributeString("WEBAUTOCORRECT",XMLBuilder.BoolToYesNo(WebLayout.AutoCorrect));
				xXMLWriter.WriteAttributeString("WEBAUTOCAPS",XMLBuilder.BoolToYesNo(WebLayout.AutoCapitalization));
				xXMLWriter.WriteAttributeString("WEBAUTOEXPAND",XMLBuilder.BoolToYesNo(WebLayout.AutoExpand));

				xXMLWriter.WriteAttributeString("MULTIPLE_INPUT",XMLBuilder.BoolToYesNo(m_bMultipleInput));
				xXMLWriter.WriteAttributeString("DATA_SEPARATOR",m_strDataSeparator);
			}

			return true;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// An excluded control writes nothing but still reports success, so the caller carries
			// on.
			if(!_IncludeInXML)
				return true;

			xXMLWriter.WriteStartElement("BARCODE");

			bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if(bResult == true)
				bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			// The end tag is written even when attribute or child writing failed, keeping the
			// element balanced. The failure is still returned.
			xXMLWriter.WriteEndElement();

			return bResult;
		}

		/// <summary>
		/// Base attributes are tried first. This method then handles the Barcode-specific names and
		/// returns false only for a name that neither recognises.
		/// </summary>
		internal override bool AddAttribute( ref string strName, string strValue)
		{
			if(!base.AddAttribute(ref strName, strValue))
			{
				if(strName == "MULTIPLE_INPUT")
				{
					m_bMultipleInput = XMLParser.YesNoToBool(strValue);
				}
				else if(strName == "DATA_SEPARATOR")
				{
					m_strDataSeparator = strValue;
				}
				else if(strName == "WEBAUTOCORRECT")
				{
					WebLayout.AutoCorrect = XMLParser.YesNoToBool(strValue);
				}
				else if(strName == "WEBAUTOCAPS")
				{
					WebLayout.AutoCapitalization = XMLParser.YesNoToBool(strValue);
				}
				else if(strName == "WEBAUTOEXPAND")
				{
					WebLayout.AutoExpand = XMLParser.YesNoToBool(strValue);
				}
				else if(strName == "WEBGROUP")
				{
					this.WebLayout.WebGroup = strValue;
				}
				else if(strName == "WEBDESCRIPTION")
				{
					this.WebLayout.WebDescription = strValue;
				}
				else if(strName == "WEBDESCRIPTION_DISPLAY")
				{
					// Values other than ABOVE or BELOW, and below other than DISPLAY or HIDE, are
					// accepted without changing the setting and still return true. The match is
					// case-sensitive.
					if(strValue == "ABOVE")
					{
						this.WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above;
					}
					else if(strValue == "BELOW")
					{
						this.WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below;
					}
				}
				else if(strName == "WEBCAPTION_DISPLAY")
				{
					if(strValue == "DISPLAY")
					{
						this.WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display;
					}
					else if(strValue == "HIDE")
					{
						this.WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide;
					}
				}
				else
					return(false);
			}
			return(true);
		}
	}
}
