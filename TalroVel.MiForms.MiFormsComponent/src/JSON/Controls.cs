/*
 * Defines the JSON data-contract classes for form controls. Field holds the properties that every
 * control shares, and each subclass adds the settings of one control kind along with its web
 * layout. Form.LoadForm fills these objects from desktop controls, and UpdateForm applies them
 * back by control name. Text boxes and checkboxes are Fields of their own, nested in their parent
 * field's Boxes list. Serialization keeps each object's subclass only because Form.GetTypes lists
 * it as a known type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TalroVel.MiForms.JSON
{
    /// <summary>
    /// Base of every control in a JSON page. Location and Size are scaled by Utils.scaleFactor,
    /// LocationHtml and SizeHtml keep the form's own units.
    /// </summary>
    public class Field
    {
        /// <summary>
        /// Name is the lookup key on the way back. UpdateForm finds each control, and each text or
        /// checkbox box, with GetFormControlByName, and CreateFormPage gives each new control this
        /// name, so names must be unique across the whole form.
        /// </summary>
        public string Name { get; set; }
        public string Guid { get; set; }
        public string SourceField { get; set; }
        public bool Required { get; set; }
        /// <summary>
        /// LoadForm copies the owning page's Number here.
        /// </summary>
        public int PageNumber { get; set; }
        public string Caption { get; set; }
        public DataType DataType { get; set; }
        public bool ShouldExportData { get; set; }
        public string Description { get; set; }
        public bool Locked { get; set; }
        /// <summary>
        /// If DataCollection ends with an entry equal to Value, UpdateData copies the whole
        /// history. Otherwise it records Value as one new entry.
        /// </summary>
        public string Value { get; set; }
        public PointF Location { get; set; }
        public SizeF Size { get; set; }
        public PointF LocationHtml { get; set; }
        public SizeF SizeHtml { get; set; }
        /// <summary>
        /// When this is null on import, UpdateStandardAttributes falls back to a one-cell geometry
        /// built from the control's own Position and Size.
        /// </summary>
        public Geometry Geometry { get; set; }
        public bool Highlight { get; set; }
        public string HighlightColor { get; set; }
        public string HighlightBorderColor { get; set; }
        /// <summary>
        /// Holds -1 for controls outside the tab sequence and otherwise the page-offset order from
        /// LoadForm. UpdateStandardAttributes applies only values above 0.
        /// </summary>
        public int TabOrder { get; set; }
        public bool KeepAuditTrail { get; set; }
        public bool NoTrim { get; set; }
        /// <summary>
        /// Kept in desktop order; the last entry counts as the current value.
        /// </summary>
        public List<Data> DataCollection { get; set; }
        /// <summary>
        /// For field ink, point coordinates here are relative to the control's position.
        /// </summary>
        public List<InkData> InkData { get; set; }
        public string WebGroup { get; set; }
        public int? DataResourceBindingId { get; set; }
        public string DataResourceBindingField { get; set; }
    }

    /// <summary>
    /// A text field whose boxes are nested as full Fields, each with its own data and ink.
    /// </summary>
    public class CTextField : Field
    {
        /// <summary>
        /// UpdateForm numbers the boxes 1, 2, 3 in the order of this list.
        /// </summary>
        public List<CTextBox> Boxes { get; set; }
        public string Template { get; set; }
        public string DateTimeFormat { get; set; }
        public int DecimalPlaces { get; set; }
        public double CoercionThreshold { get; set; }
        public bool AppendCurrencySymbol { get; set; }
        public string CurrencySymbol { get; set; }
        public string DecimalSymbol { get; set; }
        public string DigitSeparator { get; set; }
        /// <summary>
        /// The int value of the desktop CalenderType enum, which UpdateForm casts back.
        /// </summary>
        public int CalendarType { get; set; }
        /// <summary>
        /// The int value of the desktop CTextFieldFormat, which UpdateForm casts back.
        /// </summary>
        public int FormatType { get; set; }
        public ConstrainedTextFieldWebLayout WebLayout { get; set; }
    }

    /// <summary>
    /// Type is the CTextBoxType name; InputType is the HTML input type ("text" or "number").
    /// </summary>
    public class CTextBox : Field
    {
        public string Type { get; set; }
        public string Charset { get; set; }
        public string InputType { get; set; }
    }

    public class CheckboxGroup : Field
    {
        /// <summary>
        /// Copied from the desktop MutuallyExclusive flag.
        /// </summary>
        public bool Mutex { get; set; }
        public int ColumnCount { get; set; }
        /// <summary>
        /// The int value of FillDirectionValue.
        /// </summary>
        public int FillDirection { get; set; }
        public List<Checkbox> Boxes { get; set; }
        public CheckboxWebLayout WebLayout { get; set; }
    }

    /// <summary>
    /// Location2 is the bottom-right corner in scaled units.
    /// </summary>
    public class Checkbox : Field
    {
        public string DesignValue { get; set; }
        public PointF Location2 { get; set; }
    }

    /// <summary>
    /// Each item is its index followed by the tuple values. Chain holds the MiField names of the
    /// first data path.
    /// </summary>
    public class Picklist : Field
    {
        public List<List<string>> Items { get; set; }
        /// <summary>
        /// On update, a non-null Chain becomes one CSV data path, but only when DataPaths is null
        /// or empty.
        /// </summary>
        public List<string> Chain { get; set; }
        public string FontFace { get; set; }
        public double FontSize { get; set; }
        /// <summary>
        /// Enum text only. UpdateForm builds the font from the four flags below.
        /// </summary>
        public string FontStyle { get; set; }
        public bool FontBold { get; set; }
        public bool FontItalic { get; set; }
        public bool FontUnderline { get; set; }
        public bool FontStrike { get; set; }
        public string BackColor { get; set; }
        public string ForeColor { get; set; }
        /// <summary>
        /// Stored as an int; UpdateForm casts it back to uint.
        /// </summary>
        public int TTL { get; set; }
        public bool KeepAlive { get; set; }
        public List<DataPath> DataPaths { get; set; }
        public bool EnableFreeText { get; set; }
        public bool EnableFilter { get; set; }
        public PicklistFilterStrategy FilterStrategy { get; set; }
        public WebLayout WebLayout { get; set; }
    }

    public class Hotspot : Field
    {
        public WebLayout WebLayout { get; set; }
    }

    public class PageHotspot : Hotspot
    {
        /// <summary>
        /// The desktop hotspot's target PageNumber.
        /// </summary>
        public int Page { get; set; }
    }

    public class SectionHotspot : Hotspot
    {
        /// <summary>
        /// Holds the desktop hotspot's DesignValue.
        /// </summary>
        public string Section { get; set; }
    }

    public class ScriptHotspot : Hotspot
    {
    }

    /// <summary>
    /// PenColor is a hex colour that carries the pen transparency as its alpha.
    /// </summary>
    public class PenPropertiesHotspot : Hotspot
    {
        public string PenColor { get; set; }
        public double PenWidth { get; set; }
    }

    public class FinishHotspot : Hotspot
    {
    }

    public class SaveHotspot : Hotspot
    {
    }

    public class FormIDHotspot : Hotspot
    {
    }

    public class FormIDPageHotspot : Hotspot
    {
    }

    public class WebValidationHotspot : Hotspot
    {
    }

    public class InkEdit : Field
    {
        public bool SingleLine { get; set; }
        public bool InkEnabled { get; set; }
        public string Lexicon { get; set; }
        public string FontFace { get; set; }
        public double FontSize { get; set; }
        /// <summary>
        /// Enum text of the style. UpdateForm builds the font from the four flags instead.
        /// </summary>
        public string FontStyle { get; set; }
        public bool FontBold { get; set; }
        public bool FontItalic { get; set; }
        public bool FontUnderline { get; set; }
        public bool FontStrike { get; set; }
        public string BackColor { get; set; }
        public string ForeColor { get; set; }
        public ExpandableTextFieldWebLayout WebLayout { get; set; }
    }

    public class Freeform : Field
    {
        public bool AutoRecognize { get; set; }
        public string CustomLexiconName { get; set; }
        public Lexicon Lexicon { get; set; }
        public string FontFace { get; set; }
        public double FontSize { get; set; }
        /// <summary>
        /// LoadForm always writes black here, and UpdateForm does not read it back for freeforms.
        /// </summary>
        public string FontColor { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikeout { get; set; }
        /// <summary>
        /// The int value of FreeformType.
        /// </summary>
        public int Type { get; set; }
        public FreeformFieldWebLayout WebLayout { get; set; }
    }

    /// <summary>
    /// HorizontalAlignment is the System.Windows.Forms.HorizontalAlignment name.
    /// </summary>
    public class DynamicLabel : Field
    {
        public string FontFace { get; set; }
        public double FontSize { get; set; }
        public string FontColor { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public bool Strikeout { get; set; }
        /// <summary>
        /// UpdateForm parses this with Enum.Parse, which throws on a name the enum does not define.
        /// </summary>
        public string HorizontalAlignment { get; set; }
        public bool IsStaticText { get; set; }
        /// <summary>
        /// Mirrors IsStaticText. UpdateForm reads only IsStaticText.
        /// </summary>
        public bool HideCaption { get; set; }
        public WebLayout WebLayout { get; set; }
    }

    public class Hidden : Field
    {
    }

    public class ImageAnnotation : Field
    {
        public bool ShowButtons { get; set; }
        public bool AllowsMultiple { get; set; }
        public bool SaveToPhotoAlbum { get; set; }
        public int MaxWidth { get; set; }
        public int MaxHeight { get; set; }
        public double ButtonHeight { get; set; }
        public string AttachmentID { get; set; }
        /// <summary>
        /// Only images with an attachment ID or inline content are exported.
        /// </summary>
        public List<ImageData> ImageData { get; set; }
        /// <summary>
        /// On update these are appended to the control's tags, not put in their place.
        /// </summary>
        public List<ImageTag> FilterTags { get; set; }
        public ExpandableTextFieldWebLayout WebLayout { get; set; }
    }

    public class FileAttachment : Field
    {
        public bool AllowsMultiple { get; set; }
        public string AllowedExtensions { get; set; }
        /// <summary>
        /// Entries without an attachment ID are left out.
        /// </summary>
        public List<FileData> FileData { get; set; }
        public WebLayout WebLayout { get; set; }
    }

    public class AudioAnnotation : Field
    {
        public bool ShowButtons { get; set; }
        /// <summary>
        /// Built by matching data values against form attachments; UpdateForm does not read it
        /// back.
        /// </summary>
        public List<AudioData> AudioData { get; set; }
        public ExpandableTextFieldWebLayout WebLayout { get; set; }
    }

    public class GPS : Field
    {
        public string Format { get; set; }
        public WebLayout WebLayout { get; set; }
    }

    public class Barcode : Field
    {
        public string FontFace { get; set; }
        public double FontSize { get; set; }
        /// <summary>
        /// UpdateForm rebuilds the barcode font from face and size only, so this style text is not
        /// used on the way back.
        /// </summary>
        public string FontStyle { get; set; }
        public bool MultipleInput { get; set; }
        public string DataSeparator { get; set; }
        public string ForeColor { get; set; }
        public string BackColor { get; set; }
        public ExpandableTextFieldWebLayout WebLayout { get; set; }
    }
}
