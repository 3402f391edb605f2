/*
 * Downloads a list of remote sessions from the server into the local session database, with one
 * progress bar for the sessions and one for the five stages within a session. Loading the form
 * starts a one-shot timer, and a second later the timer thread invokes DownloadSessions on the UI
 * thread, which handles each session in turn and then closes the form. For each session it may ask
 * about read-only use or replacing a local copy, locks the session on the server if it is
 * unlocked, downloads its MFS text, and finds or downloads the form's page background images. It
 * then hands both to FormManager.ImportSession through temporary files. Failures are logged and
 * that session is skipped, and a lock taken here is handed back if the MFS download or the
 * template description request fails.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;
using System.IO;
using System.Threading.Tasks;
using Resources = TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Client
{
    internal class FrmDownloadSessions : System.Windows.Forms.Form
    {
        #region private vars

        /// <summary>
        /// When true, an existing local copy is discarded without the replace prompt.
        /// </summary>
        private bool _DoNotWarn;
        /// <summary>
        /// Must be set before the form loads, since DownloadSessions reads Count and iterates this
        /// list directly.
        /// </summary>
        private List<RemoteSessionRecord> _Sessions;
        private System.Threading.Timer _DownloadTimer;
        /// <summary>
        /// Set only by the Cancel button and read at the top of each loop pass, so a session
        /// already under way runs to its end.
        /// </summary>
        private bool _bCancel;
        /// <summary>
        /// Set when the user answers No to either the read-only prompt or the replace prompt, so
        /// that session was skipped.
        /// </summary>
        internal bool _ReadOnlyCanceled;

        #endregion

        /// <summary>
        /// Matches DownloadSessions so Control.Invoke can call it with its single bool packed in an
        /// object array.
        /// </summary>
        private delegate bool DownloadSessionsDelegate(bool bProgress);

        internal FrmDownloadSessions()
        {
            InitializeComponent();
        }

        #region Data Property

        internal bool DoNotWarn
        {
            get { return _DoNotWarn; }
            set { _DoNotWarn = value; }
        }

        internal List<RemoteSessionRecord> Sessions
        {
            get { return _Sessions; }
            set { _Sessions = value; }
        }

        #endregion

        #region Event Handlers

        private void FrmDownloadSessions_Load(object sender, EventArgs e)
        {
            // Due time 1000 ms with period Timeout.Infinite makes the timer fire once, on a
            // thread-pool thread rather than the UI thread.
            _DownloadTimer = new System.Threading.Timer(HandleDownloadTimer, null, 1000, Timeout.Infinite);
        }

        #endregion

        internal bool DownloadSessions(bool bProgress)
        {
            pbMain.Minimum = 0;
            pbMain.Maximum = _Sessions.Count + 1;
            pbMain.Step = 1;
            pbSub.Minimum = 0;
            // Five stages per session, each marked by one PerformStep: start, after locking, after
            // the MFS download, after resolving images, and after importing.
            pbSub.Maximum = 5;
            pbSub.Step = 1;

            foreach (var session in _Sessions)
            {
                // A session locked by someone else (case-insensitive name match) can only be taken
                // read-only. Answering Yes falls through, the lock step below is skipped because
                // Locked is true, and the import later gets the read-only flag.
                if (session.Locked && string.Compare(session.LockUser, Globals.Username,StringComparison.OrdinalIgnoreCase) != 0)
                {
                    if (MsgBox.ShowYesNoQuestion(Resources.Messages.Get("DownloadSessions_AnotherUser"),
                       string.Format(Resources.Messages.Get("DownloadSessions_GetReadonly"), session.Descriptor)) == DialogResult.No)
                    {
                        _ReadOnlyCanceled = true;
                        continue;
                    }
                }

                if (_bCancel)
                    break;

                pbMain.PerformStep();

                lblMain.Text = string.Format(Resources.Messages.Get("DownloadSessions_DownloadingSession"), session.Descriptor);
                lblMain.Update();
                pbSub.Value = 0;
                pbSub.PerformStep();

                // First check if there is already a local copy of the session
                bool bAlreadyExists = false;
                SessionRecord oldSession = null;
                // The scan has no break, so if several records share the SessionID, the last one
                // becomes oldSession.
                for (int i = 0; i < Globals.SessionDatabase.NumRecords; ++i)
                {
                    var sessionRecord = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
                    if (sessionRecord.SessionID == session.SessionID)
                    {
                        bAlreadyExists = true;
                        oldSession = sessionRecord;
                    }
                }
                if (bAlreadyExists)
                {
                    if (!_DoNotWarn && MsgBox.ShowYesNoQuestion(Resources.Messages.Get("DownloadSessions_ReplaceSession"),
                        string.Format(Resources.Messages.Get("DownloadSessions_AlreadyExists"), session.Descriptor)) == DialogResult.No)
                    {
                        _ReadOnlyCanceled = true;
                        continue;
                    }

                    // The old local copy is discarded before the new one is locked and downloaded.
                    var manager = new FormManager(Globals.Logger);
                    manager.DiscardSession(Globals.SessionDatabase, oldSession, Globals.SessionDir);
                }


                ServerResponse response = null;
                bool bLockedHere = false;

                lblSub.Text = Resources.Messages.Get("DownloadSessions_LockingSession");
                lblSub.Update();

                // Only an unlocked session is locked here. On success the in-memory record is
                // updated to show this user as holder, and bLockedHere lets later failures return
                // the lock.
                if (!session.Locked)
                {
                    response = NetworkUtil.NetworkRequest(NetworkUtil.Method.LockSession, this,
                        Resources.Messages.Get("Err_DownloadSessions_LockSession"), bProgress, false, session.SessionID);

                    if (response.Success)
                    {
                        session.Locked = true;
                        session.LockUser = Globals.Username;
                        session.LockDate = DateTime.Now;
                        bLockedHere = true;
                    }
                    else
                    {
                        Globals.Logger.LogMessage("ERROR: Locking a session failed. Session ID: " + session.SessionID);
                        if (response.Error.Exception != null)
                            Globals.Logger.LogMessage(response.Error.Exception.Message);
                        continue;
                    }
                }

                pbSub.PerformStep();

                // First download the MFS from the server.
                var tempMFS = "";
                lblSub.Text = Resources.Messages.Get("DownloadSessions_DownloadingXML");
                lblSub.Update();

                // The GetSession request runs on a pool thread while the UI thread blocks in Wait.
                // Its progress flag is always false, whatever bProgress is. The result reaches
                // response through the closure.
                Action getSessionAction = delegate
                {
                    response = NetworkUtil.NetworkRequest(NetworkUtil.Method.GetSession, this,
                        Resources.Messages.Get("Err_DownloadSessions_Download"), false, false, session.SessionID);
                };
                var getSessionTask = new Task(getSessionAction);
                getSessionTask.Start();
                getSessionTask.Wait();

                if (response.Success)
                    tempMFS = response.StringData;
                else
                {
                    // The error dialog appears only in progress mode, but the failure is always
                    // logged.
                    if (bProgress)
                        NetworkUtil.ShowNetworkErrorMessage(this, Resources.Messages.Get("Err_DownloadSessions_Download"), false, response);
                    Globals.Logger.LogMessage("ERROR: Downloading a session failed. Session ID: " + session.SessionID);
                    if (response.Error.Exception != null)
                        Globals.Logger.LogMessage(response.Error.Exception.Message);
                    if (bLockedHere)
                        GiveBackLock(session);
                    continue;
                }

                pbSub.PerformStep();

                // Second, get the electronic background images
                List<string> electronicBackgroundImages = null;
                lblSub.Text = Resources.Messages.Get("DownloadSessions_ResolvingImages");
                lblSub.Update();
                // The stored template whose FormID and FormRevision both match is used. If one is
                // found, electronicBackgroundImages stays null and no images are downloaded.
                TemplateRecord template = null;

                // First try to find a local copy of the image
                for (int i = 0; i < Globals.TemplateDatabase.NumRecords; ++i)
                {
                    var templateRecord = (TemplateRecord)Globals.TemplateDatabase.GetRecord(i);

                    if (templateRecord.FormID == session.FormID &&
                        templateRecord.FormRevision == session.FormRevision)
                    {
                        template = templateRecord;
                        break;
                    }
                }

                if (template == null)
                {
                    // If we couldn't find the background image locally, download it
                    response = NetworkUtil.NetworkRequest(NetworkUtil.Method.GetFormTemplateRevisionDescription,
                        this, Resources.Messages.Get("Err_DownloadSessions_Download"), bProgress, false, session.FormID,
                        session.FormRevision);

                    // FormTemplates[0] is taken as the description of the requested revision.
                    if (response.Success)
                    {
                        var formDescription = response.FormTemplates[0];

                        electronicBackgroundImages = new List<string>();
                        // Fetch each background image from the server
                        for (var page = 1; page <= formDescription.Pages; page++)
                        {
                            response = NetworkUtil.NetworkRequest(NetworkUtil.Method.GetFormTemplatePageBackgroundImage,
                                this, Resources.Messages.Get("Err_DownloadSessions_Download"), bProgress, false, formDescription.FormID,
                                formDescription.Revision, page, formDescription.ImageResolutions[formDescription.ImageResolutions.Count - 1]);

                            if (response.Success)
                            {
                                var data = response.BinaryData;

                                // BaseDir is joined by plain concatenation, so it must already end
                                // with a separator. The page number follows the GUID directly;
                                // page 2 gives "dls-" + GUID + "2.png".
                                var filename = Globals.BaseDir + "dls-" + Guid.NewGuid() + page + ".png";
                                var fs = File.Create(filename);
                                fs.Write(data, 0, data.Length);
                                fs.Close();

                                electronicBackgroundImages.Add(filename);
                            }
                            else
                            {
                                // A failed page is logged and the loop carries on, so the list
                                // then holds fewer files than Pages and the lock is kept.
                                Globals.Logger.LogMessage("ERROR: Downloading a session failed. Session ID: " + session.SessionID);
                                if (response.Error.Exception != null)
                                    Globals.Logger.LogMessage(response.Error.Exception.Message);
                            }
                        }

                    }
                    else
                    {
                        Globals.Logger.LogMessage("ERROR: Downloading a session failed. Session ID: " + session.SessionID);
                        if (response.Error.Exception != null)
                            Globals.Logger.LogMessage(response.Error.Exception.Message);
                        if (bLockedHere)
                            GiveBackLock(session);
                        continue;
                    }
                }

                pbSub.PerformStep();

                // Import the session
                var bSuccess = false;
                try
                {
                    lblSub.Text = Resources.Messages.Get("DownloadSessions_ImportingSession");
                    lblSub.Update();
                    // ImportSession takes a file name, so the downloaded MFS text is first written
                    // to a uniquely named temporary .mfs file.
                    var tempXMLFilename = Path.Combine(Globals.BaseDir, "dl-" + Guid.NewGuid() + ".mfs");
                    var tempFS = File.CreateText(tempXMLFilename);
                    tempFS.Write(tempMFS);
                    tempFS.Close();
                    var manager = new FormManager(Globals.Logger);

                    // see if the session is checked out by another user . . . if yes, ignore server's lock status and use it readonly
                    bool bSessionCheckedOutToAnotherUser = false;
                    // Read after the lock step, so Locked here is true either from the server or
                    // from a lock taken above. The flag is set only when the holder's name differs
                    // case-insensitively from the current user.
                    if (session.Locked &&
                        string.Compare(Globals.Username, session.LockUser, true) != 0)
                        bSessionCheckedOutToAnotherUser = true;

                    // The two calls differ only in the user name passed: the fixed "Mi-Forms User"
                    // when _OverrideDir is set, otherwise Globals.Username.
                    if (!Globals._OverrideDir)
                    {
                        bSuccess = manager.ImportSession(Globals.Component,
                            Globals.SessionDatabase,
                            Globals.SessionDir,
                            Globals.SessionThumbnailDir,
                            Globals.Username,
                            tempXMLFilename,
                            Globals.TemplateDatabase,
                            Globals.BackgroundImagesDir,
                            electronicBackgroundImages,
                            bSessionCheckedOutToAnotherUser,
                            Globals.AllowEncryption);
                    }
                    else
                    {
                        bSuccess = manager.ImportSession(Globals.Component,
                            Globals.SessionDatabase,
                            Globals.SessionDir,
                            Globals.SessionThumbnailDir,
                            "Mi-Forms User",
                            tempXMLFilename,
                            Globals.TemplateDatabase,
                            Globals.BackgroundImagesDir,
                            electronicBackgroundImages,
                            bSessionCheckedOutToAnotherUser,
                            Globals.AllowEncryption);
                    }
                    // These deletions run whenever ImportSession returns, whether it reports
                    // success or not.
                    File.Delete(tempXMLFilename);
                    if (electronicBackgroundImages != null)
                    {
                        foreach (var electronicBackgroundImage in electronicBackgroundImages)
                        {
                            File.Delete(electronicBackgroundImage);
                        }
                    }
                }
                catch (Exception e)
                {
                    Globals.Logger.LogMessage("ERROR: Importing a session from the server failed. Session ID: " + session.SessionID);
                    Globals.Logger.LogException(e);
                    // An exception from any step in the try block, file writes included, counts as
                    // a failed import.
                    bSuccess = false;
                }

                // The alert is shown only in progress mode and uses the importing-status text as
                // its title.
                if (bProgress && !bSuccess)
                {
                    MsgBox.ShowAlert(Resources.Messages.Get("DownloadSessions_ImportingSession"),
                        Resources.Messages.Get("Err_DownloadSessions_Importing"));
                }

                pbSub.PerformStep();
            }

            // Fills the main bar's extra step. The method returns true whatever happened to
            // individual sessions. Skips chosen by the user show in _ReadOnlyCanceled, and other
            // failures show only in the log.
            pbMain.PerformStep();

            Close();

            return true;
        }

        /// <summary>
        /// Unlocks a session that this download locked, since no local copy is made of it.
        /// </summary>
        private void GiveBackLock(RemoteSessionRecord session)
        {
            // The unlock response is ignored, and Locked is cleared locally either way. LockUser
            // and LockDate keep the values set when the lock was taken.
            NetworkUtil.NetworkRequest(NetworkUtil.Method.UnlockSession, this, Resources.Messages.Get("Err_Open_Unlock"), false, false, session.SessionID);
            session.Locked = false;
        }

        /// <summary>
        /// Runs on the timer's pool thread. Invoke runs DownloadSessions on the UI thread with
        /// bProgress true and blocks this thread until it returns.
        /// </summary>
        private void HandleDownloadTimer(object state)
        {
            downloadSessions = DownloadSessions;
            this.Invoke(downloadSessions, new object[] { true });
        }

        /// <summary>
        /// Set on each timer callback just before use.
        /// </summary>
        private DownloadSessionsDelegate downloadSessions;

        /// <summary>
        /// Only raises the flag; the form stays open until DownloadSessions reaches its own Close
        /// call.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            _bCancel = true;
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblSub;
        private System.Windows.Forms.ProgressBar pbSub;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblMain;
        private System.Windows.Forms.ProgressBar pbMain;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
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
            this.lblSub.Location = new System.Drawing.Point(16, 113);
            this.lblSub.Name = "lblSub";
            this.lblSub.Size = new System.Drawing.Size(320, 56);
            this.lblSub.TabIndex = 14;
            // 
            // pbSub
            // 
            this.pbSub.Location = new System.Drawing.Point(8, 177);
            this.pbSub.Name = "pbSub";
            this.pbSub.Size = new System.Drawing.Size(328, 32);
            this.pbSub.TabIndex = 13;
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(104, 233);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(128, 40);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblMain
            // 
            this.lblMain.Location = new System.Drawing.Point(16, 9);
            this.lblMain.Name = "lblMain";
            this.lblMain.Size = new System.Drawing.Size(320, 56);
            this.lblMain.TabIndex = 11;
            // 
            // pbMain
            // 
            this.pbMain.Location = new System.Drawing.Point(8, 73);
            this.pbMain.Name = "pbMain";
            this.pbMain.Size = new System.Drawing.Size(328, 32);
            this.pbMain.TabIndex = 10;
            // 
            // FrmDownloadSessions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(344, 283);
            this.ControlBox = false;
            this.Controls.Add(this.lblSub);
            this.Controls.Add(this.pbSub);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblMain);
            this.Controls.Add(this.pbMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FrmDownloadSessions";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Downloading Sessions";
            this.Load += new System.EventHandler(this.FrmDownloadSessions_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
