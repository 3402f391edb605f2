/*
 * Pressing OK closes with DialogResult.OK when the typed text matches the stored password. If it
 * does not match, the dialog still closes with OK only for a server user, with Network_UseServer
 * on, whose login the server confirms. In that case the stored password is replaced. ChosenRecord
 * must be set before OK is pressed, because the check dereferences it.
 */
using System;
using System.Windows.Forms;

using TalroVel.MiForms.Client.Resources;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Storage.Database;

namespace TalroVel.MiForms.Client.Dialogs
{
	/// <summary>
	/// Asks the chosen user for their password. A server user whose password differs from the
	/// one kept here is checked with the server, and a password the server accepts is kept.
	/// </summary>
	internal class FrmLoginPassword : System.Windows.Forms.Form
	{
		private UserRecord _ChosenRecord;

		private System.Windows.Forms.Label lblUser;
		internal System.Windows.Forms.TextBox tbPassword;
		internal System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public FrmLoginPassword()
		{
			InitializeComponent();
			this.Text = Branding.Get("Product_Name") + " " + Messages.Get("Login");
		}

		internal UserRecord ChosenRecord
		{
			get { return _ChosenRecord; }
			set
			{
				_ChosenRecord = value;
				lblUser.Text = value != null ? value.UserName : "";
			}
		}

		private void InitializeComponent()
		{
			this.lblUser = new System.Windows.Forms.Label();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblUser.Location = new System.Drawing.Point(12, 12);
			this.lblUser.Size = new System.Drawing.Size(280, 20);
			this.tbPassword.Location = new System.Drawing.Point(12, 38);
			this.tbPassword.Size = new System.Drawing.Size(280, 20);
			this.tbPassword.UseSystemPasswordChar = true;
			this.btnOK.Location = new System.Drawing.Point(136, 70);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(217, 70);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(304, 105);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblUser, this.tbPassword, this.btnOK, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (tbPassword.Text != _ChosenRecord.Password)
			{
				// Because of short-circuit evaluation, the server is contacted only for a server
				// user with server use enabled.
				if (!_ChosenRecord.ServerUser || !Globals.SuperPrefs.GetBool("Network_UseServer") || !VerifyOnServer())
				{
					MsgBox.ShowAlert(this, Messages.Get("AuthError_UserPasswordFailure"));
					tbPassword.SelectAll();
					return;
				}
				// Storing the accepted password lets the next login with it match locally, without
				// the server.
				_ChosenRecord.Password = tbPassword.Text;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private bool VerifyOnServer()
		{
			WebserviceInterfaceEx server = new WebserviceInterfaceEx();
			NetworkUtil.SetupNetworkRequest(ref server);
			server.Credentials.User = _ChosenRecord.UserName;
			// The server receives the encrypted form of the typed password.
			server.Credentials.Password = Encryption.EncryptPassword(tbPassword.Text);
			return server.VerifyLogin().Success;
		}
	}
}
