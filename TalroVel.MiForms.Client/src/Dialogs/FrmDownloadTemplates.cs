/*
 * Shows a progress dialog that syncs the local template store with the server's list of form
 * templates for the user. On load, a one-shot thread-pool timer marshals onto the UI thread and
 * runs UpdateAllTemplates, which fetches the server list and deletes local templates whose FormID
 * is absent from it. For each server template, a local record with the same FormID and revision
 * only has its related files reconciled by ResolveRelatedFiles. Otherwise DownloadTemplate fetches
 * the template text and page images, rebuilds the XML, imports it and then resolves related files.
 * Failures and user cancellation are recorded in _Cancelled and _CancelledMessage.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using TalroVel.MiForms.Server;
using TalroVel.CalreTo.Server.ServerInterface;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace TalroVel.MiForms.Client.Dialogs
{
	internal class FrmDownloadTemplates : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblSub;
		private System.Windows.Forms.ProgressBar pbSub;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblMain;
		private System.Windows.Forms.ProgressBar pbMain;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Set on every failure path and by the Cancel button; exposed through Cancelled and
		/// CancelMessage.
		/// </summary>
		private bool _Cancelled = false;
		private string _CancelledMessage = "";
		internal bool Cancelled { get { return _Cancelled; } set { _Cancelled = value; } }
		internal string CancelMessage { get { return _CancelledMessage; } set { _CancelledMessage = value; } }

		internal static bool DoNotAskNetworkQuestion = false;

		/// <summary>
		/// Kept in a field so the one-shot timer stays referenced, and is not garbage-collected,
		/// until its callback has fired.
		/// </summary>
		System.Threading.Timer _DownloadTimer;

		//Delegate to call UpdateAllTemplates
		delegate bool UpdateAllTemplatesDelegate(bool bProgress);
		UpdateAllTemplatesDelegate updateAllTemplates;

		/// <summary>
		/// Set only by the Cancel button and checked once per template in UpdateAllTemplates, so a
		/// template already downloading runs to completion first.
		/// </summary>
		private bool _bCancel = false;

		internal FrmDownloadTemplates()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblSub = new System.Windows.Forms.Label();
			this.pbSub = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblMain = new System.Windows.Forms.Label();
			this.pbMain = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// lblSub
			// 
			this.lblSub.Location = new System.Drawing.Point(16, 120);
			this.lblSub.Name = "lblSub";
			this.lblSub.Size = new System.Drawing.Size(320, 56);
			this.lblSub.TabIndex = 9;
			// 
			// pbSub
			// 
			this.pbSub.Location = new System.Drawing.Point(8, 184);
			this.pbSub.Name = "pbSub";
			this.pbSub.Size = new System.Drawing.Size(328, 32);
			this.pbSub.TabIndex = 8;
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(104, 240);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(128, 40);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblMain
			// 
			this.lblMain.Location = new System.Drawing.Point(8, 16);
			this.lblMain.Name = "lblMain";
			this.lblMain.Size = new System.Drawing.Size(328, 56);
			this.lblMain.TabIndex = 6;
			// 
			// pbMain
			// 
			this.pbMain.Location = new System.Drawing.Point(8, 80);
			this.pbMain.Name = "pbMain";
			this.pbMain.Size = new System.Drawing.Size(328, 32);
			this.pbMain.TabIndex = 5;
			// 
			// FrmDownloadTemplates
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(346, 285);
			this.ControlBox = false;
			this.Controls.Add(this.lblSub);
			this.Controls.Add(this.pbSub);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblMain);
			this.Controls.Add(this.pbMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.Name = "FrmDownloadTemplates";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Downloading Form Templates";
			this.Load += new System.EventHandler(this.FrmDownloadTemplates_Load);
			this.ResumeLayout(false);

        }
		#endregion

		#region Downloads

		private void FrmDownloadTemplates_Load(object sender, System.EventArgs e)
		{
			// Due in 1000 ms with an infinite period, so the callback fires exactly once, after
			// the form has loaded and been shown.
			_DownloadTimer = new System.Threading.Timer(new System.Threading.TimerCallback(HandleDownloadTimer), null, 1000, System.Threading.Timeout.Infinite);
		}

		/// <summary>
		/// Returns true only if the template was imported (and, when bProgress is set, its related
		/// files resolved); every failure sets the cancel fields and returns false rather than
		/// throwing.
		/// </summary>
		private bool DownloadTemplate(TalroVel.MiForms.Server.FormTemplateDescription form, bool bProgress)
		{
			try
			{
				//Download the template
				if (bProgress)
				{
					lblMain.Text = TalroVel.MiForms.Client.Resources.Messages.Get("SyncTemplates_DownloadingTemplate") + " " + form.Name;
					lblMain.Update();
					lblSub.Text = TalroVel.MiForms.Client.Resources.Messages.Get("SyncTemplates_DownloadingTemplateBody");
					lblSub.Update();
					pbSub.Value = 0;
					pbSub.Minimum = 0;
					// The sub bar spans 1600 in steps of 100: download, parse, image header, 1000
					// shared by the pages, import, related files and finish, i.e.
					// 100+100+100+1000+100+100+100.
					pbSub.Maximum = 16 * 100;
					pbSub.Step = 100;
					pbSub.PerformStep();
				}
				//DownloadTemplate
				Globals.Logger.LogMessage("Downloading template: " + form.FormID + " -- Rev. " + form.Revision);
                ServerResponse serverResponse = null;
                // The lambda assigns the captured serverResponse on a pool thread; t.Wait() blocks
                // the UI thread until it finishes, so the variable is set before it is read below.
                Action LambdaGetFormTemplateRevision = () => serverResponse = NetworkUtil.NetworkRequest(NetworkUtil.Method.GetFormTemplateRevision,
                                                                                                        this,
                                                                                                        TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_ServerError"),
                                                                                                        false, false, form.FormID, form.Revision);
                System.Threading.Tasks.Task t = new System.Threading.Tasks.Task(LambdaGetFormTemplateRevision);
                t.Start();
                t.Wait();

				if (!serverResponse.Success)
				{
					if (bProgress) NetworkUtil.ShowNetworkErrorMessage(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_ServerError"), false, serverResponse);
					Globals.Logger.LogMessage("Downloading template failed: " + serverResponse.Error.Exception);
					_Cancelled = true;
					_CancelledMessage = "Downloading template failed: " + serverResponse.Error.Exception;
					return false;
				}


				//Parse the template into a LoadedForm
				string sMiFormTemplate = serverResponse.StringData;
				if (bProgress)
				{
					lblSub.Text = TalroVel.MiForms.Client.Resources.Messages.Get("SyncTemplates_ParsingForm");
					lblSub.Update();
					pbSub.PerformStep();
				}
				// A tick-stamped temporary .mft under BaseDir holds the downloaded text so
				// LoadFormFromFile can parse it; the same path is reused later for the rebuilt XML
				// passed to ImportTemplate.
				string fname = Path.Combine(Globals.BaseDir, "dl-" + DateTime.Now.Ticks.ToString() + ".mft");
				TextWriter tw = File.CreateText(fname);
				tw.WriteLine(sMiFormTemplate);
				tw.Close();
				LoadedForm lotempform = Globals.Component.LoadFormFromFile(fname, true);
				try
				{
					// Deleted straight after loading; a delete failure is only logged and the
					// download continues.
					File.Delete(fname);
				}
				catch (Exception ex)
				{
					Globals.Logger.LogMessage("Could not delete temporary file.");
					Globals.Logger.LogException(ex);
				}
				if (lotempform == null)
				{
					Globals.Logger.LogMessage("Could not parse template.");
					if (bProgress)
					{
						MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_ParseError"));
					}
					_Cancelled = true;
					_CancelledMessage = "Could not parse template.";
					return false;
				}

				//Get all the images for the template
				if (bProgress)
				{
					lblSub.Text = TalroVel.MiForms.Client.Resources.Messages.Get("SyncTemplates_DownloadingImages");
					lblSub.Update();
					pbSub.PerformStep();
					// The 1000 reserved for images is split by integer division across pages, e.g.
					// 3 pages step 333 each and fill 999.
					pbSub.Step = 1000 / lotempform.Form.Pages.Count;
				}
				ArrayList arrBackgroundImages = new ArrayList();
                for (int nPageNum = 1; nPageNum <= lotempform.Form.Pages.Count; nPageNum++)
                {
                    //Get the highest res for the background image
                    double highestRes = 0.0;
                    // The largest resolution in form.ImageResolutions is requested for each page;
                    // an empty list leaves 0.0.
                    foreach (double res in form.ImageResolutions)
                    {
                        if (res > highestRes)
                        {
                            highestRes = res;
                        }
                    }

                    Globals.Logger.LogMessage("Retrieving image for page: " + nPageNum);

                    // Pages are 1-based, and the Wait below completes before nPageNum changes, so
                    // the captured page number and resolution are the ones for this iteration.
                    Action LambdaGetBackgroundImageTemplatePageBit = () => serverResponse = NetworkUtil.NetworkRequest(NetworkUtil.Method.GetFormTemplatePageBackgroundImage,
                                                                                                                       this,
                                                                                                                       TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_ServerError"),
                                                                                                                       false, false, form.FormID, form.Revision, nPageNum, highestRes);
                    System.Threading.Tasks.Task pageImageTask = new System.Threading.Tasks.Task(LambdaGetBackgroundImageTemplatePageBit);
                    pageImageTask.Start();
                    pageImageTask.Wait();

                    if (!serverResponse.Success)
					{
						if (bProgress) NetworkUtil.ShowNetworkErrorMessage(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_ServerError"), false, serverResponse);
						Globals.Logger.LogMessage("Downloading template failed: " + serverResponse.Error.Exception);
						_Cancelled = true;
						_CancelledMessage = "Downloading template failed: " + serverResponse.Error.Exception;
						return false;
					}
					byte[] bBackgroundImage = serverResponse.BinaryData;
					// Each page image is written as a file and attached to the loaded form; the
					// files are removed only after BuildXMLString, on both its success and failure
					// paths.
					string fileName = Globals.BaseDir + "dl" + nPageNum + ".png";
					FileStream stream = File.Create(fileName);
					stream.Write(bBackgroundImage, 0, bBackgroundImage.Length);
					stream.Close();
					arrBackgroundImages.Add(fileName);
					lotempform.Form.SetPageBackgroundImage(nPageNum, fileName, true, true);
					Globals.Logger.LogMessage("Image retrieved successfully.");
					if (bProgress)
					{
						pbSub.PerformStep();
					}
				}


				//Build a file that we can import
				if (bProgress)
				{
					lblSub.Text = TalroVel.MiForms.Client.Resources.Messages.Get("SyncTemplates_ImportingTemplate");
					lblSub.Update();
					pbSub.Step = 100;
					pbSub.PerformStep();
				}
				string xmlTemplate = "";
				lotempform.Form.ClearAuditHistory();
				// BuildXMLString fills xmlTemplate by reference and reports success through its
				// return value.
				if (!lotempform.Form.BuildXMLString(ref xmlTemplate))
				{
					Globals.Logger.LogMessage("Could not build XML template.");
					// On failure the page image files are removed and the loaded form closed
					// before returning false.
					foreach(string filepath in arrBackgroundImages)
					{
						try
						{
							File.Delete(filepath);
						}
						catch(Exception ex)
						{
							_Cancelled = true;
							_CancelledMessage = ex.Message;
							Globals.Logger.LogException(ex);
						}
					}
					Globals.Component.CloseForm(lotempform);
					if (bProgress)
					{
						MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_CreateXML"));
					}
					_Cancelled = true;
					_CancelledMessage = "Could not build XML template.";
					return false;
				}
				// Overwrites the temporary file that held the downloaded text with the rebuilt
				// XML, which is what gets imported.
				tw = File.CreateText(fname);
				tw.WriteLine(xmlTemplate);
				tw.Close();

				//Clean up temp files
				foreach(string filepath in arrBackgroundImages)
				{
					try
					{
						File.Delete(filepath);
					}
					catch (Exception ex)
					{
						_Cancelled = true;
						_CancelledMessage = ex.Message;
						Globals.Logger.LogException(ex);
					}
				}
				Globals.Component.CloseForm(lotempform);

				//Import the template
				TalroVel.MiForms.Storage.FormManager formManager = new TalroVel.MiForms.Storage.FormManager(Globals.Logger);
				TalroVel.MiForms.Storage.Database.TemplateRecord xRec = null;
				// ImportTemplate returns the new database record through xRec, which
				// ResolveRelatedFiles needs for FormID, revision and the related-file list.
				bool bResult = formManager.ImportTemplate(Globals.Component,
					Globals.AnotoProcessor,
                    Globals.TemplateDatabase,
					Globals.TemplateDir,
					Globals.BackgroundImagesDir,
					Globals.TemplateThumbnailDir,
					fname,
					out xRec,
					Globals.AllowEncryption);
				// Not wrapped in a try, so a failed delete here goes to the outer catch and fails
				// the whole download.
				File.Delete(fname);

				if (bResult)
				{
					if (bProgress)
					{
						lblSub.Text = TalroVel.MiForms.Client.Resources.Messages.Get("SyncTemplates_DownloadingTemplateFiles");
						lblSub.Update();
						pbSub.PerformStep();
					//	Here we will download our file
						ServerResponse relatedResponse = ResolveRelatedFiles(xRec, form, false);
						if (!relatedResponse.Success)
						{
							bResult = false;
						}
					}
				}

				if (bProgress)
				{
                    if (!bResult)
                    {
                        _Cancelled = true;
                        _CancelledMessage = "Error importing template";
                        MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_Import"));
                    }
					// The final step brings the sub bar to its 1600 maximum on success.
					lblSub.Text = "";
					lblSub.Update();
					pbSub.PerformStep();
				}
                return bResult;
			}
			catch (Exception e)
			{
				// Any exception in the download, parse, file or import steps ends up here and is
				// reported as a failed download.
				Globals.Logger.LogMessage("Downloading template failed: " + e.Message);
				if (bProgress)
				{
					string strMessage = TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_ServerError");
                    strMessage += "\n\n";

					strMessage += e.Message;
                    MsgBox.ShowAlert(this, strMessage);
				}
				_Cancelled = true;
				_CancelledMessage = "Downloading template failed: " + e.Message;
				return false;
			}
		}

		/// <summary>
		/// Makes the files under TemplateDir\FormID\Revision match form.RelatedFiles, downloading
		/// missing or newer ones and deleting local ones the server no longer lists, then replaces
		/// the record's related-file list. A failed download returns that server response at once.
		/// </summary>
		private TalroVel.MiForms.Server.ServerResponse ResolveRelatedFiles(
													TalroVel.MiForms.Storage.Database.TemplateRecord xRec, 
													TalroVel.MiForms.Server.FormTemplateDescription form, 
													bool bProgress)
		{
			if (bProgress)
			{
				lblMain.Text = TalroVel.MiForms.Client.Resources.Messages.Get("SyncTemplates_DownloadingTemplate") + " " + form.Name;
				lblMain.Update();
				lblSub.Text = TalroVel.MiForms.Client.Resources.Messages.Get("SyncTemplates_DownloadingTemplateFiles");
				lblSub.Update();
				pbSub.Value = 0;
				pbSub.Minimum = 0;
				// Steps are one at the start, one per server file and two at the end, so 2 files
				// give a maximum of 500 and exactly five steps.
				pbSub.Maximum = (3 * 100) + (form.RelatedFiles.Count * 100);
				pbSub.Step = 100;
				pbSub.PerformStep();
			}
			ServerResponse response;

			List<TalroVel.MiForms.Storage.Database.RelatedFileEntry> newRelatedFiles = new List<TalroVel.MiForms.Storage.Database.RelatedFileEntry>();

			foreach(TalroVel.MiForms.Server.RelatedFileDescription theFile in form.RelatedFiles)
			{
				bool bUpToDate = false;
				TalroVel.MiForms.Storage.Database.RelatedFileEntry entry = null;

				string relPath = string.Empty;
				relPath = Path.Combine(Globals.TemplateDir, xRec.FormID);
				relPath = Path.Combine(relPath, xRec.FormRevision.ToString());
				// Creates the per-revision folder if it is not there yet, so the later File.Create
				// has a directory to write into.
				DirectoryInfo directory = Directory.CreateDirectory(relPath);
				relPath = GetRelatedFilePath(relPath, theFile.FileName);
				// A name that resolves outside the folder is skipped and left out of
				// newRelatedFiles, so it disappears from the record; the step still runs to keep
				// the bar total right.
				if (relPath == null)
				{
					Globals.Logger.LogMessage("Skipping related file outside the template folder: " + theFile.FileName);
					if (bProgress) pbSub.PerformStep();
					continue;
				}

				//populate it
				foreach(TalroVel.MiForms.Storage.Database.RelatedFileEntry localEntry in xRec.GetRelatedFileList())
				{
					// Matching is by ID; a matching entry object is kept and reused, and its
					// fields are overwritten after the loop.
					if (localEntry.ID == theFile.ID)
					{
						entry = localEntry;
						// The local copy is current unless the server's UploadDate is later. It is
						// downloaded again if the file is missing. A newer server date leaves
						// bUpToDate false, and the matched entry is updated and reused.
						if (theFile.UploadDate <= localEntry.UploadDate)
						{
							// Up to date, but the file itself must still be present
							bUpToDate = true;

							if (File.Exists(relPath))
							{
								break;
							}
							else
							{
								// Our file doesnt exists, download it
								bUpToDate = false;
								break;
							}
						}
						break;
					}
				}
				if (bUpToDate == false)
				{
					if (entry == null)
					{
						entry = new TalroVel.MiForms.Storage.Database.RelatedFileEntry();
					}
					Globals.Logger.LogMessage("Downloading related file: " + theFile.FileName);
					response = NetworkUtil.NetworkRequest(NetworkUtil.Method.GetRelatedFile, this,
													   TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_ServerError"),
													   bProgress, false, theFile.ID);

					// The response is written to the resolved path, replacing any existing file;
					// BinaryData is cleared afterwards, dropping the response's reference to the
					// buffer.
					if (response.Success)
					{
						FileStream FS;
						FS = File.Create(relPath);

						FS.Write(response.BinaryData, 0, response.BinaryData.Length);
						FS.Close();
						response.BinaryData = null;
					}
					else
					{
						// Returning here leaves the record's related-file list unchanged and skips
						// the stale-file cleanup below.
						return response;
					}
				}

				entry.FileName = theFile.FileName;
				entry.ID = theFile.ID;
				entry.UploadDate = theFile.UploadDate;
				newRelatedFiles.Add(entry);
				if (bProgress) pbSub.PerformStep();
			}

			// Any file in the template dir that no longer exists on the server should be killed
			foreach(TalroVel.MiForms.Storage.Database.RelatedFileEntry localrelated in xRec.GetRelatedFileList())
			{
				bool found = false;
				foreach(TalroVel.MiForms.Server.RelatedFileDescription theFile in form.RelatedFiles)
				{
					if (theFile.ID == localrelated.ID)
					{
						found = true;
						break;
					}
				}
				// A local entry whose FileName matches a server file also counts as found, so a
				// file saved under the same name with a new ID is not deleted right after being
				// downloaded.
				foreach(TalroVel.MiForms.Server.RelatedFileDescription theFile in form.RelatedFiles)
				{	
					if (theFile.FileName == localrelated.FileName)
					{
						found = true;
						break;
					}
				}
				// If found is our id not found in our list, we should kill it
				if (found == false)
				{
					// We can kill it
					string relPath = string.Empty;
					relPath = Path.Combine(Globals.TemplateDir, xRec.FormID);
					relPath = Path.Combine(relPath, xRec.FormRevision.ToString());
					DirectoryInfo directory = Directory.CreateDirectory(relPath);
					// The same containment check as above keeps a deletion from leaving the
					// folder; a null path is simply not deleted.
					relPath = GetRelatedFilePath(relPath, localrelated.FileName);
					try
					{
						if (relPath != null)
						{
							File.Delete(relPath);
						}
					}
					catch
					{
						// Well that failed, but we done what we could
					}
				}
			}

			if (bProgress) pbSub.PerformStep();
		
			// Runs after the cleanup loop because that loop reads the old list from
			// xRec.GetRelatedFileList().
			xRec.SetRelatedFileList(newRelatedFiles);

			if (bProgress) pbSub.PerformStep();

			response = new ServerResponse();
			response.Success = true;
			return response;
		}

		/// <summary>
		/// Returns the full path of fileName inside folder, or null if it resolves elsewhere. A
		/// trailing separator is added to the folder so that "T\F\1" does not prefix-match
		/// "T\F\10\a.pdf"; "..\2\a.pdf" in "T\F\1" gives "T\F\2\a.pdf", which fails the check and
		/// returns null.
		/// </summary>
		private static string GetRelatedFilePath(string folder, string fileName)
		{
			string baseFull = Path.GetFullPath(folder);
			if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				baseFull += Path.DirectorySeparatorChar;
			}
			string full = Path.GetFullPath(Path.Combine(folder, fileName));
			if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			return full;
		}

		/// <summary>
		/// Runs on the UI thread through Invoke; every return path closes the form. Failures in
		/// single template downloads only go into errorList, while a failed list request, a failed
		/// related-file resolution or an exception ends the whole sync.
		/// </summary>
		internal bool UpdateAllTemplates(bool bProgress)
		{
			ArrayList errorList;
			ArrayList successList;
			try
			{
				errorList = new ArrayList();
				successList = new ArrayList();

				//Setup
				if (bProgress)
				{
					pbMain.Minimum = 0;
					// The main bar has four steps: analysis, list download, template download and
					// completion.
					pbMain.Maximum = 4;
					pbMain.Step = 1;
					lblMain.Text = TalroVel.MiForms.Client.Resources.Messages.Get("SyncTemplates_AnalyzingLocalTemplates");
					lblMain.Update();
					pbMain.PerformStep();
				}

				Globals.Logger.LogMessage("Syncing Templates");

				//GetList of Templates
				if (bProgress)
				{
					lblMain.Text = TalroVel.MiForms.Client.Resources.Messages.Get("SyncTemplates_DownloadingTemplateList");
					lblMain.Update();
					pbMain.PerformStep();
				}
				ServerResponse serverResponse = NetworkUtil.NetworkRequest(NetworkUtil.Method.GetFormTemplatesForUser, this, 
														  TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_ServerErrorList"), 
														  true, true, null);

				if (!serverResponse.Success)
				{
					Globals.Logger.LogMessage("Sync Templates Failed: " + serverResponse.Error.Exception.Message);
					_Cancelled = true;
					_CancelledMessage = serverResponse.Error.Exception.Message;
					Close();
					return false;
				}

				TalroVel.MiForms.Server.FormTemplateDescription[] templateList = serverResponse.FormTemplates;

				if (bProgress)
				{
					lblMain.Text = TalroVel.MiForms.Client.Resources.Messages.Get("SyncTemplates_DownloadingTemplates");
					lblMain.Update();
					pbMain.PerformStep();
				}

				//Delete out of date forms
				TalroVel.MiForms.Storage.FormManager formManager = new TalroVel.MiForms.Storage.FormManager(Globals.Logger);
				// Removal is by FormID only, so a local record with another revision of a listed
				// form stays and is handled in the loop below.
				for(int i = 0; i < Globals.TemplateDatabase.NumRecords; i++)
				{
					TalroVel.MiForms.Storage.Database.TemplateRecord xRec = (TalroVel.MiForms.Storage.Database.TemplateRecord)Globals.TemplateDatabase.GetRecord(i);
					bool bFound = false;
					foreach(TalroVel.MiForms.Server.FormTemplateDescription form in templateList)
					{
						if (form.FormID == xRec.FormID)
						{
							bFound = true;
							break;
						}
					}
					//Remove from list if we didn't find it
					if (!bFound)
					{
						Globals.Logger.LogMessage("Invalidating form: " + xRec.FormID + " -- Rev. " + xRec.FormRevision);
						if (!formManager.DeleteTemplate(xRec.FormID, xRec.FormRevision,
							Globals.TemplateDatabase,
							Globals.TemplateDir,
							Globals.BackgroundImagesDir,
							Globals.TemplateThumbnailDir))
						{
							Globals.Logger.LogMessage("Invalidating form failed");
							if (bProgress)
							{
								MsgBox.ShowAlert(this, TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_InvalidateFailed"));
							}
							// A failed delete leaves the record in place and moves to the next
							// index without restarting, so the same record is not retried forever.
							continue;
						}
						//Start over since the underlying data changed
						i = -1;
					}
				}

				//Update all
				foreach(TalroVel.MiForms.Server.FormTemplateDescription form in templateList)
				{
					//Cancel
					Application.DoEvents();
					// DoEvents pumps pending messages so a Cancel click can run while this loop
					// holds the UI thread.
					if (_bCancel)
					{
						break;
					}

					bool bFoundLocal = false;
					for(int i = 0; i < Globals.TemplateDatabase.NumRecords; i++)
					{
						TalroVel.MiForms.Storage.Database.TemplateRecord xRec = (TalroVel.MiForms.Storage.Database.TemplateRecord)Globals.TemplateDatabase.GetRecord(i);
						// An exact FormID and revision match means the template is current, so
						// only its related files are reconciled, with progress forced on
						// regardless of bProgress.
						if (xRec.FormID == form.FormID && xRec.FormRevision == form.Revision)
						{
							bFoundLocal = true;
							serverResponse = ResolveRelatedFiles(xRec, form, true);

							if (serverResponse.Success == true)
							{
								break;
							}
							else
							{
								_Cancelled = true;
								_CancelledMessage = serverResponse.Error.Exception.Message;
								Close();

								return false;
							}
						}
					}
					if (!bFoundLocal)
					{
						//Download the template, if that failed then add to our error list
						if (!DownloadTemplate(form, bProgress))
						{
							errorList.Add(form.FormID + " -- Rev. " + form.Revision);
						}
						else
						{
							successList.Add(form.FormID + " -- Rev. " + form.Revision);
						}
					}

				}

				if (bProgress)
				{
					pbMain.PerformStep();
				}
				Close();
				return true;
			}
			catch (Exception e)
			{
				Globals.Logger.LogMessage("Sync Templates Failed: " + e.Message);
				if (bProgress)
				{
					string strMessage;
					strMessage = TalroVel.MiForms.Client.Resources.Messages.Get("Err_SyncTemplates_ServerErrorList");
                    strMessage += "\n\n";
					strMessage += e.Message;
					MsgBox.ShowAlert(this, strMessage);

				}
				_Cancelled = true;
				_CancelledMessage = e.Message;
				Close();
				return false;
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread; Invoke runs UpdateAllTemplates on the form's UI thread,
		/// which owns the controls, and blocks this thread until it returns.
		/// </summary>
		private void HandleDownloadTimer(object state)
		{
			updateAllTemplates = new UpdateAllTemplatesDelegate(UpdateAllTemplates);

            this.Invoke(updateAllTemplates, new object[] { true });
		}
		#endregion

		/// <summary>
		/// Only sets flags; the request in progress is not interrupted, and the update loop stops
		/// before the next template.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			_Cancelled = true;
			_CancelledMessage = "User cancelled during synchronization.";
			_bCancel = true;
		}

	}
}
