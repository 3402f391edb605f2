/*
 * Plain data classes describing a PDF overlay report: pages with a background image and a list of
 * bindings that place field values in rectangles on the page. Each binding names a field by GUID,
 * carries compare and output values, a hyperlink, alignment and optional font settings, and
 * subclasses add extra values for text, freeform, image annotation and grid bindings.
 */
using System.Collections.Generic;


namespace TalroVel.MiForms.JSON
{
    #region PDFOverlayReport
    /// <summary>
    /// One report page; Bindings stays null unless it is set.
    /// </summary>
    public class PDFOverlayReportPage
    {
        public int PageNumber { get; set; }
        public string Image { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        public int Dpi { get; set; }
        public string ImageAttachment { get; set; }
        public List<PDFOverlayReportBinding> Bindings { get; set; }

        public PDFOverlayReportPage()
        {
        }
    }
    /// <summary>
    /// Base binding: a rectangle given by X, Y, Width and Height, plus the GUID of the field it
    /// draws.
    /// </summary>
    public class PDFOverlayReportBinding
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public string FieldGuid { get; set; }
        public string CompareValue { get; set; }
        public string OutputValue { get; set; }
        public string HyperlinkURL { get; set; }

        public PDFOverlayAlign Align { get; set; }
        public PDFOverlayVAlign VAlign { get; set; }
        public PDFOverlayReportBindingFontProperties Font { get; set; }

        public PDFOverlayReportBinding()
        {
        }
    }
    public class PDFOverlayReportTextBinding : PDFOverlayReportBinding
    {
        public PDFOverlayReportTextBinding()
            : base()
        {
        }
    }
    public class PDFOverlayReportFreeformBinding : PDFOverlayReportBinding
    {
        public PDFOverlayReportFreeformBinding()
            : base()
        {
        }
    }
    /// <summary>
    /// Adds an image number to the base binding.
    /// </summary>
    public class PDFOverlayReportImageAnnotationBinding : PDFOverlayReportBinding
    {
        public int ImageNumber { get; set; }

        public PDFOverlayReportImageAnnotationBinding()
            : base()
        {
        }
    }

    /// <summary>
    /// Adds a row and column position to the base binding.
    /// </summary>
    public class PDFOverlayReportGridBinding : PDFOverlayReportBinding
    {
        public int Row { get; set; }
        public int Column { get; set; }

        public PDFOverlayReportGridBinding()
            : base()
        {
        }
    }
    /// <summary>
    /// Font description in which every setting always has a value.
    /// </summary>
    public class PDFOverlayReportFontProperties
    {
        public string Family { get; set; }
        public string Color { get; set; }
        public double Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strike { get; set; }

        public PDFOverlayReportFontProperties()
        {
        }
    }
    /// <summary>
    /// Same settings as the report font, but Size and the style flags are nullable, so a binding
    /// can leave any of them unset.
    /// </summary>
    public class PDFOverlayReportBindingFontProperties
    {
        public string Family { get; set; }
        public string Color { get; set; }
        public double? Size { get; set; }
        public bool? Bold { get; set; }
        public bool? Italic { get; set; }
        public bool? Underline { get; set; }
        public bool? Strike { get; set; }

        public PDFOverlayReportBindingFontProperties()
        {
        }
    }
    #endregion PDFOverlayReport
}
