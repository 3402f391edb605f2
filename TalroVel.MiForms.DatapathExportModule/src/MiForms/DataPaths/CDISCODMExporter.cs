/*
 * Writes one filled-in form as a CDISC ODM 1.2 XML file and reports the outcome as an
 * ExportResult. Export copies the target path and attachment ID from the CDISC data path. WriteXML
 * then builds the ODM tree from named form controls and the data path's DataMaps, and saves it.
 * ProcessExportResult turns any exception recorded in _Exception during the save, or thrown while
 * detaching the attachment, into the result. WriteXML must run first because ProcessExportResult
 * only reads what it left behind, and Form and CDISCData_Path must both be set before Export since
 * every step reads them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Xml;
using System.Text;
using TalroVel.MiForms;

namespace TalroVel.MiForms.DataPaths
{
    public class CDISCODMExporter : Exporter
    {
        private string _AttachmentID = "";
        private TalroVel.MiForms.Form _Form;
        private TalroVel.MiForms.CDISC_ODMDataPath _CDISCDataPath;
        /// <summary>
        /// Set when saving in WriteXML fails or when DetachAttachment throws in
        /// ProcessExportResult; a null value is what ProcessExportResult takes to mean the file was
        /// written.
        /// </summary>
        private Exception _Exception;

        // ODM Version
        private string _XMLNamespace = "http://www.cdisc.org/ns/odm/v1.2";
        /// <summary>
        /// These namespace, schema and version defaults feed the ODM root attributes in WriteXML
        /// and can be replaced through the matching public properties before export.
        /// </summary>
        private string _XMLNamespace_DS = "http://www.w3.org/2000/09/xmldsig#";
        private string _XMLNamespace_XSI = "http://www.w3.org/2001/XMLSchema-instance";
        private string _XMLNamespace_SchemaLocation = "http://www.cdisc.org/schema/ODM-1.2.xsd";
        private string _ODMVersion = "1.2";
        private string _MetaDataVersionOID = "V1.2";

        private string _FileOID = "FileOID";
        /// <summary>
        /// Captured once when the exporter is constructed, so the AsOfDateTime attribute shows
        /// construction time unless the property is set, while CreationDateTime is taken at the
        /// moment WriteXML runs.
        /// </summary>
        private DateTime _AsOfDateTime = DateTime.Now;

        // Target Study Information
        private string _StudyOID = "Lordevio(Dev)";
        private string _StudyName = "StudyName";
        // Study Event Information
        private string _StudyEventOID = "StudyEventOID";
        /// <summary>
        /// WriteXML overwrites FileName on every call with the path it saves to, so a value set
        /// before Export is not used.
        /// </summary>
        private string _FileName = "FileName";
        // Target Subject information
        private string _SubjectKey = "SubjectKey";
        public string LocationOID = "";

        private string _xmlDocString;

        public enum EventType
        {
            None = 0,
            Scheduled = 1,
            Unscheduled = 2,
            Common = 3
        };

        public enum FileType
        {
            None = 0,
            Transactional = 1,
            Snapshot = 2
        };

        public enum WeightUnits
        {
            Kilograms = 1,
            Pounds = 2
        };

        public enum HeightUnits
        {
            Centimeters = 1,
            Inches = 2
        };

        public enum TemperatureUnits
        {
            Centigrade = 1,
            Fahrenheit = 2
        }

        public Form Form
        {
            get { return _Form; }
            set { _Form = value; }
        }

        public CDISC_ODMDataPath CDISCData_Path
        {
            get { return _CDISCDataPath; }
            set { _CDISCDataPath = value; }
        }

        public string AttachmentID
        {
            get { return _AttachmentID; }
            set { _AttachmentID = value; }
        }

        /// <summary>
        /// Export takes the target path and attachment ID from the data path, writes the XML file,
        /// then builds the result. WriteXML reports its own failures in message boxes and returns
        /// normally; the result built here tells whether the file was written.
        /// </summary>
        public TalroVel.MiForms.ExportResult Export()
        {
            string filePath = CDISCData_Path.FileName;
            // _AttachmentID must be set before ProcessExportResult runs, because DetachAttachment
            // matches attachments against it.
            _AttachmentID = CDISCData_Path.AttachmentID;
            WriteXML(filePath);
            return ProcessExportResult();
        }

        /// <summary>
        /// WriteXML seeds the document from these two strings, giving a declaration followed by an
        /// empty ODM root element.
        /// </summary>
        private string _XMLEncoding = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
        private string _RootTag = "ODM";
        public CDISCODMExporter()
        {
        }
        // ODM MetaData
        public string XMLNamespace
        {
            set { _XMLNamespace = value; }
            get { return _XMLNamespace; }
        }

        public string XMLNamespace_DS
        {
            set { _XMLNamespace_DS = value; }
            get { return _XMLNamespace_DS; }
        }

        public string XMLNamespace_XSI
        {
            set { _XMLNamespace_XSI = value; }
            get { return _XMLNamespace_XSI; }
        }

        public string XMLNamespace_SchemaLocation
        {
            set { _XMLNamespace_SchemaLocation = value; }
            get { return _XMLNamespace_SchemaLocation; }
        }

        public string ODMVersion
        {
            set { _ODMVersion = value; }
            get { return _ODMVersion; }
        }

        public string MetaDataVersionOID
        {
            set { _MetaDataVersionOID = value; }
            get { return _MetaDataVersionOID; }
        }

        public string FileOID
        {
            set { _FileOID = value; }
            get { return _FileOID; }
        }

        public DateTime AsOfDateTime
        {
            set { _AsOfDateTime = value; }
            get { return _AsOfDateTime; }
        }

        public string StudyOID
        {
            set { _StudyOID = value; }
            get { return _StudyOID; }
        }

        public string StudyName
        {
            set { _StudyName = value; }
            get { return _StudyName; }
        }

        public string StudyEventOID
        {
            set { _StudyEventOID = value; }
            get { return _StudyEventOID; }
        }

        public string FileName
        {
            set { _FileName = value; }
            get { return _FileName; }
        }

        public string SubjectKey
        {
            set { _SubjectKey = value; }
            get { return _SubjectKey; }
        }

        #region Support Functions

        // [RFC3339] Format :(yyyy-MM-ddTHH:mm:ss+zz:zz|Z)
        // Date (yyyy-MM-dd)
        //  Local Datetime (yyyy-MM-ddTHH:mm:ssz)
        //  UTC Datetime (yyyy-MM-ddTHH:mm:ssZ)
        private string FormatDateTime(DateTime dt)
        {
            // Gives local wall-clock text with no zone suffix: a time of 4:46:20 PM ends in
            // T16:46:20. The Kind of dt is not consulted.
            return dt.ToString("yyyy-MM-dd") + "T" + dt.ToString("HH:mm:ss");
        }

        private string FormatDate(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd");
        }
        #endregion

        public string xmlDocString
        {
            get { return _xmlDocString; }
            set { _xmlDocString = value; }
        }

        /// <summary>
        /// Picks the output path, then nests ClinicalData, SubjectData, an optional SiteRef,
        /// StudyEventData, FormData and one ItemGroupData per group under the ODM root, and saves.
        /// A failure creating the folder or saving shows a message box instead of throwing; only a
        /// save failure is recorded in _Exception.
        /// </summary>
        public void WriteXML(string loc)
        {
            XmlDocument myDoc = new XmlDocument();

            // The whole requested path is lowercased, so Out\Data.XML is written as out\data.xml;
            // the Form.Name added later keeps its case.
            loc = loc.ToLower();

            // When loc is empty the file is FormName.xml in the user's Personal folder, and no
            // folder is created.
            FileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            FileName = Path.Combine(FileName, Form.Name + ".xml");

            if (!loc.Equals(""))
            {
                // The length without a four-character extension; it is only used inside the
                // .xml/.txt branch, where loc is at least four characters long.
                int locLength = loc.Length - 4;
                string t_loc = loc;
                // Without a .xml or .txt ending loc is treated as a folder: c:\exports gives
                // c:\exports\formname.xml, and c:\exports is the folder created.
                FileName = Path.Combine(loc, Form.Name + ".xml");
                if (loc.EndsWith(".xml") || loc.EndsWith(".txt"))
                {
                    // Example: c:\out\data.txt (15 characters) is cut to its first 11,
                    // c:\out\data, and written as c:\out\data.xml, with c:\out as the folder
                    // created.
                    string loc_trim = loc.Remove(locLength);
                    FileName = loc_trim + ".xml";
                    // The folder part is everything before the last backslash or slash. A file name
                    // with neither is written in the current folder.
                    int iFolderEnd = loc_trim.LastIndexOfAny(new char[] { '\\', '/' });
                    t_loc = iFolderEnd < 0 ? Directory.GetCurrentDirectory() : loc_trim.Remove(iFolderEnd);
                }

                try
                {
                    // CreateDirectory does nothing when the folder already exists. If it throws,
                    // the message box is shown and the method still goes on to build the document
                    // and try to save it.
                    Directory.CreateDirectory(t_loc);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Invalid Export File path.", "Export Failure", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
            //  Root= <ODM>
            //  xmlns="http://www.cdisc.org/ns/odm/v1.2" 
            //  xmlns:ds="http://www.w3.org/2000/09/xmldsig#" 
            //  xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" 
            //  xsi:schemaLocation="http://www.cdisc.org/schema/ODM-1.2.xsd"
            //  ODMVersion="1.2" FileOID="FileOID" 
            //  Description="Description-Test" 
            //  FileType="Transactional" 
            //  AsOfDateTime="2010-10-24T16:46:20-05:00"  
            //  CreationDateTime="2010-10-24T16:46:20-05:00">
            myDoc.LoadXml(_XMLEncoding + "<" + _RootTag + "></" + _RootTag + ">");
            // ChildNodes[0] is the XML declaration, so index 1 is the ODM element.
            XmlNode rootNode = myDoc.ChildNodes[1];

            XmlAttribute attrib = myDoc.CreateAttribute("xmlns");
            attrib.Value = XMLNamespace;
            rootNode.Attributes.Append(attrib);

            attrib = myDoc.CreateAttribute("xmlns:ds");
            attrib.Value = XMLNamespace_DS;
            rootNode.Attributes.Append(attrib);

            attrib = myDoc.CreateAttribute("xmlns:xsi");
            attrib.Value = XMLNamespace_XSI;
            rootNode.Attributes.Append(attrib);

            // The prefix is bound to the literal XMLSchema-instance URI here, not to
            // XMLNamespace_XSI, so changing that property alters the xmlns:xsi declaration but not
            // this attribute's namespace.
            attrib = myDoc.CreateAttribute("xsi", "schemaLocation", "http://www.w3.org/2001/XMLSchema-instance");
            attrib.Value = XMLNamespace_SchemaLocation;
            rootNode.Attributes.Append(attrib);

            attrib = myDoc.CreateAttribute("ODMVersion");
            attrib.Value = ODMVersion;
            rootNode.Attributes.Append(attrib);

            attrib = myDoc.CreateAttribute("FileOID");
            // This and the StudyOID, MetaDataVersionOID, StudyEventOID, FormOID and Description
            // values come from form controls of those names, not from the like-named properties.
            // Only the SubjectOID and LocationOID controls are checked for being absent.
            attrib.Value = Form.GetFormControlByName("FileOID").Value;
            rootNode.Attributes.Append(attrib);

            // "Transactional" represents the data sent to you, that is its not a complete DB but data 
            // related to a Groups, Site or Subject
            attrib = myDoc.CreateAttribute("FileType");
            attrib.Value = "Transactional";
            rootNode.Attributes.Append(attrib);

            attrib = myDoc.CreateAttribute("Description");
            attrib.Value = Form.GetFormControlByName("Description_ODM").Value;
            rootNode.Attributes.Append(attrib);

            attrib = myDoc.CreateAttribute("AsOfDateTime");
            attrib.Value = FormatDateTime(AsOfDateTime);
            rootNode.Attributes.Append(attrib);

            attrib = myDoc.CreateAttribute("CreationDateTime");
            attrib.Value = FormatDateTime(DateTime.Now);
            rootNode.Attributes.Append(attrib);

            //  <ClinicalData StudyOID="..." MetaDataVersionOID="...">
            XmlElement nodeClinicalData = myDoc.CreateElement("ClinicalData");
            rootNode.AppendChild(nodeClinicalData);

            attrib = myDoc.CreateAttribute("StudyOID");
            attrib.Value = Form.GetFormControlByName("StudyOID").Value;
            nodeClinicalData.Attributes.Append(attrib);

            // MetaDataVersionOID = Version of the CDISC ODM 
            attrib = myDoc.CreateAttribute("MetaDataVersionOID");
            attrib.Value = Form.GetFormControlByName("MetaDataVersionOID").Value;
            nodeClinicalData.Attributes.Append(attrib);

            XmlElement nodeSubjectData = myDoc.CreateElement("SubjectData");
            nodeClinicalData.AppendChild(nodeSubjectData);

            attrib = myDoc.CreateAttribute("SubjectKey");

            // A form without a SubjectOID control still gets a SubjectData element, keyed
            // NoSubjectOID.
            if (Form.GetFormControlByName("SubjectOID") != null)
                attrib.Value = Form.GetFormControlByName("SubjectOID").Value;
            else
                attrib.Value = "NoSubjectOID";
            nodeSubjectData.Attributes.Append(attrib);

            
            // SiteRef is added only when a LocationOID control exists; the public LocationOID
            // field is not read. Because it is appended before StudyEventData, it comes first
            // inside SubjectData.
            if (Form.GetFormControlByName("LocationOID") != null)
            {
                XmlElement nodeSiteRef = myDoc.CreateElement("SiteRef");
                nodeSubjectData.AppendChild(nodeSiteRef);
                attrib = myDoc.CreateAttribute("LocationOID");
                attrib.Value = Form.GetFormControlByName("LocationOID").Value;
                nodeSiteRef.Attributes.Append(attrib);
            }

            // <StudyEventData StudyEventOID="EV_SCR">
            XmlElement nodeStudyEventData = myDoc.CreateElement("StudyEventData");
            nodeSubjectData.AppendChild(nodeStudyEventData);

            attrib = myDoc.CreateAttribute("StudyEventOID");
            attrib.Value = Form.GetFormControlByName("StudyEventOID").Value;
            nodeStudyEventData.Attributes.Append(attrib);

            // <FormData FormOID="SC_FORM_ID">
            XmlElement nodeFormData = myDoc.CreateElement("FormData");
            nodeStudyEventData.AppendChild(nodeFormData);

            attrib = myDoc.CreateAttribute("FormOID");
            attrib.Value = Form.GetFormControlByName("FormOID").Value;
            nodeFormData.Attributes.Append(attrib);

            // <ItemGroupData ItemGroupOID="ITEMGROUP1">
            //   <ItemData ItemOID="FIELD_ID" Value="..."/>
            //   <ItemData ItemOID="FIELD_ID2" Value="..."/>
            // </ItemGroupData>
            List<string> uoids = GetUniqueItemGrouOIDs();
            // uoids is null only when the data path has no DataMaps, and FormData then stays
            // empty. Otherwise groups appear in the order their GroupID first occurs.
            if (uoids != null)
            {
                foreach (string uoid in uoids)
                {
                    XmlElement nodeItemGroupData = myDoc.CreateElement("ItemGroupData");
                    nodeFormData.AppendChild(nodeItemGroupData);
                    attrib = myDoc.CreateAttribute("ItemGroupOID");
                    attrib.Value = uoid;
                    nodeItemGroupData.Attributes.Append(attrib);

                    // The MiField of every DataMap in this group, in map order; each names the
                    // form control whose value becomes an ItemData, and the name itself is written
                    // as ItemOID.
                    List<string> items = GetItemsInGroup(uoid);
                    if (items != null)
                    {
                        foreach (string item in items)
                        {
                            FormControl fc = Form.GetFormControlByName(item); ;
                            XmlElement nodeItemData = myDoc.CreateElement("ItemData");
                            nodeItemGroupData.AppendChild(nodeItemData);
                            attrib = myDoc.CreateAttribute("ItemOID");
                            attrib.Value = item;
                            nodeItemData.Attributes.Append(attrib);
                            attrib = myDoc.CreateAttribute("Value");
                            if (fc is CTextField)
                            {
                                CTextField tf = (CTextField)fc;
                                // A text field with a DateTimeFormat is exported from its
                                // DateTimeValue, not its shown text. A format containing h or H,
                                // such as dd/MM/yyyy HH:mm, gives date and time, while dd/MM/yyyy
                                // gives the date only, so the output never follows the field's own
                                // format.
                                if (tf.DateTimeFormat != "")
                                {
                                    if (tf.DateTimeFormat.Contains("h") || tf.DateTimeFormat.Contains("H"))
                                    {
                                        attrib.Value = FormatDateTime(tf.DateTimeValue);
                                    }
                                    else
                                    {
                                        attrib.Value = FormatDate(tf.DateTimeValue);
                                    }
                                }
                                else
                                {
                                    attrib.Value = fc.Value;
                                }

                            }
                            else
                            {
                                attrib.Value = fc.Value;
                            }
                            nodeItemData.Attributes.Append(attrib);
                        }
                    }
                }
            }

            try
            {
                // The file is written through an ASCII encoder, and its declaration names that
                // encoding.
                StreamWriter sr_ASCII = new StreamWriter (FileName, false, System.Text.Encoding.ASCII);
                myDoc.Save(sr_ASCII);
                sr_ASCII.Close();
            }
            catch (Exception ex)
            {
                // Recording the exception is how ProcessExportResult learns that the file was not
                // written.
                _Exception = ex;
                System.Windows.Forms.MessageBox.Show(ex.Message, "Export Failure", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Collects the distinct, non-empty GroupID values of the DataMaps in first-seen order,
        /// compared case-sensitively. For example, IG1, "", IG2, IG1 gives IG1, IG2, so maps with
        /// an empty GroupID never reach the file. Returns null when there are no DataMaps, which
        /// WriteXML checks.
        /// </summary>
        private List<string> GetUniqueItemGrouOIDs()
        {
            List<string> uItemGroupOIDs = new List<string>();
            List<string> ItemGroupOIDs = new List<string>();

            if (CDISCData_Path.DataMaps.Count > 0)
            {
                foreach (DataMap dm in CDISCData_Path.DataMaps)
                {
                    ItemGroupOIDs.Add(dm.GroupID);
                }
                for (int i = 0; i < ItemGroupOIDs.Count; i++)
                {
                    // only add items to the uItemGroupOIDs when a OID exist and it is not already added
                    if ((! uItemGroupOIDs.Contains(ItemGroupOIDs[i])) && (!ItemGroupOIDs[i].Equals("")))
                    {
                        uItemGroupOIDs.Add(ItemGroupOIDs[i]);
                    }
                }
                return uItemGroupOIDs;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the MiField of each DataMap whose GroupID equals ItemGroupOID exactly, keeping
        /// duplicates and map order. The null return for no DataMaps is not reached from WriteXML,
        /// which only calls this after groups were found.
        /// </summary>
        private List<string> GetItemsInGroup(string ItemGroupOID)
        {
            List<string> items = new List<string>();

            if (CDISCData_Path.DataMaps.Count > 0)
            {
                foreach (DataMap dm in CDISCData_Path.DataMaps)
                {
                    if (dm.GroupID.Equals(ItemGroupOID))
                    {
                        items.Add(dm.MiField);
                    }
                }
                return items;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the bytes of the first attachment whose ID equals _AttachmentID to a new file,
        /// named from a temp file name with .xml added, and returns that path. Returns "" when no
        /// attachment matches. File errors propagate to ProcessExportResult.
        /// </summary>
        private string DetachAttachment()
        {
            foreach (AttachmentData ad in _Form.Attachments)
            {
                if (ad.ID == _AttachmentID)
                {
                    string tfn = System.IO.Path.GetTempFileName();
                    tfn += ".xml";
                    System.IO.FileStream fs = System.IO.File.Open(tfn, System.IO.FileMode.Create);
                    fs.Write(ad.BinaryData, 0, ad.BinaryData.Length);
                    fs.Close();
                    return tfn;
                }
            }

            return "";
        }

        /// <summary>
        /// The result fails when the XML file could not be written or DetachAttachment throws. The
        /// temporary file path is discarded.
        /// </summary>
        public TalroVel.MiForms.ExportResult ProcessExportResult()
        {
            TalroVel.MiForms.ExportResult er = new TalroVel.MiForms.ExportResult();
            string strMessage = "";
            // Allow the body data to go
            bool success = _Exception == null;
            try
            {
                DetachAttachment();
            }
            catch (System.Exception ex)
            { 
                success = false;
                _Exception = ex;
                strMessage = DataPathExportModule.rm.GetString("Err_CDISC_Generic");
            }

            er.Success = success;
            if (!success)
            {
                
                // strMessage is empty when only the write failed, so strEx then starts with the
                // blank line and the exception message; when detaching failed it holds the generic
                // resource text first. strEx fills the Err_CDISC_Export format string.
                string strEx = strMessage;
                if (_Exception != null)
                    strEx = strMessage + "\r\n\r\n" + _Exception.Message;

                er.ResultMessage = String.Format(DataPathExportModule.rm.GetString("Err_CDISC_Export"), strEx);
            }
            er.Timestamp = DateTime.Now;
            er.DataPathName = CDISCData_Path.Name;
            return er;
        }
    }
}
