using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Ink;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using TalroVel.CalreTo.Server.ServerInterface.FormAPI;
using TalroVel.MiForms.Scripting;
using TalroVel.MiForms.Canvas;
using TalroVel.MiForms.Canvas.Controls;

namespace TalroVel.MiForms
{
    /// <summary>
    /// This class is the central module in the MiForms library. It handles
    /// loading, displaying, and processing MiForms XML forms.
    /// </summary>
    public partial class MiFormsComponent : UserControl
    {
        protected void MiFormsComponent_StrokeAdded(object sender, EventArgs e)
        {
            //wait enough time for the recognizer to finish processing the ink and call HandleStroke

            bool bMutexGot = false;
            // Poll the mutex in 10 ms slices and pump the message loop between tries, so the UI
            // thread keeps handling messages while another holder (such as the recognizer) still
            // owns the lock. A plain blocking WaitOne here would freeze the UI until the lock is
            // free.
            while (!bMutexGot)
            {
                bMutexGot = m_xStrokeAddedMutex.WaitOne(10, false);
                if (!bMutexGot)
                    System.Windows.Forms.Application.DoEvents();
            }

            // The pending list is guarded by its own mutex, separate from the stroke-added mutex.
            // Only the first queued stroke is handled per event, so each StrokeAdded event
            // consumes at most one entry.
            m_xPendingStrokeMutex.WaitOne();
            if (m_xPendingStrokes.Count > 0)
            {
                PendingStroke xPending = (PendingStroke)m_xPendingStrokes[0];
                // Release the list lock before HandleStroke so code it calls can take the same
                // lock to queue or inspect strokes. The entry is removed by reference afterwards
                // rather than by index, because the list may have changed in the meantime.
                m_xPendingStrokeMutex.ReleaseMutex();
                HandleStroke(xPending);
                m_xPendingStrokeMutex.WaitOne();
                m_xPendingStrokes.Remove(xPending);
            }
            // Release in reverse order of acquisition: first the list mutex, then the stroke-added
            // mutex. The list mutex is held again here on both paths, the empty-list case and the
            // handled case.
            m_xPendingStrokeMutex.ReleaseMutex();
            m_xStrokeAddedMutex.ReleaseMutex();
        }

        protected void MiFormsComponent_ErasePointAdded(object sender, EventArgs e)
        {
        }
        #region Public methods

        /// <summary>
        /// Begin tasks to create a form in memory
        /// This prevents all the unecessary redraws that would otherwise
        /// happen when the form is blank
        /// </summary>
        /// <remarks>
        /// This method should bve called immediately after the Form object has
        /// been created to prevent all the unecessary redraws that would 
        /// otherwise happen when the form is blank. Call EndUpdate() when your
        /// code is ready to display the form.
        /// </remarks>
        public void BeginUpdate()
        {
            // While this is set, EndUpdateHandler has work to do. A second BeginUpdate before
            // EndUpdate has no extra effect, because this is a flag, not a counter.
            _bInUpdate = true;
        }

        /// <summary>
        /// Runs on the UI thread through the endUpdate delegate. It does nothing unless BeginUpdate
        /// was called, so calling EndUpdate twice redraws and validates only once.
        /// </summary>
        internal static void EndUpdateHandler(MiFormsComponent xComponent)
        {
            if (xComponent._bInUpdate)
            {
                xComponent._bInUpdate = false;

                // In no-display mode the canvas is not redrawn, but validation below still runs
                // for every loaded form.
                if (!xComponent.NoDisplayMode)
                    xComponent.formCanvas.Redraw();
                
                //handle form validation
                foreach (LoadedForm xForm in xComponent.Forms)                    
                    xComponent.Validate(xForm.Form, null, true);
            }
        }

        public void EndUpdate()
        {
            // With a display, the work is marshalled to the control's thread with Invoke. In
            // no-display mode only the flag is cleared, so no redraw or validation takes place
            // here.
            if (!_bNoDisplayMode)
            {
                Invoke(endUpdate, new object[]{this});
                return;
            }

            _bInUpdate = false;
        }

        public bool IsTabletPC()
        {
            return Globals.IsTabletPC();
        }

        public void FlushReco()
        {
            if (m_xRecoGroup != null)
            {
                // Stop the pending recognition timer first, so it cannot fire and recognize the
                // same field again while the flush runs.
                m_xCTextFieldRecoTimer.Change(Timeout.Infinite, Timeout.Infinite);
                if (m_xRecoBox != null)
                {
                    // The box being written in is recognized before its whole field, so the field
                    // result includes it.
                    RecognizeCTextBox(m_xRecoBox);
                    m_xRecoBox = null;
                }
                // Clear the group only after recognition, because RecognizeCTextField works on the
                // current group.
                RecognizeCTextField(false);
                m_xRecoGroup = null;
            }
            if (m_xRecoFreeform != null)
            {
                // Freeform recognition is flushed the same way: stop the timer, recognize now,
                // then clear the pending field.
                m_xFreeformRecoTimer.Change(Timeout.Infinite, Timeout.Infinite);
                RecognizeFreeform(m_xRecoFreeform, false);
                m_xRecoFreeform = null;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Displays the ink if not in no display mode (excluding validation window)
        /// </summary>
        public bool NoDisplayMode
        {
            get
            {
                return _bNoDisplayMode;
            }
            set
            {
                _bNoDisplayMode = value;
            }
        }

        public RenderType DisplayRenderType
        {
            get
            {
                // Before the canvas exists, the getter reports FieldValues and the setter discards
                // the value.
                if (formCanvas != null)
                    return formCanvas.RenderType;
                return RenderType.FieldValues;
            }
            set
            {
                if (formCanvas != null)
                    formCanvas.RenderType = value;
            }
        }

        /// <summary>
        /// Lock/unlock input into the form and its controls
        /// </summary>
        /// <remarks>
        /// Setting this property is a convenience method for setting the
        /// IsLocked property on the active form and all of its controls. If
        /// the component is in the locked state, the entire form will be
        /// greyed out in addition to having a small lock icon displayed above
        /// the form.
        /// </remarks>
        public bool Locked
        {
            get
            {
                return _bLocked;
            }
            set
            {
                _bLocked = value;

                // Going to the page the form is already on skips every page-change event, but it
                // still calls DisplayPage. That redraws the active form with the new lock state.
                if (ActiveForm != null)
                    GotoPage(ActiveForm, ActiveForm.CurrentPage);
            }
        }

        /// <summary>
        /// Get the floating validation window handle.
        /// </summary>
        public FrmFloatingValidation FloatingValidationWindow
        {
            get
            {
                return _FloatingValidationWindow;
            }
        }

        /// <summary>
        /// Get/set the floating validation window icon
        /// </summary>
        public System.Drawing.Image FloatingValidationWindowIcon
        {
            get
            {
                // Without a floating window, the getter returns null and the setter ignores the
                // value. An icon set before the window is shown is not kept.
                if (_FloatingValidationWindow == null)
                    return null;

                return _FloatingValidationWindow.pbWindowIcon.Image;
            }
            set
            {
                if (_FloatingValidationWindow == null)
                    return;

                _FloatingValidationWindow.pbWindowIcon.Image = value;
            }
        }

        /// <summary>
        /// Get/set whether or not a floating validation window is shown         
        /// </summary>
        public bool ShowFloatingValidation
        {
            get
            {
                return _bShowFloatingValidation;
            }
            set
            {
                // Only a real change acts. Setting true while the window is already shown does not
                // create a second window.
                if (value != _bShowFloatingValidation)
                {
                    _bShowFloatingValidation = value;

                    if (_bShowFloatingValidation)
                    {
                        // A fresh window is built each time the window is shown. The six
                        // validation colours are copied from the previous instance, so they
                        // survive a close and reopen.
                        FrmFloatingValidation xOldWindow = _FloatingValidationWindow;
                        _FloatingValidationWindow = new FrmFloatingValidation();

                        if (xOldWindow != null)
                        {
                            _FloatingValidationWindow.CriticalValidationErrorsFontColor = xOldWindow.CriticalValidationErrorsFontColor;
                            _FloatingValidationWindow.CriticalValidationErrorsTitleBarColor = xOldWindow.CriticalValidationErrorsTitleBarColor;
                            _FloatingValidationWindow.NonCriticalValidationErrorsFontColor = xOldWindow.NonCriticalValidationErrorsFontColor;
                            _FloatingValidationWindow.NonCriticalValidationErrorsTitleBarColor = xOldWindow.NonCriticalValidationErrorsTitleBarColor;
                            _FloatingValidationWindow.NoValidationErrorsFontColor = xOldWindow.NoValidationErrorsFontColor;
                            _FloatingValidationWindow.NoValidationErrorsTitleBarColor = xOldWindow.NoValidationErrorsTitleBarColor;
                        }

                        int width = Globals.Prefs.GetNumber("FloatingValidationWindow_Width", 200);
                        int height = Globals.Prefs.GetNumber("FloatingValidationWindow_Height", 320);
                        int x = Globals.Prefs.GetNumber("FloatingValidationWindow_X", 0);
                        int y = Globals.Prefs.GetNumber("FloatingValidationWindow_Y", 0);

                        // A saved position of exactly (0,0) counts as "never saved", and the
                        // default start position is kept. A window really closed at the top-left
                        // corner reopens at the default place.
                        if (x != 0 || y != 0)
                        {
                            _FloatingValidationWindow.Location = new System.Drawing.Point(x, y);
                            _FloatingValidationWindow.StartPosition = FormStartPosition.Manual;
                        }

                        _FloatingValidationWindow.Size = new System.Drawing.Size(width, height);

                        // The Closing handler saves the size and position and clears the show
                        // flag. That keeps the property in step when the user closes the window
                        // directly.
                        _FloatingValidationWindow.Closing += new System.ComponentModel.CancelEventHandler(FloatingValidationWindow_Closing);
                        _FloatingValidationWindow.ucValidation.Component = this;
                        _FloatingValidationWindow.ucValidation.ShowAllFieldTree = false;
                        _FloatingValidationWindow.ucValidation.AlwaysExpandRootValidation = true;
                        _FloatingValidationWindow.ucValidation.ShowLowConf = false;
                        _FloatingValidationWindow.Owner = this.FindForm();
                        _FloatingValidationWindow.Show();

                        if (m_xActiveForm != null)
                        {
                            // When a form is already active, the new window is filled with its
                            // current results right away, instead of waiting for the next
                            // validation.
                            _FloatingValidationWindow.ucValidation.UpdateValidations(m_xActiveForm.Form);
                            _FloatingValidationWindow.ucValidation.UpdateAllLowConf(m_xActiveForm);
                        }

                        _FloatingValidationWindow.Closed += new EventHandler(_FloatingValidationWindow_Closed);
                    }
                    else
                    {
                        // Hiding goes through Close. That fires Closing, which saves the geometry
                        // and clears the flag that was set to false just above.
                        _FloatingValidationWindow.Close();
                    }
                }
            }
        }

        private void FloatingValidationWindow_Closing(object sender,
            System.ComponentModel.CancelEventArgs e)
        {
            // These keys are the ones read when the window is next shown, with defaults of 200 x
            // 320 at (0,0).
            Globals.Prefs.Set("FloatingValidationWindow_Width", _FloatingValidationWindow.Width);
            Globals.Prefs.Set("FloatingValidationWindow_Height", _FloatingValidationWindow.Height);
            Globals.Prefs.Set("FloatingValidationWindow_X", _FloatingValidationWindow.Left);
            Globals.Prefs.Set("FloatingValidationWindow_Y", _FloatingValidationWindow.Top);
            _bShowFloatingValidation = false;
        }

        public bool ShowAllFieldsTree
        {
            get
            {
                return ucValidation.ShowAllFieldTree;
            }
            set
            {
                ucValidation.ShowAllFieldTree = value;

                // The splitter position is restored only when the tree is turned on. Turning it
                // off leaves the position as it is.
                if (value)                                    
                    ucValidation.spltTrees.SplitPosition = Globals.Prefs.GetNumber("AllFieldsHeight", 700);
                
            }
        }

		/// <summary>
		/// Toggles the panel to the right side of the Form area that shows the
		/// list of fields in all forms on the current page and their verification
        /// status.
		/// </summary>
		/// <remarks>
        /// This window can be displayed either at the right or bottom of the 
        /// Form area.
		/// </remarks>
        public bool ShowVerificationWindow
        {
            get
            {
                return _bShowVerificationWindow;
            }
            set
            {
                // The saved height is applied only when preferences exist and the control has been
                // laid out (nonzero height). Before that, the splitter keeps its designer value.
                if (value &&
                    Globals.Prefs != null &&
                    this.Height != 0)
                {
                    spltVerification.SplitPosition = Globals.Prefs.GetNumber("VerificationHeight", 200);
                }

                _bShowVerificationWindow = value;               

                // Before OnLoad, only the flag is stored. The panel's visibility is presumably
                // applied from it once loading has finished.
                if (!_bOnLoadFired)
                    return;

                // Suspend layout on both the control and the right-hand panel, so the visibility
                // changes cause one layout pass instead of several.
                this.SuspendLayout();
                PNRHS.SuspendLayout();

                if (_bShowVerificationWindow)
                {
                    ucVerification.Visible = true;
                    spltVerification.Visible = true;
                    spltVerification.Enabled = true;

                    if (_VerificationTrackingControl != null)
                    {
                        // The view follows the tracked control only if that control belongs to the
                        // active form. Otherwise the view is left as it is.
                        if (m_xActiveForm == _VerificationTrackingControl.ParentForm.LoadedForm)
                            UpdateVerificationView(_VerificationTrackingControl, false);
                    }
                    else
                        UpdateVerificationView(null, false);                    
                }
                else
                {
                    ucVerification.Visible = false;                    
                    spltVerification.Visible = false;
                    spltVerification.Enabled = false;
                }

                PNRHS.ResumeLayout();
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Get the size of the validation list window
        /// </summary>
        public System.Drawing.Size ValidationWindowSize
        {
            get
            {
                return ucValidation.Size;
            }
        }

        /// <summary>
        /// Get the size of the verification list window
        /// </summary>
        public System.Drawing.Size VerificationWindowSize
        {
            get
            {
                return ucVerification.Size;
            }
        }

		/// <summary>
		/// Toggles the panel to the left side of the control that contains
		/// lists of all the validation results for the active form.
		/// </summary>
		/// <remarks>
		/// Toggling this property to true will restore the last Form/Validation
		/// width used. If that value is not available it will use a default
		/// value.
		/// </remarks>
        public bool ShowValidationWindow
        {
			get
			{
                return _bShowValidationWindow;
			}
			set
			{
                if (value)
                {
                    // The saved width and tree height are restored only when preferences exist and
                    // the control has a nonzero width. The defaults are 200 and 700.
                    if ((Globals.Prefs != null) &&
                        (this.Width != 0))
                    {
                        spltValidation.SplitPosition = Globals.Prefs.GetNumber("ValidationWidth", 200);
                        ucValidation.spltTrees.SplitPosition = Globals.Prefs.GetNumber("AllFieldsHeight", 700);
                    }

                    // The lists are refreshed before the panel is made visible, so it never shows
                    // results left over from an earlier form.
                    if (m_xActiveForm != null)
                    {
                        ucValidation.UpdateValidations(m_xActiveForm.Form);
                        ucValidation.UpdateAllLowConf(m_xActiveForm);
                    }
                }

                _bShowValidationWindow = value;

                // Before OnLoad, only the flag is kept, as in ShowVerificationWindow.
                if (!_bOnLoadFired)
                    return;

                this.SuspendLayout();
                PNRHS.SuspendLayout();

                if (_bShowValidationWindow)
                {
                    spltValidation.Enabled = true;
                    spltValidation.Visible = true;
                    ucValidation.Visible = true;
                }
                else
                {
                    spltValidation.Enabled = false;
                    spltValidation.Visible = false;
                    ucValidation.Visible = false;
                }

                PNRHS.ResumeLayout();
                this.ResumeLayout();

                Console.WriteLine("[ShowValidationWindow] spltValidation.SplitPosition: " + spltValidation.SplitPosition);
                Console.WriteLine("[ShowValidationWindow] ucValidation.Size: " + ucValidation.Size);

			}
        }

        /// <summary>
        /// Get/set the color of text that has been highly confidently recognized
        /// </summary>
        /// <remarks>
        /// The RecognizeCTextField property must be true for this to have an
        /// effect.
        /// </remarks>
        public System.Drawing.Color HighConfidenceCTextFieldColor
        {
            get
            {
                // The colour is stored on the CTextField type as a WPF media colour, so it is
                // shared by every field in every form. Get and set convert between the WinForms
                // and WPF colour types.
                return TalroVel.MiForms.Canvas.Canvas.DrawingColorFromMediaColor(Canvas.Controls.CTextField.HighConfidenceCTextColor);
            }
            set
            {
                Canvas.Controls.CTextField.HighConfidenceCTextColor = TalroVel.MiForms.Canvas.Canvas.DrawingColorToMediaColor(value);
            }
        }

        /// <summary>
        /// Get/set the color of text that has been recognized with low confidence
        /// </summary>
        /// <remarks>
        /// The RecognizeCTextField property must be true for this to have an
        /// effect.
        /// </remarks>
        public System.Drawing.Color LowConfidenceCTextFieldColor
        {
            get
            {
                return TalroVel.MiForms.Canvas.Canvas.DrawingColorFromMediaColor(Canvas.Controls.CTextField.LowConfidenceCTextColor);
            }
            set
            {
                Canvas.Controls.CTextField.LowConfidenceCTextColor = TalroVel.MiForms.Canvas.Canvas.DrawingColorToMediaColor(value);
            }
        }

        public System.Drawing.Color CheckboxHighlightColor
        {
            get
            {
                // This colour is also stored on the type, so it applies to every checkbox group.
                return TalroVel.MiForms.Canvas.Canvas.DrawingColorFromMediaColor(CheckBoxGroup.CheckboxColor);
            }
            set
            {
                CheckBoxGroup.CheckboxColor = TalroVel.MiForms.Canvas.Canvas.DrawingColorToMediaColor(value);
            }
        }

        #endregion

        #region Forms methods

        /// <summary>
        /// Go to the page number specified within the specified subform session. Identify the subformSession by the SubformIdentity
        /// </summary>
        /// <param name="xForm">Form holding the subform sessions</param>
        /// <param name="subFormIdentity">Identity of the subform session</param>
        /// <param name="pageNum">Page number to go to</param>
        public void GotoSubformPage(LoadedForm xForm, string subFormIdentity, int pageNum)
        {
            if (xForm == null)
                return;

            // Every session whose identity matches is visited, not just the first. With duplicate
            // identities, the last match is the one that ends up active.
            foreach (SubformSession xSFS in xForm.Form.SubformSessions)
                if (xSFS.SubformIdentity == subFormIdentity)
                    GotoSubformPage(xSFS, pageNum);
        }

        /// <summary>
        /// Go to the page number specified within the specified subform session
        /// </summary>
        /// <param name="sfs">Subform session</param>
        /// <param name="pageNum">Page number to go to</param>
        public void GotoSubformPage(SubformSession sfs, int pageNum)
        {
            if (sfs == null)
                return;

            GotoPage(sfs.LoadedForm, pageNum);

            // The subform becomes the active form only if its parent is the form shown now.
            // Otherwise the page is set but the display does not switch.
            if (sfs.ParentForm.LoadedForm == m_xActiveForm)
                ActiveForm = sfs.LoadedForm;
        }

        /// <summary>
        /// Return to the parent form from the specified subform at the specified page
        /// </summary>
        /// <param name="xForm">Subform to return from</param>
        /// <param name="pageNum">Page number of the parent form</param>
        public void ReturnToMainFormPage(LoadedForm xForm, int pageNum)
        {
            if (xForm == null)
                return;

            // Moving the parent page does not activate the parent. The switch is deferred until
            // the subform raises an event, which AllowReturnFromSubform then acts on.
            if (xForm.ParentForm != null)
                GotoPage(xForm.ParentForm, pageNum);
            if (ActiveForm == xForm)
            {
                // The return is recorded only when the subform is the active form. For an inactive
                // subform, only the parent page changes.
                _SubformCausedReturn = xForm.Form;
                _ReturnFromSubformForm = xForm.ParentForm;
            }
        }

        /// <summary>
        /// Activate the parent form once the subform that requested the return raises an event
        /// </summary>
        /// <param name="eventForm">Form raising the event</param>
        internal void AllowReturnFromSubform(Form eventForm)
        {
            // Both fields are cleared before ActiveForm is set. A change of active form that makes
            // the subform raise an event again therefore cannot repeat the return.
            if (_ReturnFromSubformForm != null &&
                eventForm == _SubformCausedReturn)
            {
                LoadedForm xForm = _ReturnFromSubformForm;
                _SubformCausedReturn = null;
                _ReturnFromSubformForm = null;

                ActiveForm = xForm;
            }

        }

        /// <summary>
        /// Go to the specified page of the form
        /// </summary>
        public void GotoPage(LoadedForm xForm, string pageName)
        {
            if (xForm == null)
                return;

            if (string.IsNullOrEmpty(pageName))
                return;

            // Page numbers are 1-based. The first page whose name matches, ignoring case, wins. An
            // unknown name does nothing.
            int nPage = 1;

            foreach (FormPage xPage in xForm.Form.Pages)
            {
                if (string.Compare(xPage.Name, pageName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    GotoPage(xForm, nPage);
                    return;
                }

                nPage++;
            }
        }

        private void SetScollPanelHandler(System.Drawing.Point p)
        {
            panel1.AutoScrollPosition = p;
        }

        /// <summary>
        /// Go to the specified page of the form
        /// </summary>
        public void GotoPage(LoadedForm xform, int nPage)
        {
            if (xform == null)
                return;

            if (xform.Form == null)
                return;

            // prevent callers from going to incorrect page number
            if (nPage > xform.Form.Pages.Count || nPage < 1)
                return;

            // this avoids causing any script events
            int nLeaveFormPage = xform.CurrentPage;
            // Page-leave and focus events fire only for a real change. Going to the current page
            // just redisplays it.
            if (nPage != nLeaveFormPage)
            {
                //this is the event that can be canceled
                BeforePageChangeEventArgs xBeforePageChangeEventArgs = new BeforePageChangeEventArgs(xform.CurrentPage, nPage);

                // Scripts can cancel through the event args. In that case nothing at all changes,
                // neither focus nor page.
                xform.EvtDispatcher.FireEvent(ScriptEvent.BeforePageChange, ScriptEventClass.Form, "",
                    xBeforePageChangeEventArgs);

                //we really canceled the event                
                if (xBeforePageChangeEventArgs.Cancel)
                    return;

                // Focus events are fired on the active form's dispatcher, even when xform is some
                // other form.
                if (xform.FocusControl != null)
                {
                    //fire the onlostfocus for the last controls focus
                    ActiveForm.EvtDispatcher.FireEvent(ScriptEvent.LostFocus, ScriptEventClass.Control, xform.FocusControl.Name,
                        new AfterLostFocusEventArgs(xform.FocusControl, null));

                    // A checkbox's parent is its group. The group gets its own LostFocus as well,
                    // so scripts on the group see focus leave too.
                    if (xform.FocusControl is Checkbox)
                    {
                        CheckboxGroup xGroup = (CheckboxGroup)xform.FocusControl.Parent;
                        ActiveForm.EvtDispatcher.FireEvent(ScriptEvent.LostFocus, ScriptEventClass.Control, xGroup.Name,
                            new AfterLostFocusEventArgs(xGroup, null));
                    }

                    FormControl xLastFocus = xform.FocusControl;

                    xform.FocusControl = null;
                    if (!NoDisplayMode)
                        formCanvas.ClearFocus();

                    // fire FocusChanged event            
                    FocusChangedEventArgs xFocusChangedEventArgs = new FocusChangedEventArgs(xLastFocus, null);
                    ActiveForm.EvtDispatcher.FireEvent(
                        ScriptEvent.FocusChanged,
                        ScriptEventClass.Form,
                        "",
                        xFocusChangedEventArgs);

                    // Clear the args' references once the handlers have run, so the last focused
                    // control is not kept alive through them.
                    xFocusChangedEventArgs.ControlFrom = null;
                    xFocusChangedEventArgs.ControlTo = null;
                    xFocusChangedEventArgs = null;
                }
            }

            // Take the page name before SetPage changes CurrentPage. AfterLeave must name the page
            // being left.
            string strPageName = ((FormPage)xform.Form.Pages[xform.CurrentPage - 1]).Name;

            xform.SetPage = nPage;

            // Only the active form is redisplayed. A background form just has its page number
            // updated.
            if (xform == ActiveForm)
                DisplayPage();

            //if something actually Changed
            if (nPage != nLeaveFormPage)
            {
                //scroll to top and left of the form
                if (!NoDisplayMode && _AutoScrollOnPageChange)
                {
                    SetPanelScrollDelegate xdelegate = new SetPanelScrollDelegate(SetScollPanelHandler);

                    // The panel scroll position is set through Invoke so that it runs on the
                    // control's thread.
                    Invoke(xdelegate, new object[] { new System.Drawing.Point(0, 0) });

                    formCanvas.ScrollToTop();
                    formCanvas.ScrollToLeft();
                }

                xform.EvtDispatcher.FireEvent(ScriptEvent.AfterLeave, ScriptEventClass.Page, strPageName,
                    new AfterLeaveEventArgs(nLeaveFormPage, nPage));

                // Read the name again after SetPage, because CurrentPage now points at the entered
                // page.
                strPageName = ((FormPage)xform.Form.Pages[xform.CurrentPage - 1]).Name;

                // Events fire in this order: AfterLeave, AfterEnter, AfterPageChange, then the
                // host's AfterPageChange.
                xform.EvtDispatcher.FireEvent(ScriptEvent.AfterEnter, ScriptEventClass.Page, strPageName,
                    new AfterEnterEventArgs(nLeaveFormPage, nPage));

                xform.EvtDispatcher.FireEvent(ScriptEvent.AfterPageChange, ScriptEventClass.Form, "",
                    new Scripting.AfterPageChangeEventArgs(nLeaveFormPage, nPage));

                if (_AfterPageChange != null)
                    _AfterPageChange(this, new AfterPageChangeEventArgs(xform.Form, nLeaveFormPage, nPage));

                // update validation window
                if (_bShowValidationWindow)
                {
                    if (ShowAllFieldsTree)
                        InvokeChangeAllFields();
                }

                if (_bShowVerificationWindow)
                {
                    // set focus to first control
                    FormPage xPage = (FormPage)xform.Form.Pages[nPage - 1];
                    if (xPage.Controls.Count > 0)
                    {
                        // The first control on the new page that is not a Hotspot receives focus.
                        // A page with only hotspots gets no focus.
                        for (int i = 0; i < xPage.Controls.Count; i++)
                        {
                            FormControl xControl = (FormControl)xPage.Controls[i];
                            if (!(xControl is Hotspot))
                            {
                                SetFocus(xControl);
                                break;
                            }
                        }
                    }
                }

                                                
            }
        }

        #endregion

        #region Open/Load methods
        public LoadedForm LoadFormFromString(string strXML)
        {
            return LoadFormFromString(strXML, false);
        }        

        /// <summary>
        /// Open a form.
        /// </summary>
        /// <example>This demonstrates how to open a form.
        /// <code>
        /// Form xForm = new Form();
        /// xForm.Load(File.ReadAllText(strpath));
        /// m_xLoadedForm = OpenForm(xForm, false);
        /// </code>
        /// </example>
        public LoadedForm OpenForm(Form xForm, bool bDisableEvents)
        {
            // Empty assembly and namespace strings are passed down, the same as in the other short
            // overloads.
            return OpenForm(xForm, bDisableEvents, "", "", "");
        }

        public LoadedForm OpenForm(Form xForm, bool bDisableEvents, string relatedFilesPath)
        {
            return OpenForm(xForm, bDisableEvents, "", "", relatedFilesPath);
        }

        public LoadedForm OpenForm(Form xForm, bool bDisableEvents, string relatedFilesPath, TalroVel.CalreTo.Server.ServerInterface.FormAPI.FormInterface server)
        {
            return OpenForm(xForm, bDisableEvents, "", "", null, relatedFilesPath, server);
        }

        public LoadedForm OpenForm(Form xForm, bool bDisableEvents,
          string strAssembly, string strScriptNameSpace, string relatedFilesPath)
        {
            return OpenForm(xForm, bDisableEvents, strAssembly, strScriptNameSpace, null, relatedFilesPath);
        }

        private void SetPictureBoxFocusedHandler(MiFormsComponent xComponent)
        {
            xComponent.formCanvas.Focus();
        }

        internal void ProcessPageOnLoad(object o)
        {
            // The argument is an array of the form, the start index and the step. Two threads with
            // start 0 and 1 and step 2 split the pages between them: pages 0, 2, 4 and pages 1, 3,
            // 5.
            object[] ParamArray = (object[])o;
            Form xForm = (Form)ParamArray[0];
            int i = (int)ParamArray[1];
            int nIncrement = (int)ParamArray[2];
            for (; i < xForm.Pages.Count; i = i + nIncrement)
            {
                FormPage p = (FormPage)xForm.Pages[i];

                #region form controls ink added removed event handlers
                // Handlers are attached once per load. Running this twice on the same form would
                // attach every handler a second time.
                p.InkAdded += _PageInkAddedEH;

                foreach (FormControl xC in p.Controls)
                {
                    // The checks compare the exact type, so subclasses of CTextField,
                    // CheckboxGroup, Grid, Picklist and InkEdit fall through to the common
                    // handlers only. Hotspots are matched by subclass instead.
                    if (xC.GetType() == typeof(CTextField))
                    {
                        CTextField xCTF = (CTextField)xC;
                        foreach (CTextBox box in xCTF.Boxes)
                        {
                            box.ControlNeedsRedraw += this._ControlNeedsRedrawEH;
                        }

                        xCTF.DateTimeValidationResults += this._DateTimeValidationEH;
                    }
                    else if (xC.GetType() == typeof(CheckboxGroup))
                    {
                        CheckboxGroup xCBG = (CheckboxGroup)xC;
                        foreach (Checkbox box in xCBG.Boxes)
                        {
                            // Each checkbox inside a group gets its own data, lock, highlight and
                            // redraw handlers, in addition to those on the group.
                            box.DataChanged += this._DataChangedEH;
                            box.LockChanged += this._LockChangedEH;
                            box.HighlightChanged += this._HighlightChangedEH;
                            box.ControlNeedsRedraw += this._ControlNeedsRedrawEH;
                        }
                    }
                    else if (xC.GetType().IsSubclassOf(typeof(Hotspot)))
                    {
                        Hotspot xHS = (Hotspot)xC;
                        xHS.HotspotEvent += this._HotspotEH;
                    }
                    else if (xC.GetType() == typeof(Grid))
                    {
                        Grid g = (Grid)xC;
                        g.RowSelectionChangedEvent += _RowSelectionChangedEH;
                        g.Properties.PropertyChanged += _GridPropertiesChangedEH;
                    }
                    else if (xC.GetType() == typeof(Picklist))
                    {
                        Picklist l = (Picklist)xC;
                        l.ItemsChanged += _PicklistItemsChangedEH;
                        l.PropertyChanged += _PropertyChangedEH;
                    }
                    else if (xC.GetType() == typeof(InkEdit))
                    {
                        InkEdit l = (InkEdit)xC;
                        l.PropertyChanged += _PropertyChangedEH;
                    }

                    // Every control gets these common handlers, whatever its type.
                    xC.DataChanged += this._DataChangedEH;
                    xC.LockChanged += this._LockChangedEH;
                    xC.HighlightChanged += this._HighlightChangedEH;
                    xC.InkAdded += this._InkAddedEH;
                    xC.InkRemoved += this._InkRemovedEH;
                    xC.ControlNeedsRedraw += this._ControlNeedsRedrawEH;
                }
                #endregion

                #region background image resource management                
                string path = this.m_strBaseDir + "BackgroundImages\\";
                // Both loader threads may create this folder. CreateDirectory does not fail when
                // the folder already exists.
                System.IO.Directory.CreateDirectory(path);

                //convert any currently rendered images + rendered background images 
                // to image files and store the image file location inside the form
                if (null != p.RenderedPage)
                {
                    // Timestamp ticks set this name apart from those of other loads. The name is
                    // only recorded; the bytes stay in ContentsRW and are not written to this path
                    // here.
                    string imagefilename =
                        path + FileNamePart(xForm.FormID) + "-" +
                        p.Number + "-" + DateTime.Now.Ticks + ".png";

                    byte[] buffer =
                       Convert.FromBase64String(p.RenderedPage.Contents);

                    System.IO.MemoryStream xOriginalStream = new System.IO.MemoryStream(buffer);
                    Bitmap xOriginalBitmap = new Bitmap(xOriginalStream);

                    // An 8-bit indexed image is redrawn onto a new Bitmap, which uses the default
                    // 32bpp ARGB format, saved as a temporary file, then read back. The page
                    // contents are replaced with the converted bytes.
                    if (xOriginalBitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed)
                    {
                        // For some reason, .save for 8bpp TIFF's does not work so we change it to 24bpp.

                        // create new 24bpp bitmap
                        Bitmap xNewBitmap = new Bitmap(xOriginalBitmap.Width, xOriginalBitmap.Height);
                        // The DPI is copied so that the resolution computed below matches the
                        // source image.
                        xNewBitmap.SetResolution(xOriginalBitmap.HorizontalResolution, xOriginalBitmap.VerticalResolution);

                        //draw source bitmap on new 24bpp bitmap
                        Graphics g = Graphics.FromImage(xNewBitmap);
                        g.DrawImage(xOriginalBitmap, 0, 0, new Rectangle(0, 0, xOriginalBitmap.Width, xOriginalBitmap.Height), GraphicsUnit.Pixel);

                        // set the original image to the new 24bpp image
                        xOriginalBitmap.Dispose();
                        xOriginalBitmap = xNewBitmap;
                        xNewBitmap = null;
                        g.Dispose();
                        g = null;

                        //re-export it and delete it, so we have a bitmap object 
                        // to export as base64 string

                        string strTempPath = "";
                        strTempPath = TempFileHandler.GetTempFileName(".png");

                        xOriginalBitmap.Save(strTempPath);

                        //do this to transform it into a 24bpp tiff/png
                        FileInfo fileInfo = new FileInfo(strTempPath);

                        FileStream fs = System.IO.File.Open(strTempPath, FileMode.Open, FileAccess.Read,
                            FileShare.None);

                        BinaryReader br = new BinaryReader(fs);

                        buffer = new byte[fileInfo.Length];
                        br.Read(buffer, 0, (int)fileInfo.Length);
                        br.Close();
                        fs.Close();
                        File.Delete(strTempPath);

                        // override existing rendered page image
                        p.RenderedPage.ContentsRW =
                            Convert.ToBase64String(
                            buffer,
                            0,
                            buffer.Length);

                        buffer = null;
                    }
                    
                    BackgroundImage bi = new BackgroundImage();
                    // HorizontalResolution is in dots per inch. Dividing by 2.54 gives dots per
                    // centimetre, truncated by the cast: 300 dpi becomes 118.
                    bi.Resolution_RW = (uint)(xOriginalBitmap.HorizontalResolution / 2.54);
                    bi.ImageFile_RW = imagefilename;
                    // RenderedPage is cleared below, so its contents move into a background image.
                    // The foreach loop then writes them to disk.
                    bi.ContentsRW = p.RenderedPage.Contents;
                    p.BackgroundImages_RW.Add(bi);

                    xOriginalBitmap.Dispose();
                    xOriginalBitmap = null;

                    // free up form memory
                    p.RenderedPage = null;
                }

                foreach (BackgroundImage xImage in p.BackgroundImages)
                {
                    // Images with empty contents are skipped. They are taken to be already on disk
                    // and keep their existing ImageFile.
                    if (xImage.Contents.Length > 0)
                    {
                        // The name is FormID-page-resolution-GUID.png. For example, form A1 with
                        // page 2 at 118 gives "A1-2-118-<guid>.png". The GUID keeps repeated loads
                        // from overwriting one another.
                        string imagefilename = path + FileNamePart(xForm.FormID) +
                            "-" + p.Number + "-" + Math.Round(xImage.Resolution)
                            + "-" + Guid.NewGuid() + ".png";

                        byte[] buffer = Convert.FromBase64String(xImage.Contents);
                        FileStream xStream =
                            new FileStream(imagefilename, FileMode.Create, FileAccess.Write);
                        xStream.Write(buffer, 0, buffer.Length);
                        xStream.Close();

                        xImage.ImageFile_RW = imagefilename;

                        // remove contents from the form
                        xImage.ContentsRW = "";
                    }
                }
                #endregion background image resource management
            }
        }

        private static string FileNamePart(object value)
        {
            // Characters not allowed in file names become underscores. For example, "a/b:c"
            // becomes "a_b_c". A null value gives an empty string.
            string s = Convert.ToString(value);
            foreach (char c in Path.GetInvalidFileNameChars())
                s = s.Replace(c, '_');
            return s;
        }


        internal LoadedForm OpenForm(Form xForm, bool bDisableEvents,
            string strAssembly, string strScriptNameSpace, LoadedForm parentForm, string relatedFilesPath)
        {
            return OpenForm(xForm, bDisableEvents, strAssembly, strScriptNameSpace, parentForm, relatedFilesPath, null);

        }

        internal LoadedForm OpenForm(Form xForm, bool bDisableEvents,
            string strAssembly, string strScriptNameSpace, LoadedForm parentForm, string relatedFilesPath, TalroVel.CalreTo.Server.ServerInterface.FormAPI.FormInterface server)
        {
            LoadedForm xLoadedForm = new LoadedForm(this, parentForm);

            try
            {
                xForm._RelatedFilesPath = relatedFilesPath;

                //register event handlers
                xForm.RecognitionThresholdChanged += this._RecognitionThresholdChangedEH;
                // Form handlers are hooked before PostParseProcess and before page processing, so
                // events raised during the load are seen.
                xForm.SubformLoaded += this._SubformLoadedEH;
                xForm.SubformRemoved += this._SubformRemovedEH;

                #region Event handler to process form pages on load
                xLoadedForm.SetForm = xForm;
                if (parentForm != null)
                    xLoadedForm.Form.ParentForm = parentForm.Form;
                // Start on page 1 without GotoPage, so no page-change events fire before the
                // dispatcher exists.
                xLoadedForm.SetPage = 1;

                xForm.PostParseProcess();

                // set focus on window, so we can listen for 
                // keydown/keyup events
                if (!NoDisplayMode)
                {

                    setPictureBoxFocused =
                        new SetPictureBoxFocusedDelegate(SetPictureBoxFocusedHandler);

                    try
                    {
                        // A failure to focus, such as before the control's handle exists, is
                        // ignored, so the form still loads.
                        Invoke(setPictureBoxFocused, new object[] { this });
                    }
                    catch (Exception)
                    {
                    }
                }

                foreach (CustomLexicon cl in xForm.CustomLexica)
                {
                    cl.Reco = _RecognizerMS;
                }

                // The form is listed before its pages are processed, so it is already in Forms
                // when the page handlers and scripts run.
                m_xForms.Add(xLoadedForm);

                // handler for loading each page's various fields
                Exception xLoadError = null;
                ParameterizedThreadStart xOnLoadProcessPages =
                    delegate(object o)
                    {
                        try { ProcessPageOnLoad(o); }
                        catch (Exception ex) { xLoadError = ex; }
                    };

                Thread xLoad1 = new Thread(xOnLoadProcessPages);
                Thread xLoad2 = new Thread(xOnLoadProcessPages);

                xLoad1.Name = "PP1";
                xLoad2.Name = "PP2";

                xLoad1.Start(new object[] { xForm, 0, 2 });
                xLoad2.Start(new object[] { xForm, 1, 2 });

                // Both page threads must finish before the dispatcher is built. Scripts may touch
                // controls and images that these threads set up.
                xLoad1.Join();
                xLoad2.Join();

                if (xLoadError != null)
                    throw xLoadError;

                #endregion
                EventDispatcher xED = null;

                // protect against multiple loads
                lock (_Lock_OpenForm)
                {
                    // The dispatcher may change the working directory while it loads script
                    // assemblies. The directory is put back afterwards if it still exists. The
                    // lock keeps two concurrent loads from interleaving this.
                    string strCurrentPath = Environment.CurrentDirectory;
                    xED = new EventDispatcher(xForm, this, 
                                              server, m_bScriptLogVerbose, _bNoDisplayMode,
                                              strAssembly, strScriptNameSpace, relatedFilesPath);

                    if (bDisableEvents)
                        xED.Disabled = true;

                    xLoadedForm.EvtDispatcher = xED;

                    if (Directory.Exists(strCurrentPath))
                        Environment.CurrentDirectory = strCurrentPath;
                }

                // A session starts only when events are enabled.
                if (!bDisableEvents)
                    xLoadedForm.Form.StartSession(CurrentCredentials);

                if (_RecognizerMS != null)
                {
                    // setup standard forms custom lexica for form
                    _RecognizerMS.SetupStandardLexicaForForm(xForm);
                    Recognizer.SetupCustomLexicaForForm(xForm);
                }

                xForm.LoadedForm_RW = xLoadedForm;

                // observing order is important, trivial testing may
                // prove it to be otherwise, but the case demonstrating
                // its order was derived from a real case
                if (xED != null)
                {
                    // OnOpenForm fires before AfterOpen, then AutoValidate, then Validate. Scripts
                    // depend on this order.
                    xED.FireEvent(ScriptEvent.OnOpenForm, ScriptEventClass.Form, "",
                        new AfterOpenEventArgs());  // v8.9 added new event for upgraded forms

                    xED.FireEvent(ScriptEvent.AfterOpen, ScriptEventClass.Form, "",
                        new AfterOpenEventArgs());  // openform function would also use this
                                                    // as it's already been a processed event,
                                                    // looking back in history isn't possible in MiForms

                    xED.FireEvent(ScriptEvent.AutoValidate, ScriptEventClass.Form, "",
                        new OnAutoValidateEventArgs(null, true));

                    xED.FireEvent(ScriptEvent.Validate, ScriptEventClass.Form, "",
                        new OnValidateEventArgs(null));

                    // callback
                    if (!xED.Disabled && _Open != null)
                    {
                        FormOpenEventArgs e = new FormOpenEventArgs();
                        e._Form = xLoadedForm.Form;
                        _Open(this, e);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // Subforms are opened only after the parent is fully open, with the parent passed as
            // parentForm. Each one is opened recursively, so nested subforms load depth-first.
            if (xForm.SubformSessions != null)
                foreach (SubformSession session in xForm.SubformSessions)
                {
                    foreach(AttachmentData a in xForm.Attachments)
                    {
                        if(a.ID == session.AttachmentID)
                        {
                            // A session without a form is built from the attachment whose ID
                            // matches, read as UTF-8 form XML. A session already holding a form or
                            // loaded form is not loaded again.
                            if(session.Form == null)
                            {
                                string strSubformXML = "";
                                strSubformXML = System.Text.Encoding.UTF8.GetString(a.BinaryData);
                                Form newform = new Form();
                                newform.Load(strSubformXML);
                                session.SetForm(newform);
                            }
                            if(session.LoadedForm == null)
                            {
                                LoadedForm subform = null;
                                subform = OpenForm(session.Form, false, "", "", xLoadedForm, relatedFilesPath);
                                if(subform != null)
                                {
                                    session.SetLoadedForm(subform);
                                }
                            }
                        }
                        
                    }
                }
            return xLoadedForm;
        }

        public LoadedForm LoadFormFromString(string strXML, bool bDisableEvents)
        {
            return LoadFormFromString(strXML, bDisableEvents, "");
        }

        /// <summary>
        /// Parses the form XML and calls OpenForm
        /// </summary>
        /// <param name="strXML">Form XML</param>
        /// <param name="bDisableEvents">Whether or not the form's events are disabled on load</param>
        /// <param name="relatedFilesPath">Path of the files related to the form</param>
        public LoadedForm LoadFormFromString(string strXML, bool bDisableEvents, string relatedFilesPath)
        {
            // Blocks the calling thread, sleeping in 100 ms steps, until the component has
            // finished initializing, and returns null once initializing has failed. Called on the UI
            // thread before then, this never returns.
            while (!m_bInitialized)
            {
                if (_bInitFailure) return null;
                System.Threading.Thread.Sleep(100);
            }

            Form xForm = new Form();

            // Returns null when the XML does not parse. No form is opened and no events fire.
            if (!xForm.Load(strXML))
                return null;

            return OpenForm(xForm, bDisableEvents, relatedFilesPath);
        }

        /// <summary>
        /// Reads a .mff2 and calls OpenForm
        /// </summary>
        /// <param name="strXMLFile">Path of the form file</param>
        public LoadedForm LoadFormFromFile(string strXMLFile)
        {
            return LoadFormFromFile(strXMLFile, false);
        }

        public LoadedForm LoadFormFromFile(string strXMLFile, bool bDisableEvents)
        {
            return LoadFormFromFile(strXMLFile, bDisableEvents, "");
        }
        #endregion

    }
}
