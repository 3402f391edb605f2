using System;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Data.OleDb;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Ink;
using System.Threading;
using System.Net;
using System.Windows.Threading;

namespace TalroVel.MiForms
{
	/// <summary>
	/// UserControl for hosting, manipulating and capturing data from Form X documents
	/// </summary>
	public partial class MiFormsComponent : UserControl
	{
		/// <summary>
		/// Loads a Form X (.mff + .xml) document from a local or network file
		///   path, returning a <see cref="LoadedForm"/>.
		/// </summary>
		/// If the component is still initializing, this method blocks until initialization is complete.
		/// If initialization failed, null is returned.
		/// <param name="strXMLFile">Path of file to open. Must be an .mff or .xml file.</param>
		/// <param name="bDisableEvents">If true, event handlers that you've added to LoadedForm.EvtDispatcher, or via the main CaptureComponent CustomFormEvent event handlers,
		/// will not be called by the component for any events processed by this form. This is useful to suppress CustomFormEvent handlers when opening a form to re-export a previously
		/// exported form, for example.</param>
		/// <param name="relatedFilesPath">The root directory for external resources of the Form X document, such as LOB attachments.
		/// Use null to search the form file's own directory for external resources.</param>
		public LoadedForm LoadFormFromFile(string strXMLFile, bool bDisableEvents, string relatedFilesPath)
		{
			if (_bInitFailure) return null;
			while (!m_bInitialized) { if (_bInitFailure) return null; Thread.Sleep(100); }
			if (File.Exists(strXMLFile))
			{
				try
				{
					Form xForm = new Form();
					// The reader is closed right after parsing and before OpenForm runs, so the
					// form file is not held open while the form is displayed. An exception while
					// parsing skips the Close call and falls through to the catch, which logs it
					// and returns null.
					TextReader xReader = File.OpenText(strXMLFile);
					bool bSuccess = xForm.Load(xReader);
					xReader.Close();
					if (!bSuccess) return null;

					LoadedForm xLoadedForm = OpenForm(xForm, bDisableEvents, relatedFilesPath);
					// The source path is recorded only when OpenForm returns a form; a null from
					// OpenForm is passed straight to the caller.
					if (xLoadedForm != null) xLoadedForm.SetSourceFile(strXMLFile);

					return xLoadedForm;
				}
				catch (Exception exc)
                {
					Globals.LogException(exc);
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Opens the specified form, returning a <see cref="LoadedForm"/>. This calls LoadFormFromURL(strURL, false)
		/// </summary>
		/// <param name="strURL">URL pointing to .mff or .xml file.</param>
		public LoadedForm LoadFormFromURL(string strURL)
        {
			return LoadFormFromURL(strURL, false);
        }

		/// <summary>
		/// Loads a Form X (.mff + .xml) document from a remote URL, returning a <see cref="LoadedForm"/>.
		/// Loaded forms are cached in a Cache directory under the component's base directory. Validation is performed by comparing the
		/// Last-Modified header of the remote file with the value stored when it was last downloaded; no download will be performed if they match
		/// and the cached file exists.
		/// </summary>
		/// <param name="strURL">URL pointing to .mff or .xml file.</param>
		/// <param name="bDisableEvents">If true, event handlers that you've added to LoadedForm.EvtDispatcher, or via the main CaptureComponent CustomFormEvent event handlers,
		/// will not be called by the component for any events processed by this form. This is useful to suppress CustomFormEvent handlers when opening a form to re-export a previously
		/// exported form, for example.</param>
		/// <returns>A <see cref="LoadedForm"/>, or null if the server could not be reached.</returns>
		public LoadedForm LoadFormFromURL(string strURL, bool bDisableEvents)
		{
			try
			{
				// A failure to create the cache folder is only logged. The download below then
				// fails when it opens the cache file, and that failure returns null.
				Directory.CreateDirectory(m_strBaseDir + @"\Cache\");
			}
			catch (Exception exc)
            {
				Globals.LogException(exc);
            }

			string strCacheFilePath = strURL;
			strCacheFilePath = strCacheFilePath.Replace(@"\", "_");
			strCacheFilePath = strCacheFilePath.Replace(@"/", "_");
			strCacheFilePath = strCacheFilePath.Replace(@":", "_");
			strCacheFilePath = strCacheFilePath.Replace(@"*", "_");
			strCacheFilePath = strCacheFilePath.Replace(@"?", "_");
			strCacheFilePath = strCacheFilePath.Replace(@"""", "_");
			strCacheFilePath = strCacheFilePath.Replace(@"<", "_");
			strCacheFilePath = strCacheFilePath.Replace(@">", "_");
			strCacheFilePath = strCacheFilePath.Replace(@"|", "_");

			// Every cached form lives directly in the Cache folder under the base directory, with
			// no subfolders.
			strCacheFilePath = m_strBaseDir + @"\Cache\" + strCacheFilePath;
			try
			{
				/// Validate cache
				bool bNeedsRefresh = false;

				/// Cache applies only if local version exists...
				if (!File.Exists(strCacheFilePath)) bNeedsRefresh = true;

				/// Grab time stamp of local version
				XMLValueStore cacheinfodoc = new XMLValueStore(m_strBaseDir + @"Cache\" + "MFTCache" + ".xml", "cache", "entry");

				WebRequest req = WebRequest.Create(strURL);					/// Set up Web Request
				// A HEAD request returns only the headers, so checking for changes does not
				// transfer the form body.
				req.Method = "HEAD";										/// Set HEAD request method (just get HTTP headers)
				WebResponse res = req.GetResponse();						/// Do the request
				
				WebHeaderCollection coll = res.Headers;						/// Get headers
				res.Close();

				string strLastMod = coll["Last-Modified"];
				// The cache entry is keyed by the full URL. Any difference from the stored
				// Last-Modified text forces a refresh, whether the server's copy is newer or
				// older, and the new value is stored for the next call.
				if (strLastMod != cacheinfodoc.Get(strURL))
				{
					bNeedsRefresh = true;
				}
				
				if (bNeedsRefresh)
				{
					/// Download remote version...
					WebClient wc = new WebClient();
					Stream strm = wc.OpenRead(strURL);
					int iRead;
					// The form is copied in 32 KB chunks. Read returns 0 only at the end of the
					// stream, which ends the loop.
					byte[] arr = new byte[32768];
					// FileMode.Create truncates any existing cached copy before the new bytes are
					// written.
					FileStream ofile = new FileStream(strCacheFilePath, FileMode.Create, FileAccess.Write);
					while ((iRead = strm.Read(arr, 0, arr.Length)) != 0)
					{
						ofile.Write(arr, 0, iRead);
					}
					ofile.Close();
					strm.Close();
					cacheinfodoc.Set(strURL, strLastMod);
				}
			}
			catch
			{
				// Any network or file error, including an unreachable server on the HEAD request,
				// returns null. An existing cached copy is not used in that case.
				return null;
			}
			/// Load form...
			LoadedForm xLoadedForm = this.LoadFormFromFile(strCacheFilePath, bDisableEvents);
			if (xLoadedForm != null) xLoadedForm.SetSourceURL(strURL);

			return xLoadedForm;
		}


		/// <summary>
		/// Closes the specified <see cref="LoadedForm"/> and destroys the underlying form. This does not fire the BeforeDiscard event.
		/// It fires the BeforeClose event prior to closing and does not close the form if that event is cancelled.
		/// </summary>
		/// <param name="xLoadedForm"><see cref="LoadedForm"/> containing form to be closed.</param>
		public void CloseForm(LoadedForm xLoadedForm)
		{
			CloseForm(xLoadedForm, true);
		}

		/// <summary>
		/// Closes the specified <see cref="LoadedForm"/>, optionally destroying the underlying form.
		/// This does not fire the BeforeDiscard event. It fires the BeforeClose event prior to closing and
		/// does not close the form if that event is cancelled. Subforms are closed as well.
		/// </summary>
		/// <param name="xLoadedForm"><see cref="LoadedForm"/> containing form to be closed.</param>
		/// <param name="destroyForm">Close the referenced underlying Form X <see cref="Form"/> object.</param>
		public void CloseForm(LoadedForm xLoadedForm, bool destroyForm)
		{
			if (xLoadedForm.Form == null) return;

			TalroVel.MiForms.Scripting.BeforeCloseEventArgs xEvtArgs = new Scripting.BeforeCloseEventArgs();
			// BeforeClose handlers can cancel the close. If they do, nothing below runs, so
			// subforms, handlers and the form list are left unchanged.
			xLoadedForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.BeforeClose, Scripting.ScriptEventClass.Form, "", xEvtArgs);
			if (xEvtArgs.Cancel) return;

			/// Fire on close event. Don't check cancel, not preventable
			xLoadedForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.OnClose, Scripting.ScriptEventClass.Form, "", new Scripting.BeforeCloseEventArgs());

			/// Recursive closure of subforms
			foreach (SubformSession xSubformSession in xLoadedForm.Form.SubformSessions)
			{
				// Subforms are closed first, each with its own BeforeClose check. A cancelled
				// subform stays open while its parent continues closing.
				this.CloseForm(xSubformSession.LoadedForm, destroyForm);
			}

			/// Remove subform management event handlers
			xLoadedForm.Form.SubformLoaded -= _SubformLoadedEH;
			xLoadedForm.Form.SubformRemoved -= _SubformRemovedEH;
			xLoadedForm.Form.RecognitionThresholdChanged -= _RecognitionThresholdChangedEH;

			/// Check for reco controls assocaited with being closed...
			if (m_xRecoFreeform != null && m_xRecoFreeform.ParentForm == xLoadedForm.Form) m_xRecoFreeform = null;
			if (m_xRecoGroup != null && m_xRecoGroup.ParentForm == xLoadedForm.Form) m_xRecoGroup = null;

			/// remove event handlers management of form...
			foreach (FormPage xPage in xLoadedForm.Form.Pages)
			{
				xPage.InkAdded -= _PageInkAddedEH;
				foreach (FormControl xControl in xPage.Controls)
				{
					// The exact type is compared here, so subclasses of these control types do not
					// match and get only the common handler removal at the end of the loop.
					// Hotspots are matched with IsSubclassOf, which matches only derived types and
					// not Hotspot itself.
					if (xControl.GetType() == typeof(CTextField))
					{
						CTextField xTextField = (CTextField) xControl;
						foreach (CTextBox xTextBox in xTextField.Boxes)
                        {
							xTextBox.ControlNeedsRedraw -= _ControlNeedsRedrawEH;
						}
						xTextField.DateTimeValidationResults -= _DateTimeValidationEH;
					}
					else if (xControl.GetType() == typeof(CheckboxGroup))
					{
						CheckboxGroup xCheckboxGroup = (CheckboxGroup) xControl;
						foreach (Checkbox xCheckbox in xCheckboxGroup.Boxes)
						{
							xCheckbox.DataChanged -= _DataChangedEH;
							xCheckbox.LockChanged -= _LockChangedEH;
							xCheckbox.HighlightChanged -= _HighlightChangedEH;
							xCheckbox.ControlNeedsRedraw -= _ControlNeedsRedrawEH;
						}
					}
					else if (xControl.GetType().IsSubclassOf(typeof(Hotspot)))
					{
						Hotspot xHotspot = (Hotspot) xControl;
						xHotspot.HotspotEvent -= _HotspotEH;
					}
					else if (xControl.GetType() == typeof(Grid))
					{
						Grid xGrid = (Grid) xControl;
						xGrid.RowSelectionChangedEvent -= _RowSelectionChangedEH;
					}
					else if (xControl.GetType() == typeof(Picklist))
					{
						Picklist xPicklist = (Picklist) xControl;
						xPicklist.ItemsChanged -= _PicklistItemsChangedEH;
						xPicklist.PropertyChanged -= _PropertyChangedEH;
					}
                    else if (xControl.GetType() == typeof(InkEdit))
                    {
						InkEdit xInkEdit = (InkEdit) xControl;
						xInkEdit.PropertyChanged -= _PropertyChangedEH;
					}

					/// Last, so we can clean up field event hanlders first...
					xControl.DataChanged -= _DataChangedEH;
					xControl.LockChanged -= _LockChangedEH;
					xControl.HighlightChanged -= _HighlightChangedEH;
					xControl.InkAdded -= _InkAddedEH;
					xControl.InkRemoved -= _InkRemovedEH;
					xControl.ControlNeedsRedraw -= _ControlNeedsRedrawEH;
				}
			}

			/// If it's the current form, clear it...
			if (m_xActiveForm == xLoadedForm)
			{
				ucValidation.ClearTrees();
				if (_bShowFloatingValidation) _FloatingValidationWindow.ucValidation.ClearTrees();
				if (_bShowVerificationWindow) UpdateVerificationView(null, true);
				_VerificationTrackingControl = null;
				m_xActiveForm = null;
			}

			/// Remove page and control event handlers once more...
			foreach (FormPage xPage in xLoadedForm.Form.Pages)
			{
				xPage.InkAdded -= _PageInkAddedEH;
				foreach (FormControl xControl in xPage.Controls)
				{
					if (xControl.GetType() == typeof(CTextField))
					{
						CTextField xTextField = (CTextField) xControl;
						xTextField.DateTimeValidationResults -= _DateTimeValidationEH;
					}
					else if (xControl.GetType() == typeof(CheckboxGroup))
					{
						CheckboxGroup xCheckboxGroup = (CheckboxGroup) xControl;
						foreach (Checkbox xCheckbox in xCheckboxGroup.Boxes)
						{
							xCheckbox.DataChanged -= _DataChangedEH;
							xCheckbox.LockChanged -= _LockChangedEH;
							xCheckbox.HighlightChanged -= _HighlightChangedEH;
							xCheckbox.ControlNeedsRedraw -= _ControlNeedsRedrawEH;
						}
					}
					else if (xControl.GetType().IsSubclassOf(typeof(Hotspot)))
					{
						Hotspot xHotspot = (Hotspot) xControl;
						xHotspot.HotspotEvent -= _HotspotEH;
					}
					else if (xControl.GetType() == typeof(Picklist))
					{
						Picklist xPicklist = (Picklist) xControl;
						xPicklist.ItemsChanged -= _PicklistItemsChangedEH;
					}

					xControl.DataChanged -= _DataChangedEH;
					xControl.LockChanged -= _LockChangedEH;
					xControl.HighlightChanged -= _HighlightChangedEH;
					xControl.InkAdded -= _InkAddedEH;
					xControl.ControlNeedsRedraw -= _ControlNeedsRedrawEH;
				}
			}

			/// Cleanup event dispatcher
			xLoadedForm.EvtDispatcher.Cleanup();

			// Forms opened with events disabled never raise FormClose to the host.
			if (!xLoadedForm.EvtDispatcher.Disabled && _Close != null) 
			{
				FormCloseEventArgs e = new FormCloseEventArgs();
				e._Form = xLoadedForm.Form;
				_Close(this, e);
			}

			// Remove the form from the list before the count check, so closing the last form
			// clears the canvas.
			m_xForms.Remove(xLoadedForm);

            if (_GPSDevice != null) _GPSDevice.StopReadings(xLoadedForm.Form);

            if (m_xForms.Count == 0 && !NoDisplayMode) formCanvas.ClearCanvas();
			if (_VerificationTrackingControl != null && _VerificationTrackingControl.ParentForm.LoadedForm == xLoadedForm) _VerificationTrackingControl = null;
			// The LoadedForm is closed last, because every step above still reads its Form.
			xLoadedForm.Close(destroyForm);
		}

		/// <summary>
		/// Adds a stroke to a form. A copy of the stroke is queued for processing by the component.
		/// </summary>
		/// <param name="xStroke">Stroke to add.</param>
		/// <returns>True if stroke successfully added, false otherwise.</returns>
		public bool AddStroke(Stroke xStroke)
		{
			// A deep copy is queued so that later changes by the caller to its own stroke do not
			// affect the queued stroke.
			Stroke xCopy = Stroke.DeepCopy(xStroke);
			if (!_bNoDisplayMode) AddTabletStroke(xCopy);

		    bool bResult = true;
            PendingStroke pstroke = new PendingStroke();
            pstroke.Stroke = xCopy;

		    // The pending list is shared with the thread that processes strokes, so access goes
		    // through the mutex. New strokes are inserted at the front, which keeps the newest
		    // stroke first.
		    m_xPendingStrokeMutex.WaitOne();
		    try { m_xPendingStrokes.Insert(0, pstroke); }
            catch { bResult = false; }
		    m_xPendingStrokeMutex.ReleaseMutex();

		    // StrokeAdded is raised even when the insert failed.
		    StrokeAdded(this, null);

		    return bResult;
		}

		/// <summary>
		/// Checks to see if a stroke hits a hotspot of type FormID on the current page of the active form.
		/// </summary>
		/// <param name="xStroke">Stroke to test.</param>
		/// <returns>true if the stroke hits a Hotspot of type FormID, false otherwise.</returns>
		public bool CheckStrokeForFormIDHotSpot(Stroke xStroke)
		{
            if (ActiveForm == null) return false;
            // CurrentPage is 1-based and HitTestStroke takes a 0-based page index.
            FormControl xHit = ActiveForm.Form.HitTestStroke(ActiveForm.CurrentPage - 1, xStroke, false, false);
            Hotspot xHitHotspot = xHit as Hotspot;
            if (xHitHotspot != null && xHitHotspot.Type == HotspotType.FormID)
                return true;
            return false;
		}

		/// <summary>
		/// Marks a stroke on the active form as deleted, and deletes the tablet-sized instance of the stroke if it exists.
		/// </summary>
		/// <param name="xStroke">Stroke to delete.</param>
		public void DeleteStroke(Stroke xStroke)
		{
			/// Find the ink data holding this stroke
			InkData xData = null;
			if (ActiveForm == null) return;

			foreach (FormPage xPage in ActiveForm.Form.Pages)
			{
				foreach (InkData xFormData in xPage.InkData)
                {
					foreach (Stroke xHeldStroke in xFormData.Strokes)
                    {
						// Strokes are matched by reference, so only the exact instance held by the
						// form is found, not an equal copy.
						if (xStroke == xHeldStroke)
                        {
							xData = xFormData;
							break;
						}
                    }
					if (xData != null) break;
				}
				// Control ink is searched only when the page's own ink data did not hold the
				// stroke. Text field boxes and checkbox group boxes are then searched separately
				// from their parent control.
				if (xData == null)
				{
					foreach (FormControl xControl in xPage.Controls)
					{
						foreach (Stroke xHeldStroke in xControl.AllInk()) 
						{
							if (xStroke == xHeldStroke) 
							{
								xData = xHeldStroke.InkData;
								break;
							}
						}
						if (xData != null) break;
						if (xControl.GetType() == typeof(CTextField)) 
						{
							CTextField xTextField = (CTextField) xControl;
							foreach (CTextBox xBox in xTextField.Boxes) 
							{
								foreach (Stroke xHeldStroke in xBox.AllInk()) 
								{
									if (xStroke == xHeldStroke) 
									{
										xData = xHeldStroke.InkData;
										break;
									}
								}
								if (xData != null) break;
							}
							if (xData != null) break;
						}

						if (xData != null) break;

						if (xControl.GetType() == typeof(CheckboxGroup)) 
						{
							CheckboxGroup xCBoxes = (CheckboxGroup) xControl;
							foreach (Checkbox xBox in xCBoxes.Boxes) 
							{
								foreach (Stroke xHeldStroke in xBox.AllInk()) 
								{
									if (xStroke == xHeldStroke) 
									{
										xData = xHeldStroke.InkData;
										break;
									}
								}
								if (xData != null) break;
							}
							if (xData != null) break;
						}

						if (xData != null) break;
					}
				}
				if (xData != null) break;
			}
			// A stroke that is not found on any page of the active form is left unchanged.
			if (xData != null)
			{
				if (xStroke.TabletStroke != null)
				{
					DeleteTabletStroke(xStroke.TabletStroke);
					xStroke.TabletStroke = null;
				}

				// The stroke is marked as deleted rather than removed, so it stays in its ink data
				// with the time and the user who deleted it.
				xStroke.Deleted = true;
				xStroke.DeletedDate = DateTime.Now;
				xStroke.DeletingUser = CurrentCredentials.Username;
			}
		}

		/// <summary>
		/// Creates a new <see cref="CustomLexicon"/> for Microsoft recognition.
		/// </summary>
		/// <param name="strName">Name of custom lexicon.</param>
		/// <param name="xType">Type of custom lexicon to create.</param>
		/// <param name="strContents">String to seed the lexicon.</param>
		/// <returns></returns>
		public CustomLexicon CreateCustomLexicon(string strName, CustomLexiconType xType, string strContents)
		{
			return new CustomLexicon(_RecognizerMS, strName, xType, strContents);
		}

		/// <summary>
		/// Event dispatch for Form Save (when you hit the Save button). Fires the BeforeSave event, then the FormSave event.
		/// </summary>
		/// <param name="xForm">LoadedForm instance to fire event for.</param>
		/// <returns>False if a FormSave handler reported failure, true otherwise.</returns>
		public bool FormAction_Save(LoadedForm xForm)
		{
			// A null form skips every event and still reports success.
			if (xForm != null)
			{
                xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.BeforeSave, Scripting.ScriptEventClass.Form, "", new Scripting.BeforeSaveEventArgs());

                if (!xForm.EvtDispatcher.Disabled && _Save != null)
                {
                    FormSaveEventArgs e = new FormSaveEventArgs();
                    e._Form = xForm.Form;

				    _Save(this, e);

				    // Success is read only when a FormSave handler ran. With events disabled, or
				    // with no handler attached, the save counts as successful.
				    if (!e.Success) 
				    {
					    return false;
				    }
                }
			}
			return true;
		}

        public void TriggerBeforeSave(LoadedForm lf)
        {
            if (lf != null && lf.EvtDispatcher != null)
            {
                lf.EvtDispatcher.FireEvent(Scripting.ScriptEvent.BeforeSave, Scripting.ScriptEventClass.Form, "", new Scripting.BeforeSaveEventArgs());
            }
        }

        public bool SignalFormPrint(LoadedForm xForm, int nFromPage, int nToPage, RenderType xRenderType)
        {
            TalroVel.MiForms.Scripting.BeforePrintEventArgs args = new Scripting.BeforePrintEventArgs();
            args._nFromPage = nFromPage;
            args._nToPage = nToPage;
            args._RenderType = xRenderType;

            xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.BeforePrint, Scripting.ScriptEventClass.Form, "", args);

            if (args.Cancel)
            {
                return false;
            }
            return true;
        }

        public bool SignalFormPrint(LoadedForm xForm, int nFromPage, int nToPage, RenderSettings xSettings)
        {
            TalroVel.MiForms.Scripting.BeforePrintEventArgs args = new Scripting.BeforePrintEventArgs();
            args._nFromPage = nFromPage;
            args._nToPage = nToPage;
            args._RenderSettings = xSettings;

            xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.BeforePrint, Scripting.ScriptEventClass.Form, "", args);

            if (args.Cancel)
            {
                return false;
            }
            return true;
        }

        public bool SignalPagePrint(LoadedForm xForm, int nPage, RenderSettings xSettings)
        {
            // nPage is 1-based. Page 1 reads Pages[0].
            FormPage xPage = (FormPage)xForm.Form.Pages[nPage - 1];
            TalroVel.MiForms.Scripting.BeforePrintEventArgs args = new Scripting.BeforePrintEventArgs();
            args._nFromPage = nPage;
            args._nToPage = nPage;
            args._RenderSettings = xSettings;

            xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.OnPagePrinting, Scripting.ScriptEventClass.Page, xPage.Name, args);

            if (args.Cancel)
            {
                return false;
            }
            return true;
        }

        public bool SignalPagePrint(LoadedForm xForm, int nPage, RenderType xRenderType)
        {
            FormPage xPage = (FormPage)xForm.Form.Pages[nPage - 1];
            TalroVel.MiForms.Scripting.BeforePrintEventArgs args = new Scripting.BeforePrintEventArgs();
            args._nFromPage = nPage;
            args._nToPage = nPage;
            args._RenderType = xRenderType;

            xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.OnPagePrinting, Scripting.ScriptEventClass.Page, xPage.Name, args);

            if (args.Cancel)
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Event dispatch for DataPath Run. Returns true if success, false if there is some external
		/// error, which the data is to be treated as if the DataPath did not run for purposes of deletion of
		/// "DataPath Run Only" ink.
		/// </summary>
		/// <param name="xForm">LoadedForm instance to fire event for.</param>
		public bool SignalDataPathsRun(LoadedForm xForm)
		{
			Scripting.AfterDataPathsRunEventArgs xEvtArgs = new Scripting.AfterDataPathsRunEventArgs();
			xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.AfterDataPathsRun, Scripting.ScriptEventClass.Form, "", xEvtArgs);

			return !xEvtArgs.CustomExportFailure;
		}

		/// <summary>
		/// Event dispatch for DataPath Run. Returns true if success, false if there is some external
		/// error, which the data is to be treated as if the DataPath did not run for purposes of deletion of
		/// "DataPath Run Only" ink.
		/// </summary>
		/// <param name="xForm">LoadedForm instance to fire event for.</param>
		public bool SignalDataPathsRun(LoadedForm xForm, DataPathScope scope, out string CustomExportDetails, out DateTime WaitToProcessUntil)
		{
            try
            {
                Scripting.AfterDataPathsRunEventArgs xEvtArgs = new Scripting.AfterDataPathsRunEventArgs(scope);
                xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.AfterDataPathsRun, Scripting.ScriptEventClass.Form, "", xEvtArgs);
                CustomExportDetails = xEvtArgs.CustomExportDetails;
                WaitToProcessUntil = xEvtArgs.WaitToProcessUntil;
                return !xEvtArgs.CustomExportFailure;
            }
            catch (Exception ex)
            {
                // An exception thrown by a handler becomes a failed run. WaitToProcessUntil is set
                // to DateTime.MaxValue, and the details hold the localized message followed by the
                // exception text.
                CustomExportDetails = Globals.rm.GetString("Err_AfterDatapathsRunEvent") + "\n" + ex.Message;
                WaitToProcessUntil = DateTime.MaxValue;
                return false;
            }
		}


		/// <summary>
		/// Fires the BeforeImportTemplate event. Returns false if the import was cancelled.
		/// </summary>
		/// <param name="xForm">LoadedForm instance to fire event for.</param>
		/// <param name="bReserialize">Set to true if the template was modified by an event handler.</param>
		public bool SignalBeforeImport(LoadedForm xForm, out bool bReserialize)
		{
			Scripting.BeforeTemplateImportEventArgs xEvtArgs = new Scripting.BeforeTemplateImportEventArgs();
			xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.BeforeImportTemplate, Scripting.ScriptEventClass.Form, "", xEvtArgs);
			bReserialize = xEvtArgs.TemplateModified;
			return !xEvtArgs.Cancel;
		}

        public bool SignalBeforeDataPathRun(LoadedForm xForm, DataPath xDataPath)
        {
            Scripting.BeforeDataPathRunEventArgs xEvtArgs = new Scripting.BeforeDataPathRunEventArgs(xDataPath);
            xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.BeforeDataPathRun, Scripting.ScriptEventClass.Form, "", xEvtArgs);
            // The return value is the cancel flag, so true means the data path must not run. This
            // is the reverse of the other Signal methods, which return true to continue.
            return xEvtArgs.Cancel;
        }

        public void SignalAfterDataPathRun(LoadedForm xForm, DataPath xDataPath, ExportResult xResult)
        {
            Scripting.AfterDataPathRunEventArgs xEvtArgs = new Scripting.AfterDataPathRunEventArgs(xDataPath, xResult);
            xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.AfterDataPathRun, Scripting.ScriptEventClass.Form, "", xEvtArgs);
        }

		/// <summary>
		/// Event dispatch for Form Finish (when you hit the Finish button).
		/// </summary>
		/// <param name="xForm">LoadedForm instance to fire event for.</param>
		public bool FormAction_Finish(LoadedForm xForm)
		{
            if (xForm != null)
            {
                Scripting.BeforeFinishEventArgs xEvtArgs = new Scripting.BeforeFinishEventArgs();
                // A false result from FireEvent is treated as an error and thrown, which is
                // different from a handler cancelling the finish.
                if (xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.BeforeFinish, Scripting.ScriptEventClass.Form, "", xEvtArgs) == false)
				    throw (new Exception("Calling BeforeFinished failed"));

                // If BeforeFinish was cancelled, FormFinish is never raised.
                if (xEvtArgs.Cancel)
                    return false; // else continue on with normal finishing code...

                if (!xForm.EvtDispatcher.Disabled && _Finish != null) 
                {
                    FormFinishEventArgs e = new FormFinishEventArgs();
                    e._Form = xForm.Form;
                    _Finish(this, e);
                }
            }
			return true;
		}

		/// <summary>
		/// Event dispatch for Form Discard (when you hit the Discard button). Same as FormAction_Discard(LoadedForm xForm, ref bool) with the
        /// cancel result ignored - as such, this method is deprecated, and you should instead use the one with the bCancel parameter that supports
        /// canceling discard events.
		/// </summary>
		/// <param name="xForm">LoadedForm instance to fire event for.</param>
        [Obsolete("This method is deprecated, do not use.")]
		public void FormAction_Discard(LoadedForm xForm)
		{
			bool bCancel = false;
			this.FormAction_Discard(xForm, ref bCancel);
		}

		/// <summary>
		/// Event dispatch for Form BeforeDiscard (when you hit the Discard button).
        /// This method calls the events supporting cancel support.
		/// </summary>
		/// <param name="xForm">LoadedForm instance to fire event for.</param>
		/// <param name="bCancel">Set to true if the discard was cancelled.</param>
		public void FormAction_Discard(LoadedForm xForm, ref bool bCancel)
		{
			if (xForm != null)
			{
				// bCancel is reset only when a form is given. With a null form the caller's value
				// is left as it was.
				bCancel = false;

				Scripting.BeforeDiscardEventArgs xEvtArgs = new Scripting.BeforeDiscardEventArgs();
                if (xForm.EvtDispatcher != null)
				{
					xForm.EvtDispatcher.FireEvent(Scripting.ScriptEvent.BeforeDiscard, Scripting.ScriptEventClass.Form, "", xEvtArgs);
				}

				// Without a dispatcher no handler can cancel, so the discard goes ahead, but
				// FormDiscard is not raised either.
				if (xEvtArgs.Cancel)
				{
					bCancel = true;
					return;
				}

                // Raise component-level FormDiscard event.
                if (xForm.EvtDispatcher != null && !xForm.EvtDispatcher.Disabled && _Discard != null) 
                {
                    FormDiscardEventArgs e = new FormDiscardEventArgs();
                    e._Form = xForm.Form;

                    _Discard(this, e);
                }
            }
		}


		/// <summary>
		/// Recognizes a <see cref="Freeform"/>.
		/// </summary>
		/// <param name="xFreeform"><see cref="Freeform"/> to recognize.</param>
		/// <returns>True if recognition completes with a valid recognition result, false otherwise.</returns>
		public bool RecognizeFreeform(Freeform xFreeform)
		{
            return RecognizeFreeform(xFreeform, true);
        }

        /// <summary>
        /// Runs the Freeform recognition method. Unless forced, recognition is skipped when the form's Freeform recognition behavior
        /// is None or DigitalPenBatched.
        /// </summary>
        internal bool RecognizeFreeform(Freeform xFreeform, bool bForce)
        {
			if (_RecognizerMS == null) return false;
			if (xFreeform == null) return false;
            if (!bForce)
            {
				// Automatic recognition is skipped when the form disables it or batches it for a
				// digital pen. The bForce flag bypasses this check.
				if (xFreeform.ParentForm.FreeformRecognitionBehavior == FreeformRecognitionBehavior.None ||
					xFreeform.ParentForm.FreeformRecognitionBehavior == FreeformRecognitionBehavior.DigitalPenBatched)
				{
					return false;
				}
            }
			string strRecognizedValue; double fRecoConfidence;
			bool bSuccess = _RecognizerMS.RecognizeFreeform(xFreeform, out strRecognizedValue, out fRecoConfidence);
			if (bSuccess)
			{
				// A successful result replaces the field's current data with a new ink-entry value
				// and its confidence. A failed result leaves the existing data as it was.
				Data xData = xFreeform.ParentForm.CreateData();
				xData.EntryMode = DataEntryMode.Ink;
				xData.RecoConfidence = fRecoConfidence;
				xData.Value = strRecognizedValue;
				xFreeform.SetCurrentData(xData);
			}
			return bSuccess;
        }

		/// <summary>
		/// Creates new instance of <see cref="CustomLexicon"/> that is configured for this component's Recognizer.
		/// </summary>
		/// <returns>A <see cref="CustomLexicon"/> based on this Recognizer.</returns>
		public CustomLexicon CreateCustomLexicon()
		{
			return new CustomLexicon() {Reco = this.Recognizer};
		}

		/// <summary>
		/// Gets the component's instance of <see cref="SignaturePad"/>, creating it on first use.
		/// </summary>
		/// <returns>An instance of <see cref="SignaturePad"/>.</returns>
		public SignaturePad GetSignaturePad()
		{
			// The pad is created once and its InkAdded handler is attached only on creation, so
			// repeated calls do not add duplicate handlers.
			if (m_xSignaturePad == null)
			{
				m_xSignaturePad = new SignaturePad();
				m_xSignaturePad.InkAdded += new EventHandler(SignaturePad_InkAdded);
			}

			return m_xSignaturePad;
		}

		/// <summary>
		/// Gets the <see cref="GPSDevice"/> object, creating it on first use.
		/// </summary>
		/// <returns>An instance of GPSDevice.</returns>
		public GPSDevice GetGPSDevice()
		{
			if (_GPSDevice == null) 
			{
				_GPSDevice = new GPSDevice();
			}
			return _GPSDevice;
		}
        /// <summary>
        /// Creates an empty form.
        /// </summary>
        /// <returns>An empty form.</returns>
        public Form CreateForm()
        {
            return new Form();
        }

        private void AddTabletStroke(Stroke xStroke)
        {
        }

        internal void SignaturePad_InkAdded(Object sender, EventArgs e)
        {
            try
            {
                InkAddedEventArgs inka = (InkAddedEventArgs)e;
                Stroke xStroke = inka.Stroke;
                // The pad's stroke is cloned before gesture testing. AddStroke then makes its own
                // deep copy of that clone for the queue.
                Stroke outStroke = Stroke.Clone(xStroke);
                AddTabletStroke(outStroke);

                outStroke.TestForGestures();
                AddStroke(outStroke);
            }
            catch (Exception ex)
            {
                // Errors from pad ink are only logged, so a bad stroke does not stop later strokes
                // from the pad.
                Globals.LogException(ex);
            }
        }
	}
}
