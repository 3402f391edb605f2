/*
 * Font settings for a binding, where size and each style flag are nullable. Null means not set,
 * and that attribute is left out of the PDF_OVERLAY_REPORT_BINDING_FONT_PROPERTIES element. Family
 * and color are always written. Reading back through AddAttribute sets only the values that are
 * present, so absent ones stay null.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace TalroVel.MiForms
{
    public class PDFOverlayReportBindingFontProperties : FormObject
    {
        public string Family { get; internal set; }
        public string Color { get; internal set; }
        public double? Size { get; internal set; }
        public bool? Bold { get; internal set; }
        public bool? Italic { get; internal set; }
        public bool? Underline { get; internal set; }
        public bool? Strike { get; internal set; }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!this._IncludeInXML)
                return true;

            // Has no children, so only attributes are written.
            xXMLWriter.WriteStartElement("PDF_OVERLAY_REPORT_BINDING_FONT_PROPERTIES");

            bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            xXMLWriter.WriteEndElement();

            return bResult;
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // If the inherited attributes fail, none of this object's own attributes are written.
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
                return false;

            xXMLWriter.WriteAttributeString("FAMILY", Family);
            xXMLWriter.WriteAttributeString("COLOR", Color);

            // Each optional value is written only when set, and booleans go out through
            // BoolToYesNo.
            if (Size != null)
                xXMLWriter.WriteAttributeString("SIZE", Size.Value.ToString());
            if (Bold != null)
                xXMLWriter.WriteAttributeString("BOLD", XMLBuilder.BoolToYesNo(Bold.Value));
            if (Italic != null)
                xXMLWriter.WriteAttributeString("ITALIC", XMLBuilder.BoolToYesNo(Italic.Value));
            if (Underline != null)
                xXMLWriter.WriteAttributeString("UNDERLINE", XMLBuilder.BoolToYesNo(Underline.Value));
            if (Strike != null)
                xXMLWriter.WriteAttributeString("STRIKE", XMLBuilder.BoolToYesNo(Strike.Value));

            return true;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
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
