/*
 * Exports field values from a Mi-Forms form into an XFDL document carried as one of that form's
 * attachments, then writes the filled document to disk. Export runs a fixed chain: the attachment
 * is written to a temporary file, the DTK environment is initialized and the file read into a form
 * node, each mapping item is pushed into that node, the node is written to the expanded target
 * path, and then the node is destroyed and the temporary file removed. Each stage stores any
 * exception it catches in a shared field and reports failure by returning false, so a later stage
 * runs only after the earlier ones succeed. WorkplaceFormsMapping builds the item list from a data
 * path's field maps and image maps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IFS_COM_API;
using TalroVel.MiForms;

namespace TalroVel.MiForms.DataPaths
{
    /// <summary>
    /// Class for handling export to Workplace Forms, inheriting from Exporter
    /// </summary>
    public class WorkplaceFormsExporter : Exporter
    {
        private string _WorkplaceFormsFileName = "";
        private string _AttachmentID = "";
        private TalroVel.MiForms.Form _Form;
        private WorkplaceFormsMapping _Mapping;
        /// <summary>
        /// The DTK environment, XFDL reader and loaded form node are set by InitWPF and then used
        /// by ExportFields, SaveWPFForm and UninitWPF.
        /// </summary>
        private DTK _DTK;
        private XFDL _XFDL;
        private IFormNodeP _WPFForm;
        /// <summary>
        /// Holds the exception caught by a stage; Export appends its message to the failure text.
        /// </summary>
        private Exception _Exception;

        /// <summary>
        /// The Mi-Forms Form to export fields from
        /// </summary>
        public TalroVel.MiForms.Form Form
        {
            get { return _Form; }
            set { _Form = value; }
        }

        /// <summary>
        /// Filename for the generated WorkplaceForms file
        /// </summary>
        public string WorkplaceFormsFileName
        {
            get { return _WorkplaceFormsFileName; }
            set { _WorkplaceFormsFileName = value; }
        }

        /// <summary>
        /// AttachmentID to set original XFDL to
        /// </summary>
        public string AttachmentID
        {
            get { return _AttachmentID; }
            set { _AttachmentID = value; }
        }

        /// <summary>
        /// Mapping to execute
        /// </summary>
        public WorkplaceFormsMapping Mapping
        {
            get { return _Mapping; }
            set { _Mapping = value; }
        }

        /// <summary>
        /// Detach the XFD data from the Mi-Forms form
        /// </summary>
        private string DetachXFDL()
        {
            // Only the first attachment whose ID equals AttachmentID is written out; the empty
            // string returned when none matches is what Export treats as a missing attachment.
            foreach (AttachmentData ad in  _Form.Attachments)
            {
                if (ad.ID == _AttachmentID)
                {
                    // The bytes go to a temporary file so the DTK can read the XFDL from disk;
                    // Export deletes this file after the run.
                    string tempFile = Path.GetTempFileName() + ".xfd";
                    FileStream fs = File.Open(tempFile, FileMode.Create);
                    fs.Write(ad.BinaryData, 0, ad.BinaryData.Length);
                    fs.Close();
                    return tempFile;
                }
            }
            return "";
        }

        /// <summary>
        /// Initialize Workplace Forms environment
        /// </summary>
        private bool InitWPF(string xfdFile)
        {
            bool result = false;
            try
            {
                _DTK = new DTKClass();
                _DTK.IFSInitialize("Mi-FormsWorkplaceForms", "6.0.0", "7.0.0");
                _XFDL = new XFDLClass();
                // The loaded form node is kept in a field for the later field export, save and
                // destroy steps.
                _WPFForm = _XFDL.ReadForm(xfdFile, 0);
                result = true;
            }
            catch (Exception ex)
            {
                // A failure leaves _Exception set and returns false, which Export turns into the
                // initialization error message.
                _Exception = ex;
            }
            return result;
        }

        /// <summary>
        /// Export the form fields into the Workplace Forms data
        /// </summary>
        private bool ExportFields()
        {
            bool result = false;
            try
            {
                // Items are processed in list order; an exception on any item stops the loop,
                // leaves the values already written in place and makes the method return false.
                foreach (WorkplaceFormsMappingItem item in _Mapping.Items)
                {
                    string valueToSet = "";

                    if (item.WorkplaceFormsControlIsImage)
                    {
                        // For image items the control name is split on dots: the first segment
                        // names the node to dereference and the second segment becomes the
                        // enclosure name, so "PAGE1.photo" encloses into node "PAGE1" under
                        // "photo". A name without a dot throws at index 1 and fails the export.
                        IFormNodeP imageNode = _WPFForm.DereferenceEx(null, item.WorkplaceFormsControlName.Split('.')[0], 0, 1 << 17 | 1 << 18, null);
                        TalroVel.MiForms.RenderEngine re = new RenderEngine();
                        // The control is rendered to a bitmap, saved as a PNG temporary file,
                        // enclosed into the node, and then the file is deleted.
                        System.Drawing.Bitmap b = re.RenderField(item.MiFormsControl, 118.11023622047244D);
                        string tempFileName = Path.GetTempFileName() + ".png";
                        b.Save(tempFileName);
                        b.Dispose();
                        imageNode.EncloseFile(tempFileName, "image/png", "Mi-FormsImageExports", item.WorkplaceFormsControlName.Split('.')[1]);
                        File.Delete(tempFileName);
                    }
                    else
                    {
                        if (item.WorkplaceFormsControlIsCheckbox)
                        {
                            // A checkbox group counts as checked when its value is non-empty, and
                            // a single checkbox only when its value equals its design value. Any
                            // other control flagged as a checkbox leaves the value empty.
                            if (item.MiFormsControl is TalroVel.MiForms.CheckboxGroup)
                            {
                                if (!String.IsNullOrEmpty(item.MiFormsControl.Value))
                                {
                                    valueToSet = "on";
                                }
                                else
                                {
                                    valueToSet = "off";
                                }
                            }
                            else
                            {
                                if (item.MiFormsControl is TalroVel.MiForms.Checkbox)
                                {
                                    if (item.MiFormsControl.Value == ((TalroVel.MiForms.Checkbox)item.MiFormsControl).DesignValue)
                                    {
                                        valueToSet = "on";
                                    }
                                    else
                                    {
                                        valueToSet = "off";
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Plain fields copy the Mi-Forms value unchanged.
                            valueToSet = item.MiFormsControl.Value;
                        }
                        // Text and checkbox values are written to the node's value option: for
                        // example, control "NAME" is set through "NAME.value". Image items skip
                        // this step.
                        _WPFForm.SetLiteralByRef(item.WorkplaceFormsControlName + ".value", 0, valueToSet);
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                _Exception = ex;
            }
            return result;
        }

        /// <summary>
        /// Save the Workplace Forms data to disk
        /// </summary>
        private bool SaveWPFForm(ref TalroVel.MiForms.ExportResult exportResult)
        {
            bool result = false;
            try
            {
                // The target name comes from the base class ExpandPath applied to the file name
                // template. The directory is created first so that WriteForm does not fail on a
                // missing folder.
                string filename = ExpandPath(_Form, "", "", _WorkplaceFormsFileName, ref exportResult);
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filename));
                _WPFForm.WriteForm(filename, null, 0);
                result = true;
            }
            catch (Exception ex)
            {
                _Exception = ex;
            }
            return result;
        }

        /// <summary>
        /// Uninit Workplace Forms environment
        /// </summary>
        private bool UninitWPF()
        {
            bool result = false;
            try
            {
                // Destroy is called only when InitWPF got as far as reading the form; Export
                // ignores the return value.
                if (_WPFForm != null)
                {
                    _WPFForm.Destroy();
                } 
                result = true;
            }
            catch (Exception ex)
            {
                _Exception = ex;
            }
            return result;
        }

        /// <summary>
        /// Export the field values to Workplace Forms structure
        /// </summary>
        public ExportResult Export()
        {
            TalroVel.MiForms.ExportResult exportResult = new TalroVel.MiForms.ExportResult();
            string erm = "";
            bool retVal = true;
            try
            {
                string xfdFile = "";
                // Each stage runs only while retVal is still true, and erm takes the message of
                // the first stage that failed.
                xfdFile = DetachXFDL();
                if (String.IsNullOrEmpty(xfdFile))
                {
                    retVal = false;
                    erm = DataPathExportModule.rm.GetString("Err_WPF_Attachment");
                }
                if (retVal)
                {
                    retVal = InitWPF(xfdFile);
                    if (!retVal)
                    {
                        erm = DataPathExportModule.rm.GetString("Err_WPF_Init");
                    }
                }
                if (retVal)
                {
                    retVal = ExportFields();
                    if (!retVal)
                    {
                        erm = DataPathExportModule.rm.GetString("Err_WPF_ExportField");
                    }
                }
                if (retVal)
                {
                    retVal = SaveWPFForm(ref exportResult);
                    if (!retVal)
                    {
                        erm = DataPathExportModule.rm.GetString("Err_WPF_Save");
                    }
                }
                // Cleanup runs after the stages whatever their outcome, unless an exception
                // escapes into the outer catch.
                UninitWPF();
                if (File.Exists(xfdFile))
                {
                    File.Delete(xfdFile);
                }
            }
            catch (Exception ex)
            {
                // This catches exceptions that no stage handles itself, such as those from
                // DetachXFDL or from cleanup.
                _Exception = ex;
                erm = DataPathExportModule.rm.GetString("Err_WPF_Generic");
            }
            exportResult.Success = retVal;
            if (!retVal)
            {
                if (_Exception != null)
                {
                    // The stored exception's message is appended after a blank line, and the whole
                    // text is then placed into the Err_WPF_Export format string.
                    erm = erm + "\r\n\r\n" + _Exception.Message;
                }
                exportResult.ResultMessage = String.Format(DataPathExportModule.rm.GetString("Err_WPF_Export"), erm);
            }
            exportResult.Timestamp = DateTime.Now;
            return exportResult;
        }

        /// <summary>
        /// Export the field values to Workplace Forms structure
        /// </summary>
        public ExportResult Export(WorkplaceFormsDataPath dataPath)
        {
            // Settings from the data path replace any set earlier and a new mapping is built, so
            // Form must already be assigned before this call.
            _AttachmentID = dataPath.AttachmentID;
            _WorkplaceFormsFileName = dataPath.FileName;
            _Mapping = new WorkplaceFormsMapping();
            _Mapping.SetupFromDataPath(dataPath, _Form);
            ExportResult exportResult = Export();
            exportResult.DataPathName = dataPath.Name;
            return exportResult;
        }
    }

    /// <summary>
    /// Links one Mi-Forms control to a Workplace Forms control name, with flags that choose image,
    /// checkbox or plain text handling in ExportFields.
    /// </summary>
    public class WorkplaceFormsMappingItem
    {
        private TalroVel.MiForms.FormControl _MiFormsControl;
        private string _WorkplaceFormsControlName = "";
        private bool _WorkplaceFormsControlIsCheckbox = false;
        private bool _WorkplaceFormsControlIsImage = false;

        public TalroVel.MiForms.FormControl MiFormsControl
        {
            get { return _MiFormsControl; }
            set { _MiFormsControl = value; }
        }

        public string WorkplaceFormsControlName
        {
            get { return _WorkplaceFormsControlName; }
            set { _WorkplaceFormsControlName = value; }
        }

        /// <summary>
        /// Treat WPF value as a checkbox
        /// </summary>
        public bool WorkplaceFormsControlIsCheckbox
        {
            get { return _WorkplaceFormsControlIsCheckbox; }
            set { _WorkplaceFormsControlIsCheckbox = value; }
        }

        /// <summary>
        /// Treat WPF value as an image
        /// </summary>
        public bool WorkplaceFormsControlIsImage
        {
            get { return _WorkplaceFormsControlIsImage; }
            set { _WorkplaceFormsControlIsImage = value; }
        }
    }

    /// <summary>
    /// Ordered list of mapping items that ExportFields walks.
    /// </summary>
    public class WorkplaceFormsMapping
    {
        private List<WorkplaceFormsMappingItem> _Items = new List<WorkplaceFormsMappingItem>();

        public List<WorkplaceFormsMappingItem> Items
        {
            get { return _Items; }
        }

        /// <summary>
        /// Initialize Workplace Forms export using the specified Workplace Forms datapath. Resolve all form controls 
        /// against the specified Mi-Forms
        /// </summary>
        public void SetupFromDataPath(DataPath dataPath, TalroVel.MiForms.Form form)
        {
            // Field maps are added before image maps; a map whose Mi-Forms field name resolves to
            // no control is skipped without error.
            foreach (DataMap dataMap in dataPath.DataMaps)
            {
                WorkplaceFormsMappingItem item = new WorkplaceFormsMappingItem();
                TalroVel.MiForms.FormControl fc = form.GetFormControlByName(dataMap.MiField);
                if (fc != null)
                {
                    item.MiFormsControl = fc;
                    item.WorkplaceFormsControlName = dataMap.CustField;
                    // The checkbox flag comes from the Mi-Forms control type, not from the target
                    // control.
                    if (fc is TalroVel.MiForms.Checkbox || fc is TalroVel.MiForms.CheckboxGroup)
                    {
                        item.WorkplaceFormsControlIsCheckbox = true;
                    }
                    _Items.Add(item);
                }
            }
            foreach (ImageMap imageMap in dataPath.ImageMaps)
            {
                WorkplaceFormsMappingItem item = new WorkplaceFormsMappingItem();
                TalroVel.MiForms.FormControl fc = form.GetFormControlByName(imageMap.MiField);
                if (fc != null)
                {
                    item.MiFormsControl = fc;
                    item.WorkplaceFormsControlName = imageMap.CustField;
                    item.WorkplaceFormsControlIsImage = true;
                    _Items.Add(item);
                }
            }
        }
    }
}
