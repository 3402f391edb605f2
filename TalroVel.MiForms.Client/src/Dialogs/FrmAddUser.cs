/*
 * The dialog checks its entries in btnOK_Click, then adds and commits a new UserRecord. The caller
 * reads that record through AddedUser after ShowDialog returns OK. If the dialog is cancelled or
 * any check fails, AddedUser stays null and the database is unchanged.
 */
using System;
using System.Windows.Forms;

using TalroVel.MiForms.Client.Resources;
using TalroVel.MiForms.Storage.Database;

namespace TalroVel.MiForms.Client.Dialogs
{
	/// <summary>
	/// Adds a user to the user database: name, password and names; a server user when the
	/// client uses a server. The single sign-on box shows only when the caller shows it.
	/// </summary>
	internal class FrmAddUser : System.Windows.Forms.Form
	{
		private UserRecord _AddedUser;

		private Microsoft.Ink.InkEdit ieUsername;
		private Microsoft.Ink.InkEdit ieFirstName;
		private Microsoft.Ink.InkEdit ieLastName;
		private System.Windows.Forms.TextBox tbPassword;
		private System.Windows.Forms.TextBox tbConfirmPassword;
		private System.Windows.Forms.CheckBox cbUseSingleSignOn;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public FrmAddUser()
		{
			InitializeComponent();
			this.Text = Branding.Get("Product_Name") + " " + Messages.Get("FrmLogin_NewUser");
		}

		internal UserRecord AddedUser
		{
			get { return _AddedUser; }
		}

		private void InitializeComponent()
		{
			this.ieUsername = new Microsoft.Ink.InkEdit();
			this.ieFirstName = new Microsoft.Ink.InkEdit();
			this.ieLastName = new Microsoft.Ink.InkEdit();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.tbConfirmPassword = new System.Windows.Forms.TextBox();
			this.cbUseSingleSignOn = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			string[] labels = { Messages.Get("Username"), "Password", "Confirm password", Messages.Get("First_Name"), Messages.Get("Last_Name") };
			System.Windows.Forms.Control[] fields = { this.ieUsername, this.tbPassword, this.tbConfirmPassword, this.ieFirstName, this.ieLastName };
			for (int i = 0; i < fields.Length; i++)
			{
				System.Windows.Forms.Label label = new System.Windows.Forms.Label();
				label.Location = new System.Drawing.Point(12, 15 + i * 32);
				label.Size = new System.Drawing.Size(120, 20);
				label.Text = labels[i] + ":";
				this.Controls.Add(label);
				fields[i].Location = new System.Drawing.Point(140, 12 + i * 32);
				fields[i].Size = new System.Drawing.Size(200, 26);
				this.Controls.Add(fields[i]);
			}
			this.ieUsername.Name = "ieUsername";
			this.ieUsername.Multiline = false;
			this.ieFirstName.Multiline = false;
			this.ieLastName.Multiline = false;
			this.tbPassword.UseSystemPasswordChar = true;
			this.tbConfirmPassword.UseSystemPasswordChar = true;
			this.cbUseSingleSignOn.Name = "cbUseSingleSignOn";
			this.cbUseSingleSignOn.Location = new System.Drawing.Point(12, 176);
			this.cbUseSingleSignOn.Size = new System.Drawing.Size(328, 20);
			this.cbUseSingleSignOn.Visible = false;
			this.btnOK.Location = new System.Drawing.Point(184, 206);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(265, 206);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.Controls.Add(this.cbUseSingleSignOn);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(352, 241);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			string strName = ieUsername.Text.Trim();
			// A name made only of spaces trims to empty and is rejected.
			if (strName.Length == 0)
			{
				MsgBox.ShowAlert(this, Messages.Get("Err_Login_NoUser"));
				return;
			}
			for (int i = 0; i < Globals.UserDatabase.NumRecords; i++)
			{
				// The comparison ignores case, so "Ann" is rejected when "ann" exists. Every
				// stored record is scanned.
				if (string.Compare(((UserRecord)Globals.UserDatabase.GetRecord(i)).UserName, strName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					MsgBox.ShowAlert(this, string.Format(Messages.Get("Err_AddUser_UserExists"), strName));
					return;
				}
			}
			// The passwords are compared exactly and are not trimmed. Two empty boxes match, so an
			// empty password is accepted.
			if (tbPassword.Text != tbConfirmPassword.Text)
			{
				MsgBox.ShowAlert(this, Messages.Get("Err_AddUser_PasswordMismatch"));
				return;
			}

			UserRecord record = new UserRecord();
			record.UserName = strName;
			record.Password = tbPassword.Text;
			record.FirstName = ieFirstName.Text.Trim();
			record.LastName = ieLastName.Text.Trim();
			// Whether the user is a server user is fixed at creation, from the Network_UseServer
			// preference at that moment.
			record.ServerUser = Globals.SuperPrefs.GetBool("Network_UseServer");
			record.IconNum = 0;
			// The record is committed before AddedUser is set and the dialog closes, so the new
			// user is persisted by the time the caller sees it.
			Globals.UserDatabase.AddRecord(record);
			Globals.UserDatabase.Commit();
			_AddedUser = record;
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
