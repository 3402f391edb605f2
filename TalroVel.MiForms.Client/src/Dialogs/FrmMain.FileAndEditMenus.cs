/*
 * Part of the main window's form class. It loads digital pen session files into the form component
 * and auto-finishes flagged ones, and it switches which open session is shown, falling back to a
 * splash page when there is none. It keeps the page-turn controls, the tab strip and the menu
 * enable states in step with the active session, and it handles the File, Edit, Tools and Help
 * commands and moves the session bar between the top and bottom docks. Shared state is _ActiveForm
 * (the shown ClientForm), _Forms (the open wrappers), _SessionLoaded and the component _mfc.
 * SwitchForms is the hub: it sets _ActiveForm, then refreshes the page toolbar, the tab strip
 * position and the menus, in that order.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows;
using System.Windows.Forms;
using System.Web.Services.Protocols;
using MsHtmHstInterop;
using TD.SandBar;
using System.Resources;

using static TalroVel.MiForms.MiFormsComponent;
using Microsoft.Ink;


using TalroVel.MiForms.Client.Controls;
using TalroVel.CalreTo.Server.ServerInterface;
using System.Net.NetworkInformation;
using System.Drawing.Imaging;
using TalroVel.MiForms.Client.XPListview;


namespace TalroVel.MiForms.Client.Dialogs
{
    partial class FrmMain : System.Windows.Forms.Form , IDocHostUIHandler
    {


#region Other

        /// <summary>
        /// Pulls session records from Globals.AnotoFileHandler and handles them in four stages.
        /// First it reloads records that are already open. Next it loads every AutoExport or
        /// AutoShare record and finishes the AutoExport ones. If bCloseApp is set and any auto
        /// record was seen, it exits the process. Otherwise it acts on DigitalPenSessions_Choice: 1
        /// shows a summary, 2 loads up to a preference-set number of the rest, and any other value
        /// only restores the previous view.
        /// </summary>
        private void ProcessAnotoFiles(Boolean bCloseApp)
        {
            // Both counters feed only the notification and summary text built later.
            int exportCount = 0;
            int shareCount = 0;

            // Saved so the view can return to this form after the batch loads below change the
            // component's active form.
            ClientForm xPrevClientForm = _ActiveForm;

            Storage.FormManager fm = new Storage.FormManager(Globals.Logger);
            // The open and close handlers stay detached while the file handler processes files and
            // while the scan below runs. They are reattached before this method closes or loads
            // any form, so those later calls do raise them.
            _mfc.FormClose -= _FormCloseEventHandler;
            _mfc.FormOpen -= _FormOpenEventHandler;

            System.Collections.ArrayList loadedAnotoForms = new System.Collections.ArrayList();
            // ProcessFiles fills the list through the ref parameter. Every loop below enumerates
            // it as SessionRecord, so an entry of any other type would throw an
            // InvalidCastException.
            Globals.AnotoFileHandler.ProcessFiles(ref loadedAnotoForms);

            // Starts as a copy of all imported records. Records that are currently open are
            // removed below, leaving only those not on screen.
            System.Collections.ArrayList autoExportForms = new System.Collections.ArrayList();
            foreach (TalroVel.MiForms.Storage.Database.SessionRecord s in loadedAnotoForms)
            {
                autoExportForms.Add(s);
            }

            System.Collections.ArrayList closedAnotoForms = new System.Collections.ArrayList();
            ClientForm activeForm = null;
            // Matches each imported record by reference against each open wrapper's SessionRecord.
            // A match is queued for reload and dropped from the auto pool. If it is the active
            // form, it is remembered for reactivation. Example: 3 records with one of them open in
            // the active tab leaves autoExportForms with 2, closedAnotoForms with 1 and activeForm
            // set.
            foreach (TalroVel.MiForms.Storage.Database.SessionRecord s in loadedAnotoForms)
            {
                foreach (ClientForm c in _Forms)
                    if (c.SessionRecord == s)
                    {
                        autoExportForms.Remove(s);
                        closedAnotoForms.Add(c);
                        if (c == _ActiveForm)
                        {
                            activeForm = c;
                        }
                    }
            }
            _mfc.FormClose += _FormCloseEventHandler;
            _mfc.FormOpen += _FormOpenEventHandler;

            // Each matched form is closed and then loaded again from its session file, replacing
            // the on-screen copy with what the file now holds.
            foreach (ClientForm c in closedAnotoForms)
            {
                _mfc.CloseForm(c.LoadedForm);

                // _SessionLoaded holds the record being loaded and is reset to null when the load
                // returns null. The same pattern is used for every session load in this method.
                _SessionLoaded = c.SessionRecord;
                LoadedForm xForm = fm.LoadFileIntoComponent(_mfc, Globals.TemplateDatabase, Globals.BackgroundImagesDir, Globals.SessionDir + c.SessionRecord.FileName, true, Globals.Username, Globals.TemplateDir);

                if (xForm == null)
                {
                    _SessionLoaded = null;
                    MsgBox.ShowError(Resources.Messages.Get("Error_Opening_Session"), Resources.Messages.Get("Error_Opening_Session_Description"));
                }
                else
                {
                    // A reload yields a new LoadedForm instance, so the old wrapper no longer
                    // matches. The search looks in _Forms for the wrapper whose LoadedForm is the
                    // reloaded one and makes it the form to activate.
                    if (activeForm == c)
                    {
                        foreach (ClientForm cf in _Forms)
                        {
                            if (cf.LoadedForm == xForm)
                            {
                                activeForm = cf;
                            }
                        }
                    }
                }
            }

            // Clearing xPrevClientForm keeps the later branches from switching back to the wrapper
            // that was active before the reload.
            if (activeForm != null)
            {
                xPrevClientForm = null;
                this.SwitchForms(activeForm);
            }

            System.Collections.ArrayList AutoExportShareForms = new ArrayList();
            bool haltBatchAutoExports = false;
            // Only records that were not open reach this loop. Records with AutoShare alone are
            // loaded but not finished. _bAutoExport is true only for the duration of
            // FormAction_Finish. Once _bFinishFailure is seen, haltBatchAutoExports stays true and
            // exportCount stops growing, but later records are still finished. Example: 4
            // auto-export records where the second fails gives exportCount 1.
            foreach (TalroVel.MiForms.Storage.Database.SessionRecord s in autoExportForms)
            {
                if (s.AutoExport || s.AutoShare)
                {
                    AutoExportShareForms.Add(s);
                    _SessionLoaded = s;

                    LoadedForm xForm = fm.LoadFileIntoComponent(_mfc, Globals.TemplateDatabase, Globals.BackgroundImagesDir, Globals.SessionDir + s.FileName, true, Globals.Username, Globals.TemplateDir);

                    if (xForm == null)
                    {
                        _SessionLoaded = null;
                        MsgBox.ShowError(Resources.Messages.Get("Error_Opening_Session"), Resources.Messages.Get("Error_Opening_Session_Description"));
                        // A record that failed to load is still in AutoExportShareForms, so it is
                        // removed from the pool below and is not retried under choice 2.
                        continue;
                    }

                    if (s.AutoExport)
                    {
                        _bAutoExport = true;
                        _mfc.FormAction_Finish(xForm);
                        _bAutoExport = false;
                        if (_bFinishFailure)
                        {
                            haltBatchAutoExports = true;
                        }
                        if (!haltBatchAutoExports)
                        {
                            exportCount++;
                        }
                    }
                }
            }

            // Leaves autoExportForms holding only records with neither flag, which is the pool
            // that choice 2 draws from.
            foreach (TalroVel.MiForms.Storage.Database.SessionRecord s in AutoExportShareForms)
            {
                autoExportForms.Remove(s);
            }

            // One alert per batch, however many finishes failed, and none when dialogs are
            // suppressed.
            if (haltBatchAutoExports && !_bSupressDialogs)
            {
                MsgBox.ShowAlert(this, Resources.Messages.Get("AutoExport_Failure"));
            }

            // Exit happens only when at least one auto record was handled. With bCloseApp true and
            // no auto records, control falls through to the choice handling below.
            if (bCloseApp && AutoExportShareForms.Count > 0)
            {
                if (Globals.Prefs.GetBool("AutoExport_Notify"))
                {
                    // A count of exactly 1 uses the singular text. Any other count, including 0,
                    // uses the plural text.
                    if (exportCount == 1)
                    {
                        MsgBox.ShowInfo(Resources.Messages.Get("Sessions Automatically Exported"), exportCount + " " + Resources.Messages.Get("session has been automatically exported"));

                    }
                    else
                    {
                        MsgBox.ShowInfo(Resources.Messages.Get("Sessions Automatically Exported"), exportCount + " " + Resources.Messages.Get("sessions have been automatically exported"));
                    }
                }
                // Environment.Exit ends the whole process with code 0, without closing the main
                // form first.
                Environment.Exit(0);
                return;
            }

            // Ask what to do with Remaning Files
            if (Globals.Prefs.GetNumber("DigitalPenSessions_Choice") == 1)
            {
                // Show me only
                if (xPrevClientForm != null)
                {
                    // Choice 1 restores the previous view before the summary is shown over it.
                    SwitchForms(xPrevClientForm);
                }
                // The summary counts every imported record, including ones reloaded or
                // auto-exported above. Records marked Temporary count as pending and the rest
                // count as imported.
                if (loadedAnotoForms.Count > 0)
                {
                    int importCount = 0;
                    int pendingCount = 0;
                    foreach (TalroVel.MiForms.Storage.Database.SessionRecord s in loadedAnotoForms)
                    {
                        if (!s.Temporary)
                        {
                            importCount++;
                        }
                        else
                        {
                            pendingCount++;
                        }
                    }
                    string message;
                    // Example: 3 records with one Temporary gives "3 <sessions text>", a line
                    // break, then "1 of 3 sessions is pending". A single Temporary record gives "1
                    // Pending <session text>".
                    if (loadedAnotoForms.Count == 1)
                    {
                        // pendingCount counts sessions marked Temporary.
                        if (pendingCount == 1)
                        {
                            message = loadedAnotoForms.Count + " Pending " + Resources.Messages.Get("Anoto_SessionCreation_Message");
                        }
                        else
                        {
                            message = loadedAnotoForms.Count + " " + Resources.Messages.Get("Anoto_SessionCreation_Message");
                        }
                    }
                    else
                    {
                        if (pendingCount == 0)
                        {
                            message = loadedAnotoForms.Count + " " + Resources.Messages.Get("Anoto_SessionsCreation_Message");
                        }
                        else if (pendingCount == 1)
                        {
                            message = loadedAnotoForms.Count + " " + Resources.Messages.Get("Anoto_SessionsCreation_Message")
                                + "\n" + pendingCount + " of " + loadedAnotoForms.Count
                                + " sessions is pending";
                        }
                        else
                        {
                            message = loadedAnotoForms.Count + " " + Resources.Messages.Get("Anoto_SessionsCreation_Message")
                                + "\n" + pendingCount + " of " + loadedAnotoForms.Count
                                + " sessions are pending";
                        }
                    }
                    // Export and share lines are appended after a blank line. A count of 0 adds
                    // nothing.
                    if (exportCount == 1)
                    {
                        message += "\n\n" + exportCount + " " + Resources.Messages.Get("Anoto_AutoExportSession_Message");
                    }
                    else if (exportCount > 1)
                    {
                        message += "\n\n" + exportCount + " " + Resources.Messages.Get("Anoto_AutoExportSessions_Message");

                    }
                    if (shareCount == 1)
                    {
                        message += "\n\n" + shareCount + " " + Resources.Messages.Get("Anoto_AutoShareSession_Message");
                    }
                    else if (shareCount > 1)
                    {
                        message += "\n\n" + shareCount + " " + Resources.Messages.Get("Anoto_AutoShareSession_Message");

                    }
                    MsgBox.ShowInfo(this, message);
                }
            }
            else if (Globals.Prefs.GetNumber("DigitalPenSessions_Choice") == 2)
            {
                // Load x

                int maxSessions = Globals.Prefs.GetNumber("DigitalPenSessions_MaxSessions");
                // Caps the preference at the number of records left in the pool. Example: a
                // preference of 5 with 2 records left loads 2. A value of 0 or below loads
                // nothing.
                if (maxSessions > autoExportForms.Count)
                {
                    maxSessions = autoExportForms.Count;
                }

                if (maxSessions > 0)
                {
                    // Loads the first maxSessions records in the order the file handler returned
                    // them. A failed load shows an error and moves on to the next record.
                    for (int i = 0; i < maxSessions; i++)
                    {
                        TalroVel.MiForms.Storage.Database.SessionRecord s = ((TalroVel.MiForms.Storage.Database.SessionRecord)autoExportForms[i]);
                        _SessionLoaded = s;
                        LoadedForm xForm = fm.LoadFileIntoComponent(_mfc, Globals.TemplateDatabase, Globals.BackgroundImagesDir, Globals.SessionDir + s.FileName, true, Globals.Username, Globals.TemplateDir);
                        if (xForm == null)
                        {
                            _SessionLoaded = null;
                            MsgBox.ShowError(Resources.Messages.Get("Error_Opening_Session"), Resources.Messages.Get("Error_Opening_Session_Description"));
                        }
                        else
                        {
                            xForm = null;
                        }
                    }
                    // When loading left nothing active, the first open wrapper is shown. The block
                    // below then prefers the previous form if there was one.
                    if (_ActiveForm == null)
                    {
                        if (_Forms.Count > 0)
                        {
                            SwitchForms((ClientForm)_Forms[0]);
                        }
                    }
                }
                if (xPrevClientForm != null)
                {
                    SwitchForms(xPrevClientForm);
                }
                else
                {
                    if (_Forms.Count > 0)
                    {
                        SwitchForms((ClientForm)_Forms[0]);
                    }
                }
            }
            else
            {
                // Any other choice value loads none of the remaining records. It only returns to
                // the previous form.
                if (xPrevClientForm != null)
                {
                    SwitchForms(xPrevClientForm);
                }
            }

        }

        /// <summary>
        /// Creates the tab strip if there is none, otherwise removes it. A new strip copies the
        /// current button, page-turn and fullscreen states. It is placed so its bottom edge meets
        /// the bottom of topSandBarDock (Y = dock height - strip height), and then
        /// RepositionTabStrip adjusts it.
        /// </summary>
        private void ToggleTabStrip(Boolean bSlideIn)
        {
            if (_xTabStrip == null)
            {
                _xTabStrip = new TabStrip();
                _xTabStrip.SlideIn = bSlideIn;

                _xTabStrip.EnableButtons(_ActiveForm != null);

                _xTabStrip.NextPageEnabled = biNextPage.Enabled;
                _xTabStrip.PrevPageEnabled = biPrevPage.Enabled;

                if (mbiViewFullscreenMode.Checked)
                {
                    _xTabStrip.FullscreenChecked = true;
                }

                _xTabStrip.MainForm = this;
                _xTabStrip.Location = new System.Drawing.Point(0, topSandBarDock.Height - _xTabStrip.Height);
                
                RepositionTabStrip();
                
                this.Controls.Add(_xTabStrip);
                // Child index 0 is the front of the z-order. The strip is brought forward first
                // and then the dock, which leaves the dock drawn over the strip.
                this.Controls.SetChildIndex(_xTabStrip, 0);
                this.Controls.SetChildIndex(topSandBarDock, 0);

                // The button image is swapped here and set back in TabStripSlidOut.
                biShowTabStrip.ImageIndex = 11;
                
            }
            else
            {
                // With bSlideIn set, removal waits for the strip's SlidOut event after its
                // slide-out. Otherwise the strip is removed at once.
                if (bSlideIn)
                {
                    _xTabStrip.SlidOut += new EventHandler(TabStripSlidOut);
                    _xTabStrip.SlideOut();
                }
                else
                {
                    TabStripSlidOut(this, null);
                }
            }
        }

        /// <summary>
        /// Clearing the field makes the next ToggleTabStrip call build a fresh strip.
        /// </summary>
        private void TabStripSlidOut(Object sender, EventArgs e)
        {
            Controls.Remove(_xTabStrip);
            _xTabStrip = null;

            biShowTabStrip.ImageIndex = 10;
        }

        /// <summary>
        /// Does nothing when the component has no active form.
        /// </summary>
        private void AdjustCanvasSize()
        {
            if (_mfc.ActiveForm == null)
                return;

            AdjustCanvasSize(_mfc.ActiveForm);
        }

        /// <summary>
        /// Chooses width or height fitting from the component's shape. If h &gt; w it is portrait
        /// and uses PortraitFitToHeight. Otherwise, including a square, it uses
        /// LandscapeFitToHeight. Example: 800 wide by 600 high counts as landscape. CurrentPage is
        /// 1-based, hence the -1 index.
        /// </summary>
        private void AdjustCanvasSize(LoadedForm xForm)
        {
            if (xForm == null)
                return;

            int h = _mfc.Height;
            int w = _mfc.Width;
            FormPage xPage = (FormPage)xForm.Form.Pages[xForm.CurrentPage - 1];

            Boolean bFitToHeight = false;

            // h > w is taken as portrait. bFitToHeight follows the *FitToHeight preferences.
            if (h > w)
            {
                if (Globals.Prefs.GetBool("PortraitFitToHeight"))
                {
                    bFitToHeight = true;
                }
            }
            else
            {
                if (Globals.Prefs.GetBool("LandscapeFitToHeight"))
                {
                    bFitToHeight = true;
                }
            }

            if (bFitToHeight)
            {
                _mfc.FitTo = MiFormsComponent.FitType.Height;
            }
            else
            {
                _mfc.FitTo = MiFormsComponent.FitType.Width;
            }
            // Turned off after every fit change made here.
            _mfc.SizeCanvasWithComponent = false;
        }

        /// <summary>
        /// Rebuilds the page combo and the prev/next enable states from the component's active
        /// form. BeginUpdate is matched by EndUpdate on both the early-return path and the normal
        /// path.
        /// </summary>
        private void UpdatePageTurnToolbar()
        {
            cbPages.ComboBox.BeginUpdate();

            cbPages.Items.Clear();

            // Everything starts disabled and is enabled only by the checks below, so with no
            // active session all page-turn buttons stay off.
            biPrevPage.Enabled = false;
            biNextPage.Enabled = false;

            biFullscreenPP.Enabled = false;
            biFullscreenNP.Enabled = false;

            if (_ActiveForm != null)
            {
                FormPage xCurrPage = (FormPage)_mfc.ActiveForm.Form.Pages[_mfc.ActiveForm.CurrentPage - 1];

                // When the current page is hidden, the combo holds only that page and both arrows
                // stay disabled. The fullscreen buttons keep the false set above because the
                // return skips the mirroring below. The ignore flag is raised before the
                // programmatic selection.
                if (xCurrPage.Hidden)
                {
                    if (!string.IsNullOrEmpty(xCurrPage.Name))
                    {
                        cbPages.Items.Add(xCurrPage.Name);
                    }
                    else
                    {
                        cbPages.Items.Add(Resources.Messages.Get("Page") + " " + _mfc.ActiveForm.CurrentPage);
                    }
                    _bIgnorePageComboChange = true;
                    cbPages.ComboBox.SelectedIndex = 0;
                    cbPages.ComboBox.EndUpdate();

                    if (_xTabStrip != null)
                    {
                        _xTabStrip.SetPageTurnButtonState(false, false);
                    }
                    return;
                }

                // Only visible pages are listed. An unnamed page is numbered by its position in
                // the list, not by its page number. Example: page 1 unnamed and visible, page 2
                // hidden and page 3 unnamed and visible give "Page 1" and "Page 2".
                foreach (FormPage xPage in _mfc.ActiveForm.Form.Pages)
                {
                    if (!xPage.Hidden)
                    {
                        if (!string.IsNullOrEmpty(xPage.Name))
                        {
                            cbPages.Items.Add(xPage.Name);
                        }
                        else
                        {
                            cbPages.Items.Add(Resources.Messages.Get("Page") + " " + (cbPages.Items.Count + 1));
                        }
                    }
                }

                // The current page is selected by matching the item text.
                if (!string.IsNullOrEmpty(xCurrPage.Name))
                {
                    cbPages.ComboBox.SelectedItem = xCurrPage.Name;
                }
                else
                {
                    cbPages.ComboBox.SelectedItem = "Page " + xCurrPage.Number;
                }

                // Because CurrentPage is 1-based, Pages[CurrentPage] is the next page. Next is
                // enabled if any later page is visible. Example: current page 2 of 4 with page 3
                // hidden and page 4 visible enables next through index 3.
                for (int i = _mfc.ActiveForm.CurrentPage; i < _mfc.ActiveForm.Form.Pages.Count; i++)
                {
                    FormPage xPage = (FormPage)_mfc.ActiveForm.Form.Pages[i];
                    if (!xPage.Hidden)
                    {
                        biNextPage.Enabled = true;
                    }
                }

                // Scans from the page before the current one (index CurrentPage - 2) down to the
                // first page. Prev is enabled if any of them is visible. On page 1 the loop does
                // not run.
                for (int i = _mfc.ActiveForm.CurrentPage - 2; i >= 0; i--)
                {
                    FormPage xPage = (FormPage)_mfc.ActiveForm.Form.Pages[i];
                    if (!xPage.Hidden)
                    {
                        biPrevPage.Enabled = true;
                    }
                }
            }

            if (_xTabStrip != null)
            {
                _xTabStrip.NextPageEnabled = biNextPage.Enabled;
                _xTabStrip.PrevPageEnabled = biPrevPage.Enabled;
            }

            // The fullscreen page buttons copy the main arrows only when the fullscreen toolbar
            // exists.
            if (tbFullscreen != null)
            {
                biFullscreenPP.Enabled = biPrevPage.Enabled;
                biFullscreenNP.Enabled = biNextPage.Enabled;
            }

            cbPages.ComboBox.EndUpdate();

            if (_xTabStrip != null)
            {
                _xTabStrip.SetPageTurnButtonState(biNextPage.Enabled, biPrevPage.Enabled);
            }
        }

        /// <summary>
        /// Gates the session-only menu items on whether a session is active. UpdatePageTurnToolbar
        /// must run before the fullscreen buttons are set below, because they copy the biPrevPage
        /// and biNextPage states that it has just computed.
        /// </summary>
        private void EnableMenuItems()
        {
            Boolean bSessionOpen = (_ActiveForm != null);


            mbiFileSave.Enabled = bSessionOpen;
            mbiFilePrint.Enabled = bSessionOpen;
            mbiFilePrintPreview.Enabled = bSessionOpen;
            
            mbiFileFinish.Enabled = bSessionOpen;
            
            
            mbiFileClose.Enabled = bSessionOpen;

            mbiEdit.Enabled = bSessionOpen;

            mbiScriptLog.Enabled = bSessionOpen;

            UpdatePageTurnToolbar();

            if (_xTabStrip != null)
            {
                _xTabStrip.EnableButtons(bSessionOpen);
                _xTabStrip.SetButtonStates();
            }

            if (_ActiveForm == null)
            {
                biValidation.Enabled = false;
                biFullscreenFV.Enabled = false;
                biFullscreenPP.Enabled = false;
                biFullscreenNP.Enabled = false;
            }
            else
            {
                biValidation.Enabled = true;
                biFullscreenFV.Enabled = true;
                biFullscreenPP.Enabled = biPrevPage.Enabled;
                biFullscreenNP.Enabled = biNextPage.Enabled;
            }

            UpdateValidationButton();
        }

        /// <summary>
        /// Maps a LoadedForm to its wrapper in _Forms. With no match, it switches to null, which
        /// shows the splash page.
        /// </summary>
        private void SwitchForms(LoadedForm xLoadedForm)
        {
            foreach (ClientForm xForm in _Forms)
            {
                if (xForm.LoadedForm == xLoadedForm)
                {
                    SwitchForms(xForm);
                    return;
                }
            }
            SwitchForms((ClientForm)null);
        }

        /// <summary>
        /// Reselecting the current wrapper, for example after Options, counts as a reload. In that
        /// case the component's form is reassigned only if the component has none. The canvas fit
        /// is set before ActiveForm is assigned. A null wrapper hides the canvas and shows the
        /// splash page at the canvas's bounds with the home button checked.
        /// </summary>
        private void SwitchForms(ClientForm xClientForm)
        {
            Boolean bReloadedForm = false;
            if (_ActiveForm == xClientForm)
            {
                bReloadedForm = true;
            }

            _ActiveForm = xClientForm;

            if (xClientForm != null)
            {
                webBrowser.Visible = false;
                _mfc.Visible = true;

                AdjustCanvasSize(xClientForm.LoadedForm);
                if (!bReloadedForm || (_mfc.ActiveForm == null))
                {
                    _mfc.ActiveForm = xClientForm.LoadedForm;
                }

                // All session buttons are unchecked first, so at most the active form's button
                // ends up checked.
                foreach (ToolbarItemBase xItem in tbSessions.Items)
                {
                    ButtonItem xButtonItem = xItem as ButtonItem;
                    if (xButtonItem != null)
                    {
                        xButtonItem.Checked = false;
                    }
                }
                if (xClientForm.TaskBarButton != null)
                {
                    xClientForm.TaskBarButton.Checked = true;
                }
            }
            else
            {
                webBrowser.Navigate(_strSplashURL);

                webBrowser.Visible = true;
                webBrowser.Size = _mfc.Size;
                webBrowser.Location = _mfc.Location;

                _mfc.Visible = false;

                foreach (ToolbarItemBase xItem in tbSessions.Items)
                {
                    ButtonItem xButtonItem = xItem as ButtonItem;
                    if (xButtonItem != null)
                    {
                        xButtonItem.Checked = false;
                    }
                }
                _HomeButton.Checked = true;
            }

            UpdatePageTurnToolbar();

            RepositionTabStrip();

            EnableMenuItems();

            // In data review mode, the verification, validation and all-fields panels follow the
            // DataReview_* preferences and are written only when they differ. Otherwise the focus
            // indicator is shown only when ink is disabled.
            if (_bDataReview)
            {
                if (_mfc.ShowVerificationWindow != Globals.Prefs.GetBool("DataReview_Verification"))
                {
                    _mfc.ShowVerificationWindow = Globals.Prefs.GetBool("DataReview_Verification");
                }
                if (_mfc.ShowValidationWindow != Globals.Prefs.GetBool("DataReview_Validation"))
                {
                    _mfc.ShowValidationWindow = Globals.Prefs.GetBool("DataReview_Validation");
                }
                if (_mfc.ShowAllFieldsTree != Globals.Prefs.GetBool("DataReview_AllFields"))
                {
                    _mfc.ShowAllFieldsTree = Globals.Prefs.GetBool("DataReview_AllFields");
                }
                _mfc.ShowFocus = true;
            }
            else
            {
                if (_mfc.InkEnabled)
                {
                    _mfc.ShowFocus = false;
                }
                else
                {
                    _mfc.ShowFocus = true;
                }
            }
        }

#endregion

#region File Menu

        /// <summary>
        /// One FrmOpen instance is created lazily and reused on later calls. It receives the open
        /// wrappers on each call. Layout stays suspended through the dialog and any load, and is
        /// resumed at the end.
        /// </summary>
        internal void mbiFileOpen_Activate(object sender, EventArgs e)
        {
            Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            if (_FrmOpen == null)
            {
                _FrmOpen = new FrmOpen();
            }
            FrmOpen xFrmOpen = _FrmOpen;
            LoadedForm xForm = null;

            xFrmOpen.ClientForms = _Forms;
            
            SuspendLayout();            
        
            if (xFrmOpen.ShowDialog() == DialogResult.OK)
            {
                Storage.FormManager fm = new Storage.FormManager(Globals.Logger);
                if (xFrmOpen.SessionToLoad != null)
                {
                    Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    
                    _bShowLoadedForm = true;

                    _SessionLoaded = xFrmOpen.SessionToLoad;
                    // A session whose data paths already ran is not loaded here. Yes hands off to
                    // the multiple-finish command with _SessionLoaded still set. No clears it.
                    if (_SessionLoaded.DatapathsRun)
                    {
                        if (MsgBox.ShowYesNoQuestion(this, Resources.Messages.Get("Question_OpenSession_PartiallyExported")) == DialogResult.Yes)
                        {
                            mbiFileFinishMultiple_Activate(this, null);
                        }
                        else
                        {
                            _SessionLoaded = null;
                        }
                    }
                    else
                    {
                        // With Globals._OverrideDir set, the session loads under a fixed user name
                        // instead of Globals.Username.
                        if (!Globals._OverrideDir)
                        {
                            xForm = fm.LoadFileIntoComponent(Globals.Component, Globals.TemplateDatabase, Globals.BackgroundImagesDir, Globals.SessionDir + xFrmOpen.SessionToLoad.FileName, true, Globals.Username, Globals.TemplateDir);
                        }
                        else
                        {
                            xForm = fm.LoadFileIntoComponent(Globals.Component, Globals.TemplateDatabase, Globals.BackgroundImagesDir, Globals.SessionDir + xFrmOpen.SessionToLoad.FileName, true, "Mi-Forms User", Globals.TemplateDir);
                        }
                        if (xForm == null)
                        {
                            _SessionLoaded = null;
                            MsgBox.ShowError(Resources.Messages.Get("Error_Opening_Session"), Resources.Messages.Get("Error_Opening_Session_Description"));
                        }
                    }
                }
                else if (xFrmOpen.TemplateToLoad != null)
                {
                    Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    
                    _bShowLoadedForm = true;
                    // Templates load from TemplateDir with false in place of the true used for
                    // sessions, and _SessionLoaded is left as it was.
                    xForm = fm.LoadFileIntoComponent(Globals.Component, Globals.TemplateDatabase, Globals.BackgroundImagesDir, Globals.TemplateDir + xFrmOpen.TemplateToLoad.FileName, false, Globals.Username, Globals.TemplateDir);

                    if (xForm == null)
                    {
                        MsgBox.ShowError(Resources.Messages.Get("Error_Opening_Template"), Resources.Messages.Get("Error_Opening_Template_Description"));
                    }
                }
                Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            
            ResumeLayout();
        }

        /// <summary>
        /// Assumes an active form. EnableMenuItems disables this item when there is none.
        /// </summary>
        internal void mbiFileSave_Activate(object sender, EventArgs e)
        {
            _mfc.FormAction_Save(_ActiveForm.LoadedForm);
        }

        /// <summary>
        /// A dirty form is saved before closing if it has no session record or a session that is
        /// not read-only. With AutoSave the save happens without asking. Otherwise Yes saves, No
        /// closes without saving and Cancel keeps the form open. A save that returns false also
        /// keeps it open. A dirty read-only session closes without saving.
        /// </summary>
        internal void mbiFileClose_Activate(object sender, EventArgs e)
        {
            Boolean bCloseAllowed = true;
            if (_ActiveForm.Dirty)
            {
                if (_ActiveForm.SessionRecord == null || !_ActiveForm.SessionRecord.ReadOnly)
                {
                    Boolean bSave = false;
                    if (!Globals.Prefs.GetBool("AutoSave"))
                    {
                        DialogResult diagResult = MsgBox.ShowYesNoCancelQuestion(this, Resources.Messages.Get("Confirm_Close"));

                        if (diagResult == DialogResult.Cancel)
                        {
                            Cursor.Current = System.Windows.Forms.Cursors.Default;
                            return;
                        }

                        if (diagResult == DialogResult.Yes)
                        {
                            bSave = true;
                        }
                    }
                    else
                    {
                        bSave = true;
                    }

                    if (bSave)
                    {
                        Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        bCloseAllowed = _mfc.FormAction_Save(_ActiveForm.LoadedForm);
                    }
                }
            }
            if (bCloseAllowed)
            {
                _mfc.CloseForm(_ActiveForm.LoadedForm);
            }
            Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

#endregion

#region Edit Menu

        /// <summary>
        /// The clipboard commands act through the component on its current value.
        /// </summary>
        private void mbiEditCut_Activate(object sender, EventArgs e)
        {
            _mfc.CutValueToClipboard();
        }

        private void mbiEditCopy_Activate(object sender, EventArgs e)
        {
            _mfc.CopyValueToClipboard();
        }

        private void mbiEditPaste_Activate(object sender, EventArgs e)
        {
            _mfc.PasteValueFromClipboard();
        }

        /// <summary>
        /// The form is marked dirty after the attachments dialog closes, whatever the dialog did,
        /// so a later close asks about saving or autosaves.
        /// </summary>
        internal void mbiEditAttachment_Activate(object sender, EventArgs e)
        {
            FrmAttachments xFrmAttachments = new FrmAttachments();

            xFrmAttachments.LoadedForm = _ActiveForm.LoadedForm;

            xFrmAttachments.ShowDialog();
            _ActiveForm.Dirty = true;
        }

        /// <summary>
        /// On OK the preferences are applied. An existing tab strip is rebuilt: the first call
        /// removes it at once because bSlideIn is false, and the second creates a new one with the
        /// new state. SwitchForms with the current wrapper then reapplies the canvas fit and the
        /// review settings without replacing the component's form.
        /// </summary>
        private void mbiToolsOptions_Activate(object sender, EventArgs e)
        {
            Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            
            FrmOptions xFrmOptions = new FrmOptions();
            xFrmOptions.License = _mfc.License;

            if (xFrmOptions.ShowDialog() == DialogResult.OK)
            {
                EnforcePrefs();
                if (_xTabStrip != null)
                {
                    ToggleTabStrip(false);
                    ToggleTabStrip(false);
                }
                SwitchForms(_ActiveForm);
            }
        }

#endregion

#region Session Bar

        /// <summary>
        /// Taskbar_Location 0 puts the session bar in the top dock, and any other value puts it in
        /// the bottom dock. The bar moves only when it sits in the other dock, so repeated calls do
        /// nothing. Moving it to the top pushes the canvas and browser down by the bar's height and
        /// shortens the canvas by the same amount.
        /// </summary>
        private void AttachSessionBar()
        {
            if (Globals.Prefs.GetNumber("Taskbar_Location") == 0)
            {
                if (bottomSandBarDock.Contains(tbSessions))
                {
                    // Layout is suspended on the form and both docks while controls move, and
                    // resumed in the same order on exit.
                    SuspendLayout();
                    topSandBarDock.SuspendLayout();
                    bottomSandBarDock.SuspendLayout();

                    bottomSandBarDock.Controls.Remove(tbSessions);
                    _mfc.Top += tbSessions.Height;
                    _mfc.Height -= tbSessions.Height;
                    webBrowser.Top += tbSessions.Height;
                    topSandBarDock.Controls.Add(tbSessions);

                    webBrowser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _mfc.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

                    setToolBar1DockLine();
                    toolBar1.Anchor = AnchorStyles.Top | AnchorStyles.Right;

                    if (_xTabStrip != null)
                    {
                        // The tab strip is kept just below the top dock, whose height the move
                        // changes.
                        _xTabStrip.Top = topSandBarDock.Height;
                    }

                    topSandBarDock.ResumeLayout();
                    bottomSandBarDock.ResumeLayout();
                    ResumeLayout();
                }
            }
            else
            {
                if (topSandBarDock.Contains(tbSessions))
                {
                    SuspendLayout();
                    topSandBarDock.SuspendLayout();
                    bottomSandBarDock.SuspendLayout();

                    // With all four anchors set, a change in the parent's layout resizes these
                    // controls. Clearing the anchors keeps them fixed while the bar leaves the top
                    // dock, and the anchors are restored afterwards.
                    webBrowser.Anchor = AnchorStyles.None;
                    _mfc.Anchor = AnchorStyles.None;

                    topSandBarDock.Controls.Remove(tbSessions);
                    // Moving the bar to the bottom shifts the canvas and browser up by the bar's
                    // height.
                    _mfc.Top -= tbSessions.Height;
                    webBrowser.Top -= tbSessions.Height;
                    bottomSandBarDock.Controls.Add(tbSessions);

                    webBrowser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    _mfc.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

                    setToolBar1DockLine();
                    toolBar1.Anchor = AnchorStyles.Top | AnchorStyles.Right;

                    if (_xTabStrip != null)
                    {
                        _xTabStrip.Top = topSandBarDock.Height;
                    }

                    topSandBarDock.ResumeLayout();
                    bottomSandBarDock.ResumeLayout();
                    ResumeLayout();
                }
            }
        }

#endregion

#region Help Menu

        private void mbiHelpAbout_Activate(object sender, EventArgs e)
        {
            // The About dialog receives the form component and is shown modally.
            FrmAbout xFrmAbout = new FrmAbout();
            xFrmAbout.MFC = _mfc;
            xFrmAbout.ShowDialog();
        }

#endregion

#region Other
     
        /// <summary>
        /// Each wrapper keeps at most one script log dialog, created on first use and cached. Its
        /// text is filled only at creation, with the caret placed at the end and scrolled into
        /// view. Later calls only show the cached dialog again. Assumes an active form, since the
        /// menu item is disabled otherwise.
        /// </summary>
        private void mbiScriptLog_Activate(object sender, EventArgs e)
        {
            if (_ActiveForm.ScriptLogDialog == null)
            {
                FrmScriptLog xScriptLog = new FrmScriptLog();
                xScriptLog.FormClosed += new FormClosedEventHandler(ScriptLogDialog_FormClosed);
                _ActiveForm.ScriptLogDialog = xScriptLog;
                _ActiveForm.ScriptLogDialog.Form = _ActiveForm.LoadedForm;
                _ActiveForm.ScriptLogDialog.tbLog.Text = _ActiveForm.LoadedForm.ScriptLog;
                _ActiveForm.ScriptLogDialog.tbLog.SelectionStart = _ActiveForm.ScriptLogDialog.tbLog.Text.Length;
                _ActiveForm.ScriptLogDialog.tbLog.ScrollToCaret();
            }
            _ActiveForm.ScriptLogDialog.Show();
        }

#endregion
    }
}
