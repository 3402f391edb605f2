/*
 * Handles the main window's menu and toolbar events for finishing sessions, printing, network
 * setup and page navigation, and runs the window's load and close lifecycle. Finishing several
 * sessions loads each chosen session file through FormManager and hands it to the component's
 * finish action; sessions that fail to finish are saved, and finished ones may be discarded.
 * Printing is split in two: the menu handlers set _nPageToPrint and _bPrintPreview, and the
 * PrintDocument events then step through the form's pages. Those events skip any page that
 * SignalPagePrint rejects. The handlers share _ActiveForm, _Forms, _SessionLoaded and the print
 * counters, so their order of calls matters.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Net.Sockets;
using System.ComponentModel;
using System.Collections;
using System.Threading;
using System.Media;
using TalroVel.MiForms.Storage;
using static TalroVel.MiForms.MiFormsComponent;
using TalroVel.MiForms.Client.Dialogs;
using TD.SandBar;
using TalroVel.CalreTo.Server;
using TalroVel.MiForms.Storage.Database;

using TalroVel.MiForms.Client.Resources;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows;
using System.Collections.Generic;
using System.Xml.XPath;

namespace TalroVel.MiForms.Client.Dialogs {
	/// <summary>
	/// Main GUI window.
	/// </summary>
	internal partial class FrmMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
	{
		/// <summary>
		/// Clears the reference on each open form that holds the dialog that just closed, so no
		/// form keeps pointing at a closed dialog.
		/// </summary>
		private void ScriptLogDialog_FormClosed( object sender, FormClosedEventArgs e )
		{
			foreach ( ClientForm xForm in _Forms )
			{
				if ( xForm.ScriptLogDialog == sender )
				{
					xForm.ScriptLogDialog = null;
				}
			}
		}
		//--------------------------------------------
		// file menu events
		//--------------------------------------------
		internal void mbiFileFinish_Activate(object sender, System.EventArgs e) {
			// Needs an active form, because _ActiveForm is dereferenced without a null check.
			this._mfc.FormAction_Finish(this._ActiveForm.LoadedForm);
		}
		/// <summary>
		/// Toggles data review mode. _bDataReview still holds the old state while the branches run
		/// and is flipped only afterwards.
		/// </summary>
		private void mbiToolsVerification_Activate(object sender, System.EventArgs e) {
			if (this._bDataReview) { // mode off                
				this._mfc.ShowVerificationWindow = false;
				this._mfc.ShowValidationWindow = false;
				this._mfc.ShowAllFieldsTree = false;

				// Focus is shown exactly when ink is disabled, which is the same as setting
				// ShowFocus to the negation of InkEnabled.
				if (this._mfc.InkEnabled)
					_mfc.ShowFocus = false;
				else
					_mfc.ShowFocus = true;
                this._mfc.DisplayRenderType = RenderType.AllInk;
			}
			else { // turn mode on
				// When VerificationDisplayMode is 1, raw ink is shown; any other value shows all
				// ink. Whether each review panel is visible comes from the DataReview_*
				// preferences.
				if (Globals.Prefs.GetNumber("VerificationDisplayMode") == 1)
					_mfc.DisplayRenderType = RenderType.RawInk;
				else
					_mfc.DisplayRenderType = RenderType.AllInk;
				_mfc.ShowVerificationWindow = Globals.Prefs.GetBool("DataReview_Verification");
				_mfc.ShowValidationWindow = Globals.Prefs.GetBool("DataReview_Validation");
				_mfc.ShowAllFieldsTree = Globals.Prefs.GetBool("DataReview_AllFields");
				_mfc.ShowFocus = true;
			}

			this._bDataReview = !this._bDataReview;

			// The menu state and the canvas size depend on the new mode and on which panels are
			// visible, so both are refreshed after the flip.
			EnableMenuItems();
			AdjustCanvasSize();
		}
		/// <summary>
		/// If _SessionLoaded is already set, that one session is finished with no dialog and the
		/// field is cleared. Otherwise the user picks the sessions, and cancelling returns before
		/// the wait cursor is set.
		/// </summary>
		private void mbiFileFinishMultiple_Activate(object sender, System.EventArgs e) {
			// The dialog is given the session record of every open form.
			FrmFinishMultiple frmFinish = new FrmFinishMultiple();
			foreach(ClientForm xForm in _Forms)
				frmFinish.OpenSessions.Add(xForm.SessionRecord);
		
			ArrayList selSessions = null;
			if(this._SessionLoaded == null) {
				if(frmFinish.ShowDialog()==DialogResult.Cancel)
					return;
				selSessions = frmFinish.SelectedSessions;
			} else {
				selSessions = new ArrayList();
				selSessions.Add(this._SessionLoaded);
				this._SessionLoaded = null;
			}

			Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			FormManager formMgr = new FormManager(Globals.Logger);

			// The loop runs backwards, so index 0 is the last session handled, and that is where
			// _bLastMultiple is set. Each session is assigned to _SessionLoaded before it is
			// loaded. After the loop the field still names the last loaded record, unless that
			// load failed.
			for(int i= selSessions.Count-1;i>=0;i--) {
				SessionRecord sr = (SessionRecord)selSessions[i];
				this._SessionLoaded = sr;
				// The path is SessionDir followed by the record's FileName. A null result means
				// the load failed: an error is shown, _SessionLoaded is cleared, and the loop goes
				// on to the next session.
				LoadedForm lf = formMgr.LoadFileIntoComponent(Globals.Component,
					Globals.TemplateDatabase,
					Globals.BackgroundImagesDir,
					Globals.SessionDir+sr.FileName,
					true,
					Globals.Username,
					Globals.TemplateDir);
				if (lf==null)
				{
					this._SessionLoaded = null;
					MsgBox.ShowError(Messages.Get("Error_Opening_Session"), Messages.Get("Error_Opening_Session_Description"));
				}
				else
				{
					ClientForm xForm = new ClientForm( );
					xForm.LoadedForm = lf;
					xForm.SessionRecord = sr;

					// _bFinishFailure is reset before each finish, so a failure flagged while this
					// particular finish runs can be told apart from earlier ones.
					this._bFinishMultiple = true;

					if(i==0) {
						this._bLastMultiple = true;
					}
					this._bFinishFailure = false;
					
					// A false return from FormAction_Finish is treated as a validation failure:
					// the form is saved and closed, and the session is kept.
					if(!this._mfc.FormAction_Finish(lf)) {
						// validation failure
						this._mfc.FormAction_Save(lf);
						this._mfc.CloseForm(lf);
					} else {
						if(!_bFinishFailure) {
							// If the network settings specify that we should not keep the
							// session, then discard it here; in case that we are not using
							// an agent, the server discards sessions immediately.
							if(!Globals.SuperPrefs.GetBool("Network_UseAgent")
								|| !this._bServerUsedDuringFinish)
							{
								// Temporary sessions are never discarded here, even when the
								// network condition above holds.
								if (!isTemporarySession(Globals.SessionDatabase,xForm.SessionRecord.SessionID))
								{
									formMgr.DiscardSession(Globals.SessionDatabase,
									sr,
									Globals.SessionDir);
								}
							}
						}
					}
				}
			}
			// The default cursor is restored only at the end of the loop. A cancelled dialog
			// returns before the wait cursor was ever set.
			Cursor.Current = System.Windows.Forms.Cursors.Default;
			return;
		}
		//--------------------------------------------
		// file print
		//--------------------------------------------
		internal void mbiFilePrint_Activate(object sender, System.EventArgs e) {
			// reset print variables
			this._bPagesPrinted = false;
			this._bPrintPreview = false;

			// set print dialog info
			this.printDocument.DocumentName = _ActiveForm.LoadedForm.Form.Name + " (" + _ActiveForm.LoadedForm.Form.GetSessionDescriptor() + ")";
			// The dialog's range starts as the whole form, so a 5-page form offers pages 1 to 5.
			this.printDialog.PrinterSettings.FromPage = 1;
			this.printDialog.PrinterSettings.ToPage = _ActiveForm.LoadedForm.Form.Pages.Count;
			this.printDialog.PrintToFile = false;

			try {
				if(this.printDialog.ShowDialog() == DialogResult.OK) {
					// call printform
					RenderType printOptions;
					// PrintMode 0 prints raw ink, 1 prints all ink, and any other value prints
					// field values. If SignalFormPrint returns false, nothing is printed.
					if(Globals.Prefs.GetNumber("PrintMode")==0)
						printOptions = RenderType.RawInk;
					else if(Globals.Prefs.GetNumber("PrintMode")==1)
						printOptions = RenderType.AllInk;
					else
						printOptions = RenderType.FieldValues;

					if(this._mfc.SignalFormPrint(this._ActiveForm.LoadedForm, this.printDialog.PrinterSettings.FromPage, this.printDialog.PrinterSettings.ToPage, printOptions)) {
						// Printing starts at printDocument's FromPage. The QueryPageSettings and
						// PrintPage handlers then move _nPageToPrint forward page by page.
						// StandardPrintController prints without the progress dialog.
						this._nPageToPrint = printDocument.PrinterSettings.FromPage;
						this.printDocument.PrintController = new StandardPrintController();
						this.printDocument.Print();
					}
				}
			} catch(Exception ex) {
				// An exception from the dialog or from the print job is shown with its message and
				// logged, and is not rethrown.
				MsgBox.ShowAlert(this,string.Format(Messages.Get("PrintFailure"),ex.Message));
				Globals.Logger.LogException(ex);
			}
		}
		//--------------------------------------------
		// file print preview
		//--------------------------------------------
		private void mbiFilePrintPreview_Activate(object sender, System.EventArgs e) {
			// reset print variables
			this._bPrintPreview = true;
			// The preview always covers the form from page 1 to its last page and ignores any
			// range chosen in the print dialog.
			this._nPageToPrint = 1;

			// set print dialog info
			this.printDocument.DocumentName = _ActiveForm.LoadedForm.Form.Name + " (" + _ActiveForm.LoadedForm.Form.GetSessionDescriptor() + ")";

			printPreviewDialog1.Icon = Resources.Messages.GetIcon("print_preview.ico");
			// Focus display is turned off for the preview. It is restored after the try/catch, so
			// it comes back even when an exception is caught.
			bool bShowFocus = _mfc.ShowFocus;
			_mfc.ShowFocus = false;

            // call printform
            try
            {
                RenderType printOptions;
                // This uses the same PrintMode mapping as printing: 0 is raw ink, 1 is all ink,
                // and anything else is field values.
                if (Globals.Prefs.GetNumber("PrintMode") == 0)
                    printOptions = RenderType.RawInk;
                else if (Globals.Prefs.GetNumber("PrintMode") == 1)
                    printOptions = RenderType.AllInk;
                else
                    printOptions = RenderType.FieldValues;

                if (this._mfc.SignalFormPrint(_ActiveForm.LoadedForm, 1, _ActiveForm.LoadedForm.Form.Pages.Count, printOptions))
                {
                    printPreviewDialog1.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Globals.Logger.LogException(ex);

                MsgBox.ShowAlert(this, string.Format(Messages.Get("PrintPreviewFailure"),
                    ex.Message));
            }

            _mfc.ShowFocus = bShowFocus;
		}
		//--------------------------------------------
		// file exit
		//--------------------------------------------
		private void mbiFileExit_Activate(object sender, System.EventArgs e) {
			// Close raises FrmMain_Closing, which can cancel the shutdown.
			Close();
		}
		private void mbiNetwork_Activate(object sender, System.EventArgs e)
		{
			// The server setting is read before the dialog opens, so a switch between networked
			// and standalone use can be detected after OK.
			Cursor.Current = Cursors.WaitCursor;

			// fetch whether we are talking to server or local, before network setting
			bool bNetworkSettingsBefore = Globals.SuperPrefs.GetBool("Network_UseServer");

			FrmNetworkSetup frmNetSetup = new FrmNetworkSetup();
			if (frmNetSetup.ShowDialog() == DialogResult.OK)
			{
				// Only when POD is in use: in server mode the POD web-service request is set up
				// again through NetworkUtil, and otherwise POD is turned off.
				if(Globals.AnotoProcessor.UsePOD) {
					if (Globals.SuperPrefs.GetBool("Network_UseServer"))
					{
						POD.PODWebserviceInterfaceEx pod 
							= Globals.AnotoProcessor.POD;
						NetworkUtil.SetupNetworkRequest(ref pod);
					}
					else
					{
						Globals.AnotoProcessor.UsePOD = false;
					}
				}

				// try single sign on
				bool ssoResult = SetupSingleSignOn();
				// If single sign-on succeeds, the default user is logged in. If it fails, the next
				// step depends on whether the network mode changed.
				if (ssoResult == false)
				{
					if (bNetworkSettingsBefore != Globals.SuperPrefs.GetBool("Network_UseServer"))
					{
						// network vs standlone
						if (_bSupressDialogs==false)
							MsgBox.ShowInfo(this, Messages.Get("Info_Network_UserChange"));
						// A change of mode forces a login and clears the default user. The
						// RequireLogin check below reads back the value that was just set.
						Globals.SuperPrefs.Set("RequireLogin",true);
						Globals.SuperPrefs.Set("DefaultUser","");
						
						if (Globals.SuperPrefs.GetBool("RequireLogin"))
						{
							// stop the downloader as we will reload defaults and that would
							// wipe out the settings by setting up for the old environment

							_FutureDeploymentTemplateImporter.Stop();

							//ask for logging user and password
							FrmLogin xFrmLogin = new FrmLogin();
							// If the login is confirmed but SwitchUsers fails, the process exits.
							// If SwitchUsers succeeds, the importer stopped above is started
							// again. If the login is cancelled, the main window is closed.
							if (xFrmLogin.ShowDialog() == DialogResult.OK)
							{
								if (!SwitchUsers(xFrmLogin.ChosenUser))
								{
									System.Environment.Exit(0);
								}
								else
								{
									_FutureDeploymentTemplateImporter.Start();
								}
							}
							else
							{
								//user cancelled login
								Close();
							}
						}
						else
						{
							LoginDefaultUser();
						}
					}
					else
					{
						// agent status
						if (Globals.SuperPrefs.GetBool("Network_UseAgent"))
						{
							// When the mode did not change, the agent process is made to match
							// Network_UseAgent: it is launched if it is wanted but not running,
							// and killed if it is running but not wanted.
							if (!AgentRunning())
							{
								LaunchAgent();
							}
						}
						else
						{
							if (AgentRunning())
							{
								KillAgent();
							}
						}
					}
				} // if (ssoResult == false)
				else
				{
					//SSO might have been enabled or disabled - it is important to respect
					//the ssoResult - bool
					LoginDefaultUser();
				}
			}
		}
		private void mbiToolsSync_Activate(object sender, System.EventArgs e) {
			FrmDownloadTemplates frmDownloadTemplates = new FrmDownloadTemplates();
			frmDownloadTemplates.ShowDialog();
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here
			// explicitly.
			frmDownloadTemplates.Dispose();
		}
		private void mbiTools_BeforePopup(object sender, MenuPopupEventArgs e) {
			// Network setup is available only while no forms are open. Sync and Change Password
			// need server mode.
			if(this._Forms.Count==0)
				this.mbiToolsNetworkSetup.Enabled = true;
			else
				this.mbiToolsNetworkSetup.Enabled = false;

			this.mbiToolsSync.Enabled = Globals.SuperPrefs.GetBool("Network_UseServer");
			this.mbiToolsChangePassword.Enabled = Globals.SuperPrefs.GetBool("Network_UseServer");
		}
		private void mbiFile_BeforePopup(object sender, MenuPopupEventArgs e) {
			// Finish Multiple starts disabled. It is enabled as soon as one stored session with no
			// critical validation errors is found that is not open, and the scan then stops. A
			// session counts as open when a form holds the same SessionRecord reference.
			this.mbiFileFinishMultiple.Enabled = false;
			for(int i=0;i<Globals.SessionDatabase.NumRecords;i++) {
				SessionRecord sr = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
				if (!sr.HasCriticalValidationErrors)
				{
					bool isOpen = false;
					foreach(ClientForm xForm in this._Forms) {
						if(xForm.SessionRecord==sr) {
							isOpen = true;
						}
					}
					if(!isOpen) {
						this.mbiFileFinishMultiple.Enabled = true;
						return;
					}
				}
			}
		}
		/// <summary>
		/// After the strip is toggled, the auto-hide timer is re-armed for TabStrip_AutoHideTime
		/// seconds (5 becomes 5000 ms) and fires once. If no strip exists, the timer is stopped
		/// instead.
		/// </summary>
		public void biShowTabStrip_Activate(object sender, System.EventArgs e) {
			ToggleTabStrip(true);
			// hide the tab strip after the configured time of inactivity
			if(this._TaskbarAutoHideTimer!=null) {
				if(this._xTabStrip!=null)
					this._TaskbarAutoHideTimer.Change(Globals.Prefs.GetNumber("TabStrip_AutoHideTime")*1000,Timeout.Infinite);
				else
					this._TaskbarAutoHideTimer.Change( Timeout.Infinite,Timeout.Infinite);
			}
		}
		/// <summary>
		/// CurrentPage and GotoPage count pages from 1, while Pages is indexed from 0. On page 3
		/// the loop checks index 1 and then index 0, and moves to the first page that is not
		/// hidden. If every earlier page is hidden, nothing happens.
		/// </summary>
		internal void biPrevPage_Activate(object sender, System.EventArgs e) {
			for(int i=this._mfc.ActiveForm.CurrentPage-2;i>=0;i--) {
				FormPage fp = (FormPage)this._mfc.ActiveForm.Form.Pages[i];
				if(!fp.Hidden) {
					this._mfc.GotoPage(this._mfc.ActiveForm,i+1);
					this.UpdatePageTurnToolbar();
					return;
				}
			}
		}
		internal void biNextPage_Activate(object sender, System.EventArgs e) {
			// Index CurrentPage is the page just after the current one. On page 3 of 5, indices 3
			// and 4 are checked, which are pages 4 and 5.
			for(int i=this._mfc.ActiveForm.CurrentPage;i<this._mfc.ActiveForm.Form.Pages.Count;i++) {
				FormPage fp = (FormPage)this._mfc.ActiveForm.Form.Pages[i];
				if(!fp.Hidden) {
					this._mfc.GotoPage(this._mfc.ActiveForm,i+1);
					this.UpdatePageTurnToolbar();
					return;
				}
			}
		}
		/// <summary>
		/// The combo box lists visible pages only, so a selected index maps to the nth non-hidden
		/// page. _bIgnorePageComboChange lets exactly one change pass without any navigation.
		/// </summary>
		private void cbPages_SelectedIndexChanged(object sender, System.EventArgs e) {
			if(this._bIgnorePageComboChange) {
				this._bIgnorePageComboChange = false;
				return;
			}
			// An old index of -1 marks the first selection. That selection is only recorded, with
			// no navigation.
			if(this._nCBOldIndex!=-1) {
				// don't react unless there was a change.
				if(this._nCBOldIndex!=this.cbPages.ComboBox.SelectedIndex) {
					this._nCBOldIndex = this.cbPages.ComboBox.SelectedIndex;
					int page=0;
					int i=0;
					// For example, if page 1 is visible, page 2 is hidden and page 3 is visible,
					// choosing index 1 brings the visible count to 2 when i is 3, so the form goes
					// to page 3.
					foreach(FormPage fp in this._mfc.ActiveForm.Form.Pages) {
						if(!fp.Hidden)
							page++;
						i++;
						if(page==this.cbPages.ComboBox.SelectedIndex+1) {
							// GotoPage is skipped when the target is already the current page, but
							// the toolbar is still updated.
							if(i!=this._mfc.ActiveForm.CurrentPage) {
								this._mfc.GotoPage(this._mfc.ActiveForm,i);
							}
							this.UpdatePageTurnToolbar();
							break;
						}
					}
				}
				else {
					this._nCBOldIndex = this.cbPages.ComboBox.SelectedIndex;
				}
			}
			else {
				this._nCBOldIndex = this.cbPages.ComboBox.SelectedIndex;
			}
		}
		private void TaskBarButton_Activate( object sender, EventArgs e )
		{
			ButtonItem xButton = (ButtonItem) sender;

			// The Tag holds the button's ClientForm. The home button created in FrmMain_Load sets
			// no Tag, so it passes null to SwitchForms.
			if ( xButton.Tag != null )
			{
				ClientForm xClientForm = (ClientForm) xButton.Tag;
				SwitchForms( xClientForm );
			}
            else
            {
                ClientForm cf = null;
                SwitchForms(cf);
            }
		}
		private void biCloseSession_Activate(object sender, System.EventArgs e) {
			// just call the close menu item and let it do all the work.
			this.mbiFileClose_Activate(this,null);
		}
		//--------------------------------------------
		// subfunctions
		//--------------------------------------------
		private void ProcessCommandLine(CommandLineArgs xArgs,bool bCloseApp)
		{
			// Each import branch below returns. Because of that, at most one of MFT, MFTZ, MFS,
			// MFSE and MFSZ is imported per call, and the MFL, verification and reload flags are
			// skipped whenever an import runs.
			if(xArgs.ImportMFT) 
			{
				Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				Globals.Logger.LogMessage("Importing MFT via command line: " + xArgs.MFTFileName);
				Importers importers = new Importers();
				importers.Args = xArgs;
				
				importers.ImportMFT(this, bCloseApp);
				// During startup, bCloseApp is true and sets _bNeedExit, which makes FrmMain_Load
				// end the process.
				if(bCloseApp)
					this._bNeedExit = true;
				Cursor.Current = System.Windows.Forms.Cursors.Default;
				return;
			}		
			if(xArgs.ImportMFTZ) 
			{
				Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				Globals.Logger.LogMessage("Importing MFTZ via command line: " + xArgs.MFTZFileName);
				Importers importers = new Importers();
				importers.Args = xArgs;
				
				importers.ImportMFTZ(this, bCloseApp);
				if(bCloseApp)
					this._bNeedExit = true;
				Cursor.Current = System.Windows.Forms.Cursors.Default;
				return;
			}			
		    if ( xArgs.ImportMFS ) 
			{
				Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				Globals.Logger.LogMessage("Importing MFS via command line: " + xArgs.MFSFileName);
				Importers importers = new Importers();
				importers.Args = xArgs;

				// A successful import stores the session in _SessionLoaded. Unless DoNotOpen is
				// set, a one-shot 500 ms timer then opens the first form. If both DoNotOpen and
				// Exit are set, the process exits at once.
				if(importers.ImportMFS(this,out this._SessionLoaded)&&!xArgs.DoNotOpen)
					this._MFSImportTimer.Change(500,Timeout.Infinite);
				Cursor.Current = System.Windows.Forms.Cursors.Default;
				if(xArgs.DoNotOpen && xArgs.Exit==true)
				{
				     System.Environment.Exit(0);
				}
				return;
			}
			if ( xArgs.ImportMFSE ) 
			{
				Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				Globals.Logger.LogMessage("Importing MFSE via command line: " + xArgs.MFSEFileName);
				Importers importers = new Importers();
				importers.Args = xArgs;

				if(importers.ImportMFSE(this,out this._SessionLoaded)&&!xArgs.DoNotOpen)
					this._MFSImportTimer.Change(500,Timeout.Infinite);
				Cursor.Current = System.Windows.Forms.Cursors.Default;
				if(xArgs.DoNotOpen && xArgs.Exit==true)
				{
				     System.Environment.Exit(0);
				}
				return;
			}	
            if (xArgs.ImportMFSZ)
            {
                Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                Globals.Logger.LogMessage("Importing MFSZ via command line: " + xArgs.MFSZFileName);
                Importers importers = new Importers();
                importers.Args = xArgs;
                if (importers.ImportMFSZ(this, out this._SessionLoaded) && !xArgs.DoNotOpen)
                    this._MFSImportTimer.Change(500, Timeout.Infinite);
                Cursor.Current = System.Windows.Forms.Cursors.Default;
                if (xArgs.DoNotOpen && xArgs.Exit == true)
                {
                    System.Environment.Exit(0);
                }
                return;
            }
			if(xArgs.RunMFL) 
			{
				// During startup the MFL run is put off by a one-shot 500 ms timer; otherwise it
				// runs straight away. These branches do not return, so both MFL and MFLZ can run,
				// as can the flags that follow.
				if(bCloseApp) {
					// create a timer to ensure that the interface is loaded first.
					this._RelaunchTimer = new System.Threading.Timer(new TimerCallback(this.HandleRelaunchTimer),null,500,Timeout.Infinite);
				}
				else {
					Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					Globals.Logger.LogMessage("Running MFL via command line: " + xArgs.MFLFileName);
					Importers importers = new Importers();
					importers.Args = xArgs;
					importers.ImportMFL(this);
					Cursor.Current = System.Windows.Forms.Cursors.Default;
				}
			}
			if(xArgs.RunMFLZ)
			{
				if(bCloseApp) {
					// create a timer to ensure that the interface is loaded first.
					this._RelaunchTimer = new System.Threading.Timer(new TimerCallback(this.HandleRelaunchTimer),null,500,Timeout.Infinite);
				}
				else {
					Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					Globals.Logger.LogMessage("Running MFLZ via command line: " + xArgs.MFLZFileName);
					Importers importers = new Importers();
					importers.Args = xArgs;
					importers.ImportMFLZ(this);
					Cursor.Current = System.Windows.Forms.Cursors.Default;
				}
			}
			// Only the render type (raw ink when VerificationDisplayMode is 1) and the review flag
			// are set here; for any other value the current render type is left as it is.
			if(xArgs.VerificationMode) {
				// load the form in verification mode -- actually the form will not
				//   have been loaded at the point this is invoked, just specify the
				//   render mode in this case
				if(Globals.Prefs.GetNumber("VerificationDisplayMode")==1)
					this._mfc.DisplayRenderType = RenderType.RawInk;
				this._bDataReview  = true;
			}
			// Both reload flags call SetupDatabases, so when both are given it runs twice.
			if(xArgs.ReloadTemplates) {
				Globals.SetupDatabases();
			}
			if(xArgs.ReloadSessions) {
				Globals.SetupDatabases();
			}
			if(xArgs.ReloadServerConfig) {
				// The server preferences are replaced by a new store read from Prefs.xml in
				// BaseDir.
				Globals.SuperPrefs = new XMLValueStore(Globals.BaseDir+"Prefs.xml");
			}
		}
		/// <summary>
		/// Called through _SwitchToFirstFormDelegate. It needs at least one entry in _Forms.
		/// </summary>
		private static void SwitchToFirstForm( FrmMain xFrmMain )
		{
			xFrmMain.SwitchForms( (ClientForm) xFrmMain._Forms[0] );
		}
		protected void HandleMFSTimer(object state) {
			// BeginInvoke moves the switch onto the window's thread and returns without waiting
			// for it.
			this.BeginInvoke( this._SwitchToFirstFormDelegate, new object[] { this } );
		}

		//--------------------------------------------
		// events
		//--------------------------------------------
		private void FrmMain_Load(object sender, System.EventArgs e) {
			// The component is built in code and added to Controls before Setup runs.
			this._mfc = new MiFormsComponent();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmMain));
			resources.ApplyResources(this._mfc, "_mfc");
			this._mfc.AutoScrollOnPageChange = true;
            this._mfc.Location = new System.Drawing.Point(0, 26);
            this._mfc.LicenseFile = AppState.Instance.LicenseFile;
            this._mfc.LicensePath = AppState.Instance.LicensePath;
            this._mfc.Name = "_mfc";
            
			this.Controls.Add(this._mfc);

			ClientButton cbHome = new ClientButton();
			cbHome.Padding.Left = 15;
			cbHome.Padding.Right = 15;
			cbHome.Text = Messages.Get("HomePage");
			cbHome.BeginGroup = true;
			cbHome.Image = Branding.GetBitmap("home.png");
			cbHome.Activate += new EventHandler(TaskBarButton_Activate);
			this.tbSessions.Items.Add( cbHome );
			// The home button is added last and starts checked. It is also kept in _HomeButton.
			cbHome.Checked = true;
			this._HomeButton = cbHome;
			// If Setup fails, the process exits. Otherwise the command line is handled with
			// bCloseApp set to true, and an import that set _bNeedExit also ends the process.
			// Otherwise license warnings are shown unless Silent is set, Anoto files are
			// processed, and ProcessInkOnly exits once that processing is done.
			if(this.Setup()) {
				ProcessCommandLine(Globals.CommandLineArgs,true);
				
				if(!this._bNeedExit) {
					// get license
					License xLicense = this._mfc.License;

					// now let's tell the user their license is expiring soon
					if(!Globals.CommandLineArgs.Silent)
						DisplayExpirationWarnings(xLicense);
              
					ProcessAnotoFiles(true);
					this._bSupressDialogs = false;

					if (Globals.CommandLineArgs.ProcessInkOnly)
					{
						System.Environment.Exit(0);
					}
				}
				else
				{
					System.Environment.Exit(0);
				}
			}
			else {
				System.Environment.Exit(0);
			}
		}
		private void FrmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e) 
		{
			// The form-close handler is detached while the open forms are closed, and reattached
			// on each path that cancels the shutdown.
			this._mfc.FormClose -= this._FormCloseEventHandler;

			foreach(ClientForm xForm in this._Forms) 
			{
				SwitchForms(xForm);
				if(xForm.Dirty) 
				{
					bool save = false;
					// With AutoSave on, dirty forms are saved without asking. Otherwise Yes saves,
					// No closes without saving, and Cancel stops the shutdown.
					if(!Globals.Prefs.GetBool("AutoSave")) 
					{
						DialogResult dr = MsgBox.ShowYesNoCancelQuestion(this,Messages.Get("Confirm_Close"));
						if(dr==DialogResult.Cancel) 
						{
							this._mfc.FormClose += this._FormCloseEventHandler;
							e.Cancel = true;
							return;
						}
						if(dr==DialogResult.Yes)
							save = true;
					} 
					else 
					{
						save = true;
					}
					if(save) 
					{
						// and save;
						FormManager formMgr = new FormManager(Globals.Logger);
						this._mfc.FormAction_Save(xForm.LoadedForm);
						string strUserName;
						// When _OverrideDir is set, the session is saved under a fixed user name.
						// SaveSession takes the record by ref, and if it fails, an alert is shown
						// and the close is cancelled.
						if(Globals._OverrideDir)
							strUserName = "Mi-Forms User";
						else
							strUserName = Globals.Username;
						if(!formMgr.SaveSession(Globals.SessionDatabase, 
							ref xForm.SessionRecord,
							xForm.LoadedForm,
							strUserName ,
							Globals.SessionDir,
							Globals.SessionThumbnailDir,
							Globals.AllowEncryption)) 
						{
							this._mfc.FormClose += this._FormCloseEventHandler;
							MsgBox.ShowAlert(this, Messages.Get("Err_SaveFailed"));
							e.Cancel=true;
							return;
						}
						xForm.Dirty = false;
					}
				}
				this._mfc.CloseForm(xForm.LoadedForm);
			}
			// Window position and size are saved only when the window is neither maximized nor
			// minimized. A maximized window stores only FullScreen as true and leaves the saved
			// geometry unchanged.
			this._FutureDeploymentTemplateImporter.Stop();
			if(Globals.Prefs!=null)
			{
				if(this.WindowState==FormWindowState.Maximized)
					Globals.Prefs.Set("FullScreen",true.ToString());
				else
				{
					if(this.WindowState!=FormWindowState.Minimized)
					{
						Globals.Prefs.Set("FullScreen",false.ToString());
						Globals.Prefs.Set("MainWindowX",this.Location.X);
						Globals.Prefs.Set("MainWindowY",this.Location.Y);
						Globals.Prefs.Set("MainWindowW",this.Size.Width);
						Globals.Prefs.Set("MainWindowH",this.Size.Height);
					}
				}
				Globals.Prefs.Set("TabStripVisible", this._xTabStrip!=null);
			}
			// Cleanup runs here, and the component itself is disposed later in FrmMain_FormClosed.
			this._mfc.Cleanup();
        }
		private void FrmMain_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
			((Component)this._mfc).Dispose();
		}
		//--------------------------------------------
		// printing
		//--------------------------------------------
		private void printDocument_QueryPageSettings(object sender, System.Drawing.Printing.QueryPageSettingsEventArgs e) {
			// get the next page to print
			if(this._bOverridePrintPrefs) {
				// Pages that SignalPagePrint rejects are skipped. For example, a counter of 2 with
				// page 2 rejected and page 3 accepted ends at 3. If every remaining page is
				// rejected, the counter ends at Pages.Count + 1.
				while(this._nPageToPrint <= _ActiveForm.LoadedForm.Form.Pages.Count
					&& !this._mfc.SignalPagePrint(this._ActiveForm.LoadedForm, this._nPageToPrint, this._xPrintRenderSettings)) {
					this._nPageToPrint += 1;
				}
			} else {
				RenderType printOptions;
				if(Globals.Prefs.GetNumber("PrintMode")==0)
					printOptions = RenderType.RawInk;
				else if(Globals.Prefs.GetNumber("PrintMode")==1)
					printOptions = RenderType.AllInk;
				else
					printOptions = RenderType.FieldValues;

				while(this._nPageToPrint <= _ActiveForm.LoadedForm.Form.Pages.Count
					&& !this._mfc.SignalPagePrint(this._ActiveForm.LoadedForm, this._nPageToPrint, printOptions)) {
					this._nPageToPrint += 1;
				}
			}

			// setup the print page for landscape or portrait format
			bool PageDone = false;
			// if got to the end of the options to print, then quit the print job
			if (this._nPageToPrint > _ActiveForm.LoadedForm.Form.Pages.Count) {
				// This check does not look at ToPage. The end of the range is enforced in
				// PrintPage.
				PageDone = true;
			}

			if (!PageDone) {
				this._bPagesPrinted = true;

				FormPage fp = (FormPage)_ActiveForm.LoadedForm.Form.Pages[this._nPageToPrint-1];
				// A page wider than it is tall prints in landscape, and any other page prints in
				// portrait.
				if (fp.Size.Width > fp.Size.Height) {
					// landscape
					e.PageSettings.Landscape = true;
				} else {
					// portrait
					e.PageSettings.Landscape = false;
				}
			} else {
				// The job is cancelled only when not one page was accepted. Otherwise PrintPage
				// ends the job through its overflow check.
				if(!this._bPagesPrinted)
					e.Cancel = true;
			}
		}
		private void printDocument_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e) {
			// The pages after the last one printed were all rejected: nothing is left to draw.
			if (_nPageToPrint > _ActiveForm.LoadedForm.Form.Pages.Count)
			{
				e.HasMorePages = false;
				_nPageToPrint = 1;				// starting page to print next time
				return;
			}

			Graphics g = e.Graphics;

			RenderEngine xRender = new RenderEngine();
			// Override settings replace the PrintMode mapping completely.
			if ( _bOverridePrintPrefs )
			{
				xRender.RenderSettings = _xPrintRenderSettings;
			}
			else
			{
				if(Globals.Prefs.GetNumber("PrintMode")==0)
					xRender.Type = RenderType.RawInk;
				else if(Globals.Prefs.GetNumber("PrintMode")==1)
					xRender.Type = RenderType.AllInk;
				else
					xRender.Type = RenderType.FieldValues;
			}
			Bitmap bmp;

			FormPage fpPage = (FormPage) _ActiveForm.LoadedForm.Form.Pages[_nPageToPrint - 1];
			double dImagesDPI = 0;
			double dRenderDPI = 0;

			// The highest background-image resolution is multiplied by 2.54, the smaller of that
			// and the printer's DpiX is kept, and the result is divided by 2.54. For example, 118
			// becomes 299.72, and against a 600 DpiX printer the page renders at 118. With no
			// background images the render resolution is 0.
			foreach(BackgroundImage img in fpPage.BackgroundImages)
			{
				if (img.Resolution > dImagesDPI) dImagesDPI = img.Resolution;
			}

			dImagesDPI *= 2.54;

			if (g.DpiX < dImagesDPI)
			{
				dRenderDPI = g.DpiX;
			}
			else
			{
				dRenderDPI = dImagesDPI;
			}

			dRenderDPI /= 2.54;
			bmp = xRender.RenderPage(fpPage, dRenderDPI, null);
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			g.DrawImage(bmp,0,0);

			// if we're print previewing, then we need to print just one page
			// and we need to return our continue printing flag (HasMorePages)
			// individually for each page
			if (_bPrintPreview)
			{
				// A preview runs to the form's last page, while a real print stops at ToPage.
				// After the final page the counter is reset to 1 for the next job.
				if (_nPageToPrint < _ActiveForm.LoadedForm.Form.Pages.Count)
				{
					_nPageToPrint += 1;
					e.HasMorePages = true;
				}
				else
				{
					e.HasMorePages = false;
					_nPageToPrint = 1;				// starting page to print next time
				}
			}
			else
			{
				// if we're not print previewing, then we need to iterate through the
				// pages here
				if (_nPageToPrint < printDocument.PrinterSettings.ToPage)
				{
					_nPageToPrint += 1;
					e.HasMorePages = true;
				}
				else
				{
					e.HasMorePages = false;
					_nPageToPrint = 1;				// starting page to print next time
				}
			}
		}

		private void UpdateFormBarButton(ClientForm xClientForm, ButtonItem xButton, bool bCheckSizes)
		{
			string strDesc = xClientForm.LoadedForm.Form.GetSessionDescriptor();
			// Ampersands are doubled. The tooltip keeps the line breaks, but the button text joins
			// lines with "|", drops carriage returns and is cut to _nMaxButtonSize characters. For
			// example, "A\r\nB" becomes "A\r|B" and then "A|B".
			if (strDesc != xClientForm.BlankDescriptor)
			{
				strDesc = strDesc.Replace("&", "&&");
				xButton.ToolTipText = xClientForm.LoadedForm.Form.Name + "\n" + strDesc;
				strDesc = strDesc.Replace("\n", "|");
				strDesc = strDesc.Replace("\r", "");
				if (strDesc.Length > _nMaxButtonSize)
				{
					xButton.Text = strDesc.Substring(0, _nMaxButtonSize);
				}
				else
				{
					xButton.Text = strDesc;
				}
			}
			else
			{
				// A session whose descriptor still equals the blank descriptor shows just the form
				// name.
				xButton.ToolTipText = xClientForm.LoadedForm.Form.Name;
				xButton.Text = xClientForm.LoadedForm.Form.Name;
			}
		}
	}
}
