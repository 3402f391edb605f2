#region Using directives

using System.Resources;
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Windows.Forms.Integration;
using System.IO;
using System.Threading;
using System.Text;
using System.Xml.Serialization;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Reflection.Emit;

#endregion
namespace TalroVel.MiForms
{
    using TalroVel.MiForms.Canvas;
    using DirectShowLib;
    public partial class MiFormsComponent : System.Windows.Forms.UserControl
    {
        #region Protected Members

        protected bool PerformInitSteps(bool bEnableReco)
        {
            if (!CheckLicense())
            {
                _bInitFailure = true;
                return false;
            }

            if (string.IsNullOrEmpty(m_strBaseDir))
            {
                m_strBaseDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                m_strBaseDir += @"\TalroVel\Mi-Forms\Mi-FormsComponent\";
            }
            try
            {
                Directory.CreateDirectory(m_strBaseDir);
                string strTemp = Path.Combine(m_strBaseDir, "permtest" + Guid.NewGuid().ToString());
                TextWriter tw = File.CreateText(strTemp);
                tw.Close();
                File.Delete(strTemp);
            }
            catch (Exception e)
            {
                m_strBaseDir = System.IO.Path.GetTempPath();
                m_strBaseDir += @"\TalroVel\Mi-Forms\Mi-FormsComponent\";
                System.IO.Directory.CreateDirectory(m_strBaseDir);
                Globals.LogException(e);
            }

            _InitMutex.WaitOne();
            _InitMutex.ReleaseMutex();

            /// Check if the system is a Tablet PC
            if (IsTabletPC())
            {
                _RegisterPressure = true;
            }

            ///if component is to resize itself to match canvas's size (see SizeCanvasWithComponent)
            if (!NoDisplayMode)
            {
                formCanvas.SizeChanged += new System.Windows.SizeChangedEventHandler(formCanvas_SizeChanged);
                panel1.SizeChanged += new System.EventHandler(panel1_SizeChanged);
            }

            ///setup validation window
            if (!NoDisplayMode)
            {
                ucValidation.SizeChanged += new System.EventHandler(ucValidation_SizeChanged);
                spltValidation.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(spltValidation_SplitterMoved);

                ///this is for verification window
                spltVerification.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(spltVerification_SplitterMoved);
                ///this is for recogniton result and verification drop list
                ucValidation.spltTrees.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(spltTrees_SplitterMoved);
            }
            ucVerification.Component = this;
            ucValidation.Component = this;

            _FloatingValidationWindow = new FrmFloatingValidation();
            _FloatingValidationWindow.ucValidation.Component = this;
            _FloatingValidationWindow.ucValidation.ShowAllFieldTree = false;


            ///pre-create event handlers
            _DataChangedEH = new EventHandler(HandleDataChanged);
            _LockChangedEH = new EventHandler(HandleLockChanged);
            _PicklistItemsChangedEH = new EventHandler(HandlePicklistItemsChanged);
            _PropertyChangedEH = new EventHandler(HandlePropertyChanged);
            _RowSelectionChangedEH = new EventHandler(HandleRowSelectionChanged);
            _GridPropertiesChangedEH = new PropertyChangedEventHandler(HandleGridPropertiesChanged);
            _HighlightChangedEH = new EventHandler(HandleHighlightChanged);
            _InkAddedEH = new EventHandler(HandleControlInkAdded);
            _InkRemovedEH = new EventHandler(HandleControlInkRemoved);
            _ControlNeedsRedrawEH = new EventHandler(HandleRedrawControl);
            _HotspotEH = new EventHandler(HandleHotspot);
            _PageInkAddedEH = new EventHandler(HandlePageInkAdded);
            _SubformLoadedEH = new TalroVel.MiForms.Form.SubformLoadedEventHandler(HandleSubformLoaded);
            _SubformRemovedEH = new TalroVel.MiForms.Form.SubformRemovedEventHandler(HandleSubformRemoved);
            _RecognitionThresholdChangedEH = new EventHandler(HandleRecognitionThresholdChanged);
            _DateTimeValidationEH = new DateTimeValidationEventHandler(CTextField_DateTimeValidationResults);
            
            if (!NoDisplayMode)
            {
                formCanvas.StrokeCollected += new Canvas.Canvas.StrokeCollectedEventHandler(formCanvas_StrokeCollected);
                formCanvas.StrokeErased += new Canvas.Canvas.StrokeErasedEventHandler(formCanvas_StrokeErased);
                formCanvas.MouseData += new Canvas.Canvas.MouseDataEventHandler(formCanvas_MouseData);
                formCanvas.TouchData += new Canvas.Canvas.TouchDataEventHandler(formCanvas_TouchData);
                formCanvas.DataErase += new Canvas.Canvas.DataEraseEventHandler(formCanvas_DataErase);
            }

            Globals.Prefs = new TalroVel.MiForms.XMLValueStore(m_strBaseDir + @"\Preferences\ComponentPrefs.xml");

            this.StrokeAdded += new EventHandler(MiFormsComponent_StrokeAdded);
            this.ErasePointAdded += new EventHandler(MiFormsComponent_ErasePointAdded);
            

            if (!NoDisplayMode)
            {
                formCanvas.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(MiFormsComponent_KeyPress);
                formCanvas.TextInput += new System.Windows.Input.TextCompositionEventHandler(formCanvas_TextInput);
            }

            m_xCTextFieldRecoTimer = new System.Threading.Timer(new System.Threading.TimerCallback(HandleCTextfieldRecoTimer), null, Timeout.Infinite, Timeout.Infinite);
            m_xFreeformRecoTimer = new System.Threading.Timer(new System.Threading.TimerCallback(HandleFreeformRecoTimer), null, Timeout.Infinite, Timeout.Infinite);
            _xBarcodeTimer = new System.Threading.Timer(new System.Threading.TimerCallback(HandleBarcodeTimer), null, Timeout.Infinite, Timeout.Infinite);

            CurrentPen = new Pen();

            Globals.IsTabletPC();
            InkEnabled = true;
            ShowFocus = false;

            if (bEnableReco)
            {
                /// Perform Recognizer initialization
                if (!RecoInit())
                {
                    _bInitFailure = true;
                    return false;
                }
            }
            else
            {
                m_bInitialized = true;
            }
            return true;
        }

        void formCanvas_TouchData(object sender, TalroVel.MiForms.Canvas.Canvas.TouchDataEventArgs e)
        {
            if (ActiveForm != null)
            {

                Stroke xStroke = e.Stroke;
                FormControl xControl = ActiveForm.Form.HitTestStroke(ActiveForm.CurrentPage - 1, xStroke, false, false);
                if (xControl == null)
                {
                    return;
                }
                if (xControl.Locked)
                {
                    return;
                }
                if (xControl.IsUnderVisibleRegion())
                {
                    return;
                }
                if (!ShowFocus)
                {
                    ShowFocus = true;
                }
                if (!ShowCTextCursor)
                {
                    ShowCTextCursor = true;
                }

                ///if the control that was hit(regardless of lockedness or anything) is
                ///a group or a child of a group...focus the group...else focus the control
                FormControl xFocusControl = GetFocusControl(xControl);

                CTextField xctf = xFocusControl as CTextField;
                ///if the control's not the image card focus,
                ///and it can accept focus...change the focus
                if (xFocusControl != ActiveForm.FocusControl && xFocusControl.TabStop && !xFocusControl.IsUnderVisibleRegion())
                {
                    SetFocus(xFocusControl);
                    if (xctf != null)
                    {
                        //destroy groupbox's cursor
                        xctf.ResetCursor();
                        //instantiate box's cursor
                        formCanvas.ShowCTextCursor(xctf);
                    }
                }
                else if (xctf != null)
                {
                    //the control is a group (which came from xControl) or a group's child control (which came from xControl.Parent)
                    CTextBox xBox = xControl as CTextBox;
                    xctf.SetCursorBox(xBox);
                    formCanvas.ShowCTextCursor(xctf);
                }

                if (!_bShowVerificationWindow)
                {
                    if (xControl.GetType().IsSubclassOf(typeof(Hotspot)))
                    {
                        //Hotspots always get ink
                        xControl.AddInk(xStroke);
                        return;
                    }
                    else if (xControl.GetType() == typeof(Checkbox))
                    {
                        Checkbox xbx = (Checkbox)xControl;
                        CheckboxGroup group = (CheckboxGroup)xControl.Parent;
                        ///tap in a radio or checklist group causes the items to toggle/undo
                        if (!group.MutuallyExclusive)
                        {
                            if (xbx.Value == xbx.DesignValue)
                            {
                                xbx.Value = "";
                                return;
                            }
                            else
                            {
                                xbx.AddInk(xStroke);
                                return;
                            }
                        }
                        else //radiogroup
                        {
                            xControl.AddInk(xStroke);
                        }
                    }
                }//else doesn't get ink
            }
        }

        void formCanvas_MouseData(object sender, TalroVel.MiForms.Canvas.Canvas.MouseDataEventArgs e)
        {
            if (ActiveForm != null)
            {

                Stroke xStroke = e.Stroke;
                FormControl xControl = ActiveForm.Form.HitTestStroke(ActiveForm.CurrentPage - 1, xStroke, false, false);
                if (xControl == null)
                {
                    return;
                }
                if (xControl.Locked)
                {
                    return;
                }
                if (xControl.IsUnderVisibleRegion())
                {
                    return;
                }
                if (!ShowFocus)
                {
                    ShowFocus = true;
                }
                if (!ShowCTextCursor)
                {
                    ShowCTextCursor = true;
                }

                ///if the control that was hit(regardless of lockedness or anything) is
                ///a group or a child of a group...focus the group...else focus the control
                FormControl xFocusControl = GetFocusControl(xControl);

                CTextField xctf = xFocusControl as CTextField;
                ///if the control's not the image card focus,
                ///and it can accept focus...change the focus
                if (xFocusControl != ActiveForm.FocusControl && xFocusControl.TabStop && !xFocusControl.IsUnderVisibleRegion())
                {
                    SetFocus(xFocusControl);
                    if (xctf != null)
                    {
                        //destroy groupbox's cursor
                        xctf.ResetCursor();
                        //instantiate box's cursor
                        formCanvas.ShowCTextCursor(xctf);
                    }
                }
                else if (xctf != null)
                {
                    //the control is a group (which came from xControl) or a group's child control (which came from xControl.Parent)
                    CTextBox xBox = xControl as CTextBox;
                    xctf.SetCursorBox(xBox);
                    formCanvas.ShowCTextCursor(xctf);
                }

                if (!_bShowVerificationWindow)
                {
                    if (xControl.GetType().IsSubclassOf(typeof(Hotspot)))
                    {
                        //Hotspots always get ink
                        xControl.AddInk(xStroke);
                        return;
                    }
                    else if (xControl.GetType() == typeof(Checkbox))
                    {
                        Checkbox xbx = (Checkbox)xControl;
                        CheckboxGroup group = (CheckboxGroup)xControl.Parent;
                        ///tap in a radio or checklist group causes the items to toggle/undo
                        if (!group.MutuallyExclusive)
                        {
                            if (xbx.Value == xbx.DesignValue)
                            {
                                xbx.Value = "";
                                return;
                            }
                            else
                            {
                                xbx.AddInk(xStroke);
                                return;
                            }
                        }
                        else //radiogroup
                        {
                            xControl.AddInk(xStroke);
                        }
                    }
                }//else doesn't get ink
            }
        }

        void formCanvas_DataErase(object sender, TalroVel.MiForms.Canvas.Canvas.DataEraseEventArgs e)
        {
            if (ActiveForm != null)
            {
                Stroke xStroke = e.Stroke;
                FormControl xControl = ActiveForm.Form.HitTestStroke(ActiveForm.CurrentPage - 1, xStroke, true, false);
                if (xControl == null)
                {
                    return;
                }
                if (xControl.Locked)
                {
                    return;
                }
                if (xControl.IsUnderVisibleRegion())
                {
                    return;
                }
                if (xControl.Value != "")
                {
                    xControl.Value = "";
                }
            }
        }

        #region Canvas Events

        void formCanvas_StrokeCollected(object sender, TalroVel.MiForms.Canvas.Canvas.StrokeCollectedEventArgs e)
        {
            ///tablet strokes should have recognition attributes calc'd as soon as they are collected
            e.Stroke.TestForGestures();
            m_xPendingStrokeMutex.WaitOne();
            MiFormsComponent.PendingStroke p = new MiFormsComponent.PendingStroke();
            p.Stroke = e.Stroke;
            m_xPendingStrokes.Add(p);
            m_xPendingStrokeMutex.ReleaseMutex();
            StrokeAdded(this, null);
        }

        void formCanvas_StrokeErased(object sender, TalroVel.MiForms.Canvas.Canvas.StrokeErasedEventArgs e)
        {
            m_xPendingStrokeMutex.WaitOne();
            MiFormsComponent.PendingStroke p = new MiFormsComponent.PendingStroke();
            p.Stroke = e.Stroke;
            p.Type = PendingStroke.PendingStrokeType.Erase;
            p.FormControl = e.FormControl;
            p.FormPage = e.FormPage;
            m_xPendingStrokes.Add(p);
            m_xPendingStrokeMutex.ReleaseMutex();
            StrokeAdded(this, null);
        }

        void formCanvas_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
        }

        #endregion

        protected void HandleCTextRecoOptions(CTextBox xBox)
        {
            if (m_xRecoBox != null && m_xRecoBox.RecoGuesses.Count > 0)
            {
                m_xCTextFieldRecoTimer.Change(Timeout.Infinite, Timeout.Infinite);
                m_xRecoBox = null;
                m_xRecoGroup = null;
            }

            ///delete unreco ink
            foreach (Stroke c in xBox.UnrecoBoxStrokes)
            {
                if (c.TabletStroke != null)
                {
                    DeleteTabletStroke(c.TabletStroke);
                }
            }
            xBox.UnrecoBoxStrokes.Clear();
            foreach (Stroke c in xBox.UnrecoGroupStrokes)
            {
                if (c.TabletStroke != null)
                {
                    DeleteTabletStroke(c.TabletStroke);
                }
            }
            xBox.UnrecoGroupStrokes.Clear();

            m_xPendingStrokes.Clear();

            ///recalc recognition options
            if (recoContextMenu != null)
            {
                recoContextMenu.Dispose();
            }
            recoContextMenu = new ContextMenuStrip();

            foreach (RecoGuess g in xBox.RecoGuesses)
            {
                ToolStripMenuItem tmi = new ToolStripMenuItem();
                tmi.Text = g.Guess;
                tmi.Font = new System.Drawing.Font("Mi-Forms", 12, FontStyle.Bold);
                tmi.Tag = xBox;
                tmi.Click += new EventHandler(recoGuess_Click);
                recoContextMenu.Items.Add(tmi);
            }

            ToolStripSeparator tms = new ToolStripSeparator();
            recoContextMenu.Items.Add(tms);

            ToolStripMenuItem clear = new ToolStripMenuItem();
            clear.Text = Globals.rm.GetString("Clear");
            clear.Tag = xBox;
            clear.Click += new EventHandler(recoClear_Click);
            recoContextMenu.Items.Add(clear);

            ToolStripMenuItem cancel = new ToolStripMenuItem();
            cancel.Text = Globals.rm.GetString("Cancel");
            recoContextMenu.Items.Add(cancel);
        }

        private void recoGuess_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem m = (ToolStripMenuItem)sender;
            CTextBox xBox = (CTextBox)m.Tag;
            Data xdata = new Data();
            xdata.Value = m.Text;
            xdata.EntryMode = DataEntryMode.Ink;
            xdata.RecoConfidence = 100;
            xBox.SetCurrentData(xdata);
            ((CTextField)xBox.Parent).SetCurrentDataFromBoxes();
        }

        private void recoClear_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem c = (ToolStripMenuItem)sender;
            CTextBox xBox = (CTextBox)c.Tag;
            xBox.Value = "";
            ((CTextField)xBox.Parent).SetCurrentDataFromBoxes();
        }

        protected string _strPleaseWaitMsg = "Application is Initializing, Please Wait...";
        protected string _strInitError = "";

        protected ArrayList m_xPendingStrokes = new ArrayList();
        [NonSerialized()]
        protected System.Threading.Mutex m_xPendingStrokeMutex = new System.Threading.Mutex();
        [NonSerialized()]
        protected System.Threading.Mutex m_xStrokeAddedMutex = new System.Threading.Mutex();
        [NonSerialized()]
        protected System.Threading.Mutex m_xRecoMutex = new System.Threading.Mutex();

        protected int _nBarcodeTimeout = 1000;


        private System.Drawing.Color _xCTextInkReviewBG = System.Drawing.Color.FromArgb(224, 224, 224, 255);
        private System.Drawing.Color _xCTextInkReviewBorder = System.Drawing.Color.Blue;

        private bool _bShowFocus = true;
        private bool _showCTextCursor = true;
        
        private System.Drawing.Color _xFocusColor = System.Drawing.Color.Blue;

        private bool _bSizeCanvasWithComponent = true;
        private bool _ShowPageButtons = true;

        private TouchParameters _TouchBehavior = new TouchParameters();
        
        protected ArrayList m_xForms = new ArrayList();

        protected Pen _imagePen = new Pen();


        protected ArrayList m_xUnresolvedInk = new ArrayList();

        protected ArrayList m_xPendingErasePoints = new ArrayList();

        [NonSerialized()]
        protected System.Threading.Mutex m_xEraseMutex = new System.Threading.Mutex();

        [NonSerialized()]
        protected System.Threading.Mutex m_xPendingEraseMutex = new System.Threading.Mutex();

        private bool _AutoScrollOnPageChange = true;

        ///Full path of the temp directory to use
        protected string m_strBaseDir = "";

        protected Credentials _xCurrentCredentials = new Credentials("", "User", "Password", "");

        /// <summary>
        /// The amount of time (in ms) between pen strokes for Freeform Controls
        /// that will cause the Recognizer to process the entered Freeform Ink.
        /// </summary>
        protected int m_nFreeformRecoTimerInterval = 2000;
        /// <summary>
        /// The amount of time (in ms) between pen strokes for CTextBoxes that
        /// will cause the Recognizer to process the entered Freeform Ink.
        /// </summary>
        protected int m_nCTextFieldRecoTimerInterval = 2000;
        #region ThreadSafe Delegates

        /// <summary>
        /// Used to Atomically delete a TabletStroke from the Canvas
        /// </summary>
        [NonSerialized()]
        private System.Threading.Mutex _DeleteStrokeMutex = new System.Threading.Mutex();

        /// <summary>
        /// Delegate that allows Forms and other components to Refresh the Visual
        /// </summary>
        private RefreshVisualDelegate refVisDel = new RefreshVisualDelegate(RefreshVisualHandler);
        //current reference point for mouse move vs control movement
        protected Point RVFF_PrevRefPoint = new Point();
        //save the old PictureBox Size here to determine when to reaspect (crop or size up)
        private System.Drawing.Size _pbOldSize = new System.Drawing.Size(0, 0);

        private CTextFieldRecoDelegate ctextfieldReco = new CTextFieldRecoDelegate(CTextFieldReco);

        private FreeformRecoDelegate freeformReco = new FreeformRecoDelegate(FreeformReco);

        private ChangeAllFieldsDelegate changeAllFields = new ChangeAllFieldsDelegate(ChangeAllFields);
        private AddValidationsDelegate addValidations = new AddValidationsDelegate(AddValidations);
        private UpdateLowConfDelegate updateLowConf = new UpdateLowConfDelegate(UpdateLowConf);
        private UpdateAllLowConfDelegate updateAllLowConf = new UpdateAllLowConfDelegate(UpdateAllLowConf);

        private UpdateVerificationDelegate updateVerification = new UpdateVerificationDelegate(UpdateVerification);

        private RedrawControlDelegate redrawControl = new RedrawControlDelegate(RedrawControl);
        ///<summary>This is the list of controls that have had any ink removed,
        ///this is used in order to correct the vadliation tree</summary>
        protected ArrayList _ErasedControls = new ArrayList();

        EndUpdateDelegate endUpdate = new EndUpdateDelegate(EndUpdateHandler);
        #endregion

        #endregion Protected Members
        #region Form Designer Generated Code

        ///<summary>License file object used to re-run activation routine</summary>
        string _LicenseFile = "";
        ///<summary>License file object used to re-run activation routine</summary>
        string _LicensePath = "";

        public MiFormsComponent()
        {
            InitializeComponent();
        }

        ///<summary>Cleanly destroys a MiFormsComponent, call the method when AppConfirmedRead</summary>
        public void Cleanup()
        {
            //remove the components loaded forms
            ArrayList xRemove = new ArrayList();
            foreach (LoadedForm lf in m_xForms)
            {
                if (lf.ParentForm == null)
                {
                    xRemove.Add(lf);
                }
            }
            foreach (LoadedForm lf in xRemove)
            {
                CloseForm(lf);
            }
            ///this is hacky, this removes temp files that are valid for any AppConfirmedRead xml (not just this one),
            ///use very wise here
            TempFileHandler.RemoveTempFiles();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            /// Perform cleanup on native resources
            try
            {
                if (_RecognizerMS != null)
                {
                    _RecognizerMS.UnInit();
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }
            /// Cleanup the Form
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }

            /// Cleanup the Paint Panel
            try
            {
                if (formCanvas!= null)
                {
                    formCanvas.Cleanup();
                    formCanvas = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }

            _xCurrentCredentials = null;
            m_xCurrentPen = null;
            addValidations = null;
            changeAllFields = null;
            ctextfieldReco = null;
            endUpdate = null;
            freeformReco = null;
            redrawControl = null;
            updateAllLowConf = null;
            updateLowConf = null;
            updateVerification = null;

            try
            {
                if (ucValidation != null)
                {
                    ucValidation.Dispose();
                    ucValidation = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }
            try
            {
                if (ucVerification != null)
                {
                    ucVerification.Dispose();
                    ucVerification = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }
            try
            {
                if (_FloatingValidationWindow != null)
                {
                    _FloatingValidationWindow.Dispose();
                    _FloatingValidationWindow = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }
            _DateTimeValidationEH = null;
            /// Cleanup Container Data
            try
            {
                if (m_xPendingStrokes != null)
                {
                    m_xPendingStrokes.Clear();
                    m_xPendingStrokes = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }
            try
            {
            if (m_xUnresolvedInk != null)
            {
                m_xUnresolvedInk.Clear();
                    m_xUnresolvedInk = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }
            try
            {
                if (m_xPendingErasePoints != null)
            {
                    m_xPendingErasePoints.Clear();
                    m_xPendingErasePoints = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }
            try
            {
                if (_ErasedControls != null)
            {
                    _ErasedControls.Clear();
                    _ErasedControls = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }
            try
            {
                if (m_xForms != null)
                {
                    m_xForms.Clear();
                    m_xForms = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }
            _DataChangedEH = null;
            _RowSelectionChangedEH = null;
            _GridPropertiesChangedEH = null;
            _PropertyChangedEH = null;
            _HighlightChangedEH = null;
            _LockChangedEH = null;
            _PicklistItemsChangedEH = null;
            _InkAddedEH = null;
            _InkRemovedEH = null;
            _ControlNeedsRedrawEH = null;
            _HotspotEH = null;
            _PageInkAddedEH = null;
            _DateTimeValidationEH = null;

            m_xPendingStrokeMutex = null;
            m_xStrokeAddedMutex = null;
            m_xRecoMutex = null;
            m_xEraseMutex = null;
            m_xPendingEraseMutex = null;
            _DeleteStrokeMutex = null;

            Globals.Prefs = null;

            m_xCTextFieldRecoTimer = null;

            m_xFreeformRecoTimer = null;

            _xBarcodeTimer = null;

            /// Cleanup UIControls
            try
            {
                if (canvasHost != null)
                {
                    canvasHost.Child = null;
                    canvasHost.Dispose();
                    canvasHost = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
                canvasHost = null;
            }

            try
            {
                if (panel1 != null)
                {
                    panel1.Dispose();
                    panel1 = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
                panel1 = null;
            }

            try
            {
                if (PNRHS != null)
                {
                    PNRHS.Dispose();
                    PNRHS = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }

            try
            {
                if (spltValidation != null)
                {
                    spltValidation.Dispose();
                    spltValidation = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }

            try
            {
                if (spltVerification != null)
                {
                    spltVerification.Dispose();
                    spltVerification = null;
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }

            try
            {
                base.Dispose( disposing );
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }
        }

        ///<summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        ///</summary>
        protected void InitializeComponent()
        {
            this.ucValidation = new TalroVel.MiForms.UCValidation();
            this.ucVerification = new TalroVel.MiForms.UCVerification();
            this.spltValidation = new System.Windows.Forms.Splitter();
            this.PNRHS = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.spltVerification = new System.Windows.Forms.Splitter();
            try
            {
                this.canvasHost = new System.Windows.Forms.Integration.ElementHost();
            }
            catch (InvalidOperationException)
            {
            }
            this.PNRHS.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ucValidation
            // 
            this.ucValidation.Dock = System.Windows.Forms.DockStyle.Left;
            this.ucValidation.Location = new System.Drawing.Point(0, 0);
            this.ucValidation.Name = "ucValidation";
            this.ucValidation.Size = new System.Drawing.Size(150, 544);
            this.ucValidation.TabIndex = 0;
            this.ucValidation.Visible = false;
            // remove bugly
            this.ucValidation.Width = 0;
            // 
            // spltValidation
            // 
            this.spltValidation.Location = new System.Drawing.Point(0, 0);
            this.spltValidation.MinExtra = 0;
            this.spltValidation.MinSize = 0;
            this.spltValidation.Name = "spltValidation";
            this.spltValidation.Size = new System.Drawing.Size(3, 544);
            this.spltValidation.TabIndex = 1;
            this.spltValidation.TabStop = false;
            this.spltValidation.Visible = false;
            // 
            // PNRHS
            // 
            this.PNRHS.Controls.Add(this.panel1);
            this.PNRHS.Controls.Add(this.spltVerification);
            this.PNRHS.Controls.Add(this.ucVerification);
            this.PNRHS.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PNRHS.Location = new System.Drawing.Point(153, 0);
            this.PNRHS.Name = "PNRHS";
            this.PNRHS.Size = new System.Drawing.Size(511, 544);
            this.PNRHS.TabIndex = 2;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            if (canvasHost != null)
            {
                this.panel1.Controls.Add(canvasHost);
            }
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(511, 437);
            this.panel1.TabIndex = 2;
            // 
            // spltVerification
            // 
            this.spltVerification.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.spltVerification.Location = new System.Drawing.Point(0, 544);
            this.spltVerification.MinExtra = 0;
            this.spltVerification.MinSize = 0;
            this.spltVerification.Name = "spltVerification";
            this.spltVerification.Size = new System.Drawing.Size(511, 3);
            this.spltVerification.TabIndex = 1;
            this.spltVerification.TabStop = false;
            // 
            // ucVerification
            // 
            this.ucVerification.AutoScroll = true;
            this.ucVerification.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ucVerification.Location = new System.Drawing.Point(0, 440);
            this.ucVerification.Name = "ucVerification";
            this.ucVerification.Size = new System.Drawing.Size(511, 104);
            this.ucVerification.TabIndex = 0;
            // remove bugly
            this.ucVerification.Height = 0;
            // 
            // MiFormsComponent
            // 
            this.Controls.Add(this.PNRHS);
            this.Controls.Add(this.spltValidation);
            this.Controls.Add(this.ucValidation);
            this.Name = "MiFormsComponent";
            this.Size = new System.Drawing.Size(664, 544);
            // 
            // canvasHost
            // 
            if (canvasHost != null)
            {
                this.canvasHost.Location = new System.Drawing.Point(0, 0);
                this.canvasHost.Name = "canvasHost";
                this.canvasHost.Size = new System.Drawing.Size(511, 437);
                this.canvasHost.TabIndex = 0;
                this.canvasHost.TabStop = false;
                canvasHost.Dock = DockStyle.Fill;
                formCanvas = new TalroVel.MiForms.Canvas.Canvas(this);
                formCanvas.TouchGestureEvent += new TouchGestureEventHandler(formCanvas_TouchGestureEvent);
                canvasHost.Child = formCanvas;
            }
            this.PNRHS.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public event TouchGestureEventHandler TouchGestureEvent;

        void formCanvas_TouchGestureEvent(object sender, TouchGestureEventArgs args)
        {
            if (TouchGestureEvent != null)
            {
                TouchGestureEvent(this, args);
            }
        }
        #endregion

        #region Private Members

        protected void UpdateValidationRules()
        {
            if (this.Created && !_bNoDisplayMode)
            {
                if (_bShowValidationWindow || _bShowFloatingValidation)
                {
                    if (_bShowValidationWindow)
                    {
                        ucValidation.Invoke(addValidations, new object[] { ucValidation, ActiveForm.Form });
                    }
                    if (_bShowFloatingValidation)
                    {
                        _FloatingValidationWindow.ucValidation.Invoke(addValidations, new object[] { _FloatingValidationWindow.ucValidation, ActiveForm.Form });
                    }
                }
            }
        }

        protected void InvokeChangeAllFields()
        {
            if (this.Created && !_bNoDisplayMode)
            {
                ucValidation.Invoke(changeAllFields, new object[] { ucValidation, ActiveForm.Form });
            }
        }

        internal void UpdateLowConfFields(FormControl xControl)
        {
            if (!_bNoDisplayMode)
            {
                if (_bShowValidationWindow || _bShowFloatingValidation)
                {
                    if (_bShowValidationWindow)
                    {
                        ucValidation.Invoke(updateLowConf, new object[] { ucValidation, xControl });
                    }
                    if (_bShowFloatingValidation)
                    {
                        _FloatingValidationWindow.ucValidation.Invoke(updateLowConf, new object[] { _FloatingValidationWindow.ucValidation, xControl });
                    }
                }
            }
        }

        internal void UpdateAllLowConfFields()
        {
            if (this.Created && !_bNoDisplayMode)
            {
                if (_bShowValidationWindow || _bShowFloatingValidation)
                {
                    if (_bShowValidationWindow)
                    {
                        ucValidation.Invoke(updateAllLowConf, new object[] { ucValidation, ActiveForm });
                    }
                    if (_bShowFloatingValidation)
                    {
                        _FloatingValidationWindow.ucValidation.Invoke(updateAllLowConf, new object[] { _FloatingValidationWindow.ucValidation, ActiveForm });
                    }
                }
            }
        }

        /// <summary>
        /// Updates the Verivication view
        /// </summary>
        /// <param name="xControl">The focus control.  May be null if the window is just to be closed.
        /// bFormClose must be set to true if null</param>
        /// <param name="bFormClose"></param>
        protected void UpdateVerificationView(FormControl xControl, bool bFormClose)
        {
            if (!_bNoDisplayMode)
            {
                if (_bShowVerificationWindow)
                {
                    ucVerification.Invoke(updateVerification, new object[] { ucVerification, xControl, bFormClose });
                }
                else
                {
                    _VerificationTrackingControl = xControl;
                }
            }
        }
        #endregion
        #region Internal Members

        /// <summary>
        /// Removes a TabletStroke Pointer from the Component iff the TabletStroke reference
        /// stored in the FormControl.TabletStrokes arraylist is equal to xStroke
        /// OR if TabletStroke exists on Picture Card destroy it
        /// This method should ALWAYS be used to delete a TabletStroke from the Canvas
        /// so that the reference to the Canvas in FormControl.TabletStrokes is purged as
        /// soon as possible.  The data remains accessible in FormControl.Ink
        /// </summary>
        /// <param name="xStroke">
        /// A TabletStroke pointer already in the Canvas's Stroke collection.  Must not
        /// be null.
        /// </param>
        protected void DeleteTabletStroke(System.Windows.Ink.Stroke xStroke)
        {
            if (xStroke == null) { return; }
            _DeleteStrokeMutex.WaitOne();
            try
            {
                if (formCanvas != null)
                {
                    formCanvas.RemoveStroke(xStroke);
                }
            }
            catch (System.Exception e)
            {
                Globals.LogException(e);
            }
            _DeleteStrokeMutex.ReleaseMutex();
        }
        #endregion
        #region Static Methods

        ///<summary>
        /// Redraws the Form Display from the Form so that the Form state is made
        /// consistent with the Canvas
        /// precondition: refVisDel must be evaluated so that it contains a pointer
        /// to this function
        ///</summary>
        private static void RefreshVisualHandler(MiFormsComponent xComponent)
        {
            xComponent.RefreshVisualFromForm();
        }
        #endregion
    }
}
