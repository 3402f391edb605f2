using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Input;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Ink;
using TalroVel.MiForms.Canvas;
using TalroVel.MiForms.Scripting;
using TalroVel.CalreTo.Server.ServerInterface;

namespace TalroVel.MiForms
{
    public partial class MiFormsComponent : UserControl
    {
        #region Fields

        protected static License _xLicense = null;

        internal static Recognizer _RecognizerMS = null;
        protected static string m_strRecognizerResourceDir = "";

        protected static Mutex _InitMutex = new Mutex();

        private static object _Lock_OpenForm = new object();

        #endregion

        internal class UserDesigner : ControlDesigner
        {
            protected override void PreFilterProperties(IDictionary properties)
            {
                base.PreFilterProperties(properties);

                // Hide the following properties from designer users
                String[] strPropsToRemove = {  "BarcodeTimeout",
                                              "CurrentPen", 
                                              "CTextFieldRecoTimerInterval", 
                                              "FreeformRecoTimerInterval",
                                              "ScriptLogVerbose",
                                              "ShowAllFieldsTree",
                                              "ShowValidationWindow",
                                              "ShowVerificationWindow",
                                              "InkEnabled",
                                              "EraseMode",
                                              "FocusColor",
                                              "FocusWidth",
                                              "ShowCTextInkReview",
                                              "CTextInkReviewBG",
                                              "CTextInkReviewBorder",
                                              "CheckboxHighlightColor",
                                              "HighConfidenceCTextFieldColor",
                                              "LowConfidenceCTextFieldColor",
                                              "CanvasSize",
                                              "SizeCanvasWithComponent",
                                              "ShowFocus",
                                              "RecognitionResourcePath",                                              
                                              "ActiveForm",
                                              "VerificationTabBehavior",
                                              "VerificationTabCTextBehavior",
                                              "Forms",
                                              "RecognizerLanguage",
                                              "NoDisplayMode",
                                              "CurrentCredentials",
                                              "EraserWidth",  
                                              "License",
                                              "Recognizer",
                                              "PleaseWaitMsg",
                                              "ShowFloatingValidation",
                                              "DisplayRenderType",
                                              "InitError",
                                              "FloatingValidationWindow",
                                              "FloatingValidationWindowIcon",
                                              "ValidationWindowSize",
                                              "VerificationWindowSize"};

                foreach (string strProp in strPropsToRemove)
                {
                    properties.Remove(strProp);
                }
            }
        }

        #region PROCESS BARCODE SCANNERS
        /// <summary>
        /// Returns true when the character was taken by the barcode scanner logic, so callers must
        /// not also pass it to the focused field. Barcode capture only starts when the active form
        /// has at least one barcode control, but once capture has started, characters keep being
        /// buffered even if that check would fail.
        /// </summary>
        internal bool ProcessForBarcode(char keyChar)
        {
            //ignore this if there is no active form
            if(ActiveForm == null)
            {
                return false;
            }

            //if the form has a barcode
            if (ActiveForm.Form.FirstBarcode != null)
            {
                //start building a barcode string
                if (!_bAcceptingBarcode && keyChar == ActiveForm.Form.BarcodeStartChar)
                {
                    // The start character itself is not added to the buffer; the buffer is cleared
                    // here so a capture that was cut short earlier leaves nothing behind.
                    _bAcceptingBarcode = true;
                    ActiveForm.Form.BarcodeBuffer = "";
                    // The timer is started for one shot only (period Infinite). Each buffered
                    // character restarts it below, so the timeout measures the gap between
                    // characters, not the length of the whole scan.
                    _xBarcodeTimer.Change(_nBarcodeTimeout, Timeout.Infinite);
                    return true;
                }
                //stop building the string, check if a focused control can accept it, else accept at the first barcode in collection
                if (_bAcceptingBarcode && keyChar == ActiveForm.Form.BarcodeStopChar)
                {
                    // The stop character ends capture even when the buffer is empty, in which case
                    // an empty string is passed to AcceptScan.
                    _bAcceptingBarcode = false;
                    // The timer is stopped before the scan is delivered so its callback cannot
                    // fire on a capture that has already finished.
                    _xBarcodeTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    Barcode xControl = ActiveForm.Form.FirstBarcode;
                    // The type is compared exactly, so a focused control of a type derived from
                    // Barcode is not used, and the scan goes to the first barcode on the form
                    // instead.
                    if (ActiveForm.FocusControl != null && ActiveForm.FocusControl.GetType() == typeof(Barcode))
                    {
                        xControl = (Barcode)ActiveForm.FocusControl;
                    }
                    xControl.AcceptScan(ActiveForm.Form.BarcodeBuffer);
                    return true;
                }
            }
            //if accepting barcode, add this char to the barcode string.
            if (_bAcceptingBarcode)
            {
                // Every character between the start and stop characters is buffered, control
                // characters included, and the timeout window is reset on each one.
                _xBarcodeTimer.Change(_nBarcodeTimeout, Timeout.Infinite);
                ActiveForm.Form.BarcodeBuffer += keyChar;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns Char.MinValue when ToAscii does not produce exactly one character, which covers
        /// dead keys and keys with no ASCII mapping.
        /// </summary>
        private static char GetAsciiCharacter(int uVirtKey)
        {
            //Accepts a virtual key (uVirtKey), which contains
            //the character to test.
            //Returns the ASCII character code corresponding
            //to the key as a System.Char

            //Need to populate this array before making the call
            //to ToAscii
            var lpKeyState = new Byte[256];

            // ToAscii reads the shift and caps state from this array, so it has to hold the
            // current keyboard state or shifted characters map to the wrong case.
            GetKeyboardState(lpKeyState);

            var cChar = new Byte[2];
            // A return value of 1 means one character was written to cChar[0]. A value of 2 means
            // two characters were written, and that case is treated as no character.
            if (ToAscii(uVirtKey, 0, lpKeyState, cChar, 0) == 1)
            {
                return Convert.ToChar(cChar[0]);
            }
            return Char.MinValue;
        }

        private void formCanvas_TextInput(object sender, TextCompositionEventArgs e)
        {
            // The barcode check runs first, so the start and stop characters and anything between
            // them never reach the focused field.
            if(e.Text.Length > 0 && ProcessForBarcode(e.Text[0]))
            {
                //we are processing as a barcode, dont allow it to go to the canvas.
                e.Handled = true;
                return;
            }
            //bail out if there is no active form, or the keypress is a control character or there is no focus control, or its locked.
            if (ActiveForm == null || e.Text == "" || Char.IsControl(e.Text[0]) || _bAcceptingBarcode || ActiveForm.FocusControl == null || ActiveForm.FocusControl.Locked)
            {
                return;
            }

            // Only the first character of the composition is passed on; any further characters in
            // the same TextInput event are dropped.
            ActiveForm.FocusControl.HandleKey(e.Text.ElementAt(0));
            CTextField c = ActiveForm.FocusControl as CTextField;
            if (c != null)
            {
                formCanvas.ShowCTextCursor(c);
            }
        }
        /// <summary>
        /// This handler sees every key, and barcode characters are checked here again as well as in
        /// TextInput, because some characters only show up through this path.
        /// </summary>
        private void MiFormsComponent_KeyPress(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //bail out if no active form
            if (ActiveForm == null)
            {
                return;
            }

            int nIndex = -1;
            FormControl xNextFocusControl = null;

            //Get ascii.
            KeysConverter kc = new KeysConverter();
            // The WPF Key is converted to its name and then parsed back as a Windows Forms key.
            // Names that do not parse end the handler with the ArgumentException below, so those
            // keys get no tab or arrow handling.
            string szKeyPressed = kc.ConvertToString(e.Key);
            object xConvertedKey;
             
            try
            {
                xConvertedKey = kc.ConvertFrom(szKeyPressed);
            }
            catch (System.ArgumentException)
            {
                return;
            }

            char cAscii = Convert.ToChar(xConvertedKey);
            // The parsed key value is used as a virtual-key code. For example, a letter key parses
            // to its uppercase code, and ToAscii then applies the real shift state.
            char cChar = GetAsciiCharacter(cAscii);

            // If this returns true the key is consumed, and that includes Tab, so pressing Tab
            // during a scan never moves focus.
            if (ProcessForBarcode(cChar))
            {
                //we are accepting this as a barcode. dont allow movement to next control.
                //the canvas textinput should have caught it, but sometimes it will go undetected because of silly
                //ASCII conversions that are also causing the problem here.
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Tab)
            {
                //if just alt-tab, dont do anything.
                if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Alt)
                {
                    return;
                }

                //if tabbing within a grid (on a control within the grid)
                //  don't do anything
                if (ActiveForm != null &&
                    ActiveForm.FocusControl != null &&
                    ActiveForm.FocusControl is Grid)
                {
                    return;
                }

                bool bForward = true;
                // Only Shift on its own reverses the direction; Ctrl+Shift+Tab still moves
                // forward.
                if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Shift)
                {
                    bForward = false;	//go backwards
                }

                // nIndex is set by GetNextFocusControl; it stays -1 when the next control is on
                // the same page, and otherwise holds the zero-based index of the target page.
                xNextFocusControl = GetNextFocusControl(bForward, ref nIndex);

                if (xNextFocusControl != null)
                {

                    //show the cursor when the CTextField gains focus when 
                    //ShowCTextCursor is true.
                    CTextField textField = xNextFocusControl as CTextField;
                    if (textField != null)
                    {
                        textField.ResetCursor();
                    }

                    // GotoPage takes a one-based page number, so the index is increased by one.
                    if (nIndex != -1)
                    {
                        // CurrentPage is one-based, so one is taken off to index Pages. If the
                        // current page is hidden, this returns before both the page change and
                        // SetFocus, and e.Handled is not set.
                        if (m_xActiveForm != null && ((FormPage)(m_xActiveForm.Form.Pages[(m_xActiveForm.CurrentPage-1)])).Hidden)
                        {
                            return;
                        }
                        GotoPage(ActiveForm, nIndex + 1);
                    }
                    SetFocus(xNextFocusControl);
                }

                // Tab is always marked handled once it gets this far, even when no next control
                // was found, so focus never leaves the component through Tab.
                e.Handled = true;
                return;
            }

            // The keys below all act on a focused control; with no focus, only Tab and barcode
            // handling apply.
            if (ActiveForm.FocusControl == null)
            {
                return;
            }

            CTextField xCtrlTextField = ActiveForm.FocusControl as CTextField;

            //Left and Right Arrow Keys will let users move the cursor through the CTextField.
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                if (xCtrlTextField != null)
                {
                    xCtrlTextField.HandleCursorMove(e.Key);
                    formCanvas.ShowCTextCursor(xCtrlTextField);
                }
            }
            //navigate between checkbox group items with up down arrow keys - mutual exclusive only for now
            else if ((e.Key == Key.Down || e.Key == Key.Up) 
                        && ActiveForm.FocusControl as Checkbox != null)
            {
                Checkbox xCheckbox = (Checkbox)ActiveForm.FocusControl;
                // This assumes that every focused Checkbox has a CheckboxGroup as its parent; the
                // cast throws otherwise.
                CheckboxGroup xCtrlCheckboxGroup = (CheckboxGroup)xCheckbox.Parent;
                int nBoxIndex = xCtrlCheckboxGroup.Boxes.IndexOf(xCheckbox);
                if (e.Key == Key.Down)
                {
                    // Both directions wrap around. For example, with 3 boxes, Down from index 2
                    // goes to 0 and Up from index 0 goes to 2.
                    nBoxIndex++;
                    if (nBoxIndex >= xCtrlCheckboxGroup.Boxes.Count)
                        nBoxIndex = 0;
                }
                else
                {
                    nBoxIndex--;
                    if (nBoxIndex < 0)
                        nBoxIndex = xCtrlCheckboxGroup.Boxes.Count-1;
                }

                SetFocus((Checkbox)xCtrlCheckboxGroup.Boxes[nBoxIndex]);
                e.Handled = true;
                return;
            }

            // Backspace will let users remove a character preceding the cursor.
            if (e.Key == Key.Back)
            {
                // Backspace and Delete are only consumed for a CTextField. For other controls the
                // key falls through to the checks below, and e.Handled is not set.
                if (xCtrlTextField != null)
                {
                    xCtrlTextField.HandleBackspace();
                    formCanvas.ShowCTextCursor(xCtrlTextField);
                    return;
                }
            }

            // Delete will remove the character following the cursor.
            if (e.Key == Key.Delete)
            {
                if (xCtrlTextField != null)
                {
                    xCtrlTextField.HandleDelete();
                    formCanvas.ShowCTextCursor(xCtrlTextField);
                    return;
                }
            }


            // don't do anything if shift, ctrl or alt is pressed - the key press
            // will be read on the next key and modifier
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift
                || e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl
                || e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                return;
            }

            //check/uncheck mutually exclusive checkboxes - keep it simple.  no other
            //checkbox styles will work this way
            if (e.Key == Key.Space)
            {
                Checkbox xCheckbox = ActiveForm.FocusControl as Checkbox;
                if (xCheckbox != null)
                {                    
                    // Space toggles the box: a checked box (value equal to DesignValue) is cleared
                    // to "", and any other value sets it back to DesignValue.
                    if (xCheckbox.Value == xCheckbox.DesignValue)
                        xCheckbox.Value = "";
                    else
                        xCheckbox.Value = xCheckbox.DesignValue;
                    e.Handled = true;
                }
            }
        }
        #endregion
        #region User Validation Window Event Handlers
        private void ucValidation_SizeChanged(System.Object sender, System.EventArgs e)
        {
            Console.WriteLine("[ucValidation_SizeChanged] ucValidation.Size: " + ucValidation.Size);
        }
        #endregion
        #region MiFormsComponent Event Handlers
        private void panel1_SizeChanged(System.Object sender, System.EventArgs e)
        {
            // The canvas host only follows the panel size after loading has finished and sizing
            // with the component is turned on; before that, size changes are ignored.
            if (_bOnLoadComplete && _bSizeCanvasWithComponent)
            {
                canvasHost.Size = new System.Drawing.Size(panel1.Width, panel1.Height);
            }
        }
        #endregion End MiFormsComponent Event Handlers

        #region XFDF Interfacing
        /// <summary>
        /// Load xfdf form data onto a form. Obsolete as of revision 87 because the LoadedForm object should be passed in.
        /// </summary>
        /// <param name="strXFDF">XFDF data that was just loaded from the server</param>
        /// <returns>bool indicates if data was successfully parsed from string parameter</returns>
        [Obsolete("This method is deprecated, please use the version that specifies the loaded form.", false)]
        public bool LoadXFDF(string strXFDF)
        {
            return LoadXFDF(strXFDF, ActiveForm);
        }
        /// <summary>
        /// Load xfdf form data onto a form. Current active version as of revision 87.
        /// </summary>
        /// <param name="strXFDF">XFDF data that was just loaded from the server</param>
        /// <param name="loadedForm">LoadedForm that this data should go on.</param>
        /// <returns>bool indicates if data was successfully parsed from string parameter</returns>
        public bool LoadXFDF(string strXFDF, LoadedForm loadedForm)
        {
            // Returns false only when the XML fails to parse. Any well-formed document returns
            // true, even if no fields matched.
            XmlDocument xDOM = new XmlDocument();

            try
            {
                xDOM.LoadXml(strXFDF);
            }
            catch (XmlException e)
            {
                Globals.LogException(e);
                return false;
            }

            // Only direct children named "fields" are read, and within them only children named
            // "field"; all other elements are skipped without error.
            XmlElement xRoot = xDOM.DocumentElement;

            // generate serialized form object
            string strFieldName = "";
            string strFieldValue = "";

            // get fields
            foreach (XmlNode xNode in xRoot.ChildNodes)
            {
                if (xNode.Name != "fields")
                {
                    continue;
                }

                foreach (XmlNode xChild in xNode.ChildNodes)
                {
                    if (xChild.Name != "field")
                    {
                        continue;
                    }

                    // A field element with no name attribute throws a NullReferenceException here;
                    // it is not skipped. Only an empty name is skipped.
                    strFieldName = xChild.Attributes["name"].Value;

                    if (strFieldName == "")
                    {
                        continue;       //missing critical attribute
                    }

                    // Every "value" child is applied in turn, so if there are several, the last
                    // one wins.
                    foreach (XmlNode xChild2 in xChild.ChildNodes)
                    {
                        if (xChild2.Name == "value")
                        {
                            strFieldValue = xChild2.InnerText;

                            // load the value onto the control
                            FormControl xControl = loadedForm.Form.GetFormControlByName(strFieldName);
                            if (xControl != null)
                            { 
                                xControl.Value = strFieldValue;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This builds an XFDF file based on data in an CalreTo Form object
        /// </summary>
        /// <param name="xform">The form to build the XFDF for</param>
        /// <param name="strPDF">The PDF that is associated with this PICS form
        /// (so the form knows what AcroDoc definition to bind to.</param>
        /// <returns>String, the XFDF formatted file data</returns>
        public string BuildXFDF(Form xform, String strPDF)
        {
            // The type is compared exactly, so subclasses of Form produce "" just as null does.
            if (xform == null || xform.GetType() != typeof(Form))
            {
                return "";
            }

            MemoryStream xStream = new MemoryStream();
            // The false argument leaves out the UTF-8 byte order mark, so the returned string does
            // not start with a stray BOM character.
            UTF8Encoding encoding = new UTF8Encoding(false);
            XmlTextWriter writer = new XmlTextWriter(xStream, encoding);

            writer.Indentation = 4;
            writer.Formatting = Formatting.Indented;

            writer.WriteStartDocument();

            String strXFDF = "";

            writer.WriteStartElement("xfdf");

            writer.WriteAttributeString("xmlns", "http://ns.adobe.com/xfdf/");
            // The prefix and name are passed as one string; this writes the literal attribute
            // xml:space="preserve" on the root element.
            writer.WriteAttributeString("xml:space", "preserve");

            //add the PDF name that was passed in (that the PICS form being processed is based on)
            writer.WriteStartElement("f");
            writer.WriteAttributeString("href", strPDF);
            writer.WriteEndElement();

            writer.WriteStartElement("ids");
            // The ids attributes are always written as empty strings.
            writer.WriteAttributeString("original", "");
            writer.WriteAttributeString("modified", "");
            writer.WriteEndElement();

            writer.WriteStartElement("fields");

            foreach (FormPage xPage in xform.Pages)
            {
                foreach (FormControl xControl in xPage.Controls)
                {

                    // A checkbox group that is not mutually exclusive is written as one field per
                    // box, using each box's own name. A mutually exclusive group is written as a
                    // single field carrying the group's value.
                    if (xControl.GetType() == typeof(CheckboxGroup) &&
                        !((CheckboxGroup)xControl).MutuallyExclusive)
                    {
                        foreach (Checkbox xCheckbox in ((CheckboxGroup)xControl).Boxes)
                        {
                            writer.WriteStartElement("field");
                            writer.WriteAttributeString("name", xCheckbox.Name);
                            writer.WriteStartElement("value");
                            writer.WriteString(xCheckbox.Value);
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
                    }
                    else
                    {
                        writer.WriteStartElement("field");
                        writer.WriteAttributeString("name", xControl.Name);
                        writer.WriteStartElement("value");
                        writer.WriteString(xControl.Value);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                }
            }

            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndDocument();

            // The writer has to be flushed before the stream is read, or the last buffered bytes
            // would be missing from the string.
            writer.Flush();

            // GetBuffer returns the whole internal buffer, which can be longer than the data
            // written, so only Length bytes are decoded.
            strXFDF = System.Text.Encoding.UTF8.GetString(xStream.GetBuffer(), 0, (int)xStream.Length);
            writer.Close();
            return strXFDF;
        }
        #endregion End XFDF Interfacing
        
        /// <summary>
        /// Fix to release hold on the keyboard, especially important for low level keyboard processing to
        /// not eat the entire keyboard, preventing control+alt+delete.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PictureBox_LostFocus(object sender, EventArgs e)
        {
            // Focus is taken back by the component itself when the picture box loses it.
            this.Focus();
        }

        #region LICENSE METHODS

        /// <summary>
        /// Licence file path for MiForms component
        /// </summary>
        public string LicenseFile
        {
            get
            {
                return _LicenseFile;
            }
            set
            {
                _LicenseFile = value;
            }
        }

        /// <summary>
        /// Licence directory path for MiForms component
        /// </summary>
        public string LicensePath
        {
            get
            {
                return _LicensePath;
            }
            set
            {
                _LicensePath = value;
            }
        }

        /// <summary>
        /// This method can be used to refresh the license information used in MiForms,
        /// if the value of <see cref="MiFormsComponent.LicensePath"/> or 
        /// <see cref="MiFormsComponent.LicenseFile"/> has been changed.
        /// </summary>
        /// <returns><see langword="true"/> if the license file is found and loaded correctly, <see langword="false"/> if not.</returns>
        public bool RefreshLicense()
        {
            return CheckLicense();
        }

        /// <summary>
        /// This tries six sources in a fixed order and returns true at the first match. The
        /// application's executable file name, in lowercase, is checked against the path, then the
        /// file, then the registry. After that the host name is checked against the same three
        /// sources.
        /// </summary>
        internal bool CheckLicense()
        {
            // Searching for a match on the name of the application in the license file.

            string strApplicationFilename = Path.GetFileName(Application.ExecutablePath.ToString()).ToLower();

            // A new License object is created for each search pass so that nothing from an earlier
            // attempt carries over.
            _xLicense = new License();

            if (!string.IsNullOrEmpty(_LicensePath))
            {
                // Try and obtain the license information from the directory specified.
                if (_xLicense.GetLicenseFromPath(_LicensePath, "", strApplicationFilename))
                {
                    //Stop now license retrieved.
                    return true;
                }
                // In the application-name pass, only the first error message is kept.
                if (string.IsNullOrEmpty(_strInitError))
                {
                    _strInitError =_xLicense.ErrorMessage;
                }
            }

            if (!string.IsNullOrEmpty(_LicenseFile))
            {
                // Try and obtain the license information from the license file specified.
                if (_xLicense.GetLicenseFromFile(_LicenseFile, "", strApplicationFilename))
                {
                    //Stop now license retrieved.
                    return true;
                }
                if (string.IsNullOrEmpty(_strInitError))
                {
                    _strInitError = _xLicense.ErrorMessage;
                }
            }

            if (_xLicense.GetLicenseFromRegistry("", strApplicationFilename))
            {
                // Try and obtain the license information from the windows registry.
                //Stop now license retrieved.
                return true;
            }
            if (string.IsNullOrEmpty(_strInitError))
            {
                _strInitError = _xLicense.ErrorMessage;
            }

            // Searching for a match on the name of the computer in the license file.
            string strComputerName = Dns.GetHostName();

            // The machine-name pass starts over with a fresh License object, and _xLicense holds
            // whichever object was tried last.
            _xLicense = new License();

            if (!string.IsNullOrEmpty(_LicensePath))
            {
                // Try and obtain the license information from the directory specified.

                if (_xLicense.GetLicenseFromPath(_LicensePath, strComputerName, ""))
                {
                    //Stop now license retrieved.
                    return true;
                }
                // In the machine-name pass, an error replaces the earlier message when none is set
                // yet, or when this attempt reports a non-empty Server; otherwise the earlier
                // message is kept.
                if (string.IsNullOrEmpty(_strInitError) || !string.IsNullOrEmpty(_xLicense.Server))
                {
                    _strInitError = _xLicense.ErrorMessage;
                }
            }

            if (!string.IsNullOrEmpty(_LicenseFile))
            {
                // Try and obtain the license information from the license file specified.

                if (_xLicense.GetLicenseFromFile(_LicenseFile, strComputerName, ""))
                {
                    //Stop now license retrieved.
                    return true;
                }
                if (string.IsNullOrEmpty(_strInitError) || !string.IsNullOrEmpty(_xLicense.Server))
                {
                    _strInitError = _xLicense.ErrorMessage;
                }
            }

            if (_xLicense.GetLicenseFromRegistry(strComputerName, ""))
            {
                // Try and obtain the license information from the windows registry.
                //Stop now license retrieved.
                return true;
            }
            if (string.IsNullOrEmpty(_strInitError) || !string.IsNullOrEmpty(_xLicense.Server))
            {
                _strInitError = _xLicense.ErrorMessage;
            }

            // As a last resort the numeric error code is used, so that _strInitError is not left
            // empty after a failure.
            if (_strInitError == string.Empty)
                _strInitError = _xLicense.ErrorCode.ToString();

            return false;
      }      
      
      #region Thread safe clipboard operations
      /// <summary>
        /// Get the current clipboard data.  This is a wrapper around the call to the Windows Forms method
        /// Clipboard.GetDataObject() that handles the error conditions that may arise in a multi-threaded
        /// environment.  If the main UI thread is waiting for this component to finish a series of actions
        /// the clipboard may be locked as the calling code attempts to paste or undo a paste action.  If
        /// this happens the code used to access the clipboard can sleep for an interval of time and try
        /// again to access the clipboard.
        /// </summary>
        /// <returns>The current IDataObject stored in the clipboard</returns>
        protected static IDataObject SafeGetClipboardData()
        {
            // Uses 5 attempts. With the back-off below, this waits a total of 100+200+300+400+500
            // = 1500 ms before giving up.
            return SafeGetClipboardData(5);
        }

        /// <summary>
        /// Get the current clipboard data.  This is a wrapper around the call to the Windows Forms method
        /// Clipboard.GetDataObject() that handles the error conditions that may arise in a multi-threaded
        /// environment.  If the main UI thread is waiting for this component to finish a series of actions
        /// the clipboard may be locked as the calling code attempts to paste or undo a paste action.  If
        /// this happens the code used to access the clipboard can sleep for an interval of time and try
        /// again to access the clipboard.
        /// </summary>
        /// <param name="nRetries">The number of times to retry accessing the clipboard before giving up</param>
        /// <returns>The current IDataObject stored in the clipboard</returns>
        protected static IDataObject SafeGetClipboardData(int nRetries)
        {
            IDataObject xDataObject = null;

            // The loop runs nRetries times, so zero or a negative count makes no attempt and
            // returns null at once.
            for (int nRetry = 1; nRetry <= nRetries; nRetry++)
            {
                try
                {
                    xDataObject = Clipboard.GetDataObject();
                    return xDataObject;
                }
                catch (Exception xEx)
                {
                    Globals.LogException(xEx);
                    // Allow other threads to do things as this one will hang out for a while while it waits
                    // in a loop.
                    Thread.Sleep(nRetry * 100);
                }
            }

            // A null return can mean that every attempt failed; a successful call can also return
            // null when the clipboard is empty.
            return null;
        }

        /// <summary>
        /// Set the current clipboard data.  This is a wrapper around the call to the Windows Forms method
        /// Clipboard.SetDataObject() that handles the error conditions that may arise in a multi-threaded
        /// environment.  If the main UI thread is waiting for this component to finish a series of actions
        /// the clipboard may be locked as the calling code attempts to paste or undo a paste action.  If
        /// this happens the code used to access the clipboard can sleep for an interval of time and try
        /// again to access the clipboard.
        /// </summary>
        /// <param name="xObj">The Object to store in the clipboard</param>
        /// <param name="bCopy">If set to true, the data is left in the clipboard after program shutdown.</param>
        /// <returns>A <see cref="Boolean"/> indicating whether the operation succeeded</returns>
        protected static bool SafeSetClipboardData(Object xObj, bool bCopy)
        {
            // Uses 5 attempts, with the same 1500 ms worst-case total delay as the getter.
            return SafeSetClipboardData(xObj, bCopy, 5);
        }

        /// <summary>
        /// Set the current clipboard data.  This is a wrapper around the call to the Windows Forms method
        /// Clipboard.SetDataObject() that handles the error conditions that may arise in a multi-threaded
        /// environment.  If the main UI thread is waiting for this component to finish a series of actions
        /// the clipboard may be locked as the calling code attempts to paste or undo a paste action.  If
        /// this happens the code used to access the clipboard can sleep for an interval of time and try
        /// again to access the clipboard.
        /// </summary>
        /// <param name="xObj">The Object to store in the clipboard</param>
        /// <param name="bCopy">If set to true, the data is left in the clipboard after program shutdown.</param> 
        /// <param name="nRetries">The number of times to retry accessing the clipboard before giving up</param>
        /// <returns>A <see cref="Boolean"/> indicating whether the operation succeeded</returns>
        protected static bool SafeSetClipboardData(Object xObj, bool bCopy, int nRetries)
        {
            // With zero or a negative count, nothing is set and the method returns false.
            for (int nRetry = 1; nRetry <= nRetries; nRetry++)
            {
                try
                {
                    Clipboard.SetDataObject(xObj, bCopy);
                    return true;
                }
                catch (Exception xEx)
                {
                    Globals.LogException(xEx);
                    // Allow other threads to do things as this one will hang out for a while while it waits
                    // in a loop.
                    Thread.Sleep(nRetry * 100);
                }
            }

            return false;
        }
        #endregion
        #endregion

        #region Script Interfaces
        /// <summary>
        /// Returns null when the form is not one of this component's loaded forms, so callers can
        /// tell this apart from a script that gave an empty response.
        /// </summary>
        public string TriggerServerContacted(LoadedForm form, string serverCommand, bool stateUpdated)
        {
            if (m_xForms.Contains(form))
            {
                ServerContactedEventArgs e = new ServerContactedEventArgs(serverCommand, stateUpdated);
                form.EvtDispatcher.FireEvent((int)FormScriptEventType.ServerContacted, ScriptEventClass.Form, "", e);
                return e.ServerResponse;
            }
            return null;
        }

        public ServerProcessingCostEventArgs TriggerServerProcessingCost(LoadedForm form)
        {
            if (m_xForms.Contains(form))
            {
                // The args are filled with the form's own cost settings first, so a script that
                // does not change them leaves those defaults in the result.
                ServerProcessingCostEventArgs e = new ServerProcessingCostEventArgs();
                e.RequiredUserLevel = form.Form.Cost.ProcessLevel;
                e.TokenCost = form.Form.Cost.ProcessCost;
                form.EvtDispatcher.FireEvent((int)FormScriptEventType.ServerProcessingCost, ScriptEventClass.Form, "", e);
                return e;
            }
            // Returns null for a form that does not belong to this component.
            return null; ;
        }

        public string GetEventHandler(LoadedForm form, TalroVel.MiForms.Scripting.FormScriptEventType eventType)
        {
            if (m_xForms.Contains(form))
            {
                // Form-level handlers are looked up under the fixed name "Form"; page and field
                // handlers use the name passed in.
                return form.EvtDispatcher.QueryEvent((int)eventType, "Form");
            }
            return "";
        }

        public string GetEventHandler(LoadedForm form, TalroVel.MiForms.Scripting.PageScriptEventType eventType, string pageName)
        {
            if (m_xForms.Contains(form))
            {
                return form.EvtDispatcher.QueryEvent((int)eventType, pageName);
            }
            return "";
        }

        public string GetEventHandler(LoadedForm form, TalroVel.MiForms.Scripting.ControlScriptEventType eventType, string fieldName)
        {
            if (m_xForms.Contains(form))
            {
                return form.EvtDispatcher.QueryEvent((int)eventType, fieldName);
            }
            return "";
        }

        public string AllowQueueChange(LoadedForm form, List<String> users, List<String> groups, List<List<String>> groupmembers, List<String> queues, List<String> previousQueues, String triggeringUser, String serverSessionID, out String details, out DateTime waitToProcessUntil)
        {
            // The out values are read after the script has run, so whatever the script set on the
            // args is what the caller gets back.
            if (m_xForms.Contains(form))
            {
                ServerQueuingEventArgs e = new ServerQueuingEventArgs(users, groups, groupmembers, queues, previousQueues, triggeringUser, serverSessionID);
                form.EvtDispatcher.FireEvent((int)FormScriptEventType.ServerQueuing, ScriptEventClass.Form, "", e);
                details = e.NewQueueDetails;
                waitToProcessUntil = e.WaitToProcessUntil;
                return e.NewQueue;
            }
            // For an unknown form the outputs are always assigned, since out parameters must be
            // set, and "" means no new queue.
            details = "";
            waitToProcessUntil = DateTime.MinValue;
            return "";
        }

        public bool TriggerServerError(LoadedForm form, List<String> users, List<String> groups, List<List<String>> groupmembers, List<String> queues, List<String> previousQueues, String triggeringUser, String serverSessionID, bool systemError, bool exportError, string errorDetails, out DateTime waitToProcessUntil)
        {
            if (m_xForms.Contains(form))
            {
                ServerErrorEventArgs e = new ServerErrorEventArgs(users, groups, groupmembers, queues, previousQueues, triggeringUser, serverSessionID, systemError, exportError, errorDetails);
                form.EvtDispatcher.FireEvent((int)FormScriptEventType.ServerError, ScriptEventClass.Form, "", e);
                waitToProcessUntil = e.WaitToProcessUntil;
                return e.Reprocess;
            }
            // For an unknown form, no reprocess is requested and there is no wait.
            waitToProcessUntil = DateTime.MinValue;
            return false;
        }

        #endregion Script Interfaces

        #region FloatingValidationWindow Events

        private void _FloatingValidationWindow_Closed(object sender, EventArgs e)
        {
            // The handler is copied to a local before the check, which avoids a race with
            // unsubscribe; the args are null.
            FloatingValidationWindowClosedHandler fe = _FloatingValidationWindowClosed;
            if(fe != null)
            {
                fe(this, null);
            }
        }

        #endregion

        #region Script interfaces: userscript triggers 
        public void TriggerBeforeDigitalPenInkProcessed(LoadedForm form)
        {
            // Unlike the other triggers, these two do not check that the form belongs to this
            // component, and a null form throws.
            BeforeDigitalPenInkProcessedEventArgs e = new BeforeDigitalPenInkProcessedEventArgs();
            form.EvtDispatcher.FireEvent((int)FormScriptEventType.BeforeDigitalPenInkProcessed, ScriptEventClass.Form, "", e);
        }

        public void TriggerAfterDigitalPenInkProcessed(LoadedForm form, bool bLast)
        {
            AfterDigitalPenInkProcessedEventArgs e = new AfterDigitalPenInkProcessedEventArgs(bLast);
            form.EvtDispatcher.FireEvent((int)FormScriptEventType.AfterDigitalPenInkProcessed, ScriptEventClass.Form, "", e);
        }
        #endregion //Script interfaces: userscript triggers 
        
        #region Scrolling
        /// <summary>
        /// Scrolls the form canvas to the top.
        /// </summary>
        public void ScrollToTop()
        {
            // Does nothing in no-display mode or before the canvas exists.
            if (!NoDisplayMode && formCanvas != null)
            {
                formCanvas.ScrollToTop();
            }            
        }

        /// <summary>
        /// Scrolls the form canvas to the left.
        /// </summary>
        public void ScrollToLeft()
        {
            if (!NoDisplayMode && formCanvas != null)
            {
                formCanvas.ScrollToLeft();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// EventArgs class for handling Form loading requests.  Gives fine control over loading
        /// forms manually.
        /// </summary>
        [Serializable]
        public class FormLoadRequestedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form
            /// </summary>
            public string FormID
            {
                get
                {
                    return _strFormID;
                }
            }

            /// <summary>
            /// Let the MiFormsComponent know if the form we returned is valid or not
            /// </summary>
            public bool Success
            {
                get
                {
                    return _bSuccess;
                }
                set
                {
                    _bSuccess = value;
                }
            }

            /// <summary>
            /// Set the form with which the event handler wants us to display
            /// </summary>
            public LoadedForm Form
            {
                get
                {
                    return _LoadedForm;
                }
                set
                {
                    _LoadedForm = value;
                }
            }

            internal string _strFormID = "";
            internal bool _bSuccess;
            internal LoadedForm _LoadedForm;
        }

        /// <summary>
        /// EventArgs class for handling PrintRequested events.  The event sender is the
        /// LoadedForm/FormComponent that is going to be printed.
        /// </summary>
        [Serializable]
        public class PrintRequestedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the EditableForm that is to be printed.
            /// </summary>
            public LoadedForm Form
            {
                get
                {
                    return _LoadedForm;
                }
            }

            /// <summary>
            /// Get the Page number that is to be printed, if the render type is set to RenderAllPages, this will be ignored.
            /// </summary>
            public int Page
            {
                get
                {
                    return _nPage;
                }
            }

            /// <summary>
            /// Indicate the type of image to be rendered (with and without ink overlay, field overlay)
            /// </summary>
            [Obsolete("This property is deprecated")]
            public RenderType RenderType
            {
                get
                {
                    return _RenderType;
                }
            }

            /// <summary>
            /// Indicate the type of image to be rendered (with and without ink overlay, field overlay, background image, including password and string values overlay)
            /// </summary>
            public RenderSettings RenderSettings
            {
                get
                {
                    return _RenderSettings;
                }
            }

            /// <summary>
            /// Indicates whether the standard Windows print dialog should be shown
            /// </summary>
            public bool ShowPrintDialog
            {
                get
                {
                    return _bShowPrintDialog;
                }
            }

            /// <summary>
            /// Indicates we processed the request
            /// </summary>
            public bool Success
            {
                get
                {
                    return _bSuccess;
                }
                set
                {
                    _bSuccess = value;
                }
            }

            internal LoadedForm _LoadedForm;
            internal int _nPage;
            internal RenderType _RenderType;
            internal bool _bShowPrintDialog;
            internal bool _bSuccess;
            /// <summary>
            /// This defaults to settings that include all ink, so a handler that only reads
            /// RenderSettings still gets a usable value.
            /// </summary>
            internal RenderSettings _RenderSettings = new RenderSettings(RenderType.AllInk);
        }

        /// <summary>
        /// EventArgs class for handling SaveRequested events.  The event sender is the
        /// LoadedForm/FormComponent that is to be saved.
        /// </summary>
        [Serializable]
        public class SaveRequestedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the LoadedForm that is to be saved.
            /// </summary>
            public LoadedForm Form
            {
                get
                {
                    return _LoadedForm;
                }
            }

            /// <summary>
            /// Tells us whether or not the save operation succeeded.
            /// </summary>
            public bool Success
            {
                get
                {
                    return _bSuccess;
                }
                set
                {
                    _bSuccess = value;
                }
            }

            /// <summary>
            /// Specify the file to which the form should be saved if doing a Save As operation
            /// </summary>
            public string Filename
            {
                get
                {
                    return _strFilename;
                }
                set
                {
                    _strFilename = value;
                }
            }

            private string _strFilename = "";
            internal LoadedForm _LoadedForm;
            internal bool _bSuccess;
        }

        /// <summary>
        /// EventArgs class for handling event triggered in response to ink being
        /// added to a form.  The event sender is typically the MiFormsComponent.
        /// </summary>
        [Serializable]
        public class FormInkAddedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form where the ink was added.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the FormPage where the ink was added.
            /// </summary>
            public FormPage Page
            {
                get
                {
                    return _Page;
                }
            }

            /// <summary>
            /// Get the FormControl where the ink was added.
            /// </summary>
            public FormControl Control
            {
                get
                {
                    return _Control;
                }
            }

            internal Form _Form;
            internal FormPage _Page;
            internal FormControl _Control;
        }

        /// <summary>
        /// EventArgs class for handling event triggered in response to ink being
        /// removed from a form.  The event sender is typically the MiFormsComponent.
        /// </summary>
        [Serializable]
        public class FormInkRemovedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form where the ink was removed.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the FormPage where the ink was removed.
            /// </summary>
            public FormPage Page
            {
                get
                {
                    return _Page;
                }
            }

            /// <summary>
            /// Get the FormControl where the ink was removed.
            /// </summary>
            public FormControl Control
            {
                get
                {
                    return _Control;
                }
            }

            internal Form _Form;
            internal FormPage _Page;
            internal FormControl _Control;
        }


        /// <summary>
        /// EventArgs class for handling event triggered in response to ink being
        /// validated on the Form. The sender is the Form object.
        /// </summary>
        [Serializable]
        public class FormValidatedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form that was validated.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }


            internal Form _Form;
        }

        /// <summary>
        /// EventArgs class for handling events triggered in response to a form
        /// validation rule being violated in response to user input.
        /// </summary>
        [Serializable]
        public class ValidationRuleViolatedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form where the validation rule was violated.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the type of the validation rule violation
            /// </summary>
            public string ValidationRuleID
            {
                get
                {
                    return _ValidationRuleID;
                }
            }

            internal string _ValidationRuleID = "";
            internal Form _Form;
        }

        /// <summary>
        /// EventArgs class for handling events triggered in response to a form
        /// validation rule being satisfied in response to user input.
        /// </summary>
        [Serializable]
        public class ValidationRuleSatisfiedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form where the validation rule was satisfied.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the type of validation rule that was satisfied
            /// </summary>
            public string ValidationRuleID
            {
                get
                {
                    return _ValidationRuleID;
                }
            }

            internal string _ValidationRuleID = "";
            internal Form _Form;
        }

        /// <summary>
        /// EventArgs class for handling event triggered in response to a FormControl's
        /// value being modified.  Available for FormFieldControls such as Barcode,
        /// CTextField and Checkbox.
        /// </summary>
        [Serializable]
        public class FormDataChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form AcroDoc form the control belongs to.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the FormPage the control belongs to.
            /// </summary>
            public FormPage Page
            {
                get
                {
                    return _Page;
                }
            }

            /// <summary>
            /// Get the FormControl instance whose value was changed.
            /// </summary>
            public FormControl Control
            {
                get
                {
                    return _Control;
                }
            }

            internal Form _Form;
            internal FormPage _Page;
            internal FormControl _Control;
        }

        /// <summary>
        /// EventArgs class for handling event triggered in response to a FormControl's
        /// highlight status being modified.  Available for FormFieldControl instances.
        /// </summary>
        [Serializable]
        public class FormHighlightChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form AcroDoc form the control belongs to.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the FormControl instance whose highlight status was changed.
            /// </summary>
            public FormControl Control
            {
                get
                {
                    return _Control;
                }
            }

            internal Form _Form;
            internal FormControl _Control;
        }

        /// <summary>
        /// EventArgs class for handling event triggered in response to a FormControl's
        /// Lock status being toggled. Available for FormFieldControl instances.
        /// </summary>
        [Serializable]
        public class FormLockChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form AcroDoc form the control belongs to.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the FormControl instance whose lock status was changed.
            /// </summary>
            public FormControl Control
            {
                get
                {
                    return _Control;
                }
            }

            internal Form _Form;
            internal FormControl _Control;
        }

        /// <summary>
        /// EventArgs class for giving user the ability to handle what should happen when a user selects 
        /// a new row in a grid.  This is an observer-type event--indicating only that data has been changed
        /// or needs to be saved, etc.  The event handler needs to save any data currently in the Grid and forms.
        /// </summary>
        [Serializable]
        public class GridRowSelectionChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form AcroDoc that contains the grid that fired off the event
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the grid that fired off the event.
            /// </summary>
            public Grid Grid
            {
                get
                {
                    return _Grid;
                }
            }

            internal Form _Form;
            internal Grid _Grid;
        }

        /// <summary>
        /// EventArgs class for giving user the ability to handle when grid properties are changed
        /// </summary>
        [Serializable]
        public class GridPropertiesChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form AcroDoc that contains the grid that fired off the event
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the grid that fired off the event.
            /// </summary>
            public Grid Grid
            {
                get
                {
                    return _Grid;
                }
            }

            internal Form _Form;
            internal Grid _Grid;
        }

        /// <summary>
        /// EventArgs class for handling event triggered in response to a Picklist's
        /// items collection (or values in the collection) being changed.
        /// </summary>
        [Serializable]
        public class PicklistItemsChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form AcroDoc form the control belongs to.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the Picklist instance whose items collection was changed.
            /// </summary>
            public Picklist Picklist
            {
                get
                {
                    return _Picklist;
                }
            }

            internal Form _Form;
            internal Picklist _Picklist;
        }

        /// <summary>
        /// EventArgs class for handling event triggered in response to a Picklist's
        /// font being changed.
        /// </summary>
        [Serializable]
        public class PicklistFontChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form AcroDoc form the control belongs to.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the Picklist instance whose font was changed.
            /// </summary>
            public Picklist Picklist
            {
                get
                {
                    return _Picklist;
                }
            }

            internal Form _Form;
            internal Picklist _Picklist;
        }

        /// <summary>
        /// EventArgs class for handling event triggered in response to an InkEdit's
        /// Font or FontDisplayFormat property being changed.
        /// </summary>
        [Serializable]
        public class InkEditFontChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form AcroDoc form the control belongs to.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            /// <summary>
            /// Get the InkEdit instance whose font was changed.
            /// </summary>
            public InkEdit InkEdit
            {
                get
                {
                    return _InkEdit;
                }
            }

            internal Form _Form;
            internal InkEdit _InkEdit;
        }

        /// <summary>
        /// EventArgs class for handling event triggered in response to the
        /// MiFormsComponent.ActiveForm property being changed.
        /// </summary>
        [Serializable]
        public class ActiveFormChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Get the LoadedForm that was displayed previously in the canvas (if any one was displayed).
            /// </summary>
            public LoadedForm OldForm
            {
                get
                {
                    return _OldForm;
                }
            }

            /// <summary>
            /// Get the LoadedForm that is now being displayed in the canvas.
            /// </summary>
            public LoadedForm NewForm
            {
                get
                {
                    return _NewForm;
                }
            }

            internal LoadedForm _OldForm;
            internal LoadedForm _NewForm;
        }

        /// <summary>
        /// EventArgs class for handling event triggered after the page number of the Form is changed
        /// in the MiFormsComponent.
        /// </summary>
        [Serializable]
        public class AfterPageChangeEventArgs : EventArgs
        {

            /// <summary>
            /// Constructor for the event args
            /// </summary>
            /// <param name="xform">The Form the page was changed on</param>
            /// <param name="nPageFrom">The page the page was changed from</param>
            /// <param name="nPageTo">The page the page was changed to</param>
            public AfterPageChangeEventArgs(Form xform, int nPageFrom, int nPageTo)
            {
                // PageFrom and PageTo have setters as well, so a handler can change them after the
                // args are built.
                _Form = xform;
                _nPageFrom = nPageFrom;
                _nPageTo = nPageTo;
            }
            /// <summary>
            /// Get the Form AcroDoc form the control belongs to.
            /// </summary>
            public Form Form { get { return _Form; } }
            /// <summary>
            /// Get the Page the form was on before it was changed
            /// </summary>
            public int PageFrom { get { return _nPageFrom; } set { _nPageFrom = value; } }
            /// <summary>
            /// Get the Page the form was being changed to
            /// </summary>
            public int PageTo { get { return _nPageTo; } set { _nPageTo = value; } }
            /// <summary>
            /// Form being used
            /// </summary>
            internal Form _Form;
            private int _nPageFrom;
            private int _nPageTo;
        }


        /// <summary>
        /// EventArgs class for handling event triggered after the Form is unloaded
        /// by calling MiFormsComponent.CloseForm().  There is no guarantee that the origina
        /// LoadedForm will be the one returned by CloseForm(), so if it's important that the
        /// original form be saved before closing, you should consider hooking the FormDiscarded
        /// event, which DOES give you the LoadedForm!
        /// </summary>
        [Serializable]
        public class FormCloseEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form (i.e. the structural model of the Form not the LoadedForm)
            /// that has been unloaded, basically "closed".
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            internal Form _Form;
        }

        /// <summary>
        /// EventArgs class for handling event triggered after the Form is discard from MiFormsComponent
        /// at the users request.
        /// </summary>
        [Serializable]
        public class FormDiscardEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form (i.e. the structural model of the Form not the LoadedForm)
            /// that has been unloaded, basically "closed".
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            internal Form _Form;
        }

        /// <summary>
        /// EventArgs class handling event triggered when forms are loaded.  Currently,
        /// forms are only processed when this event fires.
        /// </summary>
        [Serializable]
        public class FormOpenEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form (i.e. the structural model of the Form not the LoadedForm)
            /// that has been loaded.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            internal Form _Form;
        }

        /// <summary>
        /// EventArgs class handling event triggered when forms are saved.
        /// </summary>
        [Serializable]
        public class FormSaveEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form (i.e. the structural model of the Form not the LoadedForm)
            /// that has been saved.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }


            /// <summary>
            /// Did the form saved succeed on the server.
            /// </summary>
            public bool Success
            {
                get
                {
                    return _bSuccess;
                }
                set
                {
                    _bSuccess = value;
                }
            }

            internal Form _Form;
            internal bool _bSuccess;
        }

        /// <summary>
        /// EventArgs class handling event triggered when forms are completed
        /// by the user.
        /// </summary>
        [Serializable]
        public class FormFinishEventArgs : EventArgs
        {
            /// <summary>
            /// Get the Form (i.e. the structural model of the Form not the LoadedForm)
            /// that has been finished.
            /// </summary>
            public Form Form
            {
                get
                {
                    return _Form;
                }
            }

            internal Form _Form;
        }
        #endregion

        /// <summary>
        ///     A class for storing ink resulting from a digital pen (or mouse) event
        ///     that has not yet been analyzed.  Stores the ink in a new stroke object and
        ///     notes the type of the stroke (whether it was prerecognized or not, which control
        ///     it belongs to, etc.).
        /// </summary>
        [Serializable]
        protected partial class PendingStroke : MarshalByRefObject
        {
            internal PendingStrokeType Type
            {
                get
                {
                    return m_xType;
                }

                set
                {
                    m_xType = value;
                }
            }

            internal Stroke Stroke
            {
                get
                {
                    return m_xStroke;
                }

                set
                {
                    m_xStroke = value;
                }
            }

            private PendingStrokeType m_xType;
            private Stroke m_xStroke;
            private FormControl _FormControl;
            private FormPage _FormPage;
        }
    }
}
