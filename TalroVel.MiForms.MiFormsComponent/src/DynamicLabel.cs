/*
 * Holds a text label's font, color and alignment, reads them from XML attributes and writes them
 * back as a STATIC element. A parser calls AddAttribute once per attribute: the base class gets
 * each name first, and the typeface, size and style values are held in private fields.
 * FinishObject then turns those fields into the font, so it must come after all attributes have
 * been added. Writing goes from BuildXML to WriteXMLAttributes to WriteXMLChildren. Most setters
 * raise ControlNeedsRedraw so a listener can repaint. Close disposes and clears the font, so it
 * must be the last call.
 */
using System;
using System.Windows.Forms;
using System.Windows;

namespace TalroVel.MiForms
{
    [Serializable()]
    public class DynamicLabel : FormControl
    {
		/// <summary>
		/// Raised with null event args by the RenderFont, HorizontalAlignment, Highlight and
		/// highlight color setters and by SetCurrentData.
		/// </summary>
		internal override event EventHandler ControlNeedsRedraw;
		internal override event EventHandler HighlightChanged;

        [System.Obsolete("This property is deprecated; use RenderFont instead", false)]
        public string TypeFace
        {
            get { return _RenderFont.Name; }
        }

        [System.Obsolete("This property is deprecated; use RenderFont instead", false)]
        public uint TypeSize
        {
            // The cast truncates fractional point sizes, so a 10.5 pt font reports 10.
            get { return ((uint)_RenderFont.SizeInPoints); }
        }

        [System.Obsolete("This property is deprecated; use RenderColor instead", false)]
        public Color Color
        {
            get { return (new Color(_RenderColor)); }
        }

        public System.Drawing.Font RenderFont
        {
            get { return (_RenderFont); }
            set 
            { 
                // Builds a new Font from the value's name, size and style instead of storing the
                // caller's instance, so the Dispose in Close never touches the caller's object.
                _RenderFont = new System.Drawing.Font(value.Name, value.Size, value.Style);
                if (ControlNeedsRedraw != null) ControlNeedsRedraw(this, null);
            }
        }

        public System.Drawing.Color RenderColor
        {
            get { return (_RenderColor); }
            // Unlike the other setters, changing the color raises no redraw event.
            set { _RenderColor = value; }
        }

        private System.Windows.Forms.HorizontalAlignment _HorizontalAlignment;
        public System.Windows.Forms.HorizontalAlignment HorizontalAlignment
        {
            get { return _HorizontalAlignment; }
            set
            {
                _HorizontalAlignment = value;
                if (ControlNeedsRedraw != null) ControlNeedsRedraw(this, null);
            }
        }

        public override bool Highlight
        {
            get
            {
                return (base.Highlight);
            }
            set
            {
                // Only fire events and redraw the control when the value changes
                if(base.Highlight != value)
                {
                    // The base value is stored before either event fires, so handlers that read
                    // Highlight see the new state.
                    base.Highlight = value;
                    if (ControlNeedsRedraw != null) ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null) HighlightChanged(this, null);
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
                // Events fire only when both base flags are set; otherwise the new color is stored
                // without any notification.
                if (_bHighlight && _bHighlightChange)
                {
                    if (ControlNeedsRedraw != null) ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null) HighlightChanged(this, null);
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
                    if (ControlNeedsRedraw != null) ControlNeedsRedraw(this, null);
                    if (HighlightChanged != null) HighlightChanged(this, null);
                }
            }
        }

        // Distinguishes a label that displays static text from a label used to load data or to hide a caption.
        public bool IsStaticText
        {
            get;
            set;
        }

        /// <summary>
        /// Used as is when FinishObject finds no usable TYPEFACE and TYPESIZE pair.
        /// </summary>
        private System.Drawing.Font _RenderFont = new System.Drawing.Font("Arial", 12);
        private System.Drawing.Color _RenderColor = System.Drawing.SystemColors.WindowText;
        /// <summary>
        /// This field and the five below only buffer parsed attributes until FinishObject combines
        /// them into _RenderFont.
        /// </summary>
        private string _strTypeFace = "";
        private int _nTypeSize;
        private bool _Bold;
        private bool _Italics;
        private bool _Strike;
        private bool _Underline;

        internal DynamicLabel()
        {
            // Labels are kept out of the tab order.
            m_bTabStop = false;
        }

        #region Overrides

        public override void SetCurrentData(Data xData)
        {
            // pull and attach data
            base.SetCurrentData(xData);

            // The redraw is raised only after the base call has attached the data, so a repaint
            // shows the new data.
            if (ControlNeedsRedraw != null) ControlNeedsRedraw(this, null);
        }

        internal override void Close()
        {
            // close child objects and free child references
            base.Close();
            _RenderFont.Dispose();
            // After this line RenderFont returns null.
            _RenderFont = null;
        }

        internal override void MergeFrom(FormObject xObj)
        {
            DynamicLabel xLabel = xObj as DynamicLabel;
            if (null != xLabel)
            {
                this.Geometry = Geometry.Clone(xLabel.Geometry);
                // The highlight rectangle is copied from Position and Size after Geometry is
                // replaced, so it covers the merged label's area.
                _HighlightRectangle.Location.X = Position.X;
                _HighlightRectangle.Location.Y = Position.Y;
                _HighlightRectangle.Size.Width = Size.Width;
                _HighlightRectangle.Size.Height = Size.Height;
                m_strDescription = xLabel.Description;
                m_strCaption = xLabel.Caption;
                WebLayout.WebGroup = xLabel.WebLayout.WebGroup;
                WebLayout.WebDescription = xLabel.WebLayout.WebDescription;
                WebLayout.CaptionDisplay = xLabel.WebLayout.CaptionDisplay;
                WebLayout.DescriptionDisplay = xLabel.WebLayout.DescriptionDisplay;

                // Data and ink are merged with the current values rather than replaced; font,
                // color and alignment are not merged at all.
                m_xData = ParentForm.MergeAndSortData(m_xData, xLabel.Data);

                m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData, xLabel.InkData);
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // serialize base attributes
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
            {
                return false;
            }

            // serialize child attributes
            if (!bMergeableVersion)
            {
                // Layout, text and web attributes are written only for the non-mergeable version;
                // the font attributes below are always written.
                xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
                xXMLWriter.WriteAttributeString("POSITION", Geometry.Position);
                xXMLWriter.WriteAttributeString("SIZE", Geometry.Size);
                xXMLWriter.WriteAttributeString("HORIZONTAL_ALIGNMENT", HorizontalAlignment.ToString());

                xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
                xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);
                xXMLWriter.WriteAttributeString("WEBGROUP", WebLayout.WebGroup);
                xXMLWriter.WriteAttributeString("WEBDESCRIPTION", WebLayout.WebDescription);
                // Any other DescriptionDisplay value writes no attribute, and the same holds for
                // CaptionDisplay below.
                switch (WebLayout.DescriptionDisplay)
                {
                    case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above:
                        xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "ABOVE");
                        break;
                    case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below:
                        xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "BELOW");
                        break;
                }
                switch (WebLayout.CaptionDisplay)
                {
                    case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display:
                        xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "DISPLAY");
                        break;
                    case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide:
                        xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "HIDE");
                        break;
                }
            }


            xXMLWriter.WriteAttributeString("TYPEFACE", _RenderFont.Name);
            // The size is written as a whole number, so 10.5 pt is saved as "10".
            xXMLWriter.WriteAttributeString("TYPESIZE", ((uint)_RenderFont.SizeInPoints).ToString());
            // Written as "R,G,B" without alpha; for example, black is written as "0,0,0".
            xXMLWriter.WriteAttributeString("COLOR", _RenderColor.R + "," + _RenderColor.G + "," + _RenderColor.B);
            xXMLWriter.WriteAttributeString("BOLD", XMLBuilder.BoolToYesNo(_RenderFont.Bold));
            xXMLWriter.WriteAttributeString("ITALICS", XMLBuilder.BoolToYesNo(_RenderFont.Italic));
            xXMLWriter.WriteAttributeString("STRIKE", XMLBuilder.BoolToYesNo(_RenderFont.Strikeout));
            xXMLWriter.WriteAttributeString("UNDERLINE", XMLBuilder.BoolToYesNo(_RenderFont.Underline));
            // HIDE_CAPTION and IS_STATIC_TEXT both come from IsStaticText. AddAttribute maps
            // either name back to IsStaticText, so both attributes read back to the same value.
            xXMLWriter.WriteAttributeString("HIDE_CAPTION", XMLBuilder.BoolToYesNo(IsStaticText));

            xXMLWriter.WriteAttributeString("IS_STATIC_TEXT", XMLBuilder.BoolToYesNo(IsStaticText));

            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!_IncludeInXML)
            {
                // exclude the FormObject from the exported XML
                return true;
            }

            // Make sure the tag name used here has no spaces so the various receiving parsing loops work correctly!
            xXMLWriter.WriteStartElement("STATIC");
            // Children are written only if the attributes succeeded. The end element is written
            // either way, so the STATIC element is closed even when false is returned.
            bool bReturnValue = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (true == bReturnValue)
            {
                bReturnValue = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
            }

            xXMLWriter.WriteEndElement();

            return (bReturnValue);
        }

        internal override FormObject FinishObject()
        {
            // The font is rebuilt only when both a positive size and a non-empty typeface were
            // parsed. For example, TYPEFACE "Arial", TYPESIZE "10", BOLD and ITALICS set to yes
            // give Arial 10 with Bold|Italic. With TYPESIZE missing, the earlier font is kept.
            if (_nTypeSize > 0 && !string.IsNullOrEmpty(_strTypeFace))
            {
                System.Drawing.FontStyle xStyle = System.Drawing.FontStyle.Regular;
                if (_Bold)
                {
                    xStyle |= System.Drawing.FontStyle.Bold;
                }
                if (_Italics)
                {
                    xStyle |= System.Drawing.FontStyle.Italic;
                }
                if (_Strike)
                {
                    xStyle |= System.Drawing.FontStyle.Strikeout;
                }
                if (_Underline)
                {
                    xStyle |= System.Drawing.FontStyle.Underline;
                }

                _RenderFont = new System.Drawing.Font(_strTypeFace, _nTypeSize, xStyle);
            }

            return this;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // The base class gets the first chance at each attribute, so a name it accepts never
            // reaches the checks below.
            if (!base.AddAttribute(ref strName, strValue))
            {
                if (strName == "TYPEFACE")
                {
                    _strTypeFace = strValue;
                }
                else if (strName == "TYPESIZE")
                {
                    // Convert.ToInt32 returns 0 for a null string, which makes FinishObject skip
                    // rebuilding the font. It throws FormatException for non-numeric text.
                    _nTypeSize = Convert.ToInt32(strValue);
                }
                else if (strName == "COLOR")
                {
                    Color xColor = new Color();
                    xColor.SetFromString(strValue); 

                    // FromArgb with three components gives full alpha. It throws ArgumentException
                    // if a component is outside 0 to 255.
                    _RenderColor = System.Drawing.Color.FromArgb((int)xColor.Red, (int)xColor.Green, (int)xColor.Blue);
                }
                else if (strName == "BOLD")
                {
                    _Bold = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "ITALICS")
                {
                    _Italics = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "STRIKE")
                {
                    _Strike = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "UNDERLINE")
                {
                    _Underline = XMLParser.YesNoToBool(strValue);
                }
                else if (strName == "HORIZONTAL_ALIGNMENT")
                {
                    // Enum.Parse is case-sensitive here, so the names written by
                    // HorizontalAlignment.ToString in WriteXMLAttributes read back. An unknown
                    // name throws ArgumentException.
                    _HorizontalAlignment = (System.Windows.Forms.HorizontalAlignment)
                        System.Enum.Parse(_HorizontalAlignment.GetType(), strValue);
                }
                else if (strName == "IS_STATIC_TEXT" || strName == "HIDE_CAPTION")
                {
                    // Either attribute name sets IsStaticText, and when both appear the one read
                    // last wins.
                    IsStaticText = XMLParser.YesNoToBool(strValue);
                }

                else
                {
                    // Returning false tells the caller that neither this class nor the base class
                    // recognised the attribute.
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
