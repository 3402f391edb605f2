/*
 * Turns a generic parent DataPath into one of five typed output paths (PDF, send-to-server,
 * session export, XML and XPath), and defines four other FormObject types that are read from and
 * written to XML attributes. Each data path constructor first copies the parent's shared
 * attributes. Every path except send-to-server then reads its own settings from the parent's
 * _AttributeHash, turning text into enums, ints and bools. The other four data paths write the
 * same attribute names back as text in WriteXMLAttributes, and MergeFrom copies the typed settings
 * from another object of the same class. DeviceState, ExtensionData, Feedback and FeedbackPrefs
 * are filled one attribute at a time through AddAttribute, which offers each name to the base
 * class first, and BuildXML wraps their attributes in one named element unless _IncludeInXML is
 * false.
 */
using System;
using System.Runtime.InteropServices;

namespace TalroVel.MiForms
{
    /// <summary>
    /// PDF data path class, used to define output behavior of the form as a PDF document. 
    /// </summary>
    [Serializable()]
    public class PDFDataPath : DataPath
    {
        /// <summary>
        /// File name read from the parent's DATABASENAME entry. It stays empty when the entry is
        /// absent and is written back under the same DATABASENAME attribute.
        /// </summary>
        private string _strFileName = "";
        /// <summary>
        /// Created here so the constructor and MergeFrom can set individual render types on it
        /// without a null check; neither of them replaces it.
        /// </summary>
        private RenderSettings _RenderSettings = new RenderSettings();
        /// <summary>
        /// Stays null when the parent has no PAGE_LIST entry. The writer treats null and a
        /// zero-length array the same way and writes an empty PAGE_LIST.
        /// </summary>
        private int[] _PageList;
        private string _strPDFAttachmentID = "";
        /// <summary>
        /// Internal rather than private, so code elsewhere in the assembly can read or set it
        /// directly as well as through the PDFType property.
        /// </summary>
        internal PDFType _Type;
        private bool _AppendSubformData = false;

        /// <summary>
        /// The type of PDF for this data path.
        /// </summary>
        public PDFType PDFType
        {
            get { return _Type; }
            internal set { _Type = value; }
        }

        /// <summary>
        /// The file name for the resulting PDF.
        /// </summary>
        public string FileName
        {
            get { return _strFileName; }
            internal set { _strFileName = value; }
        }

        /// <summary>
        /// The render settings for the form.  See the RenderSettings object for further information
        /// </summary>
        public RenderSettings RenderSettings
        {
            get { return _RenderSettings; }
            internal set { _RenderSettings = value; }
        }

        /// <summary>
        /// The list of pages to be rendered in the resulting PDF.  An empty list signifies all pages should be rendered.
        /// </summary>
        public int[] PageList
        {
            get { return _PageList; }
            internal set { _PageList = value; }
        }

        /// <summary>
        /// The Attachment ID for this PDF to be recognized during XFA integration.
        /// </summary>
        public string PDFAttachmentID
        {
            get { return _strPDFAttachmentID; }
            internal set { _strPDFAttachmentID = value; }
        }

        /// <summary>
        /// Specifies whether subforms should be appended to the main forms
        /// </summary>
        public bool AppendSubformData
        {
            get { return _AppendSubformData; }
            internal set { _AppendSubformData = value; }
        }

        /// <summary>
        /// Builds the PDF path from a generic parent: shared attributes are copied first, then each
        /// known key in the parent's _AttributeHash is read. A missing key leaves the matching
        /// field at its default. For the enum settings, a value that matches none of the listed
        /// names also leaves the default, because the if/else chains have no final else.
        /// </summary>
        internal PDFDataPath(DataPath xParent)
        {
            string strValue = "";
            CopyAttributesFromParentDataPath(xParent);
            // Assigned after CopyAttributesFromParentDataPath, so PDF is the type this object ends
            // up with, whatever that copy set.
            m_xType = DataPathType.PDF;

            if (xParent._AttributeHash.ContainsKey("DATABASENAME") == true)
                _strFileName = (string)xParent._AttributeHash["DATABASENAME"];

            if (xParent._AttributeHash.ContainsKey("PDF_TYPE") == true)
            {
                strValue = (string)xParent._AttributeHash["PDF_TYPE"];
				// Upper-casing first makes the match case-insensitive: "bitmap", "Bitmap" and
				// "BITMAP" all select PDFType.Bitmap, while any other text leaves _Type unchanged.
				strValue = strValue.ToUpper();
                if (strValue == "BITMAP")
                    _Type = PDFType.Bitmap;
                else if (strValue == "VECTOR")
                    _Type = PDFType.Vector;
            }

            if (xParent._AttributeHash.ContainsKey("CTEXT_RENDER_TYPE") == true)
            {
                strValue = (string)xParent._AttributeHash["CTEXT_RENDER_TYPE"];
				strValue = strValue.ToUpper();
                // These four names are the same strings WriteXMLAttributes emits for
                // CTextRenderType, so a value written out is read back to the same setting.
                if (strValue == "NO_RENDER")
                    _RenderSettings.CTextRenderType = CTextRenderType.NoRender;
                else if (strValue == "FIELD_VALUES")
                    _RenderSettings.CTextRenderType = CTextRenderType.FieldValues;
                else if (strValue == "CLEAN_INK")
                    _RenderSettings.CTextRenderType = CTextRenderType.CleanInk;
                else if (strValue == "ALL_INK")
                    _RenderSettings.CTextRenderType = CTextRenderType.AllInk;
            }

            if (xParent._AttributeHash.ContainsKey("FREEFORM_RENDER_TYPE") == true)
            {
                strValue = (string)xParent._AttributeHash["FREEFORM_RENDER_TYPE"];
				strValue = strValue.ToUpper();
                // Each comparison is an exact match on the upper-cased text, so INK_IF_NO_TEXT is
                // never mistaken for INK even though the two share a prefix.
                if (strValue == "NO_RENDER")
                    _RenderSettings.FreeformRenderType = FreeformRenderType.NoRender;
                else if (strValue == "FIELD_VALUES")
                    _RenderSettings.FreeformRenderType = FreeformRenderType.FieldValues;
                else if (strValue == "INK_IF_NO_TEXT")
                    _RenderSettings.FreeformRenderType = FreeformRenderType.InkIfNoText;
                else if (strValue == "INK")
                    _RenderSettings.FreeformRenderType = FreeformRenderType.Ink;
            }

            if (xParent._AttributeHash.ContainsKey("CHECKBOX_RENDER_TYPE") == true)
            {
                strValue = (string)xParent._AttributeHash["CHECKBOX_RENDER_TYPE"];
				strValue = strValue.ToUpper();
                // Six names are accepted, one for each CheckboxRenderType member the writer
                // handles. Combined names such as SYMBOL_AND_ALL_INK must be spelled in full,
                // since matching is by whole string.
                if (strValue == "NO_RENDER")
                    _RenderSettings.CheckboxRenderType = CheckboxRenderType.NoRender;
                else if (strValue == "SYMBOL")
                    _RenderSettings.CheckboxRenderType = CheckboxRenderType.Symbol;
                else if (strValue == "CLEAN_INK")
                    _RenderSettings.CheckboxRenderType = CheckboxRenderType.CleanInk;
                else if (strValue == "ALL_INK")
                    _RenderSettings.CheckboxRenderType = CheckboxRenderType.AllInk;
                else if (strValue == "SYMBOL_AND_CLEAN_INK")
                    _RenderSettings.CheckboxRenderType = CheckboxRenderType.SymbolAndCleanInk;
                else if (strValue == "SYMBOL_AND_ALL_INK")
                    _RenderSettings.CheckboxRenderType = CheckboxRenderType.SymbolAndAllInk;
            }

            if (xParent._AttributeHash.ContainsKey("REGION_RENDER_TYPE") == true)
            {
                strValue = (string)xParent._AttributeHash["REGION_RENDER_TYPE"];
				strValue = strValue.ToUpper();
                // Region settings use the spelling DO_NOT_RENDER rather than the NO_RENDER of the
                // other render types; NO_RENDER here matches nothing and leaves the default.
                if (strValue == "DO_NOT_RENDER")
                    _RenderSettings.RegionRenderType = RegionRenderType.DoNotRender;
                else if (strValue == "RENDER")
                    _RenderSettings.RegionRenderType = RegionRenderType.Render;
            }

            if (xParent._AttributeHash.ContainsKey("PAGE_RENDER_TYPE") == true)
            {
                strValue = (string)xParent._AttributeHash["PAGE_RENDER_TYPE"];
				strValue = strValue.ToUpper();
                // Only NO_RENDER and INK are recognised for page rendering.
                if (strValue == "NO_RENDER")
                    _RenderSettings.PageRenderType = PageRenderType.NoRender;
                else if (strValue == "INK")
                    _RenderSettings.PageRenderType = PageRenderType.Ink;
            }

            if (xParent._AttributeHash.ContainsKey("PAGE_LIST") == true)
            {
                // Not upper-cased, since the list holds only page numbers and commas.
                strValue = (string)xParent._AttributeHash["PAGE_LIST"];

                // A list such as "1,3,5" splits into three pieces and yields {1, 3, 5}. The array
                // is sized from the piece count, so the loop fills every slot.
                string[] strPagenumArray = strValue.Split(',');
                _PageList = new int[strPagenumArray.Length];

                int count = 0;
                foreach (string pagenum in strPagenumArray)
                {
                    // Convert.ToInt32 accepts surrounding white space, so "1, 3" also parses. A
                    // piece that is not a whole number within Int32 range throws FormatException
                    // or OverflowException out of the constructor.
                    _PageList[count] = Convert.ToInt32(pagenum);
                    count++;
                }
            }

            if (xParent._AttributeHash.ContainsKey("ATTACHMENT_ID") == true)
            {
                strValue = (string)xParent._AttributeHash["ATTACHMENT_ID"];
                // Taken exactly as stored, with no change of case.
                _strPDFAttachmentID = strValue;
            }

            // INCLUDE_SUBFORM_DATA is the same attribute name that XMLDataPath reads into
            // IncludeSubformData; here it sets AppendSubformData.
            if (xParent._AttributeHash.ContainsKey("INCLUDE_SUBFORM_DATA") == true)
                _AppendSubformData = XMLParser.YesNoToBool((string)xParent._AttributeHash["INCLUDE_SUBFORM_DATA"]);
        }

        // Copy the source object
        internal override void MergeFrom(FormObject xObj)
        {
            // Copies another PDF path's settings into this one. When xObj is not a PDFDataPath, or
            // is null, the as-cast yields null and nothing is merged, not even the base-class
            // state.
            PDFDataPath xPDFDataPath = xObj as PDFDataPath;

            if (xPDFDataPath != null)
            {
                // Base state is merged first, then the PDF-specific fields.
                base.MergeFrom(xObj);

                _strFileName = xPDFDataPath.FileName;
                _Type = xPDFDataPath.PDFType;
                // Render types are copied one by one into this object's own settings instead of
                // taking the source's settings object, so the two paths do not end up sharing it.
                _RenderSettings.CTextRenderType = xPDFDataPath.RenderSettings.CTextRenderType;
                _RenderSettings.FreeformRenderType = xPDFDataPath.RenderSettings.FreeformRenderType;
                _RenderSettings.CheckboxRenderType = xPDFDataPath.RenderSettings.CheckboxRenderType;
                _RenderSettings.PageRenderType = xPDFDataPath.RenderSettings.PageRenderType;
                _RenderSettings.RegionRenderType = xPDFDataPath.RenderSettings.RegionRenderType;

                // When the source has no page list, this path keeps whatever page list it already
                // had. Otherwise it gets a fresh array of equal length, so later edits to either
                // array do not affect the other.
                if (xPDFDataPath.PageList != null)
                {
                    _PageList = new int[xPDFDataPath.PageList.Length];
                    Array.Copy(xPDFDataPath.PageList, _PageList, xPDFDataPath.PageList.Length);
                }

                _strPDFAttachmentID = xPDFDataPath.PDFAttachmentID;
                _AppendSubformData = xPDFDataPath.AppendSubformData;
            }
        }

        /// <summary>
        /// Writes the PDF settings as attributes after the base attributes. They are added only
        /// when the base writer returned true and bMergeableVersion is false, so in the mergeable
        /// form only what the base writes appears. The base result is returned unchanged in every
        /// case.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bRetVal = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bMergeableVersion == false)
            {
                if (bRetVal == true)
                {
                    xXMLWriter.WriteAttributeString("DATABASENAME", _strFileName);
                    string strValue = "";
                    // A _Type other than Bitmap or Vector falls through the switch and writes an
                    // empty PDF_TYPE, which the constructor leaves at its default when reading it
                    // back.
                    switch (_Type)
                    {
                        case PDFType.Bitmap:
                            strValue = "BITMAP";
                            break;
                        case PDFType.Vector:
                            strValue = "VECTOR";
                            break;
                    }
                    xXMLWriter.WriteAttributeString("PDF_TYPE", strValue);

                    // Each render enum is turned back into the exact names the constructor parses,
                    // keeping writing and reading symmetric.
                    switch (_RenderSettings.CTextRenderType)
                    {
                        case CTextRenderType.AllInk:
                            strValue = "ALL_INK";
                            break;
                        case CTextRenderType.CleanInk:
                            strValue = "CLEAN_INK";
                            break;
                        case CTextRenderType.FieldValues:
                            strValue = "FIELD_VALUES";
                            break;
                        case CTextRenderType.NoRender:
                            strValue = "NO_RENDER";
                            break;
                    }
                    xXMLWriter.WriteAttributeString("CTEXT_RENDER_TYPE", strValue);

                    switch (_RenderSettings.FreeformRenderType)
                    {
                        case FreeformRenderType.FieldValues:
                            strValue = "FIELD_VALUES";
                            break;
                        case FreeformRenderType.Ink:
                            strValue = "INK";
                            break;
                        case FreeformRenderType.InkIfNoText:
                            strValue = "INK_IF_NO_TEXT";
                            break;
                        case FreeformRenderType.NoRender:
                            strValue = "NO_RENDER";
                            break;
                    }
                    xXMLWriter.WriteAttributeString("FREEFORM_RENDER_TYPE", strValue);

                    switch (_RenderSettings.CheckboxRenderType)
                    {
                        case CheckboxRenderType.AllInk:
                            strValue = "ALL_INK";
                            break;
                        case CheckboxRenderType.CleanInk:
                            strValue = "CLEAN_INK";
                            break;
                        case CheckboxRenderType.NoRender:
                            strValue = "NO_RENDER";
                            break;
                        case CheckboxRenderType.Symbol:
                            strValue = "SYMBOL";
                            break;
                        case CheckboxRenderType.SymbolAndAllInk:
                            strValue = "SYMBOL_AND_ALL_INK";
                            break;
                        case CheckboxRenderType.SymbolAndCleanInk:
                            strValue = "SYMBOL_AND_CLEAN_INK";
                            break;
                    }
                    xXMLWriter.WriteAttributeString("CHECKBOX_RENDER_TYPE", strValue);

                    switch (_RenderSettings.RegionRenderType)
                    {
                        case RegionRenderType.DoNotRender:
                            strValue = "DO_NOT_RENDER";
                            break;
                        case RegionRenderType.Render:
                            strValue = "RENDER";
                            break;
                    }
                    xXMLWriter.WriteAttributeString("REGION_RENDER_TYPE", strValue);

                    switch (_RenderSettings.PageRenderType)
                    {
                        case PageRenderType.Ink:
                            strValue = "INK";
                            break;
                        case PageRenderType.NoRender:
                            strValue = "NO_RENDER";
                            break;
                    }
                    xXMLWriter.WriteAttributeString("PAGE_RENDER_TYPE", strValue);
                    
                    // Reset here because strValue still holds the page render name from the switch
                    // above.
                    strValue = "";
                    // For {2, 7} the loop builds "2,7," and the Substring drops the trailing comma
                    // to give "2,7". A null or empty list skips the loop, so Substring is never
                    // called with a negative length and PAGE_LIST is written as an empty string.
                    if (_PageList != null && _PageList.Length > 0)
                    {
                        foreach (int nPage in _PageList)
                            strValue = strValue + nPage.ToString() + ",";

                        strValue = strValue.Substring(0, strValue.Length - 1);
                    }
                    xXMLWriter.WriteAttributeString("PAGE_LIST", strValue);

                    xXMLWriter.WriteAttributeString("ATTACHMENT_ID", _strPDFAttachmentID);
                    
                    // Written through BoolToYesNo, the counterpart of the YesNoToBool call in the
                    // constructor.
                    xXMLWriter.WriteAttributeString("INCLUDE_SUBFORM_DATA", XMLBuilder.BoolToYesNo(_AppendSubformData));
                }
            }
            return bRetVal;
        }
    }

    /// <summary>
    /// SendToServer data path class, used to define whether the form should send its XML content in a message to the CalreTo.
    /// server.
    /// </summary>
    [Serializable()]
    public class SendToServerDataPath : DataPath
    {
        /// <summary>
        /// Takes only the parent's shared attributes. This path has no settings of its own, so
        /// merging and writing are left to the base class.
        /// </summary>
        internal SendToServerDataPath(DataPath xParent)
        {
            CopyAttributesFromParentDataPath(xParent);
        }
    }

    /// <summary>
    /// SessionExport data path class, used to define output behavior of the form as a .MForms XML file, which can 
    /// be brought into Mi-Clientele at some later point. 
    /// 
    /// NOTE: This class derives from DataPath, not XMLDataPath
    /// </summary>
    [Serializable()]
    public class SessionExportDataPath : DataPath
    {
        /// <summary>
        /// No setter is exposed, so only the constructor and MergeFrom change the file name and the
        /// background-image flag.
        /// </summary>
        private string _strFileName = "";
        private bool _bIncludeBackgroundImages;

        /// <summary>
        /// The file name for the resulting MFORM document.
        /// </summary>
        public string FileName
        {
            get { return _strFileName; }
        }

        /// <summary>
        /// Controls whether background images should be exported into MFORMS.  
        /// </summary>
        public bool IncludeBackgroundImages
        {
            get { return _bIncludeBackgroundImages; }
        }

        /// <summary>
        /// Reads DATABASENAME and INCLUDE_BACKGROUND_IMAGES from the parent after copying its
        /// shared attributes. Absent keys leave an empty name and false.
        /// </summary>
        internal SessionExportDataPath(DataPath xParent)
        {
            CopyAttributesFromParentDataPath(xParent);

            if (xParent._AttributeHash.ContainsKey("DATABASENAME") == true)
                _strFileName = (string)xParent._AttributeHash["DATABASENAME"];

            if (xParent._AttributeHash.ContainsKey("INCLUDE_BACKGROUND_IMAGES") == true)
                _bIncludeBackgroundImages = XMLParser.YesNoToBool((string)xParent._AttributeHash["INCLUDE_BACKGROUND_IMAGES"]);
        }

        // Copy the source object
        internal override void MergeFrom(FormObject xObj)
        {
            // Does nothing unless xObj is a SessionExportDataPath. Otherwise it merges the base
            // state, then the file name and the image flag.
            SessionExportDataPath xSessionExportDataPath = xObj as SessionExportDataPath;

            if (xSessionExportDataPath != null)
            {
                base.MergeFrom(xObj);

                _strFileName = xSessionExportDataPath.FileName;
                _bIncludeBackgroundImages = xSessionExportDataPath.IncludeBackgroundImages;
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bRetVal = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            // Both conditions must hold: the base write succeeded and the non-mergeable form is
            // being written.
            if (bRetVal == true && bMergeableVersion == false)
            {
                xXMLWriter.WriteAttributeString("DATABASENAME", _strFileName);

                xXMLWriter.WriteAttributeString("INCLUDE_BACKGROUND_IMAGES", XMLBuilder.BoolToYesNo(_bIncludeBackgroundImages));
            }
            return bRetVal;
        }
    }

    /// <summary>
    /// XML data path class, used to define output behavior of the form as an XML mail message.
    /// </summary>
    [Serializable()]
    public class XMLDataPath : DataPath
    {
        private string _strFileName = "";
        private bool _IncludeAllFields;
        private bool _IncludeSubformData;

        /// <summary>
        /// The file name of the XML content.
        /// </summary>
        public string FileName
        {
            get { return _strFileName; }
            internal set { _strFileName = value; }
        }

        /// <summary>
        /// Indicates whether XML fields that have not passed validation on the pen tablet should be included in mailed XML.
        /// </summary>
        public bool IncludeAllFields
        {
            get { return _IncludeAllFields; }
            internal set { _IncludeAllFields = value; }
        }

        /// <summary>
        /// Specifies whether subforms should be added to the main forms to allow for XFA integration.
        /// </summary>
        public bool IncludeSubformData
        {
            get { return _IncludeSubformData; }
            internal set { _IncludeSubformData = value; }
        }

        /// <summary>
        /// Reads the file name and two flags from the parent after copying its shared attributes.
        /// Each flag stays false when its key is missing.
        /// </summary>
        internal XMLDataPath(DataPath xParent)
        {
            CopyAttributesFromParentDataPath(xParent);

            if (xParent._AttributeHash.ContainsKey("DATABASENAME") == true)
                _strFileName = (string)xParent._AttributeHash["DATABASENAME"];

            if (xParent._AttributeHash.ContainsKey("INCLUDE_ALL_FIELDS") == true)
                _IncludeAllFields = XMLParser.YesNoToBool((string)xParent._AttributeHash["INCLUDE_ALL_FIELDS"]);

            if (xParent._AttributeHash.ContainsKey("INCLUDE_SUBFORM_DATA") == true)
                _IncludeSubformData = XMLParser.YesNoToBool((string)xParent._AttributeHash["INCLUDE_SUBFORM_DATA"]);
        }

        // Copy the source object
        internal override void MergeFrom(FormObject xObj)
        {
            // Does nothing unless xObj is an XMLDataPath. Otherwise the base state is merged
            // before the file name and both flags.
            XMLDataPath xXMLDataPath = xObj as XMLDataPath;

            if (xXMLDataPath != null)
            {
                base.MergeFrom(xObj);

                _strFileName = xXMLDataPath.FileName;
                _IncludeAllFields = xXMLDataPath.IncludeAllFields;
                _IncludeSubformData = xXMLDataPath.IncludeSubformData;
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bRetVal = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bRetVal == true && bMergeableVersion == false)
            {
                // DATABASENAME is written here only when the inherited DataBaseName is empty and
                // this path has a file name of its own. If DataBaseName is set, or _strFileName is
                // empty, this method leaves the attribute out.
                if ((DataBaseName == "") && _strFileName != "")
                    xXMLWriter.WriteAttributeString("DATABASENAME", _strFileName);

                // Both flags are written, as text from BoolToYesNo, whenever this branch runs,
                // including when they are false.
                xXMLWriter.WriteAttributeString("INCLUDE_ALL_FIELDS", XMLBuilder.BoolToYesNo(_IncludeAllFields));

                xXMLWriter.WriteAttributeString("INCLUDE_SUBFORM_DATA", XMLBuilder.BoolToYesNo(_IncludeSubformData));
            }
            return bRetVal;
        }
    }

    /// <summary>
    /// XPath data path class, used to define output behavior of the form as an XML mail message with mailing labels specified
    /// differently according to the xpath statement.
    /// </summary>
    [Serializable()]
    public class XPathDataPath : DataPath
    {
        private string _strFileName = "";

        /// <summary>
        /// The file name of the XML content.
        /// </summary>
        public string FileName
        {
            get { return _strFileName; }
        }

        /// <summary>
        /// Reads only the DATABASENAME entry beyond the shared attributes; without it the file name
        /// stays empty.
        /// </summary>
        internal XPathDataPath(DataPath xParent)
        {
            CopyAttributesFromParentDataPath(xParent);

            if (xParent._AttributeHash.ContainsKey("DATABASENAME") == true)
                _strFileName = (string)xParent._AttributeHash["DATABASENAME"];
        }

        // Copy the source object
        internal override void MergeFrom(FormObject xObj)
        {
            // Ignores any object that is not an XPathDataPath. Otherwise it merges the base state,
            // then the file name.
            XPathDataPath xXPathDataPath = xObj as XPathDataPath;

            if (xXPathDataPath != null)
            {
                base.MergeFrom(xObj);

                _strFileName = xXPathDataPath.FileName;
            }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bRetVal = base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            // In this branch DATABASENAME is written even when the file name is empty.
            if (bRetVal == true && bMergeableVersion == false)
                xXMLWriter.WriteAttributeString("DATABASENAME", _strFileName);
            
            return bRetVal;
        }
    }

    /// <summary>
    /// Device state object for the pen tablet, used to exchange device information between the pen tablet and host application
    /// </summary>
    [Serializable()]
    public class DeviceState : FormObject
    {
        /// <summary>
        /// Filled through the property setters or from parsed XML through AddAttribute, and written
        /// back by WriteXMLAttributes under the matching attribute names.
        /// </summary>
        private string m_strPadDeviceID = "";
        private string m_strOS = "";
        private string m_strOSVersion = "";
        private string m_strMiFormsVersion = "";
        /// <summary>
        /// Memory sizes are held as long and the battery level as int. AddAttribute parses them
        /// with Convert, so the XML text must be an integer within the right range.
        /// </summary>
        private long m_nTotalMemory = 0;
        private long m_nFreeMemory = 0;
        private int m_nBatteryLevel = 0;

        /// <summary>
        /// The ID of the pen tablet, written by the host application.
        /// </summary>
        public string PadDeviceID
        {
            get { return m_strPadDeviceID; }
            set { m_strPadDeviceID = value; }
        }

        /// <summary>
        /// Read-only field specifying the operating system version of the tablet.
        /// </summary>
        public string OS
        {
            get { return m_strOS; }
			 internal set  { m_strOS = value; }
        }

        /// <summary>
        /// Read-only field specifying the specific operating system version of the tablet.
        /// </summary>
        public string OSVersion
        {
            get { return m_strOSVersion; }
			internal set { m_strOSVersion = value; }
        }

        /// <summary>
        /// Read-only field specifying the version of the Mi-Forms API running on the pen tablet.
        /// </summary>
        public string MiFormsVersion
        {
            get { return m_strMiFormsVersion; }
            internal set { m_strMiFormsVersion = value; }
        }

        /// <summary>
        /// Read-only field specifying the total amount of memory in the tablet.
        /// </summary>
        public long TotalMemory
        {
            get { return m_nTotalMemory; }
			internal set { m_nTotalMemory = value; }
        }

        /// <summary>
        /// Read-only field specifying the amount of free memory in the tablet.
        /// </summary>
        public long FreeMemory
        {
            get { return m_nFreeMemory; }
			internal set { m_nFreeMemory = value; }
        }

        /// <summary>
        /// Read-only field specifying the remaining battery level in the tablet.
        /// </summary>
        public int BatteryLevel
        {
            get { return m_nBatteryLevel; }
			internal set { m_nBatteryLevel = value; }
        }

        /// <summary>
        /// Constructor used by the Mi-Forms SDK to instantiate the object.
        /// </summary>
        public DeviceState()
        {
        }

        // Print out XML attributes for a device state
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Writes every field whatever bMergeableVersion is and has no failure path, so it
            // returns true. Numbers are written with ToString, the text AddAttribute parses back
            // with Convert.
            xXMLWriter.WriteAttributeString("PAD_DEVICE_ID", m_strPadDeviceID);
            xXMLWriter.WriteAttributeString("OS", m_strOS);
            xXMLWriter.WriteAttributeString("OS_VERSION", m_strOSVersion);
            xXMLWriter.WriteAttributeString("MI-FORMS_VERSION", m_strMiFormsVersion);
            xXMLWriter.WriteAttributeString("TOTAL_MEMORY", m_nTotalMemory.ToString());
            xXMLWriter.WriteAttributeString("FREE_MEMORY", m_nFreeMemory.ToString());
            xXMLWriter.WriteAttributeString("BATTERY_LEVEL", m_nBatteryLevel.ToString());

            return true;
        }

        // Build the XML string for a device state object
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Do not include in the show file. 
            if (_IncludeInXML == false)
                return (true);

            // Produces one DEVICE_STATE element carrying all the attributes. The end element is
            // written even if attribute writing reports false, so the start and end tags stay
            // balanced.
            xXMLWriter.WriteStartElement("DEVICE_STATE");

            bool bRetVal = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            xXMLWriter.WriteEndElement();

            return bRetVal;
        }

        // Add an attribute that was parsed from XML
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // The base class gets the first chance at each name, and if it accepts the name this
            // method returns true without looking at it. Otherwise names are matched exactly and
            // case-sensitively, and each known name stores its value. An unknown name returns
            // false so the caller can tell it was not taken. Numeric values go through Convert, so
            // non-numeric text throws FormatException.
            bool bRetVal = base.AddAttribute(ref strName, strValue);

            if (bRetVal == false)
            {
                if (strName == "PAD_DEVICE_ID")
                    m_strPadDeviceID = strValue;

                else if (strName == "OS")
                    m_strOS = strValue;

                else if (strName == "OS_VERSION")
                    m_strOSVersion = strValue;

                else if (strName == "MI-FORMS_VERSION")
                    m_strMiFormsVersion = strValue;

                else if (strName == "TOTAL_MEMORY")
                    m_nTotalMemory = Convert.ToInt64(strValue);

                else if (strName == "FREE_MEMORY")
                    m_nFreeMemory = Convert.ToInt64(strValue);

                else if (strName == "BATTERY_LEVEL")
                    m_nBatteryLevel = Convert.ToInt32(strValue);

                else
                    return false;
            }

            // Reached both when the base class took the name and when one of the branches above
            // did.
            return true;
        }
    }

    /// <summary>
    /// Extension Data - holds generic data from an unrecognized extension.
    /// </summary>
    [Serializable()]
    internal class ExtensionData : FormObject
    {
        /// <summary>
        /// Set only from a parsed NAME attribute and written back as NAME.
        /// </summary>
        private string m_strName = "";

        public string Name
        {
            get { return m_strName; }
        }

        internal ExtensionData()
        {
        }


        /// <summary>
        /// Writes only NAME; BuildXML writes the element's body text separately.
        /// </summary>
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {

            xXMLWriter.WriteAttributeString("NAME", m_strName);

            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Do not include in the show file. 
            if (_IncludeInXML == false)
                return (true);

            xXMLWriter.WriteStartElement("EXTENSION_DATA");

            bool bRetVal = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            // The inherited m_strContents is written as the element's text after the attributes,
            // so EXTENSION_DATA carries NAME as an attribute and the stored data as its content.
            xXMLWriter.WriteString(m_strContents);

            xXMLWriter.WriteEndElement();

            return bRetVal;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            bool bRetVal = base.AddAttribute(ref strName, strValue);

            if (bRetVal == false)
            {
                // NAME is the only attribute this class keeps. Any other name the base did not
                // take returns false.
                if (strName == "NAME")
                    m_strName = strValue;

                else
                    return false;
            }

            return true;
        }

    }

    /// <summary>
    /// Feedback object holds the tablet feedback information sent from the server during
    /// validation.
    /// </summary>
    [Serializable()]
    internal class Feedback : FormObject
    {
        /// <summary>
        /// Filled only by AddAttribute. The class exposes getters but no setters, so parsed XML is
        /// the only source of these values.
        /// </summary>
        private string m_strName = "";
        private FeedbackType m_xType;
        private string m_strText = "";
        /// <summary>
        /// Created up front so AddAttribute can call SetFromString on it for a COLOR attribute, and
        /// so the writer can read its components even when no colour was parsed.
        /// </summary>
        private Color m_xColor = new Color();
        private uint m_nNumber = 0;
        private uint m_nDuration = 0;
        private uint m_nInterval = 0;
        private uint m_nFrequency = 0;
        private bool m_bTabletDismissable = false;
        private uint m_nAutoDismissTime = 0;
        private string m_strAudioDataName = "";
        private FeedbackSpeakAsType m_xSpeakAs;

        public string Name
        {
            get { return m_strName; }
        }

        public FeedbackType Type
        {
            get { return m_xType; }
        }

        public string Text
        {
            get { return m_strText; }
        }

        public Color Color
        {
            get { return m_xColor; }
        }

        public uint Number
        {
            get { return m_nNumber; }
        }

        public uint Duration
        {
            get { return m_nDuration; }
        }

        public uint Interval
        {
            get { return m_nInterval; }
        }

        public uint Frequency
        {
            get { return m_nFrequency; }
        }

        public bool TabletDismissable
        {
            get { return m_bTabletDismissable; }
        }

        public uint AutoDismissTime
        {
            get { return m_nAutoDismissTime; }
        }

        public string AudioDataName
        {
            get { return m_strAudioDataName; }
        }

        public FeedbackSpeakAsType SpeakAs
        {
            get { return m_xSpeakAs; }
        }

        internal Feedback()
        {
        }

        // Print out XML attributes for a feedback object
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Writes NAME, the inherited DESCRIPTION and every feedback setting whatever
            // bMergeableVersion is, then returns true.
            string strValue = "";

            xXMLWriter.WriteAttributeString("NAME", m_strName);
            xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);

            // The TYPE names written here, such as SYSBEEP for SystemBeep and LEDFLASH for
            // LEDFlash, are the spellings AddAttribute expects when reading.
            switch (m_xType)
            {
                case FeedbackType.Dialog:
                    strValue = "DIALOG";
                    break;

                case FeedbackType.LEDFlash:
                    strValue = "LEDFLASH";
                    break;

                case FeedbackType.ScreenFlash:
                    strValue = "SCREENFLASH";
                    break;

                case FeedbackType.Speech:
                    strValue = "SPEECH";
                    break;

                case FeedbackType.SystemBeep:
                    strValue = "SYSBEEP";
                    break;
            }
            xXMLWriter.WriteAttributeString("TYPE", strValue);
            xXMLWriter.WriteAttributeString("TEXT", m_strText);
            // The colour is written as three comma-separated components in red, green, blue order:
            // red 10, green 20 and blue 30 give "10,20,30". AddAttribute hands COLOR text to
            // SetFromString.
            xXMLWriter.WriteAttributeString("COLOR", (m_xColor.Red.ToString() + "," + m_xColor.Green.ToString() + "," + m_xColor.Blue));
            xXMLWriter.WriteAttributeString("NUM", m_nNumber.ToString());
            xXMLWriter.WriteAttributeString("DURATION", m_nDuration.ToString());
            xXMLWriter.WriteAttributeString("INTERVAL", m_nInterval.ToString());
            xXMLWriter.WriteAttributeString("FREQUENCY", m_nFrequency.ToString());
            xXMLWriter.WriteAttributeString("TABLET_DISMISSABLE", XMLBuilder.BoolToYesNo(m_bTabletDismissable));
            // The attribute names differ from the properties (AUTO_DISMISS for AutoDismissTime,
            // NUM for Number), so a change to a name must be made here and in AddAttribute.
            xXMLWriter.WriteAttributeString("AUTO_DISMISS", m_nAutoDismissTime.ToString());
            xXMLWriter.WriteAttributeString("AUDIO_DATA_NAME", m_strAudioDataName);

            switch (m_xSpeakAs)
            {
                case FeedbackSpeakAsType.Characters:
                    strValue = "CHARACTERS";
                    break;

                case FeedbackSpeakAsType.Words:
                    strValue = "WORDS";
                    break;
            }
            xXMLWriter.WriteAttributeString("SPEAK_AS", strValue);

            return true;
        }

        /// <summary>
        /// Writes one FEEDBACK element holding the attributes, or nothing when _IncludeInXML is
        /// false; that case still returns true.
        /// </summary>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Do not include in the show file. 
            if (_IncludeInXML == false)
                return (true);

            xXMLWriter.WriteStartElement("FEEDBACK");

            bool bRetVal = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            xXMLWriter.WriteEndElement();

            return bRetVal;
        }

        // Add an attribute that was parsed from XML
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // Follows the same pattern as DeviceState: the base class first, then exact,
            // case-sensitive attribute names. Values for TYPE and SPEAK_AS are upper-cased before
            // matching, so "speech" is accepted. An unrecognised value leaves the current setting
            // and still returns true, since the name itself was recognised.
            bool bRetVal = base.AddAttribute(ref strName, strValue);

            if (bRetVal == false)
            {
                if (strName == "NAME")
                    m_strName = strValue;

                else if (strName == "TYPE")
                {
                    strValue = strValue.ToUpper();
                    if (strValue == "SPEECH")
                        m_xType = FeedbackType.Speech;
                    else if (strValue == "DIALOG")
                        m_xType = FeedbackType.Dialog;
                    else if (strValue == "LEDFLASH")
                        m_xType = FeedbackType.LEDFlash;
                    else if (strValue == "SCREENFLASH")
                        m_xType = FeedbackType.ScreenFlash;
                    else if (strValue == "SYSBEEP")
                        m_xType = FeedbackType.SystemBeep;
                }

                else if (strName == "TEXT")
                    m_strText = strValue;

                else if (strName == "COLOR")
                    m_xColor.SetFromString(strValue);

                else if (strName == "NUM")
                    m_nNumber = Convert.ToUInt32(strValue);

                else if (strName == "DURATION")
                    m_nDuration = Convert.ToUInt32(strValue);

                else if (strName == "INTERVAL")
                    m_nInterval = Convert.ToUInt32(strValue);

                else if (strName == "FREQUENCY")
                    m_nFrequency = Convert.ToUInt32(strValue);

                else if (strName == "TABLET_DISMISSABLE")
                    m_bTabletDismissable = XMLParser.YesNoToBool(strValue);

                else if (strName == "AUTO_DISMISS")
                    m_nAutoDismissTime = Convert.ToUInt32(strValue);

                else if (strName == "AUDIO_DATA_NAME")
                    m_strAudioDataName = strValue;

                else if (strName == "SPEAK_AS")
                {
                    // Only CHARACTERS and WORDS are known; other text keeps m_xSpeakAs at its
                    // previous value.
                    strValue = strValue.ToUpper();
                    if (strValue == "CHARACTERS")
                        m_xSpeakAs = FeedbackSpeakAsType.Characters;
                    else if (strValue == "WORDS")
                        m_xSpeakAs = FeedbackSpeakAsType.Words;
                }

                else
                    return false;
            }

            // Returned for every recognised name. The count, duration, interval, frequency and
            // auto-dismiss values go through Convert.ToUInt32, which throws on negative or
            // non-numeric text.
            return true;
        }
    }

    /// <summary>
    /// Feedback Preferences object holds the tablet feedback preferences sent from the server during validation.
    /// </summary>
    [Serializable()]
    internal class FeedbackPrefs : FormObject
    {
        /// <summary>
        /// ForceAudio starts false explicitly. RecoFeedback gets the bool default, also false,
        /// until it is parsed or merged.
        /// </summary>
        private bool m_bForceAudio = false;
        private bool m_bRecoFeedback;

        public bool ForceAudio
        {
            get { return m_bForceAudio; }
        }

        public bool RecoFeedback
        {
            get { return m_bRecoFeedback; }
        }

        internal FeedbackPrefs()
        {
        }

        // Copy the source object
        internal override void MergeFrom(FormObject xObj)
        {
            // Copies only the two flags from another FeedbackPrefs and does not call
            // base.MergeFrom, unlike the data path merges above. Any other object type is ignored.
            FeedbackPrefs xPrefs = xObj as FeedbackPrefs;

            if (xPrefs != null)
            {
                m_bForceAudio = xPrefs.ForceAudio;
                m_bRecoFeedback = xPrefs.RecoFeedback;
            }
        }

        // Print out XML attributes for the feedback preferences
        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // In the mergeable form no attributes are written, but the method still reports
            // success.
            if (bMergeableVersion == false)
            {
                xXMLWriter.WriteAttributeString("FORCE_AUDIO", XMLBuilder.BoolToYesNo(m_bForceAudio));
                xXMLWriter.WriteAttributeString("RECO_FEEDBACK", XMLBuilder.BoolToYesNo(m_bRecoFeedback));
            }

            return true;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Do not include in the show file. 
            if (_IncludeInXML == false)
                return (true);

            // The FEEDBACK_PREFS element has no content beyond the two flags written as
            // attributes.
            xXMLWriter.WriteStartElement("FEEDBACK_PREFS");

            bool bRetVal = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

            xXMLWriter.WriteEndElement();

            return bRetVal;
        }

        // Add an attribute that was parsed from XML
        internal override bool AddAttribute(ref string strName, string strValue)
        {
            // The base class gets the first chance at each name. After that, FORCE_AUDIO and
            // RECO_FEEDBACK are parsed with YesNoToBool, and any other name returns false.
            bool bRetVal = base.AddAttribute(ref strName, strValue);

            if (bRetVal == false)
            {
                if (strName == "FORCE_AUDIO")
                    m_bForceAudio = XMLParser.YesNoToBool(strValue);

                else if (strName == "RECO_FEEDBACK")
                    m_bRecoFeedback = XMLParser.YesNoToBool(strValue);

                else
                    return false;
            }

            return true;
        }
    }
}
