/*
 * Defines the data shapes exchanged as JSON: report records, the result of building a form from a
 * PDF, and device details. PDFParsingResult gathers the form, any parsing problems, a name and
 * device information, and its Serialize method writes that whole graph through
 * DataContractJsonSerializer using the known-type list from GetTypes. Reports carry a name, an
 * identifier and generated content. PDF overlay reports add the PDF data, page list and font
 * settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace TalroVel.MiForms.JSON
{
    public class Report
    {
        public string Name { get; set; }

        /// <summary>
        /// Each new Report gets a fresh GUID string as its identifier. The setter lets a
        /// deserialized or copied report keep an existing identifier instead.
        /// </summary>
        private string _Guid = System.Guid.NewGuid().ToString();

        public string Guid { 
            get { return _Guid; }
            set { _Guid = value; }
        }

        public string GeneratedReportContent { get; set; }
    }

    public class PDFOverlayReport : Report
    {
        public string PDFContents { get; set; }

        public List<PDFOverlayReportPage> Pages { get; set; }

        public PDFOverlayReportFontProperties Font { get; set; }
    }

    /// <summary>
    /// Holds only a message text. It does not derive from System.Exception, so it cannot be thrown
    /// and is carried in a result's Exceptions list as plain data.
    /// </summary>
    public class PDFParsingException
    {
        public PDFParsingException(string msg)
        {
            Message = msg;
        }

        public string Message { get; set; }

        /// <summary>
        /// Creates an instance whose Message stays null.
        /// </summary>
        public PDFParsingException()
        { }
    }

    /// <summary>
    /// Class to represent the creation of a form from a PDF
    /// </summary>
    public class PDFParsingResult
    {

        public Form Form { get; set; }

        public List<PDFParsingException> Exceptions { get; set; }

        /// <summary>
        /// Name of the ESA
        /// </summary>
        public string Name { get; set; }

        public DeviceInformation DeviceInfo { get; set; }

        /// <summary>
        /// Builds a serializer for PDFParsingResult with the extra known types and writes this
        /// object into an in-memory buffer. It then decodes the buffer's bytes as UTF-8 and returns
        /// the resulting JSON string.
        /// </summary>
        public string Serialize()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                System.Runtime.Serialization.Json.DataContractJsonSerializer ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(PDFParsingResult), GetTypes());
                ser.WriteObject(stream, this);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Known types for the JSON serializer. An object whose runtime type differs from the
        /// declared type of its member must have that type listed here; otherwise WriteObject
        /// throws a SerializationException when it reaches the object.
        /// </summary>
        public static List<Type> GetTypes()
        {
            return new List<Type>(new Type[] {
				typeof(CTextField),
				typeof(CTextBox),
                typeof(CheckboxGroup),
                typeof(Checkbox),
                typeof(Picklist),
                typeof(Hotspot),
                typeof(PageHotspot),
                typeof(SectionHotspot),
                typeof(ScriptHotspot),
                typeof(PenPropertiesHotspot),
                typeof(FormIDHotspot),
                typeof(FormIDPageHotspot),
                typeof(WebValidationHotspot),
				typeof(InkEdit),
				typeof(DynamicLabel),
                typeof(Freeform),
                typeof(Hidden),
				typeof(ImageAnnotation),
                typeof(FileAttachment),
				typeof(AudioAnnotation),
				typeof(GPS),
				typeof(Barcode),
				typeof(Grid),
				typeof(Region),
				typeof(WebResource),
				typeof(SaveHotspot),
				typeof(FinishHotspot),
                typeof(DataPath),
                typeof(DataMap),
				typeof(ImageMap),
                typeof(CDISC_ODMDataPath),
                typeof(CSVDataPath),
                typeof(ImageDataPath),
                typeof(InkMLDataPath),
                typeof(MSJetDataPath),
                typeof(ODBCDataPath),
                typeof(PDFDataPath),
                typeof(SendToServerDataPath),
                typeof(SessionExportDataPath),
                typeof(SQLDataPath),
                typeof(WorkplaceFormsDataPath),
                typeof(XMLDataPath),
                typeof(XPathDataPath),
                typeof(SessionData),
                typeof(Credentials),
                typeof(DeviceState),
				typeof(Data),
				typeof(InkData),
                typeof(SubformTemplate),
                typeof(SubformSession),
				typeof(PDFParsingException)});
        }
    }

    public class DeviceInformation
    {
        public DeviceType Type { get; set; }

        public DeviceOrientation Orientation { get; set; }

        public DeviceInformation() { }

        public DeviceInformation(DeviceType type, DeviceOrientation orientation)
        {
            this.Type = type;
            this.Orientation = orientation;
        }
    }
}
