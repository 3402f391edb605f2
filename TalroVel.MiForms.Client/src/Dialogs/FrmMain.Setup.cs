/*
 * Startup and preference wiring for the main form. Setup hooks display and print events, loads the
 * splash page, creates the logger and the machine-wide SuperPrefs, and initializes the forms
 * component `_mfc`, ending the process if that fails. It then hides menus listed in branding and
 * the license, subscribes to the component's events, repairs or seeds the user database, applies
 * single sign-on and logs a user in. EnforcePrefs pushes the per-user Globals.Prefs into the pen,
 * recognition timers, verification tab behavior, review windows and autosave timer, then calls
 * SetupBars for the tab strip and its auto-hide timer. Timer callbacks arrive on thread-pool
 * threads; the auto-hide path switches to the UI thread with Invoke.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MsHtmHstInterop;
using Microsoft.Ink;
using static TalroVel.MiForms.AnotoProcessor;
using TalroVel.MiForms.Client.Controls;
using TalroVel.MiForms.Client.Dialogs;
using TalroVel.MiForms.Client.Resources;
using static TalroVel.MiForms.MiFormsComponent;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;
using TD.SandBar;

namespace TalroVel.MiForms.Client.Dialogs
{
    partial class FrmMain : System.Windows.Forms.Form, IDocHostUIHandler
    {
        #region APP_STARTUP_CODE


        #region PREFERENCES

        /// <summary>
        /// Copies the per-user preferences onto the component and timers. Unlike SetupBars it reads
        /// Globals.Prefs without a null check, so Globals.Prefs must already be loaded when this is
        /// called. It can be called again after preferences change, because each setting is
        /// overwritten and existing timers are rescheduled rather than duplicated.
        /// </summary>
        private void EnforcePrefs()
        {
            // A new Pen is filled in and then assigned as a whole, so color, width and highlighter
            // mode take effect together in one CurrentPen assignment.
            Pen p = new Pen();
            p.Color.SetFromString(Globals.Prefs.Get("PenColor"));
            p.Width = (float)Globals.Prefs.GetNumber("PenWidth");
            p.HighlighterMode = Globals.Prefs.GetBool("PenHighlighter");
            this._mfc.CurrentPen = p;
            this._mfc.EraserWidth = Globals.Prefs.GetNumber("EraserWidth");

            // SetupBars runs before the rest of the settings are applied; it depends on the same
            // preferences and adjusts the tab strip and its auto-hide timer.
            SetupBars();

            this._mfc.CTextFieldRecoTimerInterval = Globals.Prefs.GetNumber("CTextRecoDelay");
            this._mfc.FreeformRecoTimerInterval = Globals.Prefs.GetNumber("FreeformRecoDelay");

            // The stored number selects the tab behavior: 0 is NextField, 1 is
            // NextLowConfidenceField and 2 is NextInkField. Any other value matches no branch, so
            // the component keeps whatever behavior it already had.
            if (Globals.Prefs.GetNumber("VerificationTabBehavior") == 0)
            {
                _mfc.VerificationTabBehavior = VerificationTabBehavior.NextField;
            }
            else if (Globals.Prefs.GetNumber("VerificationTabBehavior") == 1)
            {
                _mfc.VerificationTabBehavior = VerificationTabBehavior.NextLowConfidenceField;
            }
            else if (Globals.Prefs.GetNumber("VerificationTabBehavior") == 2)
            {
                _mfc.VerificationTabBehavior = VerificationTabBehavior.NextInkField;
            }

            // Same mapping for constrained-text fields: 0 is AdvanceToLowConfidence, 1 is
            // AdvancePastLowConfidence and 2 is AdvancePastField; other values leave the current
            // setting unchanged.
            if (Globals.Prefs.GetNumber("VerificationTabCTextBehavior") == 0)
            {
                _mfc.VerificationTabCTextBehavior = VerificationTabCTextBehavior.AdvanceToLowConfidence;
            }
            else if (Globals.Prefs.GetNumber("VerificationTabCTextBehavior") == 1)
            {
                _mfc.VerificationTabCTextBehavior = VerificationTabCTextBehavior.AdvancePastLowConfidence;
            }
            else if (Globals.Prefs.GetNumber("VerificationTabCTextBehavior") == 2)
            {
                _mfc.VerificationTabCTextBehavior = VerificationTabCTextBehavior.AdvancePastField;
            }
            
            // The review-window preferences are applied only in data-review mode. Focus display is
            // the inverse of ink input, so turning ink on hides the focus and turning it off shows
            // it.
            if (this._bDataReview == true)
            {
                this._mfc.ShowVerificationWindow = Globals.Prefs.GetBool("DataReview_Verification");
                this._mfc.ShowValidationWindow = Globals.Prefs.GetBool("DataReview_Validation");
                this._mfc.ShowAllFieldsTree = Globals.Prefs.GetBool("DataReview_AllFields");
                if (this._mfc.InkEnabled == true)
                {
                    this._mfc.ShowFocus = false;
                }
                else
                {
                    this._mfc.ShowFocus = true;
                }
            }

            // AutoSaveInterval is stored in minutes and converted to milliseconds for the period;
            // for example, 5 becomes 300000 ms. The first save fires one second after the timer is
            // set. An existing timer is rescheduled rather than replaced, so only one timer calls
            // HandleAutoSave, which runs on a thread-pool thread.
            if (Globals.Prefs.GetBool("AutoSave"))
            {
                if (_AutoSaveTimer != null)
                {
                    _AutoSaveTimer.Change(1000, Globals.Prefs.GetNumber("AutoSaveInterval") * 60000);
                }
                else
                {
                    _AutoSaveTimer = new System.Threading.Timer(new System.Threading.TimerCallback(HandleAutoSave), null, 1000, Globals.Prefs.GetNumber("AutoSaveInterval") * 60000);
                }
            }
            else
            {
                // The timer is stopped before it is disposed and the field is cleared, so a later
                // call that re-enables autosave builds a fresh timer in the branch above.
                if (_AutoSaveTimer != null)
                {
                    _AutoSaveTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    _AutoSaveTimer.Dispose();
                    _AutoSaveTimer = null;
                }
            }
        }
        #endregion


        #region PC INACTIVITY/LOGOUTTIMER

        /// <summary>
        /// Used when no input is received for LogoutTimer.Interval seconds
        /// </summary>
        /// <param name="state"></param>
        protected void HandleLogoutTimer(object state)
        {
            //Close app
            this.Close();
        }

        #endregion

        #region SANDBAR/TABSTRIP SETUP
        /// <summary>
        /// Does nothing until Globals.Prefs exists. The tab strip is adjusted only while the top
        /// dock has a height. ToggleTabStrip is called only when the presence of `_xTabStrip`
        /// disagrees with the TabStripVisible preference, which defaults to false here.
        /// </summary>
        private void SetupBars()
        {
            if (Globals.Prefs == null)
            {
                return;
            }
            if (topSandBarDock.Height > 0)
            {
                AttachSessionBar();
                if (Globals.Prefs.GetBool("TabStripVisible", false))
                {
                    if (_xTabStrip == null)
                    {
                        ToggleTabStrip(false);
                    }
                }
                else
                {
                    if (_xTabStrip != null)
                    {
                        ToggleTabStrip(false);
                    }

                }
            }

            // Any pending auto-hide is cancelled first, so a changed or disabled setting cannot
            // leave an old deadline running.
            if (_TaskbarAutoHideTimer != null)
            {
                _TaskbarAutoHideTimer.Change(System.Threading.Timeout.Infinite,
                                             System.Threading.Timeout.Infinite);
            }
            if (Globals.Prefs.GetBool("TabStrip_AutoHide"))
            {
                if (_TaskbarAutoHideTimer == null)
                {
                    _TaskbarAutoHideTimer = new System.Threading.Timer(AutoHideTaskbar);
                }
                // The timer is one-shot: the due time is TabStrip_AutoHideTime seconds times 1000
                // and the period is Infinite. A value of 10 gives one callback after 10000 ms and
                // no repeats.
                _TaskbarAutoHideTimer.Change(Globals.Prefs.GetNumber("TabStrip_AutoHideTime") * 1000,
                                             System.Threading.Timeout.Infinite);
            }
            else
            {
                // The timer was already stopped above, so dropping the reference leaves nothing to
                // fire. ResetTaskbarTimer then does nothing, because it checks for a null timer.
                _TaskbarAutoHideTimer = null;
            }
        }

        /// <summary>
        /// Restarts the one-shot countdown from the full interval. As long as this is called before
        /// the deadline, the strip is not hidden. It has no effect when auto-hide is off or no
        /// timer exists.
        /// </summary>
        public void ResetTaskbarTimer()
        {
            if (Globals.Prefs.GetBool("TabStrip_AutoHide") && (_TaskbarAutoHideTimer != null))
            {
                _TaskbarAutoHideTimer.Change(Globals.Prefs.GetNumber("TabStrip_AutoHideTime") * 1000,
                                             System.Threading.Timeout.Infinite);
            }
        }

        /// <summary>
        /// The signature matches AutoHideTabStrip, so Invoke can call it on the UI thread with its
        /// bool argument packed in an object array.
        /// </summary>
        public delegate void AutoHideTabstripDelegate(bool slide);

        /// <summary>
        /// The timer callback runs on a thread-pool thread. Invoke runs AutoHideTabStrip on the UI
        /// thread, which owns the controls.
        /// </summary>
        private void AutoHideTaskbar(object state)
        {
            // We are being called back by a system thread so we have to do a post
            Invoke(new AutoHideTabstripDelegate(AutoHideTabStrip), new object[] { true });
        }

        /// <summary>
        /// Acts only when the tab strip currently exists. After toggling it, the full-screen button
        /// switches to the down-arrow image and the "show toolbar" tooltip, so the button offers to
        /// bring the strip back.
        /// </summary>
        private void AutoHideTabStrip(bool slide)
        {
            if (_xTabStrip != null)
            {
                ToggleTabStrip(slide);
                this.biFullscreenTB.Image = Messages.GetBitmap("arrow_down_green_16x16.png");
                this.biFullscreenTB.ToolTipText = Messages.Get("Show_Toolbar");
            }
        }
        #endregion

        #region FORM INITIALIZATION
       
        /// <summary>
        /// Branding's DisabledMenus is a comma-separated list of top-level menu positions. For
        /// example, "1,3" hides and disables the second and fourth menus. Empty entries are
        /// skipped. A non-numeric entry, or a repeated number that makes Hashtable.Add throw, is
        /// swallowed by the empty catch. The submenus are then filtered the same way from their own
        /// branding lists.
        /// </summary>
        private void InitializeMenus()
        {

            Hashtable disabled = new Hashtable();

            string disabledMenusList = Branding.Get("DisabledMenus");
            foreach (string numtext in disabledMenusList.Split(','))
            {
                try
                {
                    if (!String.IsNullOrEmpty(numtext))
                    {
                        int num = int.Parse(numtext);
                        disabled.Add(num, 1);
                    }
                }
                catch
                { }
            }

            // Matching is by position, so reordering the menu bar changes which menus a branding
            // list hides. The Help menu is exempt and always stays visible and enabled here.
            for (int i = 0; i < this.menuBar1.Items.Count; i++)
            {
                if ((this.menuBar1.Items[i] != this.mbiHelp) && disabled.Contains(i))
                {
                    this.menuBar1.Items[i].Visible = false;
                    this.menuBar1.Items[i].Enabled = false;
                }
            }

            InitializeMenu("DisabledMenuItemsFile", this.mbiFile);
            InitializeMenu("DisabledMenuItemsEdit", this.mbiEdit);
            InitializeMenu("DisabledMenuItemsView", this.mbiView);
            InitializeMenu("DisabledMenuItemsTools", this.mbiTools);
            InitializeMenu("DisabledMenuItemsHelp", this.mbiHelp);
        }

        /// <summary>
        /// The license parameter holds semicolon-separated tokens, each either "Menu" or
        /// "Menu|Item". These are matched against menu text with '&amp;' removed and case ignored.
        /// For example, "Tools|Options" finds "&amp;Tools" and then its "&amp;Options" entry. With
        /// bDisableMenu false the matches are shown and enabled; with true they are hidden and
        /// disabled. Each token that matches nothing is logged.
        /// </summary>
        private  void InitializeMenusFromLicense(String strApplicationParameter, Boolean bDisableMenu)
        {
              License license = this._mfc.License;
            String stDisableTokens = license.GetApplicationParameter(strApplicationParameter);

            if (String.IsNullOrEmpty(stDisableTokens))
            {
                if (bDisableMenu)
                {
                    Globals.Logger.LogMessage("No menus are being disabled via license.");
                }
                else
                {
                    Globals.Logger.LogMessage("No menus are being enabled via license.");
                }
                return;
            }
            
            foreach (String stItem in stDisableTokens.Split(';'))
            {
                // Assume that no menu will be found.
                Boolean bFoundMenu = false;

                foreach (MenuBarItem mbi in menuBar1.Items)
                {
                    // Only the part before the first '|' is compared with the top-level text,
                    // using an ordinal, case-insensitive comparison.
                    if (String.Compare(mbi.Text.Replace("&", ""), stItem.Split('|')[0], StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Check whether there is a submenu or not
                        if (stItem.Split('|').Length == 1) // only up to main menu item should disable
                        {
                            mbi.Enabled = !bDisableMenu;
                            mbi.Visible = !bDisableMenu;
                            if (bDisableMenu)
                            {
                                Globals.Logger.LogMessage("Disabling main menu item: " + mbi.Text.Replace("&", ""));
                            }
                            else
                            {
                                Globals.Logger.LogMessage("Enabling main menu item: " + mbi.Text.Replace("&", ""));
                            }
                            bFoundMenu = true;
                        }
                        else
                        {
                            // Only the second segment of the token is used, so "A|B|C" behaves
                            // like "A|B". The loops do not break, so every menu or submenu whose
                            // text matches is changed.
                            foreach (TD.SandBar.MenuButtonItem xmbi in mbi.Items)
                            {
                                // This comparison passes true for ignoreCase, which uses the
                                // current culture rather than the ordinal rule used for the
                                // top-level menu.
                                if (String.Compare(xmbi.Text.Replace("&", ""), stItem.Split('|')[1], true) == 0)
                                {
                                    xmbi.Enabled = !bDisableMenu;
                                    xmbi.Visible = !bDisableMenu;
                                    if (bDisableMenu)
                                    {
                                        Globals.Logger.LogMessage("Disabling sub menu item: " + mbi.Text.Replace("&", "") + " -> " + xmbi.Text.Replace("&", ""));
                                    }
                                    else
                                    {
                                        Globals.Logger.LogMessage("Enabling sub menu item: " + mbi.Text.Replace("&", "") + " -> " + xmbi.Text.Replace("&", ""));
                                    }
                                    bFoundMenu = true;
                                }
                            }
                        }
                    }
                }

                // Warn if the menu cannot be found.
                if (!bFoundMenu)
                {
                    if (bDisableMenu)
                    {
                        Globals.Logger.LogMessage("Could not find menu item to disable: " + stItem);
                    }
                    else
                    {
                        Globals.Logger.LogMessage("Could not find menu item to enable: " + stItem);
                    }
                        
                }                                       
            }
        }

        /// <summary>
        /// Applies a branding list of comma-separated item positions to one drop-down menu, with
        /// the same parsing as InitializeMenus. Positions beyond the item count never match. The
        /// About item is exempt, so it cannot be hidden through branding.
        /// </summary>
        private void InitializeMenu(string strResourceLabel, MenuBarItem xmbi)
        {
            Hashtable disabled = new Hashtable();

            string disabledMenusList = Branding.Get(strResourceLabel);
            foreach (string numtext in disabledMenusList.Split(','))
            {
                try
                {
                    if (!String.IsNullOrEmpty(numtext))
                    {
                        int num = int.Parse(numtext);
                        disabled.Add(num, 1);
                    }
                }
                catch
                { }
            }

            for (int i = 0; i < xmbi.Items.Count; i++)
            {
                if ((xmbi.Items[i] != this.mbiHelpAbout) && disabled.Contains(i))
                {
                        TD.SandBar.MenuButtonItem mbi = xmbi.Items[i];
                        mbi.Enabled = false;
                        mbi.Visible = false;
                }
            }
        }

        /// <summary>
        /// Returns false only when the user declines to repair a corrupted users.xml. If component
        /// init fails or login is cancelled or fails, it calls Environment.Exit(0) instead, so the
        /// `return false` after each Exit is not reached. The order matters: the logger must exist
        /// before the license menu pass logs, and the license is read from `_mfc` only after Init.
        /// </summary>
        private bool Setup()
        {
            // The page drop-down list is made twice as wide as the combo box's default drop-down
            // width.
            cbPages.ComboBox.DropDownWidth *= 2;

            // Check whether to show the debug menu or not
            Microsoft.Win32.RegistryKey xreg =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\" + Branding.Get("Registry_Key") +
                                                                 @"\Client");
            // The Debug menu is made visible only when the HKLM key Software\<Registry_Key>\Client
            // has a Debug value whose text is exactly "1". A missing key or value leaves the menu
            // as the designer set it.
            if (xreg != null)
            {
                object objDebug = xreg.GetValue("Debug");
                if ((objDebug != null) && (objDebug.ToString() == "1")) // Looks like we should
                {
                    this.mbiDebug.Visible = true;
                }
                xreg.Close();
            }

            // SystemEvents.DisplaySettingsChanged is a static event, so the handler keeps this
            // form referenced until it is removed.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += this.SystemEvents_DisplaySettingsChanged;

            // The import timer is created stopped, with Infinite due time and period; nothing
            // fires until it is rescheduled with Change.
            _MFSImportTimer = new System.Threading.Timer(this.HandleMFSTimer, null, Timeout.Infinite, Timeout.Infinite);


            //Set up the logo flyers
            this._strSplashURL = "file:\\\\" +
                                 Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" +
                                 Branding.Get("Splash_Location");
            // Navigating to about:blank first forces the browser to load the splash page again,
            // even if it already shows the same URL.
            this.webBrowser.Navigate("about:blank"); //Refresh the WebBrowser
            this.webBrowser.Navigate(this._strSplashURL);

            // The logger must be created before InitializeMenusFromLicense below, which writes
            // through Globals.Logger.
            Globals.Logger = new Logger(Globals.BaseDir + "\\clientlog.txt");

            this.Text = Branding.Get("Product_Name");
            // Appends the branded product name to the About item's existing caption.
            this.mbiHelpAbout.Text += " " + Branding.Get("Product_Name");

            Icon = Branding.GetIcon("appicon.ico");

            this.printDocument.PrintPage += this.printDocument_PrintPage;
            this.printDocument.QueryPageSettings += this.printDocument_QueryPageSettings;


            // SuperPrefs holds machine-wide settings from Prefs.xml, such as RequireLogin,
            // DefaultUser and the network options. The login and single sign-on steps below read
            // and write these settings.
            Globals.SuperPrefs = new XMLValueStore(Globals.BaseDir + "Prefs.xml");
            Globals.InitializeSuperPrefs();

            #region Making mfc
            String strRecognizerResourceDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // The recognizer path becomes CommonApplicationData\<Storage_Path>\Recognizer\, with a
            // trailing backslash.
            strRecognizerResourceDir = strRecognizerResourceDir + "\\" + Branding.Get(@"Storage_Path");
            strRecognizerResourceDir += @"\Recognizer\";
            // The component is shared through Globals and handed to the Anoto processor before
            // Init, so both point at the same instance.
            Globals.Component = _mfc;
            Globals.AnotoProcessor.Component = _mfc;

            // Set the licensePath
            this._mfc.RecognitionResourcePath = strRecognizerResourceDir;
            this._mfc.LicensePath = Globals.LicenseDir;
            // If initialization fails, the component's InitError is shown unless the command line
            // asks for silent mode, and the process then exits with code 0.
            bool bResult = this._mfc.Init(true, true, TalroVel.MiForms.Scope.Client); // True, True
            if (!bResult)
            {
                if (!Globals.CommandLineArgs.Silent)
                {
                    MsgBox.ShowAlert(Messages.Get("Alert_Component_Init_Error"), this._mfc.InitError);
                }
                Environment.Exit(0);
                return false;
            }

            
            //Removing menus based on Branding.DisabledMenus
            InitializeMenus();
            //Removing menus based on License Free Field
            InitializeMenusFromLicense("EnabledMenuItems", false);
            // The enable list is applied before the disable list, so an item named in both ends up
            // hidden and disabled.
            InitializeMenusFromLicense("DisabledMenuItems", true);

            /* Enable or disable some permission-based menu sections */
            TabStrip.License = _mfc.License;

            /* If we don't lock the MFC, then the MiFormsComponent.Active property is always true
             * because im nothing is open, the component instantly locks itself. Since we enforce
             * always having atleast the home tab open, lock the component. */
            this._mfc.Locked = true;
            #endregion

            // Delegates
            _FormOpenEventHandler =
                new MiFormsComponent.FormOpenEventHandler(this.mfc_FormOpen);
            // FormOpen and FormClose are the only handlers here that are also kept in fields; the
            // remaining component events are subscribed inline.
            _mfc.FormOpen += _FormOpenEventHandler;

            _FormCloseEventHandler =
                new MiFormsComponent.FormCloseEventHandler(this.mfc_FormClose);
            _mfc.FormClose += _FormCloseEventHandler;

            this._mfc.ActiveFormChanged +=
                new MiFormsComponent.ActiveFormChangedEventHandler(this.mfc_ActiveFormChanged);
            this._mfc.AfterPageChange +=
                new MiFormsComponent.AfterPageChangeEventHandler(this.mfc_AfterPageChange);
            this._mfc.FormDataChanged +=
                new MiFormsComponent.FormDataChangedEventHandler(this.mfc_FormDataChanged);
            this._mfc.FormValidated +=
                new MiFormsComponent.FormValidatedEventHandler(this.mfc_FormValidated);
            this._mfc.FormInkAdded +=
                new MiFormsComponent.FormInkAddedEventHandler(this.mfc_FormInkAdded);
            this._mfc.FormInkRemoved +=
                new MiFormsComponent.FormInkRemovedEventHandler(this.mfc_FormInkRemoved);
            this._mfc.ModeChange +=
                new MiFormsComponent.ModeChangeEventHandler(this.mfc_ModeChange);
            this._mfc.FormFinish +=
                new MiFormsComponent.FormFinishEventHandler(this.mfc_FormFinish);
            this._mfc.FormSave +=
                new MiFormsComponent.FormSaveEventHandler(this.mfc_FormSave);
            this._mfc.FormLoadRequested +=
                new MiFormsComponent.FormLoadRequestedEventHandler(this.mfc_FormLoadRequested);
            this._mfc.PrintRequested +=
                new MiFormsComponent.PrintRequestedEventHandler(this.mfc_PrintRequested);
            this._mfc.SaveRequested +=
                new MiFormsComponent.SaveRequestedEventHandler(this.mfc_SaveRequested);

            this._mfc.ValidationWindowSizeChanged +=
                new MiFormsComponent.ValidationWindowSizeChangedHandler(this.mfc_ValidationWindowSizeChanged);
            this._mfc.VerificationWindowSizeChanged +=
                new MiFormsComponent.VerificationWindowSizeChangedHandler(this.mfc_VerificationWindowSizeChanged);
            this._mfc.FloatingValidationWindowClosed +=
                new MiFormsComponent.FloatingValidationWindowClosedHandler(this._mfc_FloatingValidationWindowClosed);

            this.cbPages.ComboBox.SelectedIndexChanged += this.cbPages_SelectedIndexChanged;

            this.cbPages.ComboBox.Font = new Font("MS Sans Serif", 10, FontStyle.Bold);
            // Check to see if Users.XML got corrupted earlier, if so, get rid of it 
            List<CorruptedDatabase> xDatabases = Globals.SetupUserDatabase();
            // Only a corrupted users.xml is handled here; other entries returned by
            // SetupUserDatabase are ignored. Declining the repair makes Setup return false without
            // exiting the process.
            foreach (CorruptedDatabase Database in xDatabases)
            {
                if (Database.DatabaseName == "users.xml")
                {
                    DialogResult Result = MessageBox.Show(
                            string.Format(Messages.Get("Database_Error_Repair"),Database.DatabaseName,Database.Exception),
                            Messages.Get("Database_Error"), MessageBoxButtons.YesNo,
                                          MessageBoxIcon.Question);
                    if (Result.Equals(DialogResult.Yes))
                    {
                        // The damaged file is deleted and a new database is opened at the same
                        // path. The new database then goes through the empty-database check below.
                        System.IO.File.Delete(Globals.BaseDir + "users.xml");
                        Globals.UserDatabase = new UserDatabase("User", Globals.BaseDir + "users.xml");

                        MessageBox.Show(string.Format(Messages.Get("User_Database_Repair"),Database.DatabaseName),
                                        string.Format(Messages.Get("Database_Repair"), Database.DatabaseName),
                                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        return (false);
                    }
                }
            }
            // With no users at all, a local account is created and made the default user. It is
            // named after the Windows user, for example "op (local user)" with the suffix taken
            // from Messages, or "Local User" when no Windows name is available. It has an empty
            // password, icon 0, and is not a server user.
            if (Globals.UserDatabase.NumRecords == 0)
            {
                UserRecord Record = new UserRecord();
                if (string.IsNullOrEmpty(Environment.UserName))
                {
                    Record.UserName = "Local User";
                }
                else
                {
                    Record.UserName = Environment.UserName + " (" + Messages.Get("local user") + ")";
                }
                Record.ServerUser = false;
                Record.Password = "";
                Record.IconNum = 0;
                Globals.UserDatabase.AddRecord(Record);
                Globals.SuperPrefs.Set("DefaultUser", Record.UserName);
            }

            // Setup Single Sign on stuff before looking for the default user or requiring a login.
            SetupSingleSignOn();

            // When login is required, the login dialog is the only way in: cancelling it, or a
            // failed SwitchUsers, ends the process.
            if (Globals.SuperPrefs.GetBool("RequireLogin")) // Require Login!!
            {
                FrmLogin frmLogin = new FrmLogin();
                if (frmLogin.ShowDialog() == DialogResult.OK)
                {
                    if (!SwitchUsers(frmLogin.ChosenUser))
                    {
                        Environment.Exit(0);
                        return false;
                    }
                }
                else
                {
                    Environment.Exit(0);
                    return false;
                }
            }
            else
            {
                // Without forced login, the default user is tried first. The login dialog appears
                // only if that fails, with the same exit rules as above.
                if (!LoginDefaultUser())
                {
                    FrmLogin frmLogin = new FrmLogin();
                    if (frmLogin.ShowDialog() == DialogResult.OK)
                    {
                        if (!SwitchUsers(frmLogin.ChosenUser))
                        {
                            Environment.Exit(0);
                            return false;

                        }
                    }
                    else
                    {
                        Environment.Exit(0);
                        return false;
                    }
                }
            }

            // The template importer and the Anoto file handler are started only after a user has
            // been logged in.
            _FutureDeploymentTemplateImporter.Start();

            Globals.AnotoFileHandler = new AnotoFileHandler();

            return true;
        }

        #endregion


        #region SINGLE SIGN ON

        /// <summary>
        /// Simple function to tell whether or not the current user is logged on to a domain
        /// </summary>
        /// <returns></returns>
        public static bool IsDomainUser()
        {
            // A local account reports the machine name as its domain, so the two names are
            // compared in lowercase. Any difference counts as a domain logon.
            return (Environment.UserDomainName.ToLower() != Environment.MachineName.ToLower());
        }

        /// <summary>
        /// We set the checkbox text for this through a function so
        /// we can keep it all in one place. We use the same logic
        /// throughout the app, and this way we don't have to hardcode
        /// strings, or have later string changes look differently 
        /// across different forms.
        /// </summary>
        /// <returns></returns>
        public static string SingleSignOnSettingText()
        {
            // The caption embeds the current Windows user name, so all forms that call this show
            // the same wording.
            return "Use Single Sign-On? (Automatically log in as " + Environment.UserName + " )";
        }

        /// <summary>
        /// Logically sets wheter or not we will use single sign on mode.
        /// </summary>
        /// <returns></returns>
        public static bool SetupSingleSignOn()
        {
            // Returns true only when single sign-on is enabled, the server is in use and the user
            // is logged on to a domain. In that case it returns true even if the add-user dialog
            // is cancelled. Otherwise it returns false and leaves the preferences unchanged.
            bool bReturn = false;

            if (Globals.SuperPrefs.GetBool("Network_UseSingleSignOn") == false)
            {
                return bReturn; // Nothing to setup, return.
            }

            // We need to be a domain user, and the server needs to be in use.
            if ((Globals.SuperPrefs.GetBool("Network_UseServer") == true)
                && IsDomainUser())
            {
                // First loop through and see if there is a log-in user named like the environment user.
                bool bFoundUser = false;
                for (int i = 0; i < Globals.UserDatabase.NumRecords; i++)
                {
                    UserRecord rec = (UserRecord) Globals.UserDatabase.GetRecord(i);
                    // The match is exact and case-sensitive, and an empty Windows user name never
                    // matches. The first match makes that user the default and turns off forced
                    // login.
                    if (rec.UserName == Environment.UserName && (!String.IsNullOrEmpty(Environment.UserName)))
                    {
                        bFoundUser = true;
                        Globals.SuperPrefs.Set("DefaultUser", Environment.UserName);
                        Globals.SuperPrefs.Set("RequireLogin", false); // turn off forced login
                        break;
                    }
                }

                if (bFoundUser == false)
                {
                    // Prompt them via the add user form to create this user.
                    FrmAddUser xForm = new FrmAddUser();

                    // Find(...)[0] requires FrmAddUser to contain controls named ieUsername and
                    // cbUseSingleSignOn. The user name field is filled with the Windows name and
                    // locked, so the new account always matches the logon name.
                    Control xControl = xForm.Controls.Find("ieUsername", true)[0];
                    CheckBox xCheckBox = (CheckBox) (xForm.Controls.Find("cbUseSingleSignOn", true)[0]);

                    xControl.Text = Environment.UserName;
                    xControl.Enabled = false;
                    xCheckBox.Checked = Globals.SuperPrefs.GetBool("Network_UseSingleSignOn");
                    xCheckBox.Text = SingleSignOnSettingText();
                    xCheckBox.Visible = true;
                    xCheckBox.Enabled = true;

                    if (xForm.ShowDialog() == DialogResult.OK)
                    {
                        // After OK, both branches make the Windows user the default and turn off
                        // forced login. They differ only in whether single sign-on stays on,
                        // following the checkbox. Cancelling the dialog changes no preferences.
                        xCheckBox = (CheckBox) (xForm.Controls.Find("cbUseSingleSignOn", true)[0]);

                        if (xCheckBox.Checked == true)
                        {
                            Globals.SuperPrefs.Set("Network_UseSingleSignOn", true);
                            Globals.SuperPrefs.Set("DefaultUser", Environment.UserName);
                            Globals.SuperPrefs.Set("RequireLogin", false); // turn off forced login
                        }
                        else
                        {
                            Globals.SuperPrefs.Set("Network_UseSingleSignOn", false);
                            Globals.SuperPrefs.Set("DefaultUser", Environment.UserName);
                            Globals.SuperPrefs.Set("RequireLogin", false); // turn off forced login
                        }
                    }
                }
                // Reached whenever the server and domain conditions hold, whether or not a user
                // was found or added.
                bReturn = true;
            }
            
            return bReturn;
        }
        #endregion

        #endregion
    }
}
