/*
 * Shows a fixed-size, topmost dialog in the centre of the screen. Its OK button, or the Enter key,
 * closes it with DialogResult.OK.
 */
using System;
using System.Windows.Forms;

namespace TalroVel.MiForms.Client.Dialogs
{
	/// <summary>
	/// A message with an icon and an OK button, for results shown before the main window (command-line imports).
	/// </summary>
	internal class FrmModalMsgBox : System.Windows.Forms.Form
	{
		/// <summary>
		/// Internal so the caller can fill in the image and the message, since neither is set here.
		/// </summary>
		internal System.Windows.Forms.PictureBox pbIcon;
		internal System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnOK;

		public FrmModalMsgBox()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.pbIcon.Location = new System.Drawing.Point(12, 12);
			this.pbIcon.Size = new System.Drawing.Size(32, 32);
			this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.lblMessage.Location = new System.Drawing.Point(56, 12);
			this.lblMessage.Size = new System.Drawing.Size(300, 80);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(281, 100);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(368, 135);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.pbIcon, this.lblMessage, this.btnOK });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.ResumeLayout(false);
		}
	}
}
