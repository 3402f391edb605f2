/*
 * Asks for a name in a single-line ink box. OK and Cancel only set DialogResult, so the caller
 * reads ieName after an OK result. An empty name is not rejected here.
 */
using System;
using System.Windows.Forms;

using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Client.Dialogs
{
	/// <summary>
	/// Asks for an attachment's name (written or typed).
	/// </summary>
	internal class FrmAttachmentName : System.Windows.Forms.Form
	{
		internal Microsoft.Ink.InkEdit ieName;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public FrmAttachmentName()
		{
			InitializeComponent();
			this.Text = Messages.Get("Attachments");
			this.lblName.Text = Messages.Get("Name") + ":";
		}

		private void InitializeComponent()
		{
			this.ieName = new Microsoft.Ink.InkEdit();
			this.lblName = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblName.Location = new System.Drawing.Point(12, 15);
			this.lblName.Size = new System.Drawing.Size(60, 20);
			this.ieName.Location = new System.Drawing.Point(78, 12);
			this.ieName.Multiline = false;
			this.ieName.Size = new System.Drawing.Size(240, 26);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(162, 50);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(243, 50);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(330, 85);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblName, this.ieName, this.btnOK, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
