/*
 * Adds one export session for a filled form to an XML document and stores the result through the
 * FileExporter base. ExportXML either starts a document holding only the MIFORMS_EXPORT root or
 * loads the existing file, so each run adds another SESSION under the same root. AddSession must
 * run before WriteData and ExportImages, because both write into the shared _CurrentSession
 * element. WriteData adds FIELD and SUBFORM children and hands grids and image annotations to
 * their own writers, while ExportImages saves images and adds IMAGE children. A named mutex taken
 * while loading an existing file is held until ExportXML has finished saving.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using System.Threading;

using TalroVel.MiForms;

namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// XML Exporter
    /// </summary>
    internal class XMLExporter : FileExporter
    {
        #region Declarations
        /// <summary>
        /// The SESSION element of the form being exported. AddSession sets it, WriteData (through
        /// ExportXML) writes into it, and ExportImages appends to it, so it is only meaningful
        /// after AddSession has run in the same export.
        /// </summary>
        private XmlElement _CurrentSession;
        /// <summary>
        /// Set only by LoadExisting and released by ExportXML, which then sets it back to null. It
        /// stays null when no existing file was loaded.
        /// </summary>
        private Mutex _XMLFileMutex;
        /// <summary>
        /// The prefix and root name that CreateNew joins into the text of a new, empty document:
        /// the XML declaration followed by an empty MIFORMS_EXPORT element.
        /// </summary>
        private string _strXMLEncoding = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
        private string _strRootTag = "MIFORMS_EXPORT";
        /// <summary>
        /// The single document from which every element and attribute in this class is created.
        /// CreateNew and LoadExisting replace its content rather than creating a new instance.
        /// </summary>
        private XmlDocument _XMLDoc = new XmlDocument();
        #endregion Declarations

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="XMLExporter"/> class.
        /// </summary>
        internal XMLExporter()
        {

        }
        #endregion Constructor

        #region Private Methods

        /// <summary>
        /// Creates the new.
        /// </summary>
        private void CreateNew()
        {
            // LoadXml discards any content left from an earlier call, so the document holds only
            // the declaration and an empty root for AddSession to append to.
            _XMLDoc.LoadXml(_strXMLEncoding + "<" + _strRootTag + "></" + _strRootTag + ">");
        }

        /// <summary>
        /// Loads the existing.
        /// </summary>
        /// <param name="customerName">The customer name.</param>
        /// <param name="strFileName">Name of the string file.</param>
        /// <returns></returns>
        private bool LoadExisting(string customerName, string strFileName)
        {
            try
            {
                // The mutex name is built from the file name with ':' and '\' turned into '_'. For
                // example, C:\out\a.xml ends in XMLFileMutex-C__out_a.xml, so every export of the
                // same file shares one named mutex, which the operating system shares between
                // processes.
                _XMLFileMutex = new Mutex(false, "TalroVel.MiForms.DatapathExportModule.XMLExporter.XMLFileMutex-" + strFileName.Replace(":", "_").Replace("\\", "_"));
                // Blocks until no other holder of this name remains. The mutex is not released
                // here but at the end of ExportXML, after the save, so the load, change and save
                // of one file stay together.
                _XMLFileMutex.WaitOne();
                // Read the file through the storage-specific FileExporter implementation (e.g. file system, cloud storage).
                // The data comes back as a byte[], so it is written to a temporary file that XmlDocument.Load can read.
                byte[] fileData = this.ReadFile(customerName, strFileName);
                // GetTempFileName creates an empty file with a unique name, which WriteAllBytes
                // then overwrites with the stored bytes.
                string filePath = System.IO.Path.GetTempFileName();
                File.WriteAllBytes(filePath, fileData);

                // Load replaces the whole document, so earlier SESSION elements are kept and the
                // new session is appended after them.
                _XMLDoc.Load(filePath);

                // Cleanup our temporary file.
                File.Delete(filePath);
            }
            catch (Exception ex)
            {
                // A failure in reading, copying or parsing all end here. The caller only sees
                // false and reports a generic load message.
                Console.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds the session.
        /// </summary>
        /// <param name="xForm">The x form.</param>
        private void AddSession(Form xForm)
        {
            // Each export gets a new SESSION element whose attributes identify the form, its
            // approval state and the customer. CID comes from the current credentials, and ID
            // comes from Exporter.GetSessionID.
            _CurrentSession = _XMLDoc.CreateElement("SESSION");
            XmlAttribute xAttribute = _XMLDoc.CreateAttribute("FORM_ID");
            xAttribute.InnerText = xForm.FormID;
            _CurrentSession.Attributes.Append(xAttribute);
            xAttribute = _XMLDoc.CreateAttribute("FORM_NAME");
            xAttribute.InnerText = xForm.Name;
            _CurrentSession.Attributes.Append(xAttribute);
            xAttribute = _XMLDoc.CreateAttribute("FORM_DESCRIPTION");
            xAttribute.InnerText = xForm.Description;
            _CurrentSession.Attributes.Append(xAttribute);
            xAttribute = _XMLDoc.CreateAttribute("APPROVAL_STATE");
            xAttribute.InnerText = xForm.ApprovalState;
            _CurrentSession.Attributes.Append(xAttribute);
            xAttribute = _XMLDoc.CreateAttribute("CID");
            xAttribute.InnerText = xForm.CurrentCredentials.CustomerID.ToString();
            _CurrentSession.Attributes.Append(xAttribute);
            xAttribute = _XMLDoc.CreateAttribute("ID");
            xAttribute.InnerText = Exporter.GetSessionID(xForm);
            _CurrentSession.Attributes.Append(xAttribute);
            try
            {
                // Appending to DocumentElement needs CreateNew or LoadExisting to have set a root
                // element first.
                _XMLDoc.DocumentElement.AppendChild(_CurrentSession);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Adds the attribute.
        /// </summary>
        /// <param name="xElement">The x element.</param>
        /// <param name="strAttributeName">Name of the string attribute.</param>
        /// <param name="strAttributeValue">The string attribute value.</param>
        private void AddAttribute(XmlElement xElement, string strAttributeName, string strAttributeValue)
        {
            // Shared helper that creates the attribute from _XMLDoc, so it can only be attached to
            // elements of that same document.
            XmlAttribute xAttribute = _XMLDoc.CreateAttribute(strAttributeName);
            xAttribute.InnerText = strAttributeValue;
            xElement.Attributes.Append(xAttribute);
        }

        /// <summary>
        /// Writes the grid data.
        /// </summary>
        /// <param name="xGrid">The x grid.</param>
        /// <param name="xDataMap">The x data map.</param>
        /// <param name="parentNode">The parent node.</param>
        private void WriteGridData(TalroVel.MiForms.Grid xGrid, DataMap xDataMap, XmlElement parentNode)
        {
            // A grid gets one FIELD element whose children depend on the runtime type of its
            // value. The FIELD is appended even when the grid has no current data, and then holds
            // only NAME and CAPTION.
            XmlElement xField = _XMLDoc.CreateElement("FIELD");
            AddAttribute(xField, "NAME", xDataMap.CustField);
            AddAttribute(xField, "CAPTION", xGrid.Caption);
            if (xGrid.CurrentData != null)
            {
                DateTime timeStamp = xGrid.CurrentData.Timestamp;
                // The invariant culture fixes the layout: a two-digit month, a two-digit day, a
                // four-digit year, then a 24-hour time with seconds, whatever the current culture
                // is.
                AddAttribute(xField, "TIMESTAMP", timeStamp.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                // Only DataTable, DataSet and IList values produce content. Any other value,
                // including null, leaves the FIELD with just NAME, CAPTION and TIMESTAMP.
                if (xGrid.Value is DataTable)
                {
                    AddAttribute(xField, "TYPE", "System.Data.DataTable");
                    DataTable xDataTable = (DataTable)xGrid.Value;
                    XmlElement xTableNode = _XMLDoc.CreateElement("DATA_TABLE");
                    AddAttribute(xTableNode, "NAME", xDataTable.TableName);
                    xField.AppendChild(xTableNode);
                    // Each row becomes a ROW and each column a COLUMN named after it. For columns
                    // Qty and Note and one row (2, DBNull), the row holds COLUMN Qty with text 2
                    // and COLUMN Note with no text, because DBNull converts to an empty string and
                    // the text is then left unset.
                    foreach (DataRow xRow in xDataTable.Rows)
                    {
                        XmlElement xRowNode = _XMLDoc.CreateElement("ROW");
                        xTableNode.AppendChild(xRowNode);
                        foreach (DataColumn xColumn in xDataTable.Columns)
                        {
                            XmlElement xColumnNode = _XMLDoc.CreateElement("COLUMN");
                            AddAttribute(xColumnNode, "NAME", xColumn.ColumnName);
                            if (!string.IsNullOrEmpty(xRow[xColumn].ToString()))
                            {
                                xColumnNode.InnerText = xRow[xColumn].ToString();
                            }
                            xRowNode.AppendChild(xColumnNode);
                        }
                    }
                }
                else if (xGrid.Value is DataSet)
                {
                    AddAttribute(xField, "TYPE", "System.Data.DataSet");
                    DataSet xDataSet = (DataSet)xGrid.Value;
                    XmlElement xDataSetNode = _XMLDoc.CreateElement("DATA_SET");
                    AddAttribute(xDataSetNode, "NAME", xDataSet.DataSetName);
                    xField.AppendChild(xDataSetNode);
                    // A DataSet adds one DATA_TABLE per table inside a DATA_SET element, each laid
                    // out like the single-table case.
                    foreach (DataTable xDataTable in xDataSet.Tables)
                    {
                        XmlElement xTableNode = _XMLDoc.CreateElement("DATA_TABLE");
                        AddAttribute(xTableNode, "NAME", xDataTable.TableName);
                        xDataSetNode.AppendChild(xTableNode);
                        foreach (DataRow xRow in xDataTable.Rows)
                        {
                            XmlElement xRowNode = _XMLDoc.CreateElement("ROW");
                            xTableNode.AppendChild(xRowNode);
                            foreach (DataColumn xColumn in xDataTable.Columns)
                            {
                                XmlElement xColumnNode = _XMLDoc.CreateElement("COLUMN");
                                AddAttribute(xColumnNode, "NAME", xColumn.ColumnName);
                                // Unlike the single-table branch, the COLUMN text is assigned even
                                // when the value converts to an empty string.
                                xColumnNode.InnerText = xRow[xColumn].ToString();
                                xRowNode.AppendChild(xColumnNode);
                            }
                        }
                    }
                }
                else if (xGrid.Value is System.Collections.IList)
                {
                    // For lists, TYPE records the runtime type name. Each entry becomes an ITEM
                    // using its ToString(), and an element that is null gives an empty ITEM.
                    AddAttribute(xField, "TYPE", xGrid.Value.GetType().ToString());
                    foreach (object xItem in (System.Collections.IList)xGrid.Value)
                    {
                        XmlElement xItemNode = _XMLDoc.CreateElement("ITEM");
                        xItemNode.InnerText = Convert.ToString(xItem);
                        xField.AppendChild(xItemNode);
                    }
                }
            }
            parentNode.AppendChild(xField);
        }

        /// <summary>
        /// Writes the image annotation data.
        /// </summary>
        /// <param name="imgAnnotation">The img annotation.</param>
        /// <param name="dataMap">The data map.</param>
        /// <param name="parentNode">The parent node.</param>
        private void WriteImageAnnotation(ImageAnnotation imgAnnotation, DataMap dataMap, XmlElement parentNode)
        {
            // An image annotation is written as one FIELD holding an IMAGE element for each of its
            // images that is still present.
            XmlElement xField = _XMLDoc.CreateElement("FIELD");
            AddAttribute(xField, "NAME", dataMap.CustField);
            AddAttribute(xField, "CAPTION", imgAnnotation.Caption);
            foreach (ImageData imgData in imgAnnotation.ImageData)
            {
                // Images whose RemovedUser is set count as removed and are left out of the export
                // entirely.
                if (imgData.RemovedUser == null)
                {
                    XmlElement xImage = _XMLDoc.CreateElement("IMAGE");
                    AddAttribute(xImage, "TIMESTAMP", imgData.AddedTimestamp.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                    AddAttribute(xImage, "ROTATION", imgData.Rotation.ToString());
                    AddAttribute(xImage, "CAPTION", imgData.Caption);
                    foreach (ImageTag xTag in imgData.Tags)
                    {
                        XmlElement xTagNode = _XMLDoc.CreateElement("TAG");
                        AddAttribute(xTagNode, "DATE", xTag.Date.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        AddAttribute(xTagNode, "TYPE", xTag.Type);
                        AddAttribute(xTagNode, "USER", xTag.User);
                        AddAttribute(xTagNode, "VALUE", xTag.Value);
                        xImage.AppendChild(xTagNode);
                    }
                    // The image content comes from AttachmentContent when that is present.
                    // Otherwise the form's attachments are searched, and the bytes of the first
                    // one with a matching ID are written as Base64. With no match, no image data
                    // is written.
                    if (!string.IsNullOrEmpty(imgData.AttachmentContent))
                    {
                        xImage.InnerText = imgData.AttachmentContent;
                    }
                    else
                    {
                        foreach (AttachmentData attachmentData in imgAnnotation.ParentForm.Attachments)
                        {
                            if (attachmentData.ID == imgData.AttachmentID)
                            {
                                xImage.InnerText = Convert.ToBase64String(attachmentData.BinaryData);
                                break;
                            }
                        }
                    }
                    xField.AppendChild(xImage);
                }
            }
            parentNode.AppendChild(xField);
        }

        /// <summary>
        /// Writes the data.
        /// </summary>
        /// <param name="xForm">The x form.</param>
        /// <param name="xDataPath">The x data path.</param>
        /// <param name="parentNode">The parent node.</param>
        private void WriteData(Form xForm, XMLDataPath xDataPath, XmlElement parentNode)
        {
            // The map list comes either from every control on every page whose ShouldExportData is
            // true, mapped under its own name for both MiField and CustField, or from the
            // datapath's configured DataMaps in their stored order.
            List<DataMap> dataMaps = new List<DataMap>();
            if (xDataPath.IncludeAllFields)
            {
                foreach (FormPage xPage in xForm.Pages)
                {
                    foreach (FormControl xField in xPage.Controls)
                    {
                        if (xField.ShouldExportData)
                        {
                            DataMap xMap = new DataMap(xField.Name, xField.Name);
                            dataMaps.Add(xMap);
                        }
                    }
                }
            }
            else
            {
                foreach (DataMap xDataMap in xDataPath.DataMaps)
                {
                    dataMaps.Add(xDataMap);
                }
            }
            foreach (DataMap xDataMap in dataMaps)
            {
                string strValue = "";
                string strCaption = "";
                // The value returned for timestamp 0 acts as a "no timestamp" sentinel, and -1
                // marks a confidence or length that was never found. Each of these attributes is
                // written only when a real value has replaced its sentinel.
                DateTime RecoTimestamp = DateTimeUtils.UnixTimestampToDateTime(0);
                DateTime Timestamp = RecoTimestamp;
                int nRecoConfidence = -1;
                int nSuggestedLength = -1;
                // Cleared when a grid or image annotation has already written its own FIELD, so
                // the generic FIELD below is not added a second time.
                bool bExportNode = true;
                // A designer value wins over the control, and the control is then not looked up.
                // Such a FIELD gets an empty CAPTION and no timestamp, length or confidence.
                if (!string.IsNullOrEmpty(xDataMap.DesignerValue))
                {
                    strValue = xDataMap.DesignerValue;
                }
                else
                {
                    // A MiField that names no control gives null here. Both casts then fail, the
                    // value still comes from GetDataMapValue, and the caption stays empty.
                    FormControl xField = xForm.GetFormControlByName(xDataMap.MiField);
                    TalroVel.MiForms.Grid grid = xField as TalroVel.MiForms.Grid;
                    if (grid != null)
                    {
                        WriteGridData(grid, xDataMap, parentNode);
                        bExportNode = false;
                    }
                    else
                    {
                        ImageAnnotation imgAnnotation = xField as ImageAnnotation;
                        if (imgAnnotation != null)
                        {
                            WriteImageAnnotation(imgAnnotation, xDataMap, parentNode);
                            bExportNode = false;
                        }
                        else
                        {
                            strValue = GetDataMapValue(xForm, xDataMap);
                            if (xField != null)
                            {
                                strCaption = xField.Caption;
                                if (xField.CurrentData != null)
                                {
                                    Timestamp = xField.CurrentData.Timestamp;
                                }
                                // For a Freeform with an empty Value but with ink, the timestamp
                                // of the last ink entry replaces the data timestamp. For example,
                                // strokes at 10:00 and 10:02 give 10:02.
                                if (xField is Freeform && string.IsNullOrEmpty(xField.Value) && xField.HasInk())
                                {
                                    Timestamp = ((InkData)xField.InkData[xField.InkData.Count - 1]).Timestamp;
                                }
                                // compare on the exact type, as CTextField is a derivation of CTextBox
                                else if (xField.GetType() == typeof(CTextField) || xField.GetType() == typeof(CTextBox))
                                {
                                    CTextField c_t_field = xField as CTextField;

                                    if (c_t_field != null)
                                    {
                                        // A CTextField reports CharSpecLength when it is non-zero
                                        // and otherwise its box count; for example, CharSpecLength
                                        // 0 with 8 boxes gives SUGGESTED_LENGTH 8. A plain
                                        // CTextBox fails the cast and gets no length, but still
                                        // gets a confidence.
                                        if (c_t_field.CharSpecLength != 0)
                                        {
                                            nSuggestedLength = c_t_field.CharSpecLength;
                                        }
                                        else
                                        {
                                            nSuggestedLength = c_t_field.Boxes.Count;
                                        }
                                    }
                                    if (xField.CurrentData != null)
                                    {
                                        // Math.Round uses banker's rounding by default, so a
                                        // confidence of 87.5 is written as 88 and 86.5 as 86.
                                        nRecoConfidence = (int)Math.Round(xField.CurrentData.RecoConfidence);
                                    }
                                }
                                else if (xField.GetType() == typeof(TalroVel.MiForms.InkEdit) && ((TalroVel.MiForms.InkEdit)xField).SingeLine)
                                {
                                    // The InkEdit control does not store the maximum number of characters it outputs,
                                    // so the default text field length of 255 is used as its suggested length.
                                    nSuggestedLength = 255;
                                }
                            }
                        }
                    }
                }
                if (bExportNode)
                {
                    XmlElement xField = _XMLDoc.CreateElement("FIELD");
                    // The value becomes the element text only when it is non-empty, so an empty
                    // value leaves a FIELD with attributes only. NAME and CAPTION are always
                    // written, even when empty.
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        xField.InnerText = strValue;
                    }
                    AddAttribute(xField, "NAME", xDataMap.CustField);
                    AddAttribute(xField, "CAPTION", strCaption);
                    if (nSuggestedLength > -1)
                    {
                        AddAttribute(xField, "SUGGESTED_LENGTH", nSuggestedLength.ToString());
                    }
                    if (Timestamp != RecoTimestamp)
                    {
                        AddAttribute(xField, "TIMESTAMP", Timestamp.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                    }
                    if (nRecoConfidence != -1)
                    {
                        AddAttribute(xField, "RECO_CONF", nRecoConfidence.ToString());
                    }
                    parentNode.AppendChild(xField);
                }
            }
            // Subform sessions are written after all of this form's fields, each as a SUBFORM
            // child of the same parent. WriteData then recurses into each one with the same
            // datapath, so its maps and IncludeSubformData apply at every nesting level.
            if (xDataPath.IncludeSubformData)
            {
                foreach (SubformSession xSess in xForm.SubformSessions)
                {
                    XmlElement subform = _XMLDoc.CreateElement("SUBFORM");
                    XmlAttribute iA = _XMLDoc.CreateAttribute("ID");
                    iA.Value = xSess.SubformIdentity;
                    subform.Attributes.Append(iA);
                    // SESSION_ID is added only when the subform has session data. The FORM_NAME
                    // and FORM_DESCRIPTION values are empty when the session has no form.
                    if (xSess.Form != null && xSess.Form.SessionData.Count > 0)
                    {
                        // Only the first SessionData entry supplies the SESSION_ID.
                        SessionData data = xSess.Form.SessionData[0] as SessionData;
                        iA = _XMLDoc.CreateAttribute("SESSION_ID");
                        iA.Value = data.SessionID;
                        subform.Attributes.Append(iA);
                    }
                    iA = _XMLDoc.CreateAttribute("FORM_ID");
                    iA.Value = xSess.FormID;
                    subform.Attributes.Append(iA);
                    iA = _XMLDoc.CreateAttribute("FORM_NAME");
                    iA.Value = xSess.Form != null ? xSess.Form.Name : "";
                    subform.Attributes.Append(iA);
                    iA = _XMLDoc.CreateAttribute("FORM_DESCRIPTION");
                    iA.Value = xSess.Form != null ? xSess.Form.Description : "";
                    subform.Attributes.Append(iA);
                    parentNode.AppendChild(subform);
                    if (xSess.Form != null)
                    {
                        WriteData(xSess.Form, xDataPath, subform);
                    }
                }
            }
        }

        /// <summary>
        /// Exports the images.
        /// </summary>
        /// <param name="xForm">The x form.</param>
        /// <param name="xDataPath">The x data path.</param>
        /// <returns></returns>
        private bool ExportImages(Form xForm, XMLDataPath xDataPath, ref ExportResult xResult)
        {
            // Mirrors the map selection in WriteData. With IncludeAllFields, every Freeform
            // control is mapped under its own name; otherwise the datapath's ImageMaps are used as
            // stored.
            List<ImageMap> imageMaps = new List<ImageMap>();
            if (xDataPath.IncludeAllFields)
            {
                foreach (FormPage xPage in xForm.Pages)
                {
                    foreach (FormControl xField in xPage.Controls)
                    {
                        Freeform xFreeform = xField as Freeform;
                        if (xFreeform != null)
                        {
                            ImageMap xMap = new ImageMap(xField.Name, xField.Name);
                            imageMaps.Add(xMap);
                        }
                    }
                }
            }
            else
            {
                foreach (ImageMap xImageMap in xDataPath.ImageMaps)
                {
                    imageMaps.Add(xImageMap);
                }
            }
            // Numbers this form's exported images and grows only after a successful export. A form
            // with FormID F1 and two maps gives the image names F1-0 and F1-1.
            int i = 0;
            {
                ImageMapExporter imagemapExporter = new ImageMapExporter(xForm);
                foreach (ImageMap xImageMap in imageMaps)
                {
                    string strImageName = "";
                    // ImageMapExporter saves the image through its FileExporter base, depending on the storage type
                    strImageName = imagemapExporter.ExportImage(xForm, xDataPath, xImageMap, (xForm.FormID + "-" + i.ToString()), ref xResult);
                    if (!string.IsNullOrEmpty(strImageName))
                    {
                        XmlElement xImage = _XMLDoc.CreateElement("IMAGE");
                        Freeform xOrigZoningFF = xForm.GetFormControlByName(xImageMap.MiField) as Freeform;
                        // The saved name is written as text unless the map points at a Freeform
                        // that has no ink, in which case the IMAGE carries only attributes. A
                        // MiField naming a non-Freeform control, or no control at all, still gets
                        // the name.
                        if (xOrigZoningFF == null || xOrigZoningFF.HasInk())
                            xImage.InnerText = strImageName;
                        AddAttribute(xImage, "NAME", xImageMap.CustField);
                        string strMapCat = "";
                        // TYPE stays empty for an ImageMapType outside the three cases listed.
                        switch (xImageMap.Type)
                        {
                            case ImageMapType.Field:
                                strMapCat = "FIELD";
                                break;
                            case ImageMapType.Page:
                                strMapCat = "PAGE";
                                break;
                            case ImageMapType.Region:
                                strMapCat = "REGION";
                                break;
                        }
                        AddAttribute(xImage, "TYPE", strMapCat);
                        switch (xImageMap.Format)
                        {
                            case ImageMapFormat.BMP:
                                strMapCat = "image/bmp";
                                break;
                            case ImageMapFormat.GIF:
                                strMapCat = "image/gif";
                                break;
                            case ImageMapFormat.JPEG:
                                strMapCat = "image/jpeg";
                                break;
                            case ImageMapFormat.PNG:
                                strMapCat = "image/png";
                                break;
                            case ImageMapFormat.TIFF:
                                strMapCat = "image/tiff";
                                break;
                        }
                        AddAttribute(xImage, "FORMAT", strMapCat);
                        // RESOLUTION uses the pattern 0.00, so it always has two decimal places.
                        AddAttribute(xImage, "RESOLUTION", Culture.DoubleToString(xImageMap.Resolution, "0.00"));
                        AddAttribute(xImage, "DEPTH", xImageMap.ColorDepth.ToString());
                        // Images go directly under the SESSION element, after the FIELD and
                        // SUBFORM elements that WriteData has already written.
                        _CurrentSession.AppendChild(xImage);
                        i++;
                    }
                    else
                    {
                        // The first image that yields no name stops the loop. IMAGE elements
                        // already added stay in the document, but ExportXML then marks the export
                        // as failed and does not save it.
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Exports the XML.
        /// </summary>
        /// <param name="xForm">The x form.</param>
        /// <param name="xDataPath">The x data path.</param>
        /// <returns></returns>
        internal ExportResult ExportXML(Form xForm, XMLDataPath xDataPath)
        {

            // Success starts true, and each later stage runs only while it is still true, so the
            // message of the first failure is the one returned.
            ExportResult xResult = new ExportResult();
            xResult.Success = true;
            xResult.DataPathName = xDataPath.Name;
            // A datapath without IncludeAllFields needs at least one data map or image map. With
            // none, the export is marked as failed, but the file is still located and possibly
            // loaded below.
            if (!xDataPath.IncludeAllFields && xDataPath.DataMaps.Count + xDataPath.ImageMaps.Count == 0)
            {
                xResult.Success = false;
                xResult.ResultMessage = DataPathExportModule.rm.GetString("No datamaps or imagemaps in datapath.");
            }
            string strFileName = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, xDataPath.FileName, ref xResult);
            // An empty expanded name skips the existence check and starts a new document.
            if (!string.IsNullOrEmpty(strFileName))
            {
                // Load the existing file whether it is local or in cloud storage; the storage-specific
                // FileExporter implementation decides whether the file exists.
                if (!this.FileExists(xForm.CurrentCredentials.CustomerID, strFileName))
                {
                    // A missing file starts a new document without taking the mutex, since only
                    // LoadExisting acquires it.
                    CreateNew();
                }
                else if (!LoadExisting(xForm.CurrentCredentials.CustomerID, strFileName))
                {
                    xResult.Success = false;
                    xResult.ResultMessage = DataPathExportModule.rm.GetString("Could not load existing file.");
                }
            }
            else
            {
                CreateNew();
            }
            if (xResult.Success)
            {
                // Must come before WriteData and ExportImages, because both append to the
                // _CurrentSession element this creates.
                AddSession(xForm);
            }
            if (xResult.Success)
            {
                try
                {
                    // Exceptions from writing fields, including those from the grid, image
                    // annotation and subform writers, are caught here, and their message becomes
                    // the result message.
                    WriteData(xForm, xDataPath, _CurrentSession);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    xResult.Success = false;
                    xResult.ResultMessage = ex.Message;
                }
            }
            if (xResult.Success)
            {
                try
                {
                    // ExportImages can also change xResult through the ref parameter. A false
                    // return replaces the message with a generic one.
                    if (!ExportImages(xForm, xDataPath, ref xResult))
                    {
                        xResult.Success = false;
                        xResult.ResultMessage = DataPathExportModule.rm.GetString("Could not export imagepaths.");
                    }
                }
                catch (Exception ex)
                {
                    xResult.Success = false;
                    xResult.ResultMessage = DataPathExportModule.rm.GetString("Could not export imagepaths.") + " " + ex.Message;
                }
            }
            if (xResult.Success)
            {
                try
                {
                    // The whole document, including any earlier sessions from a loaded file, is
                    // serialized to memory and passed as bytes to SaveFile with the xml extension.
                    // SaveFile's return value is reported as ExpandedFilePath.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        _XMLDoc.Save(ms);

                        // SaveFile delegates to the storage-specific FileExporter implementation.
                        xResult.ExpandedFilePath = this.SaveFile(strFileName, xForm, "xml", "", ms.ToArray(), "");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    xResult.Success = false;
                    // The file name and the exception message are passed as the two format
                    // arguments of the localized message.
                    xResult.ResultMessage = String.Format(
                        DataPathExportModule.rm.GetString("Could not write XML file:"),
                        strFileName,
                        ex.Message);
                }
            }
            // Runs on both success and failure paths, after saving has finished or been skipped.
            // ReleaseMutex must be called on the thread that called WaitOne, which holds because
            // both happen within this one call.
            if (_XMLFileMutex != null)
            {
                _XMLFileMutex.ReleaseMutex();
                _XMLFileMutex = null;
            }
            // Constructing from Ticks keeps the local clock reading but gives the value an
            // unspecified Kind.
            xResult.Timestamp = new DateTime(System.DateTime.Now.Ticks);
            return xResult;
        }
        #endregion Public Methods
    }
}
