/*
 * Shows the client log file in a read-only, scrollable text box and copies its full text to the
 * clipboard on request. The load handler fills tbClientLog once, and btnCopy_Click reads it back,
 * so a copy reflects the file as it was when the form opened.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;

namespace TalroVel.MiForms.Client.Dialogs
{
    public class FrmClientLog : System.Windows.Forms.Form
    {
        #region Fields

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose skips disposing it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox tbClientLog;
        private System.Windows.Forms.Button btnCopy;
        #endregion

        #region Constructor

        public FrmClientLog()
        {
            // This builds both controls and wires the Load and Click handlers, so it must run
            // before the form is shown.
            InitializeComponent();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Reads the entire log file into memory in one call. File.OpenText throws if the file is
        /// missing.
        /// </summary>
        private void FrmClientLog_Load(object sender, EventArgs e)
        {
            TextReader tr = File.OpenText(Globals.Logger.LogFile);
            tbClientLog.Text = tr.ReadToEnd();
            tr.Close();
            tbClientLog.Select(0,-1 );
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            // put message on clipboard
            DataObject theData = new DataObject();
            // SetData without a format stores the text under its own type's format. The full log
            // is copied, not only the selection.
            theData.SetData(tbClientLog.Text);
            Globals.SafeSetClipboardData(theData, true);
        }
        #endregion

        #region Private Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer Generated Code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmClientLog));
            this.tbClientLog = new System.Windows.Forms.TextBox();
            this.btnCopy = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tbClientLog
            // 
            this.tbClientLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbClientLog.Location = new System.Drawing.Point(-1, -1);
            this.tbClientLog.Multiline = true;
            this.tbClientLog.Name = "tbClientLog";
            this.tbClientLog.ReadOnly = true;
            this.tbClientLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbClientLog.Size = new System.Drawing.Size(575, 341);
            this.tbClientLog.TabIndex = 0;
            // 
            // btnCopy
            // 
            this.btnCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopy.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCopy.Location = new System.Drawing.Point(12, 349);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(120, 32);
            this.btnCopy.TabIndex = 6;
            this.btnCopy.Text = "Copy to Clipboard";
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // FrmClientLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(572, 393);
            this.Controls.Add(this.btnCopy);
            this.Controls.Add(this.tbClientLog);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Name = "FrmClientLog";
            this.ShowInTaskbar = false;
            this.Text = "Client Log";
            this.Load += new System.EventHandler(this.FrmClientLog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion

    }
}
