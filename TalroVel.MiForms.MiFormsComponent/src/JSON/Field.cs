/*
 * Declares the shapes that describe a form: pages and their fields, the region, web-resource, map
 * and grid field kinds, validation rules, data bindings, session and device state, preference
 * groups, subform links and server script settings. Every member is a public auto-property with no
 * logic, constructor or checks, so each list and nested object starts as null and each number or
 * flag as zero or false until a caller sets it. Region, WebResource, MapField and Grid extend
 * Field and add their own settings to what Field carries. The types nest: Page holds Fields,
 * SessionPrefs holds CryptPrefs and AuthPrefs, and Grid holds GridProperties, whose column list
 * holds GridColumnProperty and GridWidth.
 */
using System;
using System.Collections.Generic;

namespace TalroVel.MiForms.JSON
{
    /// <summary>
    /// Adds display and locking flags to a Field, so a Region can sit in any Field list such as
    /// Page.Fields.
    /// </summary>
    public class Region : Field
    {
        public string HideColor { get; set; }
        public bool ControlsAreLocked { get; set; }
        public bool Visible { get; set; }
        /// <summary>
        /// Held as one string rather than a collection, so any structure inside it is not checked
        /// or split here.
        /// </summary>
        public string ListFormControls { get; set; }
    }

    public class WebResource : Field
    {
        public string Url { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// WebLayout is shared with MapField and Grid, so a change to that type affects all three
        /// field kinds.
        /// </summary>
        public WebLayout WebLayout { get; set; }
    }

    public class MapField : Field
    {
        /// <summary>
        /// Null until assigned, so code that reads it must check before iterating.
        /// </summary>
        public List<String> ServerMaps { get; set; }
        public String Options { get; set; }
        public WebLayout WebLayout { get; set; }
        public int Height { get; set; }
    }

    public class ValidationRule
    {
        public string ID { get; set; }
        public bool Critical { get; set; }
        public string DescriptionShort { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Refers to fields by string rather than holding Field objects, so nothing here keeps a
        /// rule in step with the fields on a page.
        /// </summary>
        public List<string> Fields { get; set; }
    }

    public class Page
    {
        /// <summary>
        /// Nothing in this class enforces a unique number or any range.
        /// </summary>
        public Int32 Number { get; set; }
        public string Name { get; set; }
        public bool Hidden { get; set; }
        public bool Locked { get; set; }
        /// <summary>
        /// SizeF is a value type, so an unset Size is 0 by 0 rather than null.
        /// </summary>
        public System.Drawing.SizeF Size { get; set; }
        /// <summary>
        /// Typed as the base Field, so the list can hold Region, WebResource, MapField and Grid
        /// instances side by side.
        /// </summary>
        public List<Field> Fields { get; set; }
        public string ViewBox { get; set; }
        public Geometry Geometry { get; set; }
        public List<String> WebGroups { get; set; }
    }

    public class Section
    {
        public string Name { get; set; }
        public bool Hidden { get; set; }
    }

    public class DataResource
    {
        public string Name { get; set; }
        public List<DataResourceEntity> Entities { get; set; }
    }

    public class DataResourceEntity
    {
        public string Name { get; set; }
        public List<DataResourceBinding> Bindings { get; set; }
    }

    public class DataResourceBinding
    {
        public int Id { get; set; }
        /// <summary>
        /// An unset Type holds the enum's zero value.
        /// </summary>
        public DataResourceBindingType Type { get; set; }
    }

    public class EmailExportAttachment
    {
        public string DataPathName { get; set; }
    }

    public class CryptPrefs
    {
        public bool Encryption { get; set; }
    }

    public class AuthPrefs
    {
        public bool AuthenticateOnStart { get; set; }
        public bool AuthenticateOnFinish { get; set; }
        public bool AuthenticateOnTransmit { get; set; }
    }

    public class SessionPrefs
    {
        public bool AllowSharedSession { get; set; }
        public int PicklistExpired { get; set; }
        public bool AutoExport { get; set; }
        public bool AutoShare { get; set; }
        public bool AllowErase { get; set; }
        /// <summary>
        /// The nested CryptPrefs and AuthPrefs start as null, so reading Encryption or an
        /// authenticate flag needs a null check on the parent first.
        /// </summary>
        public CryptPrefs CryptPrefs { get; set; }
        public AuthPrefs AuthPrefs { get; set; }
        public bool AllowValidationNavigationToHiddenPages { get; set; }
    }

    public class LayoutPrefs
    {
        public int MaxColumns { get; set; }
        public DeviceInformation DeviceInfo { get; set; }
    }

    public class Cost
    {
        public int OpenLevel { get; set; }
        public int ProcessLevel { get; set; }
        public int ProcessCost { get; set; }
    }

    public class SessionData
    {
        /// <summary>
        /// Times are kept as plain strings, so no format is enforced and comparing them needs
        /// parsing by the caller.
        /// </summary>
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string TransmitTime { get; set; }
        public string SessionID { get; set; }
        public string ServerSessionID { get; set; }
        public string ParentSessionID { get; set; }
        /// <summary>
        /// Starts at zero and is not bounded here.
        /// </summary>
        public Int32 NumRetries { get; set; }
        public bool Sync { get; set; }
        public Credentials Credentials { get; set; }
        public DeviceState DeviceState { get; set; }
    }

    public class DeviceState
    {
        public string PadDeviceID { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string MiFormsVersion { get; set; }
        /// <summary>
        /// Memory sizes use Int64 and battery level uses Int32, and no range is enforced on either.
        /// </summary>
        public Int64 TotalMemory { get; set; }
        public Int64 FreeMemory { get; set; }
        public Int32 BatteryLevel { get; set; }
    }

    public class SubformTemplate
    {
        public string FormID { get; set; }
        public string FormName { get; set; }
        public string AttachmentID { get; set; }
    }

    /// <summary>
    /// Repeats the three members of SubformTemplate and adds SubformIdentity; the two share no base
    /// type, so a member added to one is not added to the other.
    /// </summary>
    public class SubformSession
    {
        public string FormID { get; set; }
        public string FormName { get; set; }
        public string AttachmentID { get; set; }
        public string SubformIdentity { get; set; }
    }

    public class ScriptServer
    {
        public string Language { get; set; }
        public bool Compiled { get; set; }
        public List<ScriptReference> References { get; set; }
        public ScriptLog ScriptLog { get; set; }
        public string Script { get; set; }
        public string CompilerOptions { get; set; }
        public string PrivateBinPath { get; set; }
    }

    public class ScriptReference
    {
        public string AssemblyName { get; set; }
        public string DLLName { get; set; }
        public string DLL { get; set; }
        public string Version { get; set; }
        public bool GAC { get; set; }
    }

    public class ScriptLog
    {
        public bool Persistent { get; set; }
        public string Contents { get; set; }
    }

    public class Grid : Field
    {
        public GridProperties Properties { get; set; }
        public GridData Data { get; set; }
        /// <summary>
        /// Nothing here ties this index to the rows held in Data, so this class does not keep it in
        /// range.
        /// </summary>
        public int SelectedRowIndex { get; set; }
        public WebLayout WebLayout { get; set; }
        public string DescriptiveColumn{ get; set; }
    }

    public class GridProperties
    {
        public bool AllowAdd { get; set; }
        public bool AllowDelete { get; set; }
        public string BackgroundColor { get; set; }
        public bool Editable { get; set; }
        public string SelectedRowBackgroundColor { get; set; }
        public bool Sortable { get; set; }
        public string RowBackgroundColor { get; set; }
        public bool RowFontBold { get; set; }
        public string RowFontFace { get; set; }
        public bool RowFontItalic { get; set; }
        public Double RowFontSize { get; set; }
        public string RowTextColor { get; set; }
        /// <summary>
        /// Null until assigned, and its entries are not matched to the grid's data columns by this
        /// class.
        /// </summary>
        public List<GridColumnProperty> ColumnProperties { get; set;}
        public GridViewType ViewType{ get; set; }
        public int InlineHeight { get; set; }
        public int PageSize { get; set; }
        /// <summary>
        /// The AltRow settings below mirror the Row settings above one for one.
        /// </summary>
        public bool UseAltRows { get; set; }
        public string AltRowBackgroundColor { get; set; }
        public bool AltRowFontBold { get; set; }
        public string AltRowFontFace { get; set; }
        public bool AltRowFontItalic { get; set; }
        public Double AltRowFontSize { get; set; }
        public string AltRowTextColor { get; set; }
    }

    public class GridColumnProperty
    {
        public string Name { get; set; }
        public bool Visible { get; set; }
        public GridWidth Width { get; set; }
        public List<string> PicklistItems { get; set; }
        public string HeaderTextColor { get; set; }
        public string HeaderFontFace { get; set; }
        public Double HeaderFontSize { get; set; }
        public bool HeaderFontBold { get; set; }
        public bool HeaderFontItalic { get; set; }
        public string BackgroundColor { get; set; }
        public bool Editable { get; set; }
        /// <summary>
        /// Type is free text, kept beside the DataType enum on the same column, and nothing here
        /// keeps the two consistent.
        /// </summary>
        public string Type { get; set; }
        public bool Wrap { get; set; }
        public string ImageWidth { get; set; }
        public string ImageHeight { get; set; }
        public DataType DataType { get; set; }
        public bool UseImageLibrary { get; set; }
    }

    public class GridWidth
    {
        /// <summary>
        /// Automatic, Width and Type are independent properties, and nothing in this class checks
        /// them against each other.
        /// </summary>
        public bool Automatic { get; set; }
        public Double Width { get; set; }
        public string Type { get; set; }
    }

}
