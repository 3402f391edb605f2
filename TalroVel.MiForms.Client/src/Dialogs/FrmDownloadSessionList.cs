/*
 * Shows a small progress dialog that fetches the user's active sessions from the server and,
 * optionally, their thumbnails, then closes itself. When the form loads, a one-shot timer fires
 * after 500 ms and marshals DownloadSessions onto the UI thread. That method moves a three-step
 * progress bar, requests the session list, and asks the user before fetching thumbnails for more
 * than 100 sessions. It then fetches all thumbnails in a single request. Callers read Sessions,
 * Thumbnails and GetThumbnails after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace TalroVel.MiForms.Client.Dialogs
{
    public class FrmDownloadSessionList : System.Windows.Forms.Form
    {
        #region Fields
        /// <summary>
        /// Created on load with a 500 ms due time and an infinite period, so its callback runs
        /// once.
        /// </summary>
        System.Threading.Timer _DownloadTimer = null;
        DownloadSessionsDelegate downloadSessions;
        /// <summary>
        /// Entries line up with the returned byte arrays or, when thumbnails are skipped, with
        /// _Sessions; a null entry means no image.
        /// </summary>
        List<System.Drawing.Bitmap> _Thumbnails = new List<System.Drawing.Bitmap>();
        /// <summary>
        /// Stays null until the session-list request succeeds.
        /// </summary>
        TalroVel.MiForms.Server.SessionDescription[] _Sessions = null;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar pbSessions;
        private System.Windows.Forms.Label lblStatus;
        #endregion

        #region Constructor

        public FrmDownloadSessionList()
        {
            InitializeComponent();
        }
        #endregion

        #region EventHandlers

        private void FrmDownloadSessionList_Load(object sender, EventArgs e)
        {
            // Timeout.Infinite as the period makes this a one-shot timer, so the download starts
            // only after Load has returned.
            _DownloadTimer = new System.Threading.Timer(new TimerCallback(HandleDownloadTimer), null, 500, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so DownloadSessions is sent to the UI thread with Invoke,
        /// which blocks until it finishes; progress is always shown, and the thumbnail flag is read
        /// from GetThumbnails at this moment.
        /// </summary>
        private void HandleDownloadTimer(object state)
        {
            downloadSessions = new DownloadSessionsDelegate(DownloadSessions);
            this.Invoke(downloadSessions, true, GetThumbnails);            
        }
        #endregion

        #region Properties
        /// <summary>
        /// List of session descriptions
        /// </summary>
        public TalroVel.MiForms.Server.SessionDescription[] Sessions { get { return _Sessions; } }

        /// <summary>
        /// List of thumbnails
        /// </summary>
        public List<System.Drawing.Bitmap> Thumbnails { get { return _Thumbnails; } }

        /// <summary>
        /// Flag indicating whether session thumbnails should be downloaded from server.
        /// </summary>
        internal bool GetThumbnails { get; set; }
        #endregion

        #region Private Methods
        /// <summary>
        /// Signature matches DownloadSessions so it can be passed through Control.Invoke with two
        /// bool arguments.
        /// </summary>
        private delegate void DownloadSessionsDelegate(bool bProgress, bool getThumbnails);
        internal void DownloadSessions(bool bProgress, bool getThumbnails)
        {
            // The bar runs from 0 to 3 in steps of 1, and this first step puts it at 1; Update
            // repaints the label at once because the UI thread stays busy with the blocking
            // request that follows.
            if (bProgress)
            {
                pbSessions.Minimum = 0;
                pbSessions.Maximum = 3;
                pbSessions.Step = 1;
                pbSessions.PerformStep();
                lblStatus.Text = Resources.Messages.Get( "DownloadSessionList_Sessions");
                lblStatus.Update();
            }
            TalroVel.MiForms.Server.ServerResponse response = NetworkUtil.NetworkRequest(
                NetworkUtil.Method.GetActiveSessionsForUser,
                this,
                Resources.Messages.Get( "DownloadSessionList_Error_SessionList"),
                true,
                false);
            // On failure the form closes before _Sessions is set, so Sessions stays null and
            // Thumbnails stays empty for the caller.
            if (!response.Success)
            {
                Globals.Logger.LogMessage("ERROR: Could not download list of active sessions from server");
                this.Close();
                return;
            }

            _Sessions = response.Sessions;

            //If there are a LOT of remote sessions (more than 100), ask user to confirm downloading thumbnails since theirc current network may be too slow to support it.
            if (getThumbnails && _Sessions != null && (_Sessions.Length > 100))
            {
                if (MsgBox.ShowYesNoQuestion(
                    "Download Thumbnails?",
                    "There are " + _Sessions.Length + " remote sessions. Downloading thumbnails may take a long time. " +
                    "Are you sure you wish to download them?") == DialogResult.No)
                {
                    // The property is cleared as well as the argument, so GetThumbnails shows that
                    // the user declined once the form has closed.
                    getThumbnails = false;
                    GetThumbnails = false;
                }
            }

            // For each of the session downloaded, download the thumbnail image:
            if (_Sessions != null)
            {
                if (_Sessions.Length > 0)
                {
                    if (getThumbnails)
                    {
                        lblStatus.Text = Resources.Messages.Get( "DownloadSessionList_Thumbnails");
                        lblStatus.Update();
                        // IDs are collected in the same order as _Sessions and sent in one
                        // request.
                        List<string> lstSessionIDs = new List<string>();
                        foreach (var session in _Sessions)
                        {
                            lstSessionIDs.Add(session.SessionID);
                        }
                        response = NetworkUtil.NetworkRequest(NetworkUtil.Method.GetSessionThumbnails, this, Resources.Messages.Get( "DownloadSessionList_Error_Thumbnails"), true, false, lstSessionIDs.ToArray(), 1);

                        // If this request fails, _Thumbnails stays empty, so its count will not
                        // match the session count.
                        if (response.Success)
                        {
                            foreach (var thumbnailbyteArray in response.BinaryDataArray)
                            {
                                if (thumbnailbyteArray != null)
                                {
                                    // Each non-null array is decoded into a Bitmap; a null array
                                    // adds a null entry, which keeps positions aligned with the
                                    // response.
                                    System.IO.MemoryStream ms = new System.IO.MemoryStream(thumbnailbyteArray, false);// convert bytearray to memorystream
                                    System.Drawing.Bitmap thumbnailImage = new Bitmap(ms);
                                    _Thumbnails.Add(thumbnailImage);
                                }
                                else _Thumbnails.Add(null);
                            }
                        }
                    }
                    else
                    {
                        // Without thumbnails, one null per session keeps Thumbnails the same
                        // length as Sessions, e.g. 3 sessions give 3 nulls.
                        for(int i = 0; i < _Sessions.Length; i++)
                            _Thumbnails.Add(null);
                    }
                }
                else//there are no remote sessions
                {
                    // These two steps take the bar from 1 to its maximum of 3.
                    pbSessions.PerformStep(); pbSessions.PerformStep();//make the progress bar full
                }
            }

            // Reached on every path except a failed session request; if _Sessions is null, nothing
            // is added to Thumbnails.
            Close();
        }
        #endregion

        #region Designer Generated Code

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
        /// Lays out a fixed dialog with no control box or taskbar entry, and wires the Load handler
        /// that starts the timer.
        /// </summary>
        private void InitializeComponent()
        {
            this.pbSessions = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pbSessions
            // 
            this.pbSessions.Location = new System.Drawing.Point(16, 40);
            this.pbSessions.Name = "pbSessions";
            this.pbSessions.Size = new System.Drawing.Size(384, 23);
            this.pbSessions.TabIndex = 4;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(8, 8);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(392, 18);
            this.lblStatus.TabIndex = 3;
            // 
            // FrmDownloadSessionList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(418, 87);
            this.ControlBox = false;
            this.Controls.Add(this.pbSessions);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmDownloadSessionList";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Downloading Remote Session List";
            this.Load += new System.EventHandler(this.FrmDownloadSessionList_Load);
            this.ResumeLayout(false);


        }

        #endregion

        #endregion
    }
}
