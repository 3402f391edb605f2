/*
 * btnOK_Click checks the old password against the user's stored one and requires the two new
 * entries to match. For a server user it changes the password on the server first, then updates
 * the record in memory and in users.xml. Any failed step returns early with a message, leaving the
 * dialog open and nothing changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TalroVel.MiForms.Server;
using TalroVel.MiForms.Storage.Database;
using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Client.Dialogs
{
	/// <summary>
	/// Changes a user's password: on the server for a server user, then in users.xml of the base
	/// folder. The client leaves _BaseDir and _User unset (its base folder and current user are
	/// used); the agent sets both.
	/// </summary>
	public class FrmChangePassword : System.Windows.Forms.Form
	{
		public string _BaseDir;
		public UserRecord _User;

		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Label lblOldPassword;
		private System.Windows.Forms.Label lblNewPassword;
		private System.Windows.Forms.Label lblConfirmPassword;
		internal System.Windows.Forms.TextBox tbOldPassword;
		internal System.Windows.Forms.TextBox tbNewPassword;
		internal System.Windows.Forms.TextBox tbConfirmPassword;
		internal System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public FrmChangePassword()
		{
			InitializeComponent();
			this.Text = Messages.Get("Change_Password");
		}

		public void SetLabel(string strText)
		{
			lblMessage.Text = strText;
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.lblOldPassword = new System.Windows.Forms.Label();
			this.lblNewPassword = new System.Windows.Forms.Label();
			this.lblConfirmPassword = new System.Windows.Forms.Label();
			this.tbOldPassword = new System.Windows.Forms.TextBox();
			this.tbNewPassword = new System.Windows.Forms.TextBox();
			this.tbConfirmPassword = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblMessage.Location = new System.Drawing.Point(12, 9);
			this.lblMessage.Size = new System.Drawing.Size(300, 32);
			this.lblOldPassword.Location = new System.Drawing.Point(12, 48);
			this.lblOldPassword.Size = new System.Drawing.Size(120, 20);
			this.lblOldPassword.Text = "Old password:";
			this.lblNewPassword.Location = new System.Drawing.Point(12, 76);
			this.lblNewPassword.Size = new System.Drawing.Size(120, 20);
			this.lblNewPassword.Text = "New password:";
			this.lblConfirmPassword.Location = new System.Drawing.Point(12, 104);
			this.lblConfirmPassword.Size = new System.Drawing.Size(120, 20);
			this.lblConfirmPassword.Text = "Confirm password:";
			this.tbOldPassword.Location = new System.Drawing.Point(140, 46);
			this.tbOldPassword.Size = new System.Drawing.Size(172, 20);
			this.tbOldPassword.UseSystemPasswordChar = true;
			this.tbNewPassword.Location = new System.Drawing.Point(140, 74);
			this.tbNewPassword.Size = new System.Drawing.Size(172, 20);
			this.tbNewPassword.UseSystemPasswordChar = true;
			this.tbConfirmPassword.Location = new System.Drawing.Point(140, 102);
			this.tbConfirmPassword.Size = new System.Drawing.Size(172, 20);
			this.tbConfirmPassword.UseSystemPasswordChar = true;
			this.btnOK.Location = new System.Drawing.Point(156, 136);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(237, 136);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(324, 171);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblMessage, this.lblOldPassword, this.lblNewPassword, this.lblConfirmPassword, this.tbOldPassword, this.tbNewPassword, this.tbConfirmPassword, this.btnOK, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// The defaults are filled in on the first OK click and stay set for later clicks.
			if (_BaseDir == null)
				_BaseDir = Globals.BaseDir;
			if (_User == null)
				_User = Globals.CurrentUser;

			// The old password is compared exactly, without trimming. A missing user is reported
			// the same way as a wrong password.
			if (_User == null || tbOldPassword.Text != _User.Password)
			{
				MsgBox.ShowAlert(this, Messages.Get("AuthError_UserPasswordFailure"));
				return;
			}
			if (tbNewPassword.Text != tbConfirmPassword.Text)
			{
				MsgBox.ShowAlert(this, Messages.Get("Change_Password") + ":\n\n" + lblConfirmPassword.Text);
				return;
			}

			// The server is asked first. If it refuses, the local password is not changed.
			if (_User.ServerUser)
			{
				ServerResponse response = ChangeOnServer(tbNewPassword.Text);
				if (!response.Success)
				{
					NetworkUtil.ShowNetworkErrorMessage(this, Messages.Get("Change_Password"), true, response);
					return;
				}
			}

			// The in-memory record is updated even when users.xml holds no matching entry.
			_User.Password = tbNewPassword.Text;
			SaveUser();
			DialogResult = DialogResult.OK;
			Close();
		}

		// The server settings are the client's Prefs.xml in its base folder, or the prefs.xml the
		// agent writes in the base folder it gives.
		private ServerResponse ChangeOnServer(string strNewPassword)
		{
			WebserviceInterfaceEx server = new WebserviceInterfaceEx();
			NetworkUtil.SetupNetworkRequest(new XMLValueStore(System.IO.Path.Combine(_BaseDir, _BaseDir == Globals.BaseDir ? "Prefs.xml" : "prefs.xml")), ref server);
			server.Credentials.User = _User.UserName;
			// _User.Password still holds the old password here, so the request authenticates with
			// the old one.
			server.Credentials.Password = Encryption.EncryptPassword(_User.Password);
			return server.ChangePassword(strNewPassword);
		}

		private void SaveUser()
		{
			// A fresh copy of users.xml is loaded. The name match is exact and case-sensitive, and
			// Commit runs only when an entry matches.
			UserDatabase users = new UserDatabase("User", System.IO.Path.Combine(_BaseDir, "users.xml"));
			for (int i = 0; i < users.NumRecords; i++)
			{
				UserRecord rec = (UserRecord)users.GetRecord(i);
				if (rec.UserName == _User.UserName)
				{
					rec.Password = _User.Password;
					users.Commit();
					break;
				}
			}
		}
	}
}
