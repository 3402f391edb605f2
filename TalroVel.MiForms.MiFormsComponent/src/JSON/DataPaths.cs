/*
 * Defines the JSON data-contract classes for data paths and their data and image maps.
 * Form.HandleDataPaths picks the subclass by the desktop path's runtime type and sets Type to
 * match. Form.CreateDatapath switches on Type and casts to the subclass, so Type and the object's
 * class must agree. DataMaps and ImageMaps are always written as lists and read back without null
 * checks.
 */
using System;
using System.Collections.Generic;

namespace TalroVel.MiForms.JSON
{
    /// <summary>
    /// A data path of the form. Type names the subclass, so that Form.CreateDatapath builds the
    /// matching form-model data path.
    /// </summary>
    public class DataPath
    {
        public string Name { get; set; }
        /// <summary>
        /// CreateDatapath chooses the desktop subclass from this value and casts the object to the
        /// JSON subclass it expects.
        /// </summary>
        public DataPathType Type { get; set; }
        public DataPathScope Scope { get; set; }
        public bool AutoCommit { get; set; }
        public bool Complete { get; set; }
        /// <summary>
        /// Written from the desktop base DatabaseName after any subclass field. On create it goes
        /// into the DATABASENAME attribute, with null stored as an empty string.
        /// </summary>
        public string DataBaseName { get; set; }
        public string AdvancedPathName { get; set; }
        public string AdvancedFileName { get; set; }
        public string ImpersonationDomain { get; set; }
        public string ImpersonationUser { get; set; }
        public string ImpersonationPassword { get; set; }
        /// <summary>
        /// Must be non-null, because CreateDatapath iterates it directly.
        /// </summary>
        public List<DataMap> DataMaps { get; set; }
        public List<ImageMap> ImageMaps { get; set; }
    }

    public class CDISC_ODMDataPath : DataPath
    {
        public string AttachmentID { get; set; }
    }

    public class CSVDataPath : DataPath
    {
        public bool IncludeHeaders { get; set; }
        public bool IncludeAllFields { get; set; }
    }

    public class ImageDataPath : DataPath
    {
    }

    public class InkMLDataPath : DataPath
    {
    }

    public class MSJetDataPath : DataPath
    {
        public string Table { get; set; }
        public string Where { get; set; }
    }

    public class ODBCDataPath : DataPath
    {
        public string Table { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Where { get; set; }
        public string OrderBy { get; set; }
    }

    public class PDFDataPath : DataPath
    {
        public PDFType PDFType { get; set; }
        public RenderSettings RenderSettings { get; set; }
        /// <summary>
        /// LoadForm never leaves this null, and CreateDatapath turns it into an int array with
        /// ToArray.
        /// </summary>
        public List<int> PageList { get; set; }
        public string PDFAttachmentID { get; set; }
        public bool AppendSubformData { get; set; }
    }

    public class SendToServerDataPath : DataPath
    {
    }

    public class SessionExportDataPath : DataPath
    {
        /// <summary>
        /// On create this is written as a yes/no attribute before the desktop subclass is built.
        /// </summary>
        public bool IncludeBackgroundImages { get; set; }
    }

    public class SQLDataPath : DataPath
    {
        public string DataConnection { get; set; }
        public string UpdateField { get; set; }
    }

    public class WorkplaceFormsDataPath : DataPath
    {
        /// <summary>
        /// On create this goes into the ATTACHMENT_ID attribute, with null stored as an empty
        /// string.
        /// </summary>
        public string AttachmentID { get; set; }
    }

    public class XMLDataPath : DataPath
    {
        public string FileName { get; set; }
        public bool IncludeAllFields { get; set; }
        public bool IncludeSubformData { get; set; }
    }

    public class XPathDataPath : DataPath
    {
    }

    public class DataMap
    {
        /// <summary>
        /// An int here and a uint on the desktop map.
        /// </summary>
        public int SeqNumber { get; set; }
        /// <summary>
        /// A picklist's Chain lists these names from its first data path, in map order.
        /// </summary>
        public string MiField { get; set; }
        public string CustField { get; set; }
        public DataMapFieldType FieldType { get; set; }
        public int FieldSize { get; set; }
        public string DesignerValue { get; set; }
        public string GroupID { get; set; }
        public bool Unique { get; set; }
    }

    public class ImageMap
    {
        public int SeqNumber { get; set; }
        public string MiField { get; set; }
        public string CustField { get; set; }
        public ImageMapType Type { get; set; }
        public int PageNumber { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public ImageMapFormat Format { get; set; }
        public ImageMapViewMode ViewMode { get; set; }
        public bool Background { get; set; }
        public double Resolution { get; set; }
        public int ColorDepth { get; set; }
        public ImageMapOutputType OutputType { get; set; }
        public string ImagePath { get; set; }
    }
}
