/*
 * The report-wide font setting, holding plain values rather than nullable ones: family, color,
 * size and four style flags. Every value is always written to a PDF_OVERLAY_REPORT_FONT_PROPERTIES
 * element, and AddAttribute sets each one from its attribute when parsed. Defaults are empty
 * strings, size 0 and all flags false, so an instance with nothing parsed writes those values.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace TalroVel.MiForms
{
    public class PDFOverlayReportFontProperties : FormObject
    {
        /// <summary>
        /// These start as empty strings rather than null, so FAMILY and COLOR have a value even
        /// before anything is set.
        /// </summary>
        private string _Family = "";
        private string _Color = "";

        public string Family { get { return _Family; } internal set { _Family = value; } }
        public string Color { get { return _Color; } internal set { _Color = value; } }
        public double Size { get; internal set; }
        public bool Bold { get; internal set; }
        public bool Italic { get; internal set; }
        public bool Underline { get; internal set; }
        public bool Strike { get; internal set; }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!this._IncludeInXML)
                return true;

            // No children are written.
            xXMLWriter.WriteStartElement("PDF_OVERLAY_REPORT_FONT_PROPERTIES");

            bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            xXMLWriter.WriteEndElement();

            return bResult;
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Base attributes are written first, and a failure there stops this write.
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
                return false;

            xXMLWriter.WriteAttributeString("FAMILY", Family);
            xXMLWriter.WriteAttributeString("COLOR", Color);
            xXMLWriter.WriteAttributeString("SIZE", Size.ToString());
            xXMLWriter.WriteAttributeString("BOLD", XMLBuilder.BoolToYesNo(Bold));
            xXMLWriter.WriteAttributeString("ITALIC", XMLBuilder.BoolToYesNo(Italic));
            xXMLWriter.WriteAttributeString("UNDERLINE", XMLBuilder.BoolToYesNo(Underline));
            xXMLWriter.WriteAttributeString("STRIKE", XMLBuilder.BoolToYesNo(Strike));

            return true;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // Base attributes have first claim; names must match exactly, and false marks an
            // unknown name.
            if (!base.AddAttribute(ref strName, strValue))
            {
                //Look for attributes specific to this node.
                if (strName == "FAMILY")
                    Family = strValue;
                else if (strName == "COLOR")
                    Color = strValue;
                else if (strName == "SIZE")
                    Size = Convert.ToDouble(strValue);
                else if (strName == "BOLD")
                    Bold = XMLParser.YesNoToBool(strValue);
                else if (strName == "ITALIC")
                    Italic = XMLParser.YesNoToBool(strValue);
                else if (strName == "UNDERLINE")
                    Underline = XMLParser.YesNoToBool(strValue);
                else if (strName == "STRIKE")
                    Strike = XMLParser.YesNoToBool(strValue);
                else
                    return false;
            }


            return true;
        }
    }
}
