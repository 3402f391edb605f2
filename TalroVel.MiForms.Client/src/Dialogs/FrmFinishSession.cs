using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static TalroVel.MiForms.AnotoProcessor;
using TalroVel.MiForms.Client.Resources;
using TalroVel.MiForms.DataPaths;
using TalroVel.MiForms.POD;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;

namespace TalroVel.MiForms.Client.Dialogs
{
	/// <summary>
	/// Summary description for FrmFinishSession.
	/// </summary>
	internal class FrmFinishSession : System.Windows.Forms.Form
	{
		private Label lblMain;
		private ProgressBar pbMain;
		private Container components;
		private ClientForm _ClientForm;
		private bool _bSupressDialogs;
		private bool _bSuccess;
		private Label lblDescriptor;
		private Label label2;
		private bool _bServerUsed;
		private System.Threading.Timer _FinishTimer;
		private FinishSessionDelegate finishSession;

		#region Public properties

		internal ClientForm ClientForm
		{
			set
			{
				_ClientForm = value;
			}
			get
			{
				return _ClientForm;
			}
		}

		internal bool SupressDialogs
		{
			set
			{
				_bSupressDialogs = value;
			}
			get
			{
				return _bSupressDialogs;
			}
		}

		internal bool Success
		{
			get
			{
				return _bSuccess;
			}
		}

		internal bool ServerUsed
		{
			get
			{
				return _bServerUsed;
			}
		}
		#endregion
		#region Constructor/Destructor

		internal FrmFinishSession()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblMain = new System.Windows.Forms.Label();
            this.pbMain = new System.Windows.Forms.ProgressBar();
            this.lblDescriptor = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblMain
            // 
            this.lblMain.Location = new System.Drawing.Point(8, 80);
            this.lblMain.Name = "lblMain";
            this.lblMain.Size = new System.Drawing.Size(504, 37);
            this.lblMain.TabIndex = 8;
            // 
            // pbMain
            // 
            this.pbMain.Location = new System.Drawing.Point(8, 125);
            this.pbMain.Name = "pbMain";
            this.pbMain.Size = new System.Drawing.Size(504, 32);
            this.pbMain.TabIndex = 7;
            // 
            // lblDescriptor
            // 
            this.lblDescriptor.Location = new System.Drawing.Point(71, 13);
            this.lblDescriptor.Name = "lblDescriptor";
            this.lblDescriptor.Size = new System.Drawing.Size(439, 53);
            this.lblDescriptor.TabIndex = 9;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Descriptor:";
            // 
            // FrmFinishSession
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(522, 164);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblDescriptor);
            this.Controls.Add(this.lblMain);
            this.Controls.Add(this.pbMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmFinishSession";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Finishing Session";
            this.Load += new System.EventHandler(this.FrmFinishSession_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region Event Handlers

		private void FrmFinishSession_Load(object sender, EventArgs e)
		{
			// The timer fires once after 1000 ms (an infinite period disables repeats) on a
			// thread-pool thread, so the dialog is shown and painted before any work starts.
			_FinishTimer = new System.Threading.Timer(new System.Threading.TimerCallback(HandleFinishTimer),null,1000,System.Threading.Timeout.Infinite);
		}

		private void HandleFinishTimer(object state)
		{
			finishSession = new FinishSessionDelegate(FinishSession);
			// Invoke runs FinishSession on the UI thread, because it touches controls, and blocks
			// the timer thread until it returns.
			base.Invoke(finishSession);
		}

		private delegate void FinishSessionDelegate();

		internal void FinishSession()
		{
			lblDescriptor.Text = _ClientForm.SessionRecord.Descriptor;
			lblDescriptor.Update();

			Cursor.Current = Cursors.WaitCursor;

			// Find out if there are any server datapaths to run.  If there are, determine whether we're
			// allowed to talk to the server and if so send the session to the server for forwarding.
			int iNumDataPaths = 0;
			bool bServerRunsDataPaths = false;
			bool bOKToContinue = true;

			FormManager manager = new FormManager(Globals.Logger);

			ArrayList datapathResults = null;

			DataPath failedDatapath = null;

			DataExchangeClient client = new DataExchangeClient();

			// One entry per datapath name, and the first datapath with a given name wins. It maps
			// result IDs back to datapaths for logging; unknown IDs map to null.
			Dictionary<string, DataPath> DataPaths = new Dictionary<string, DataPath>();

			foreach (DataPath datapath in _ClientForm.LoadedForm.Form.DataPaths)
			{
				// We want a single list of datapaths, regardless of whether they are running on the client or server.
				//  So add it to the list if it's not already there.
				if (!DataPaths.ContainsKey(datapath.Name))
				{
					DataPaths[datapath.Name] = datapath;
				}

				if (datapath.Scope == DataPathScope.Server)
				{
					// Datapath was already run on the server; i.e. well there's nothing to do.
					if (datapath.Complete)
					{
						continue;
					}
					bServerRunsDataPaths = true;
					// With server use turned off, any earlier result for this datapath is replaced
					// by a failure result. bOKToContinue is cleared, so no client datapaths are
					// run and the session is not sent.
					if (!Globals.SuperPrefs.GetBool("Network_UseServer"))
					{
						// We cannot communicate with the server and thus cannot run the datapaths on the server.
						ExportResult foundResult = null;
						foreach (ExportResult result in _ClientForm.LoadedForm.Form.Validator.ExportResults)
						{
							if (result.DataPathName == datapath.Name)
							{
								foundResult = result;
							}
						}
						
						if (foundResult != null)
						{
							_ClientForm.LoadedForm.Form.Validator.RemoveFromExportResults(foundResult.ID);
						}

						failedDatapath = datapath;

						ExportResult failedResult =  new ExportResult(
							datapath.Name, Messages.Get("Err_Finish_NoServer"), 
							Messages.Get("Err_Finish_NoServer"), false, 
							DateTime.Now, "");
						failedResult.ResultMessage = Messages.Get("Err_Finish_NoServer");
						failedResult.DataPathName = datapath.Name;
						_ClientForm.LoadedForm.Form.Validator.AddExportResult(failedResult);
						client.Add(Tuple.Create(failedResult, datapath));

						bOKToContinue = false;
						break;
					}
					break;
				}
				iNumDataPaths++;	// update progress bar
			}

			// Setup the duration of the progress bar.  Later on we will update the purpose,
			// based on whether we're communicating with the server.
			pbMain.Minimum = 0;
			// Value starts at 1, and each client datapath run adds one step. For example, 3
			// counted datapaths with a server step give Maximum 5.
			if(bServerRunsDataPaths)
			{
				pbMain.Maximum = iNumDataPaths + 2;
			}
			else
			{
				pbMain.Maximum = iNumDataPaths + 1;
			}
			pbMain.Value = 1;
			pbMain.Step = 1;

			// Run datapaths locally, on our client.
			if (bOKToContinue)
			{
				Globals.Logger.LogMessage("Finishing Session: " + Globals.SessionDir + _ClientForm.SessionRecord.FileName);
				TalroVel.MiForms.DataPaths.DataPathExportModule dpm = new DataPathExportModule();

				dpm.AfterDataPathRun += new DataPathExportModule.AfterDataPathRunEventHandler(DatapathModule_DataPathRun);
				dpm.BeforeDataPathRun += new DataPathExportModule.BeforeDataPathRunEventHandler(DatapathModule_BeforeDataPathRun);

				Globals.Logger.LogMessage("Attempting to run all client datapaths");
				datapathResults = dpm.ExportAllDataPaths(_ClientForm.LoadedForm, false, false, true, false);
				Globals.Logger.LogMessage("Done running all client datapaths");

				bool result = true; // Handle case where exception occurs

			    Globals.Logger.LogMessage("Attempting to signal AfterDatapathsRun");
			    try	
			    {
			        result = Globals.Component.SignalDataPathsRun(_ClientForm.LoadedForm);
			    }		
			    catch (Exception ex)
			    {
			        Globals.Logger.LogException(ex);
			        // The exception is logged and finishing continues, so the session is still saved,
			        // Success is set and the dialog is closed.
			    }		
			    Globals.Logger.LogMessage("Done signaling AfterDatapathsRun");

				// Get a new list of the datapath results; i.e. to include the datapaths run by AfterDataPathsRun in addition to 
				// the datapaths that were previously run.)
				datapathResults = _ClientForm.LoadedForm.Form.Validator.ExportResults;

				foreach (ExportResult exportResult in datapathResults)
				{
					// if the datapath failed...
					if (!exportResult.Success)
					{
						// If the datapath was run locally, notify the user and stop processing.
						bool serverFailure = false;
						foreach (TalroVel.MiForms.DataPath dataPath in _ClientForm.LoadedForm.Form.DataPaths)
						{
						    // Result IDs are matched to datapath names ordinally. Only failures of
						    // datapaths that are not server-scoped clear bOKToContinue; all
						    // results are still handed to client for logging.
						    if( 0 != String.Compare(exportResult.ID, dataPath.Name, StringComparison.Ordinal)) continue;

						    if (dataPath.Scope != TalroVel.MiForms.DataPathScope.Server) continue;
						    serverFailure = true;
						    break;
						}

						if (!serverFailure)
						{
							Globals.Logger.LogMessage("Finishing Session -- Datapath Failed: " + exportResult.DataPathName);
							Globals.Logger.LogMessage("Finishing Session -- Datapath Failure Message: " + exportResult.DescriptionShort);

							if (!string.IsNullOrEmpty(exportResult.Description))
							{
								Globals.Logger.LogMessage("  More Information: " + exportResult.Description);
							}
							if (!string.IsNullOrEmpty(exportResult.ResultMessage))
							{
								Globals.Logger.LogMessage("  Detailed Error: " + exportResult.ResultMessage);
							}
							bOKToContinue = false;
						}
					}
					else
					{
						Globals.Logger.LogMessage("Finishing Session -- Datapath Succeeded: " + exportResult.DataPathName); 
						// Set as soon as any datapath result succeeds, even if others failed.
						_ClientForm.SessionRecord.DatapathsRun = true;
					}

					// Add information for later logging
					DataPath dp = DataPaths.ContainsKey(exportResult.ID) ? DataPaths[exportResult.ID] : null;
					client.Add(Tuple.Create(exportResult, dp));
				}

				if (!result)
				{
					Globals.Logger.LogMessage("Finishing Session -- Custom Export Reported Failure");
					bOKToContinue = false;
				}
			}  // OK to continue

			// We're ready to log Datapath results as its OK to do network work at this point
			client.LogDataExchanges(TimeSpan.FromSeconds(15), _ClientForm.SessionRecord.SessionID);


			// Either we're communicating with the server or we not, in case we're not update the purpose of the progress bar.
			// For the later case it will just be communicating the rest of the datapaths where they are run on our client.
			bool useServerOutbox = false;
			SessionDatabase outbox = null;

			if (bOKToContinue && bServerRunsDataPaths)
			{
				lblMain.Text = Messages.Get("FinishSendToServer");
				lblMain.Update();

				// Special behavior for Mi-Forms Mobile
				// Rather than attempt to send the session file, put it into the outbox
				if (Globals.SuperPrefs.GetBool("Network_UseAgent"))
				{
					// put in outbox
					if (!Globals._OverrideDir)
					{
						// create outbox
						try
						{
							outbox = new SessionDatabase("Session", Globals.BaseDir + Globals.Username + "\\outbox.xml");
							outbox.GetLock();
							outbox.ReOpen();
						}
						catch (Exception ex)
						{
							#pragma warning disable 168
							// an error has occurred remove the outbox and create a new file
							// this probably means that it is corrupted
							System.IO.File.Delete(Globals.BaseDir + Globals.Username + "\\outbox.xml");
							outbox = new SessionDatabase("Session", Globals.BaseDir + Globals.Username + "\\outbox.xml");

							string badSessions = string.Empty;
							string txt = string.Empty;
							string fileName = Globals.BaseDir + "targetfile.mfs";

							TalroVel.MiForms.Storage.Encryption encObj = null;
							encObj = new TalroVel.MiForms.Storage.Encryption(Globals.Logger, Globals.Username);

							foreach (string file in System.IO.Directory.GetFiles(Globals.SessionDir))
							{
								if (file.EndsWith(".mfse"))
								{
									// no encrypted session files should exist in the session dir but we have found some now

									// need to decrypt first
									txt = encObj.ReadStringFromFile(file);

									System.IO.TextWriter tw = System.IO.File.CreateText(fileName);
									tw.WriteLine(txt);
									tw.Close();

									// load the session from the appropriate file
									bool found = false;
									SessionData sessionData = null;
									for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
									{
										SessionRecord rec = (SessionRecord)Globals.SessionDatabase.GetRecord(i);

										// load the file from the file
										LoadedForm lf = Globals.Component.LoadFormFromFile(fileName, true);

										// get the session data
										sessionData = (SessionData)lf.Form.SessionData[lf.Form.SessionData.Count - 1];

										if (rec.SessionID == sessionData.SessionID)
										{
											found = true;
											break;
										}
									}

									if (!found)
									{
										// append the bad sessions file to the list
										badSessions += "Form ID: " + sessionData.ParentForm.FormID + " - Session ID: " + sessionData.SessionID + "\n";
									}

									System.IO.File.Delete(fileName);
								}
							}

							if (!string.IsNullOrEmpty(badSessions))
							{
								System.Windows.Forms.MessageBox.Show(
									string.Format(Messages.Get("Agent_Outbox_Repair_Finish"), "\n", badSessions),
									"Mi-Forms", System.Windows.Forms.MessageBoxButtons.OK,
									System.Windows.Forms.MessageBoxIcon.Exclamation);
							}
							#pragma warning restore 168
						}
					}
					else
					{
						outbox = new SessionDatabase("Session", Globals.BaseDir + "\\outbox.xml");
						outbox.GetLock();
						outbox.ReOpen();
					}
					// The record is stamped before it is added, so the outbox entry carries the
					// time it was queued.
					_ClientForm.SessionRecord.OutboxInitialDate = DateTime.Now;

					outbox.AddRecord(_ClientForm.SessionRecord);

					useServerOutbox = true;
				}
				else // Normal behavior for other versions - disconnected use of Mi-Forms
				{
					string strXML = "";

					// The last SessionData entry is the current session. TransmitTime is set
					// before the XML is built so the upload carries it.
					SessionData session = (SessionData)_ClientForm.LoadedForm.Form.SessionData[_ClientForm.LoadedForm.Form.SessionData.Count - 1];
					session.TransmitTime = DateTime.Now;
	
					_ClientForm.LoadedForm.Form.BuildXMLString(ref strXML, false, true);

				    ServerResponse response = null;

				    // The upload runs on a Task, and Wait blocks this UI thread until it finishes;
				    // response is assigned inside the delegate.
				    var act = new Action<object>(delegate(object obj)
				    {
				        response = NetworkUtil.NetworkRequest(NetworkUtil.Method.UploadSession, this, Messages.Get("TransmitSession_Failure"), false, false, strXML);
				    });

                    System.Threading.Tasks.Task uploadTask = new System.Threading.Tasks.Task(act, "alpha");
                    uploadTask.Start();
                    uploadTask.Wait();

				    if (!response.Success)
				    {
				        NetworkUtil.ShowNetworkErrorMessage(this, Messages.Get("TransmitSession_Failure"), false,
				            response);
				    }

					// do an extra step here if the operation is successful to also confirm the session upload
					if (response.Success)
					{
						// The confirm request sends back the StringData returned by the upload.
						// Only when both requests succeed are server datapaths marked Complete, so
						// a later finish of this form skips them at the Complete check above.
						response = NetworkUtil.NetworkRequest(NetworkUtil.Method.ConfirmUploadedSession, this,
							Messages.Get("TransmitSession_Failure"), true, false, response.StringData);

						if (response.Success)
						{
							// Mark datapaths as completed
							if (response.Success)
							{
								foreach (DataPath dataPath in _ClientForm.LoadedForm.Form.DataPaths)
								{
									if (dataPath.Scope == DataPathScope.Server)
									{
										dataPath.Complete = true;
									}
								}
							}
						}
					}

					if (!response.Success)
					{
						bOKToContinue = false;
					}
				}				
			}

			// One way or another, the above processing has finished.  Save the session locally in the sentsession database.
			if (!Globals._OverrideDir)
			{
				manager.SaveSession(Globals.SessionDatabase, ref _ClientForm.SessionRecord, _ClientForm.LoadedForm, Globals.Username, Globals.SessionDir, Globals.SessionThumbnailDir, Globals.AllowEncryption);
			}
			else
			{
				manager.SaveSession(Globals.SessionDatabase, ref _ClientForm.SessionRecord, _ClientForm.LoadedForm, "Mi-Forms User", Globals.SessionDir, Globals.SessionThumbnailDir, Globals.AllowEncryption);
			}

			if (outbox != null)
			{
				outbox.Close();
				// The outbox lock is held from opening until after the session has been saved.
				outbox.ReleaseLock();
                #pragma warning disable 219
				outbox = null;
                #pragma warning restore 219
			}

			// time to manage all files
			if (bOKToContinue)
			{
				if (!useServerOutbox)
				{
					// we want to delete the file content
					// delete the session file
					try
					{
						// Handle preserving session files configuration option.
						Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + Branding.Get("Registry_Key") + "\\Client");
						string preserveSessionFiles = "";
						if(regkey != null)
						{
							preserveSessionFiles = (string)regkey.GetValue("PreserveSessionFiles");
							regkey.Close();
						}
						
						if(preserveSessionFiles == "1")
						{
							Globals.Logger.LogMessage("Finishing Session -- Moving Session File");
							// Just rename the the session file.
							System.IO.File.Move(System.IO.Path.Combine(Globals.SessionDir, this._ClientForm.SessionRecord.FileName), 
													System.IO.Path.Combine(Globals.SessionDir, this._ClientForm.SessionRecord.FileName) + ".finished");
						}
						else
						{
							Globals.Logger.LogMessage("Finishing Session -- Deleting Session File");
							System.IO.File.Delete(System.IO.Path.Combine(Globals.SessionDir, this._ClientForm.SessionRecord.FileName));
						}
					}
					catch (Exception ex)
					{
						Globals.Logger.LogException(ex);
					}
				}

				// add a record to the sentsession database
				Globals.Logger.LogMessage("Session Sent, now saving appropriate information to SentSessionDB");

				SentSessionRecord dbRecord = new SentSessionRecord();
				dbRecord.FormName = _ClientForm.SessionRecord.FormName + " (Rev #" + _ClientForm.SessionRecord.FormRevision + ")";
				dbRecord.Descriptor = _ClientForm.SessionRecord.Descriptor;
				dbRecord.TimeFinish = DateTime.Now;

				// Save this session to the sent session database.
				Globals.SentSessionDatabase.AddRecord(dbRecord);
				Globals.Logger.LogMessage("SentSessionDB updated with finished session");

				// Sent session db pruning
				Globals.Logger.LogMessage("Pruning sent session database");
				// Records are removed from index 0 until at most 100 remain.
				while (Globals.SentSessionDatabase.NumRecords > 100)
				{
					Globals.SentSessionDatabase.RemoveRecords(0, 1);
				}

				//now remove session from the session database since it has been sent
				Globals.SessionDatabase.RemoveRecord(_ClientForm.SessionRecord);
				Globals.Logger.LogMessage("Finishing Session Succeeded");
			}
			else
			{
				// Results are re-read here because the no-server failure or local failures may
				// have replaced them. SupressDialogs only hides the alerts, not the failure
				// outcome.
				datapathResults = _ClientForm.LoadedForm.Form.Validator.ExportResults;
				foreach (ExportResult result in datapathResults)
				{
					// if the datapath failed...
					if (!result.Success)
					{
						// If the datapath was run locally, notify the user and stop processing.
						bool serverFailure = false;
						foreach (TalroVel.MiForms.DataPath dataPath in _ClientForm.LoadedForm.Form.DataPaths)
						{
						    // The no-server failure datapath is skipped here, so its result still
						    // produces an alert even though that datapath has server scope.
						    if( failedDatapath == dataPath ||
						        0 != String.Compare(result.ID, dataPath.Name, StringComparison.Ordinal)) continue;

						    if (dataPath.Scope != TalroVel.MiForms.DataPathScope.Server) continue;
						    serverFailure = true;
						    break;
						}

						if (!serverFailure)
						{
							// handle scripting export exception
							System.Text.StringBuilder sb = new System.Text.StringBuilder();
							sb.AppendLine(Messages.Get("Err_ExportingDatapaths"));
							sb.AppendLine();
							sb.AppendLine(Messages.Get("Err_DatapathFailed"));
							sb.AppendLine(result.DataPathName);
							sb.AppendLine();
							sb.AppendLine(Messages.Get("Error message:"));
							sb.Append(result.ResultMessage);
							
							if (!_bSupressDialogs)
							{
								MsgBox.ShowAlert(this, sb.ToString());
							}
						}
					}
				}
				// Adding this in failure case since ClientForm (MiFormsComponent.FormViewer) will not close
				Globals.Logger.LogMessage("Failed to transmit session data to server so will not close form.");
			}

			// The caller reads Success and ServerUsed after the dialog closes.
			_bSuccess = bOKToContinue;
			_bServerUsed = bServerRunsDataPaths;

			Cursor.Current = Cursors.Default;
			Close();
		}

		private void DatapathModule_DataPathRun(object sender, DataPathExportModule.AfterDataPathRunEventArgs e)
		{
			Globals.Logger.LogMessage("Client datapath: " + e.DataPath.Name + " has run");

			// Steps are taken only after a client datapath has run, which keeps the bar in line
			// with the Maximum set in FinishSession.
			this.pbMain.PerformStep();

			Globals.Component.SignalAfterDataPathRun(_ClientForm.LoadedForm, e.DataPath, e.Result);
		}

		private void DatapathModule_BeforeDataPathRun(object sender, DataPathExportModule.BeforeDataPathRunEventArgs e)
		{
			Globals.Logger.LogMessage("About to run client datapath: " + e.DataPath.Name);

			lblMain.Text = Messages.Get("FinishExecutingDataPath") + " " + e.DataPath.Name;
			lblMain.Update();

			// A true return from the component cancels just this datapath.
			e.Cancel = Globals.Component.SignalBeforeDataPathRun(_ClientForm.LoadedForm, e.DataPath);
		}

		#endregion
	}
}
