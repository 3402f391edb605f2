/*
 * Shows a LoadedForm's script log in a multiline text box and keeps the dialog title and text in
 * step with that form while the dialog is open. A designer-created WinForms timer ticks on the UI
 * thread, so timer1_Tick reads the form's name, session descriptor and ScriptLog directly. Nothing
 * is shown until the caller sets Form, and ticks do nothing while it is null.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TalroVel.MiForms.Client.Dialogs
{
    /// <summary>
    /// Mirrors a loaded form's script log and title, polling every 500 ms.
    /// </summary>
    internal class FrmScriptLog : System.Windows.Forms.Form
    {
        #region Form Locals

        private System.Windows.Forms.Button btnOK;
        internal System.Windows.Forms.TextBox tbLog;
        /// <summary>
        /// Enabled in InitializeComponent, so ticks begin as soon as the dialog runs its message
        /// loop. Owned by components, so Dispose also disposes the timer.
        /// </summary>
        private System.Windows.Forms.Timer timer1;

        private System.ComponentModel.IContainer components;

        // The form that the log should correspond to
        private LoadedForm _Form = null;

        #endregion

        internal FrmScriptLog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Can be set or replaced at any time; the next tick picks up the new form.
        /// </summary>
        public LoadedForm Form
        {
            get
            {
                return _Form;
            }
            set
            {
                _Form = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmScriptLog));

            btnOK = new System.Windows.Forms.Button();
            tbLog = new System.Windows.Forms.TextBox();
            timer1 = new System.Windows.Forms.Timer(components);
            SuspendLayout();

            // 
            // btnOK
            // 
            btnOK.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            btnOK.Location = new System.Drawing.Point(256, 369);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(125, 46);
            btnOK.TabIndex = 0;
            btnOK.Text = "OK";
            btnOK.Click += new System.EventHandler(btnOK_Click);

            // 
            // tbLog
            // 
            tbLog.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Left)
                | System.Windows.Forms.AnchorStyles.Right;
            tbLog.Location = new System.Drawing.Point(10, 9);
            tbLog.Multiline = true;
            tbLog.Name = "tbLog";
            tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            tbLog.Size = new System.Drawing.Size(380, 351);
            tbLog.TabIndex = 1;

            // 
            // timer1
            // 
            timer1.Enabled = true;
            timer1.Interval = 500;
            timer1.Tick += new System.EventHandler(timer1_Tick);

            // 
            // FrmScriptLog
            // 
            AcceptButton = btnOK;
            AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            CancelButton = btnOK;
            ClientSize = new System.Drawing.Size(400, 421);
            ControlBox = false;
            Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                     tbLog,
                                                                     btnOK});
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(400, 450);
            Name = "FrmScriptLog";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Script Log";
            ResumeLayout(false);
            PerformLayout();
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // The button's own DialogResult is Cancel and is applied before this handler runs, so
            // OK here replaces it.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Runs on the UI thread. Each value is compared before it is assigned, so an unchanged log
        /// does not reset the text box or its scroll position on every tick.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            if (_Form != null)
            {
                var title = new StringBuilder();
                title.Append("Script Log (");
                title.Append(_Form.Form.Name);
                title.Append(" - ");
                title.Append(_Form.Form.GetSessionDescriptor());
                title.Append(" )");
                // The title is rebuilt on every tick, so a change in name or session descriptor
                // shows within about 500 ms.
                if (string.Compare(title.ToString(), Text, StringComparison.Ordinal) != 0)
                {
                    Text = title.ToString();
                }

                if (string.Compare(tbLog.Text, _Form.ScriptLog, StringComparison.Ordinal) != 0)
                {
                    tbLog.Text = _Form.ScriptLog;
                    // Moves the caret to the end and scrolls so the newest lines stay visible.
                    tbLog.SelectionStart = tbLog.Text.Length;
                    tbLog.ScrollToCaret();
                }
            }
        }
    }
}
