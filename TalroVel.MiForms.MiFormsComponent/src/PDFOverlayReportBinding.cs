/*
 * Base class for PDF overlay report bindings. It holds a placement box, a field GUID, compare and
 * output values, a hyperlink URL, horizontal and vertical alignment, and a font. It saves these as
 * XML attributes plus one font child element, and reads them back through AddAttribute,
 * CreateChild and AddObject. Each override lets the FormObject base act first and handles only
 * what the base leaves. CreateSubtype turns an element name into one of four binding subclasses.
 */
using System;
using System.Windows;

namespace TalroVel.MiForms
{
    /// <summary>
    /// This is a base object. See <see cref="PDFOverlayReportTextBinding" />, etc.
    /// </summary>
    public class PDFOverlayReportBinding : FormObject
    {
        public double X { get; internal set; }
        public double Y { get; internal set; }
        public double Height { get; internal set; }
        public double Width { get; internal set; }
        /// <summary>
        /// The string properties use fields that start as "", so a new binding writes empty
        /// attributes rather than nulls.
        /// </summary>
        public string FieldGuid { get { return _FieldGuid; } internal set { _FieldGuid = value; } }
        public string CompareValue { get { return _CompareValue; } internal set { _CompareValue = value; } }
        public string OutputValue { get { return _OutputValue; } internal set { _OutputValue = value; } }
        public string HyperlinkURL { get { return _HyperlinkURL; } internal set { _HyperlinkURL = value; } }
        public PDFOverlayAlign Align { get; internal set; }
        public PDFOverlayVAlign VAlign { get; internal set; }
        public PDFOverlayReportBindingFontProperties Font { get { return _Font; } internal set { _Font = value; } }

        private string _FieldGuid = "";
        private string _CompareValue = "";
        private string _OutputValue = "";
        private string _HyperlinkURL = "";
        /// <summary>
        /// Font starts as a default instance, so a font element is written even when none was read.
        /// If Font is set to null, WriteXMLChildren skips the font element instead of failing.
        /// </summary>
        private PDFOverlayReportBindingFontProperties _Font = new PDFOverlayReportBindingFontProperties();

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Base attributes are written first. If the base fails, none of this class's
            // attributes are written, and false is passed up to the caller.
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
                return false;

            xXMLWriter.WriteAttributeString("X", X.ToString());
            xXMLWriter.WriteAttributeString("Y", Y.ToString());
            xXMLWriter.WriteAttributeString("HEIGHT", Height.ToString());
            xXMLWriter.WriteAttributeString("WIDTH", Width.ToString());
            xXMLWriter.WriteAttributeString("FIELD_GUID", FieldGuid);
            xXMLWriter.WriteAttributeString("COMPARE_VALUE", CompareValue);
            xXMLWriter.WriteAttributeString("OUTPUT_VALUE", OutputValue);
            xXMLWriter.WriteAttributeString("HYPERLINK_URL", HyperlinkURL);
            // Any alignment other than Right or Center is written as LEFT, and any vertical
            // alignment other than Bottom or Middle as TOP.
            xXMLWriter.WriteAttributeString("ALIGN", (Align == PDFOverlayAlign.Right ? "RIGHT" : (Align == PDFOverlayAlign.Center ? "CENTER" : "LEFT")));
            xXMLWriter.WriteAttributeString("VALIGN", (VAlign == PDFOverlayVAlign.Bottom ? "BOTTOM" : (VAlign == PDFOverlayVAlign.Middle ? "MIDDLE" : "TOP")));

            return true;
        }

        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Base children come first. The font element is added only when the base succeeded, so
            // a failure anywhere leaves bResult false.
            bool bResult = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            if (bResult && Font != null)
                bResult = Font.BuildXML(ref xXMLWriter, bMergeableVersion);

            return bResult;
        }

        /// <summary>
        /// Attribute names must match exactly. A non-numeric X, Y, HEIGHT or WIDTH throws.
        /// </summary>
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // The base claims its own attribute names first, and only names it rejects are checked
            // here. An unmatched name returns false so the caller knows the attribute was not
            // used.
            if (!base.AddAttribute(ref strName, strValue))
            {
                //Look for attributes specific to this node.
                if (strName == "X")
                    X = Convert.ToDouble(strValue);
                else if (strName == "Y")
                    Y = Convert.ToDouble(strValue);
                else if (strName == "HEIGHT")
                    Height = Convert.ToDouble(strValue);
                else if (strName == "WIDTH")
                    Width = Convert.ToDouble(strValue);
                else if (strName == "FIELD_GUID")
                    FieldGuid = strValue;
                else if (strName == "COMPARE_VALUE")
                    CompareValue = strValue;
                else if (strName == "OUTPUT_VALUE")
                    OutputValue = strValue;
                else if (strName == "HYPERLINK_URL")
                    HyperlinkURL = strValue;
                else if (strName == "ALIGN")
                {
                    // Values are compared case-insensitively by upper-casing them. Unknown values
                    // fall back to Left or Top.
                    strValue = strValue.ToUpper();
                    Align = (strValue == "RIGHT" ? PDFOverlayAlign.Right : (strValue == "CENTER" ? PDFOverlayAlign.Center : PDFOverlayAlign.Left));
                }
                else if (strName == "VALIGN")
                {
                    // This follows the same upper-case matching as ALIGN. For example, "middle"
                    // becomes "MIDDLE" and gives Middle, while "center" matches nothing here and
                    // gives Top.
                    strValue = strValue.ToUpper();
                    VAlign = (strValue == "BOTTOM" ? PDFOverlayVAlign.Bottom : (strValue == "MIDDLE" ? PDFOverlayVAlign.Middle : PDFOverlayVAlign.Top));
                }
                else
                    return false;
            }


            // Reaching this line means either the base or one of the branches above consumed the
            // attribute.
            return true;

        }

        internal override FormObject CreateChild(string strObjectType)
        {
            // The font element name is matched ignoring case. Any other name is handed to the
            // base, which decides whether it can build a child.
            if (String.Compare(strObjectType, "PDF_OVERLAY_REPORT_BINDING_FONT_PROPERTIES", StringComparison.OrdinalIgnoreCase) == 0)
                return new PDFOverlayReportBindingFontProperties();

            return base.CreateChild(strObjectType);
        }

        /// <summary>
        /// A font child replaces the current font, matched on its exact type.
        /// </summary>
        internal override bool AddObject(FormObject xObj)
        {
            // The base may accept the object first. Otherwise only an object whose exact type is
            // the font class is kept, so any other type returns false.
            if (!base.AddObject(xObj))
            {
                Type type = xObj.GetType();
                if (type == typeof(PDFOverlayReportBindingFontProperties))
                    Font = (PDFOverlayReportBindingFontProperties)xObj;
                else
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Maps an element name to a binding subtype, ignoring case. Any unknown name gives null.
        /// </summary>
        public static PDFOverlayReportBinding CreateSubtype(string strObjectType)
        {
            // Each name is compared ordinally ignoring case. For example,
            // "pdf_overlay_report_grid_binding" gives a PDFOverlayReportGridBinding.
            if (String.Compare(strObjectType, "PDF_OVERLAY_REPORT_TEXT_BINDING", StringComparison.OrdinalIgnoreCase) == 0)
                return new PDFOverlayReportTextBinding();

            if (String.Compare(strObjectType, "PDF_OVERLAY_REPORT_FREEFORM_BINDING", StringComparison.OrdinalIgnoreCase) == 0)
                return new PDFOverlayReportFreeformBinding();

            if (String.Compare(strObjectType, "PDF_OVERLAY_REPORT_IMAGE_ANNOTATION_BINDING", StringComparison.OrdinalIgnoreCase) == 0)
                return new PDFOverlayReportImageAnnotationBinding();

            if (String.Compare(strObjectType, "PDF_OVERLAY_REPORT_GRID_BINDING", StringComparison.OrdinalIgnoreCase) == 0)
                return new PDFOverlayReportGridBinding();

            // Callers must check for null before using the result.
            return null;
        }


    }
}
