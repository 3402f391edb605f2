/*
 * Handles the events _mfc raises for the main window, plus the resize, help, web browser,
 * display-change and garbage-collection actions. Opened forms are wrapped in ClientForm entries
 * kept in _Forms, each with a task bar button in tbSessions, and _ActiveForm tracks the one being
 * shown. Event handlers find their ClientForm by matching LoadedForm or Form, walking up
 * ParentForm where a child form can be the sender. Shared flags steer the flow: _bSupressDialogs
 * swaps dialogs for silent work, _bFinishMultiple and _bLastMultiple are read and reset by each
 * finish, and _SessionLoaded hands a session record to the next opened form. Window resizing is
 * debounced through a timer whose callback calls back onto the UI thread with Invoke.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Collections;
using System.Resources;
using System.Threading;
using TalroVel.MiForms.Client.Controls;
using TalroVel.MiForms.Client.Resources;
using TalroVel.MiForms.Client.Dialogs;
using static TalroVel.MiForms.MiFormsComponent;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;
using static TalroVel.MiForms.AnotoProcessor;
using TD.SandBar;

namespace TalroVel.MiForms.Client.Dialogs
{
	using Point = System.Drawing.Point;
	using Size = System.Drawing.Size;
	partial class FrmMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
	{
		#region Form Setup
		/// <summary>
		/// Runs each time _mfc opens a form. It checks the security level, optionally asks for a
		/// login, and fills picklists. Only then does it register a top-level form as a ClientForm.
		/// Each rejection closes the loaded form and returns early, and the security and login
		/// rejections also clear _SessionLoaded so a pending record is not attached to a later
		/// form.
		/// </summary>
		private void mfc_FormOpen(object sender, TalroVel.MiForms.MiFormsComponent.FormOpenEventArgs e)
		{
			if (e.Form == null)
			{
				return;
			}

			Form form = e.Form;
			
			// If the user has modified the form since the last session was loaded
			bool bModified = false;
			// Pages are hooked first, so visibility changes later refresh the page-turn toolbar
			// through mfcPage_VisibilityChanged.
			foreach (FormPage page in form.Pages)
			{
				page.VisibilityChanged +=new EventHandler(mfcPage_VisibilityChanged);
			}

			// Check the form security level
			if (form != null)
			{
				// A prompt appears only when the matching preference is on, and answering No
				// closes the form; security levels other than Unverified and Invalid pass without
				// any prompt.
				if (form.SecurityLevel == TalroVel.MiForms.SecurityLevel.Unverified)
				{
					if (Globals.SuperPrefs.GetBool("Security_WarnUnverified"))
					{
						if (MsgBox.ShowYesNoQuestion(
							Messages.Get("FSL_Unverified"),
							Messages.Get("FSL_Unverified_Question"),
							MessageBoxIcon.Warning) == DialogResult.No)
						{
							// no mutex to release here, because if loaded from a session, only
							// invalid forms are loaded
							_SessionLoaded = null;
							_mfc.CloseForm(form.LoadedForm);
							return;
						}
					}
				}
				else if (form.SecurityLevel == TalroVel.MiForms.SecurityLevel.Invalid)
				{
					if (Globals.SuperPrefs.GetBool("Security_WarnInvalid"))
					{
						if (MsgBox.ShowYesNoQuestion(
							Messages.Get("FSL_Invalid"),
							Messages.Get("FSL_Invalid_Question"),
							MessageBoxIcon.Error) == DialogResult.No)
						{
							_SessionLoaded = null;
							_mfc.CloseForm(form.LoadedForm);
							return;
						}
					}
				}
			}

			// Authenticate on start
			if (form != null && 
				form.SessionPrefs != null &&
				form.SessionPrefs.AuthPrefs != null &&
				form.SessionPrefs.AuthPrefs.AuthenticateOnStart)
			{
				// The login dialog starts with Globals.CurrentUser chosen; only Cancel rejects the
				// form, and any other result lets loading continue.
				FrmLoginPassword flp = new FrmLoginPassword();
				flp.ChosenRecord = Globals.CurrentUser;
				if (flp.ShowDialog() == DialogResult.Cancel)
				{
					// no mutex to release here, because if loaded from a session, only
					// invalid forms are loaded
					_SessionLoaded = null;
					_mfc.CloseForm(form.LoadedForm);
					return;
				}
			}
			
			// fpp works out which picklists need data; when that list is null or empty no
			// population runs and bModified stays false.
			FrmPopulatePicklists fpp = new FrmPopulatePicklists();
			fpp.Form = form;
			ArrayList xPicklists = fpp.GetPicklistsToPopulate();
			if (xPicklists != null && xPicklists.Count > 0)
			{
				// With dialogs suppressed the picklists are filled directly, so batch work never
				// waits on a window.
				if (_bSupressDialogs)
				{
					fpp.PopulatePicklists();
				}
				else
				{
					fpp.ShowDialog();
				}

				if (fpp.ContainsInvalidData)
				{
					// The session's PicklistExpired preference decides the outcome: Abort and
					// Discard alert and close the form, Warn alerts with the invalid items and
					// carries on, and any other value carries on silently.
					switch (form.SessionPrefs.PicklistExpired)
					{
						case PicklistExpiredValue.Abort:
						case PicklistExpiredValue.Discard:
							// This means we have loaded a session, but some data in the session
							// is out-of-sync. This is occasionally due to the database slipping 
							// in changes due to server updates inbetween the user triggering the
							// download and the time they open the session.
							MsgBox.ShowAlert(this, Messages.Get("PicklistContainsInvalidData_Discard"));
							_mfc.CloseForm(form.LoadedForm);
							fpp.Dispose();
							return;
						case PicklistExpiredValue.Warn:
							MsgBox.ShowAlert(this, Messages.Get("PicklistContainsInvalidData_Warn") + fpp.InvalidDataText + ".");
							break;
						default:
							break;
					}
				}

				if (!fpp.Success)
				{
					switch (form.SessionPrefs.PicklistExpired)
					{
						case PicklistExpiredValue.Abort:
						case PicklistExpiredValue.Discard:
							MsgBox.ShowAlert(this, Messages.Get("PicklistPopulationFailed_Discard"));
							_mfc.CloseForm(form.LoadedForm);
							fpp.Dispose();
							return;
						case PicklistExpiredValue.Warn:
							MsgBox.ShowAlert(this, Messages.Get("PicklistPopulationFailed_Warn"));
							break;
						default:
							break;
					}
				}
				else
				{
					// A successful population has changed the form's data, so the ClientForm
					// created below starts out Dirty.
					bModified = true;
				}
			}
			// Reached on every path that did not return, including when no picklists were needed,
			// so fpp is always released here.
			fpp.Dispose();

			ClientForm cf;

			// Only top-level forms get a ClientForm and task bar button; a child form is reached
			// later through its parent, as mfc_ActiveFormChanged does.
			if (e.Form.LoadedForm.ParentForm == null)
			{
				cf = new ClientForm();
				cf.Dirty = bModified;
				cf.LoadedForm = e.Form.LoadedForm;
				// The pending session record is used once: it is attached to this form and then
				// cleared.
				if (_SessionLoaded != null)
				{
					cf.SessionRecord = _SessionLoaded;
					_SessionLoaded = null;
				}

				if (_Forms.Count == 0)
				{
					// Unlock now since we have a form
					_mfc.Locked = false;
				}
				_Forms.Add(cf);

				// Add to the task bar
				ClientButton bi = new ClientButton();
				cf.BlankDescriptor = cf.LoadedForm.Form.Descriptor;
				// Strip out the bracketed session activity fields
				cf.BlankDescriptor = System.Text.RegularExpressions.Regex.Replace(cf.BlankDescriptor, @"\[[^\]]+?\]", "");
				cf.TaskBarButton = bi;
				UpdateFormBarButton(cf, bi, false);
				bi.Padding.Left = 15;
				bi.Padding.Right = 15;
				bi.Tag = cf;
				bi.BeginGroup = true;
				// Read-only sessions get the lock icon; writable sessions and forms without a
				// session record share the plain form icon.
				if (cf.SessionRecord != null)
				{
					if (cf.SessionRecord.ReadOnly)
					{
						bi.Image = Branding.GetBitmap("lock_view.png");
					}
					else
					{
						bi.Image = Branding.GetBitmap("form_blue_16x16.png");
					}
				}
				else
				{
					bi.Image = Branding.GetBitmap("form_blue_16x16.png");
				}
				bi.Activate +=new EventHandler(TaskBarButton_Activate);
				tbSessions.Items.Add(bi);
				setToolBar1DockLine();

				// The flag switches to this form once and is then cleared, so later opens leave
				// the current form on screen.
				if (_bShowLoadedForm)
				{
					SwitchForms(cf);
					_bShowLoadedForm = false;
					_mfc.EnsurePrimaryComponent();
				}
			}
		}

		/// <summary>
		/// Saves downsampled images for the closing form before dropping its ClientForm. The lookup
		/// has no break, so the last matching entry wins. If the closed form was active, the first
		/// remaining form is shown, or none when _Forms is empty.
		/// </summary>
		private void mfc_FormClose(object sender, TalroVel.MiForms.MiFormsComponent.FormCloseEventArgs e)
		{
			FormManager.StoreDownsampledImages(Globals.TemplateDatabase,
                Globals.BackgroundImagesDir,
				e.Form);
			ClientForm cf = null;
			foreach (ClientForm cftr in _Forms)
			{
				if (cftr.LoadedForm.Form == e.Form)
				{
					cf = cftr;
				}
			}

			if (cf != null)
			{
				// The script log window belongs to the form, so it is closed with it and the
				// reference cleared.
				if (cf.ScriptLogDialog != null)
				{
					cf.ScriptLogDialog.Close();
					cf.ScriptLogDialog = null;
				}
				bool bWasActive = false;
				if (cf == _ActiveForm)
				{
					bWasActive = true;
				}
				_Forms.Remove(cf);

				tbSessions.Items.Remove(cf.TaskBarButton);

				if (bWasActive)
				{
					if (_Forms.Count > 0)
					{
						SwitchForms((ClientForm) _Forms[0]);
					}
					else
					{
						SwitchForms((ClientForm)null);
					}
				}

				setToolBar1DockLine();
			}
		}

		/// <summary>
		/// Runs the rebuild when no form is active or the new form differs from the active one's
		/// LoadedForm. The rebuild unchecks every ButtonItem and then checks the button of the
		/// top-level ancestor. For example, activating child C of parent P walks C to P and marks
		/// P's ClientForm active. Menu items are refreshed in every case.
		/// </summary>
		private void mfc_ActiveFormChanged(object sender, ActiveFormChangedEventArgs e)
		{
			if (_ActiveForm == null || e.NewForm != _ActiveForm.LoadedForm)
			{
				AdjustCanvasSize();
				foreach (ToolbarItemBase tbi in tbSessions.Items)
				{
					if (tbi is ButtonItem)
					{
						((ButtonItem) tbi).Checked = false;
					}
				}
				LoadedForm parentForm = e.NewForm;
				while (parentForm.ParentForm != null)
				{
					parentForm = parentForm.ParentForm;
				}
				foreach (ClientForm cftr in _Forms)
				{
					if (cftr.LoadedForm == parentForm)
					{
						_ActiveForm = cftr;
						cftr.TaskBarButton.Checked = true;
					}
				}
			}	// Else parent form has not changed

			EnableMenuItems();
		}

		/// <summary>
		/// Acts only when the event is for _mfc's active form. Invoke runs the toolbar refresh on
		/// the thread that owns this window and waits for it.
		/// </summary>
		private void mfc_AfterPageChange(object sender, AfterPageChangeEventArgs e)
		{
			if (_ActiveForm != null && e.Form.LoadedForm == _mfc.ActiveForm)
			{
				UpdatePageTurnToolbarDelegate utpt = new UpdatePageTurnToolbarDelegate(UpdatePageTurnToolbar);
				this.Invoke(utpt);

				// Event page numbers are 1-based while Pages is 0-based, so page 1 maps to index
				// 0.
				FormPage oldPage = (FormPage) _mfc.ActiveForm.Form.Pages[e.PageFrom-1];
				FormPage newPage = (FormPage) _mfc.ActiveForm.Form.Pages[e.PageTo-1];
				// The canvas is resized only when the two pages differ in width or height, e.g.
				// turning from a portrait page to a landscape one.
				if (oldPage.Size.Width != newPage.Size.Width || oldPage.Size.Height != newPage.Size.Height)
				{
					AdjustCanvasSize();
				}
			}
		}
		
		/// <summary>
		/// Chooses one of three indicator colours and applies it to both validation buttons, the
		/// floating window icon and the view menu item. Green covers no active form, with an empty
		/// tooltip, and a form with no errors. Red means HasValidationErrors(true) found errors,
		/// the call mfc_FormFinish treats as critical. Yellow is left for non-critical errors only.
		/// </summary>
		private void UpdateValidationButton()
		{
			if (_ActiveForm == null)
			{
				biValidation.Image = _bmpGreenIndicator;
				biFullscreenFV.Image = _bmpGreenIndicator;
				_mfc.FloatingValidationWindowIcon = biValidation.Image;
				mbiViewFloating.Image = _bmpGreenWindow;

				biValidation.ToolTipText = "";
				biFullscreenFV.ToolTipText = "";
			}
			else if (!_mfc.ActiveForm.Form.HasValidationErrors(false))
			{
				biValidation.Image = _bmpGreenIndicator;
				biFullscreenFV.Image = _bmpGreenIndicator;
				_mfc.FloatingValidationWindowIcon = biValidation.Image;
				mbiViewFloating.Image = _bmpGreenWindow;

				biValidation.ToolTipText = Messages.Get("ValidationGreenToolTip");
				biFullscreenFV.ToolTipText = Messages.Get("ValidationGreenToolTip");
			}
			else
			{
				if (_mfc.ActiveForm.Form.HasValidationErrors(true))
				{
					biValidation.Image = _bmpRedIndicator;
					biFullscreenFV.Image = _bmpRedIndicator;
					_mfc.FloatingValidationWindowIcon = biValidation.Image;
					mbiViewFloating.Image = _bmpRedWindow;

					biValidation.ToolTipText = Messages.Get("ValidationRedToolTip");
					biFullscreenFV.ToolTipText = Messages.Get("ValidationRedToolTip");
				}
				else
				{
					biValidation.Image = _bmpYellowIndicator;
					biFullscreenFV.Image = _bmpYellowIndicator;
					_mfc.FloatingValidationWindowIcon = biValidation.Image;
					mbiViewFloating.Image = _bmpYellowWindow;

					biValidation.ToolTipText = Messages.Get("ValidationYellowToolTip");
					biFullscreenFV.ToolTipText = Messages.Get("ValidationYellowToolTip");
				}
			}
		}

		/// <summary>
		/// Marks the first matching ClientForm dirty and redraws its task bar button so the change
		/// shows at once.
		/// </summary>
		private void mfc_FormDataChanged(object sender, FormDataChangedEventArgs e)
		{
			foreach (ClientForm cftr in _Forms)
			{
				if (cftr.LoadedForm == e.Form.LoadedForm)
				{
					cftr.Dirty = true;
					UpdateFormBarButton(cftr, cftr.TaskBarButton, true);
					break;
				}
			}
		}

		/// <summary>
		/// Walks up to the top-level form so that validating a child form still refreshes the
		/// indicator while its parent is the active form.
		/// </summary>
		private void mfc_FormValidated(object sender, FormValidatedEventArgs e)
		{
			if (_ActiveForm != null)
			{
				Form form = e.Form;
				while (form.ParentForm != null)
				{
					form = form.ParentForm;
				}

				if (_ActiveForm.LoadedForm.Form == form)
				{
					UpdateValidationButton();
				}
			}
		}

		/// <summary>
		/// Only sets Dirty; unlike mfc_FormDataChanged it does not redraw the task bar button.
		/// </summary>
		private void mfc_FormInkAdded(object sender, FormInkAddedEventArgs e)
		{
			foreach (ClientForm cftr in _Forms)
			{
				if (cftr.LoadedForm == e.Form.LoadedForm)
				{
					cftr.Dirty = true;
				}
			}
		}

		/// <summary>
		/// Finishes one session, either alone or as part of a batch. The flow runs checks,
		/// validation, optional login, a save under a per-session mutex, then FrmFinishSession and
		/// closing the form. The batch flags are copied and reset on entry, so they apply to this
		/// call only. _bFinishFailure starts false and is set on each failure path after
		/// validation. In batch mode a failing form is closed so the batch can move on.
		/// </summary>
		private void mfc_FormFinish(object sender, FormFinishEventArgs e)
		{
			bool bFinishMultiple = _bFinishMultiple;
			bool bLastMultiple = _bLastMultiple;
			_bFinishMultiple = false;
			_bLastMultiple = false;
			_bFinishFailure = false;
            _mfc.FlushReco();
			Cursor.Current = Cursors.WaitCursor;
			ClientForm cf = null;
			foreach (ClientForm cftr in _Forms)
			{
				if (cftr.LoadedForm.Form == e.Form)
				{
					cf = cftr;
					break;
				}
			}

			// Temporary and read-only sessions cannot be finished; both only show an alert and
			// return.
			if (cf.SessionRecord != null && cf.SessionRecord.Temporary)
			{
				MsgBox.ShowAlert(Messages.Get("Err_TempSession"),
					String.Format(Messages.Get("Err_TempSessionFinish"),
					cf.LoadedForm.Form.GetSessionDescriptor()));
				return;
			}

			if (cf.SessionRecord != null && cf.SessionRecord.ReadOnly)
			{
				MsgBox.ShowAlert(Messages.Get("Err_ReadOnlySession"),
					String.Format(Messages.Get("Err_ReadOnlySessionFinish"),
					cf.LoadedForm.Form.GetSessionDescriptor()));
				return;
			}

			bool bSomeNonCriticalErrors = false;
			if (cf.LoadedForm.Form.HasValidationErrors(false))
			{
				// Missed some important bits
				if (cf.LoadedForm.Form.HasValidationErrors(true))
				{
					if (_bSupressDialogs == false)
					{
						MsgBox.ShowAlert(this, Messages.Get("Err_Finish_ValidationErrors"));
					}
					if (bFinishMultiple)
					{
						_mfc.CloseForm(e.Form.LoadedForm);
						_bFinishFailure = true;
					}
					return;
				}
				else
				{
					// There are just non-critical missed fields
					bSomeNonCriticalErrors = true;
				}
			}

			// Non-critical gaps need confirmation only for a single finish; a batch finish goes
			// ahead without asking.
			if (!bFinishMultiple)
			{
				// If we are skipping non-critical errors
				if (bSomeNonCriticalErrors)
				{
					if (MsgBox.ShowYesNoQuestion(this,
						 Messages.Get("Err_Finish_NonCriticalValidationErrors")) == DialogResult.No)
					{
						return;
					}
				}
			}

			if (e.Form.SessionPrefs.AuthPrefs.AuthenticateOnFinish)
			{
				FrmLoginPassword flp = new FrmLoginPassword();
				flp.ChosenRecord = Globals.CurrentUser;
				if (flp.ShowDialog() == DialogResult.Cancel)
				{
					if (bFinishMultiple)
					{
						_mfc.CloseForm(e.Form.LoadedForm);
					}
					_bFinishFailure = true;
					return;
				}
			}
			
			// Finish stuff		
			FormManager fm = new FormManager(Globals.Logger);
			// The mutex is keyed by the first SessionData entry's SessionID. It is held across the
			// save and the finish dialog, and released on the save-failure path and at the end.
			string SessionID = ((SessionData) cf.LoadedForm.Form.SessionData[0]).SessionID;

            fm.FinishSession_GetMutex(SessionID);
			string UserName = "";
			// When _OverrideDir is set, the session is saved under the fixed name "Mi-Forms User"
			// instead of the logged-in user.
			if (!Globals._OverrideDir)
			{
				UserName = Globals.Username;
			} else {
				UserName = "Mi-Forms User";
			}

			if (!fm.SaveSession(Globals.SessionDatabase,
				ref cf.SessionRecord, cf.LoadedForm, UserName,
				Globals.SessionDir, Globals.SessionThumbnailDir, Globals.AllowEncryption))
			{
				Cursor.Current = Cursors.WaitCursor;
				if (bFinishMultiple)
				{
					_mfc.CloseForm(e.Form.LoadedForm);
				}
				_bFinishFailure = true;
				fm.FinishSession_ReleaseMutex(SessionID);
				if (_bSupressDialogs == false)
				{
					MsgBox.ShowAlert(this, Messages.Get("Err_SaveFailed"));
				}
				return;
			}

			FrmFinishSession ffs = new FrmFinishSession();
			ffs.ClientForm = cf;
			ffs.SupressDialogs = _bSupressDialogs;

			// Used for finish multiple
			if (_bAutoExport == false)
			{
				ffs.ShowDialog();
			}
			else
			{
				ffs.FinishSession();
			}

			// The form is closed whether or not the finish succeeded; failure is recorded only in
			// _bFinishFailure.
			_mfc.CloseForm(cf.LoadedForm);
			Cursor.Current = Cursors.Default;
			if (!ffs.Success)
			{
				_bFinishFailure = true;
			}
			_bServerUsedDuringFinish = ffs.ServerUsed;
			// A sync starts only after a successful finish that used the server, and only for a
			// single finish or the last of a batch, so a batch syncs once. It is skipped when the
			// Network_UseAgent preference is on.
			if (ffs.ServerUsed && ffs.Success)
			{
				if (bFinishMultiple == false || bLastMultiple == true)
				{
					if (!Globals.SuperPrefs.GetBool("Network_UseAgent"))
					{
						FrmDownloadTemplates.DoNotAskNetworkQuestion = true;
						mbiToolsSync_Activate(this, null);
					}
				}
			}
			ffs.Dispose();
			fm.FinishSession_ReleaseMutex(SessionID);
		}

		/// <summary>
		/// Walks the records from index 0 to NumRecords - 1 and returns true at the first one with
		/// a matching SessionID marked Temporary; an empty database or no match returns false.
		/// </summary>
		private static bool isTemporarySession(SessionDatabase sessionDB, string sessionID)
		{
			for (int i = 0; i < sessionDB.NumRecords; ++i)
			{
				SessionRecord sr = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
				if (sr.SessionID == sessionID && sr.Temporary)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Saves a session without finishing it and reports the result in e.Success; a successful
		/// save clears Dirty.
		/// </summary>
		private void mfc_FormSave(object sender, FormSaveEventArgs e)
		{
			_mfc.FlushReco();
			FormPage page = (FormPage) e.Form.Pages[0];
			SessionData sd = (SessionData) e.Form.SessionData[0];
			// The cache is rewritten only when the session cached for the first page's pattern is
			// this form's session.
			if (sd.SessionID == Globals.AnotoProcessor.GetCachedSessionIDByPattern(page.AnotoPattern))
			{
				Globals.AnotoProcessor.WriteCache(e.Form.LoadedForm, page.AnotoPattern);
			}

			// Unlike finish, the first loaded form may not be the one the user chose to save
			ClientForm cf = null;
			foreach (ClientForm cftr in _Forms)
			{
				if (cftr.LoadedForm.Form == e.Form)
				{
					cf = cftr;
					break;
				}
			}

			// Read-only sessions are refused with an alert, and e.Success is left unset.
			if (cf.SessionRecord != null && cf.SessionRecord.ReadOnly)
			{
				MsgBox.ShowAlert(Messages.Get("Err_ReadOnlySession"),
					String.Format(Messages.Get("Err_ReadOnlySessionSave"),
					cf.LoadedForm.Form.GetSessionDescriptor()));
				return;
			}

			FormManager fm = new FormManager(Globals.Logger);
			Cursor.Current = Cursors.WaitCursor;
			string UserName = "";
			if (!Globals._OverrideDir)
			{
				UserName = Globals.Username;
			} else {
				UserName = "Mi-Forms User";
			}

			if (!fm.SaveSession(Globals.SessionDatabase,
				ref cf.SessionRecord, cf.LoadedForm, UserName,
				Globals.SessionDir, Globals.SessionThumbnailDir, Globals.AllowEncryption))
			{
				e.Success = false;
				Cursor.Current = Cursors.Default;
				if (_bSupressDialogs == false)
				{
					MsgBox.ShowAlert(this, Messages.Get("Err_SaveFailed"));
				}
			}
			else
			{
				e.Success = true;
				cf.Dirty = false;
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Invoke runs EnableMenuItems on the window's own thread and waits for it to complete.
		/// </summary>
		private void mfc_ModeChange(object sender, EventArgs e)
		{
			EnableMenuItemsDelegate emid = new EnableMenuItemsDelegate(EnableMenuItems);
			this.Invoke(emid);
		}

		private void mfcPage_VisibilityChanged(object sender, EventArgs e)
		{
			UpdatePageTurnToolbarDelegate utpt = new UpdatePageTurnToolbarDelegate(UpdatePageTurnToolbar);
			this.Invoke(utpt);
		}

		/// <summary>
		/// Searches every template record for the requested FormID and loads the file found at
		/// TemplateDir plus FileName. The loop does not stop at a match, so with duplicate FormIDs
		/// the last successful load ends up in e.Form. A failed load shows an error and leaves
		/// e.Success unchanged.
		/// </summary>
		private void mfc_FormLoadRequested(object sender, FormLoadRequestedEventArgs e)
		{
			for (int i = 0; i < Globals.TemplateDatabase.NumRecords; i++)
			{
				TemplateRecord tr = (TemplateRecord) Globals.TemplateDatabase.GetRecord(i);
				if (tr.FormID == e.FormID)
				{
					FormManager fm = new FormManager(Globals.Logger);
					LoadedForm loadedForm = fm.LoadFileIntoComponent(_mfc, Globals.TemplateDatabase,
                        Globals.BackgroundImagesDir,
                        Globals.TemplateDir + tr.FileName, false, Globals.Username, Globals.TemplateDir);
					if (loadedForm == null)
					{
						MsgBox.ShowError(Messages.Get("Error_Opening_Template"),
							Messages.Get("Error_Opening_Template_Description"));
					}
					else
					{
						e.Success = true;
						e.Form = loadedForm;
					}
				}
			}
		}

		/// <summary>
		/// Prints one page of the requested form. Printing works from _ActiveForm, so the target
		/// form is switched in first and the previous one is restored afterwards, even when the
		/// dialog is cancelled. e.Success stays false for a null form, an out-of-range page, no
		/// matching ClientForm or a cancelled dialog.
		/// </summary>
		private void mfc_PrintRequested(object sender, PrintRequestedEventArgs e)
		{
			_bPagesPrinted = false;
			if (e.Form == null)
			{
				return;
			}
			// Valid pages run from 1 to the page count; e.g. page 0, or page 5 on a 4-page form,
			// returns with nothing printed.
			if (e.Page < 1 || e.Page > e.Form.Form.Pages.Count)
			{
				return;
			}

			ClientForm cfOld = _ActiveForm;
			foreach (ClientForm cftr in _Forms)
			{
				if (cftr.LoadedForm == e.Form)
				{
					if (_ActiveForm != cftr)
					{
						SwitchForms(cftr);
					}
					// _bOverridePrintPrefs is true only while this request is printing; it is
					// cleared after Print() and also when the dialog is cancelled.
					_bOverridePrintPrefs = true;
					_xPrintRenderSettings = e.RenderSettings;

					if (e.ShowPrintDialog)
					{
						printDialog.PrinterSettings.FromPage = e.Page;
						printDialog.PrinterSettings.ToPage = e.Page;
						printDialog.AllowSomePages = false;
						printDialog.PrintToFile = false;
						if (printDialog.ShowDialog() != DialogResult.OK)
						{
							_bOverridePrintPrefs = false;
							break;
						}
					}

					printDocument.DocumentName = this._ActiveForm.LoadedForm.Form.Name + " (" + this._ActiveForm.LoadedForm.Form.GetSessionDescriptor()  + ")";
					// StandardPrintController prints without showing the progress dialog. FromPage
					// and ToPage both equal e.Page, e.g. 3 to 3, so exactly one page prints, and
					// _nPageToPrint starts on it.
					printDocument.PrintController = new StandardPrintController();
					printDocument.PrinterSettings.FromPage = e.Page;
					printDocument.PrinterSettings.ToPage = e.Page;
					_nPageToPrint = printDocument.PrinterSettings.FromPage;
					printDocument.Print();
					_bOverridePrintPrefs = false;
					e.Success = true;
					break;
				}
			}

			if (_ActiveForm != cfOld)
			{
				SwitchForms(cfOld);
			}
		}

		/// <summary>
		/// Saves the form through _mfc.FormAction_Save and reports its session file name. With no
		/// matching ClientForm, e.Success is left untouched. A save that works but leaves no
		/// session record reports no file name.
		/// </summary>
		private void mfc_SaveRequested(object sender, SaveRequestedEventArgs e)
		{
			// Copied code from save all
			ClientForm cf = null;
			foreach (ClientForm cftr in _Forms)
			{
				if (cftr.LoadedForm == e.Form)
				{
					cf = cftr;
				}
			}
			if (cf != null)
			{
				if (!_mfc.FormAction_Save(e.Form))
				{
					e.Success = false;
					return;
				}
				if (cf.SessionRecord != null)
				{
					e.Success = true;
					e.Filename = cf.SessionRecord.FileName;
				}
			}
		}
		#endregion

		private void axWebBrowser_Enter(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The browser is resized right away, but the heavier layout waits. Each resize restarts a
		/// one-shot 250 ms timer, so a drag of many resize events runs ResizeDelegateHandler once,
		/// 250 ms after the last one. The timer is created on first use and starts only when Change
		/// is called.
		/// </summary>
		private void FrmMain_Resize(object sender, EventArgs e)
		{
			webBrowser.Size = new Size(this.ClientSize.Width, this.ClientSize.Height - webBrowser.Top);
			if (_xTabStrip != null)
			{
				_xTabStrip.Invalidate();
			}

			if (_ResizeTimer == null)
			{
				_ResizeTimer = 
					new System.Threading.Timer(new TimerCallback(HandleResizeTimer));
			}
			_ResizeTimer.Change(250, Timeout.Infinite);
		}

		/// <summary>
		/// The timer callback runs on a thread-pool thread, so the layout work is passed to the
		/// window's thread through Invoke.
		/// </summary>
		private void HandleResizeTimer(Object state)
		{
			this.Invoke(new ResizeDelegate(ResizeDelegateHandler));
		}

		/// <summary>
		/// Lays out the window inside SuspendLayout and ResumeLayout. _mfc fills the client area
		/// below its top, re-showing the active form fits it to the new size, and the tab strip is
		/// moved to the new right edge.
		/// </summary>
		private void ResizeDelegateHandler()
		{
            SuspendLayout();
			Globals.Logger.LogMessage("Resizing from delegate: " + Width + " x " + Height);
			_mfc.Size = new Size(this.ClientSize.Width, this.ClientSize.Height - _mfc.Top);
			tbSessions.Width = this.Width;

			if (_ActiveForm != null)
			{
				SwitchForms(_ActiveForm);
			}

			if (_xTabStrip != null)
			{
				RepositionTabStrip();

				Globals.Logger.LogMessage("Resized from delegate: " + Width + " x " + Height);
				Globals.Logger.LogMessage("Component is: " + _mfc.Width + " x " + _mfc.Height);
			}
            ResumeLayout();
		}

        /// <summary>
        /// Places the tab strip against _mfc's right edge and leaves room for a vertical scrollbar
        /// when one is expected. With no active form a scrollbar is expected unless the splash page
        /// is showing; otherwise it is expected when _mfc is shorter than the canvas. For example,
        /// width 1000, strip 200 and scrollbar 17 give X = 783, or 800 with no scrollbar.
        /// </summary>
        private void RepositionTabStrip()
		{
			if (_xTabStrip != null)
			{
				// Changed to use CanvasSize, if the canvas
				// was set to one of the dropdown values
				bool isScrollbarVisible = false;
				if (_mfc.ActiveForm == null)
				{
					if (!_bOnSplashPage)
					{
						isScrollbarVisible = true;
					}
				}
				else
				{
					if (_mfc.Height < _mfc.CanvasSize.Height)
					{
						isScrollbarVisible = true;
					}
				}

				if (isScrollbarVisible)
				{
					_xTabStrip.Location = new Point(
						_mfc.Width - _xTabStrip.Width - SystemInformation.VerticalScrollBarWidth,
						_xTabStrip.Location.Y);
				}
				else
				{
					_xTabStrip.Location = new Point(_mfc.Width - _xTabStrip.Width, _xTabStrip.Location.Y);
				}
			}
		}

		/// <summary>
		/// Zero-height resizes are ignored. The bars are set up once, on the first real resize,
		/// guarded by _bTopDockInit.
		/// </summary>
		private void topSandBarDock_Resize(object sender, System.EventArgs e)
		{
            if (topSandBarDock.Height < 1) return;
			setToolBar1DockLine();

			if (_bTopDockInit)
			{
				return;
			}
			_bTopDockInit = true;

			this.SetupBars();
		}

		#region Help
		/// <summary>
		/// The help items open Globals.HelpFile at its contents, index, search page or a named
		/// topic.
		/// </summary>
		private void mbiHelpContents_Activate(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, Globals.HelpFile);
		}

		private void mbiHelpIndex_Activate(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, Globals.HelpFile, HelpNavigator.Index);
		}

		private void mbiHelpSearch_Activate(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, Globals.HelpFile, HelpNavigator.Find, "");
		}

		private void mbiHelpReco_Activate(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, Globals.HelpFile, HelpNavigator.Topic, "in_reco.htm");
		}
		#endregion

		#region Web Browser Menu
		private void mbiWebBack_Activate(object sender, System.EventArgs e)
		{
			webBrowser.GoBack();
		}

		private void mbiWebCopy_Activate(object sender, System.EventArgs e)
		{
		}
		#endregion

		/// <summary>
		/// Switching to Normal and back to Maximized makes the window lay out again at the new
		/// display size. In full-screen mode the drag handlers are hooked onto tbFullscreen again
		/// and the toolbar is placed at the saved FullscreenLocation.
		/// </summary>
		private void SystemEvents_DisplaySettingsChanged(object sender, System.EventArgs e)
		{
			if (mbiViewFullscreenMode.Checked)
			{
				// This forces the fullscreen window to paint correctly when
				// the event is triggered multiple times due to screen sharing
				SetFullScreenMaxSize(true, true);
				WindowState = FormWindowState.Normal;
				WindowState = FormWindowState.Maximized;

				tbFullscreen.MouseDown += new MouseEventHandler(tbFullscreen_MouseDown);
				tbFullscreen.MouseMove += new MouseEventHandler(tbFullscreen_MouseMove);
				tbFullscreen.MouseUp += new MouseEventHandler(tbFullscreen_MouseUp);
				tbFullscreen.MouseLeave += new EventHandler(tbFullscreen_MouseLeave);
				ShowHidetbFullscreen(false, Globals.Prefs.Get("FullscreenLocation"));
			}
			else
			{
				if (this.WindowState == FormWindowState.Maximized)
				{
					// This forces the main window to paint properly
					SetFullScreenMaxSize(false, false);
					WindowState = FormWindowState.Normal;
					WindowState = FormWindowState.Maximized;
				}
			}
		}

		#region Garbage Collection
		private void mbiProcessAnotoInk_Activate(object sender, System.EventArgs e)
		{
			ProcessAnotoFiles(false);
		}
		
		/// <summary>
		/// GC.Collect(n) collects generations 0 through n; the last item forces a full collection
		/// and waits for pending finalizers.
		/// </summary>
		private void mbiGC0_Activate(object sender, System.EventArgs e)
		{
			GC.Collect(0);
		}

		private void mbiGC1_Activate(object sender, System.EventArgs e)
		{
			GC.Collect(1);
		}

		private void mbiGC2_Activate(object sender, System.EventArgs e)
		{
			GC.Collect(2);
		}

		private void mbiGC3_Activate(object sender, System.EventArgs e)
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
		#endregion 
	}
}
