/*
 * Edits the user's options in Globals.Prefs. The Load handler copies the stored values into the
 * controls, clamped to what each control accepts, and only the OK handler writes them back, so
 * Cancel leaves the preferences unchanged. The icon button edits the current user's record in its
 * own dialog and commits the user database whenever that dialog returns OK, whether or not this
 * form is later cancelled.
 */
using System;
using System.Windows.Forms;

using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Client.Dialogs
{
	/// <summary>
	/// The user's options: autosave and its interval, the task bar's place, the print mode and
	/// maximized start, written to the user's preferences on OK; and the user's icon.
	/// </summary>
	internal class FrmOptions : System.Windows.Forms.Form
	{
		private License _License;

		private System.Windows.Forms.CheckBox cbAutoSave;
		private System.Windows.Forms.NumericUpDown nudAutoSaveInterval;
		private System.Windows.Forms.CheckBox cbFullScreen;
		private System.Windows.Forms.ComboBox cbTaskbarLocation;
		private System.Windows.Forms.ComboBox cbPrintMode;
		private System.Windows.Forms.Button btnIcon;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public FrmOptions()
		{
			InitializeComponent();
			this.Text = Branding.Get("Product_Name");
		}

		// The licence the component runs under.
		internal License License
		{
			get { return _License; }
			set { _License = value; }
		}

		private void InitializeComponent()
		{
			this.cbAutoSave = new System.Windows.Forms.CheckBox();
			this.nudAutoSaveInterval = new System.Windows.Forms.NumericUpDown();
			this.cbFullScreen = new System.Windows.Forms.CheckBox();
			this.cbTaskbarLocation = new System.Windows.Forms.ComboBox();
			this.cbPrintMode = new System.Windows.Forms.ComboBox();
			this.btnIcon = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.cbAutoSave.Location = new System.Drawing.Point(12, 12);
			this.cbAutoSave.Size = new System.Drawing.Size(200, 20);
			this.cbAutoSave.Text = "Save automatically every (minutes):";
			this.nudAutoSaveInterval.Location = new System.Drawing.Point(220, 12);
			this.nudAutoSaveInterval.Size = new System.Drawing.Size(60, 20);
			this.nudAutoSaveInterval.Minimum = 1;
			this.nudAutoSaveInterval.Maximum = 120;
			this.cbFullScreen.Location = new System.Drawing.Point(12, 40);
			this.cbFullScreen.Size = new System.Drawing.Size(268, 20);
			this.cbFullScreen.Text = "Start maximized";
			this.cbTaskbarLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTaskbarLocation.Items.AddRange(new object[] { "Task bar at the top", "Task bar at the bottom" });
			this.cbTaskbarLocation.Location = new System.Drawing.Point(12, 68);
			this.cbTaskbarLocation.Size = new System.Drawing.Size(268, 21);
			this.cbPrintMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPrintMode.Items.AddRange(new object[] { "Print the ink as written", "Print the form with ink and values", "Print the field values" });
			this.cbPrintMode.Location = new System.Drawing.Point(12, 97);
			this.cbPrintMode.Size = new System.Drawing.Size(268, 21);
			this.btnIcon.Location = new System.Drawing.Point(12, 130);
			this.btnIcon.Size = new System.Drawing.Size(75, 23);
			this.btnIcon.Text = Messages.Get("Icon") + "...";
			this.btnIcon.Click += new System.EventHandler(this.btnIcon_Click);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(124, 130);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(205, 130);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(292, 165);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.cbAutoSave, this.nudAutoSaveInterval, this.cbFullScreen, this.cbTaskbarLocation, this.cbPrintMode, this.btnIcon, this.btnOK, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.FrmOptions_Load);
			this.ResumeLayout(false);
		}

		private void FrmOptions_Load(object sender, EventArgs e)
		{
			cbAutoSave.Checked = Globals.Prefs.GetBool("AutoSave");
			// Clamped to 1–120 because NumericUpDown throws when Value is outside
			// Minimum..Maximum; for example, a stored 0 shows as 1 and 500 as 120.
			nudAutoSaveInterval.Value = Math.Max(1, Math.Min(120, Globals.Prefs.GetNumber("AutoSaveInterval", 5)));
			cbFullScreen.Checked = Globals.Prefs.GetBool("FullScreen", true);
			// Any nonzero stored value selects the bottom entry, so a stored 2 shows as index 1,
			// and OK writes back 1.
			cbTaskbarLocation.SelectedIndex = Globals.Prefs.GetNumber("Taskbar_Location") == 0 ? 0 : 1;
			// Clamped to the three entries, so a stored -1 selects 0 and a stored 7 selects 2.
			cbPrintMode.SelectedIndex = Math.Max(0, Math.Min(2, Globals.Prefs.GetNumber("PrintMode")));
		}

		// The current user's icon in the login list.
		private void btnIcon_Click(object sender, EventArgs e)
		{
			FrmUserIcon frm = new FrmUserIcon();
			frm.UserRecord = Globals.CurrentUser;
			if (frm.ShowDialog(this) == DialogResult.OK)
				Globals.UserDatabase.Commit();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Globals.Prefs.Set("AutoSave", cbAutoSave.Checked);
			Globals.Prefs.Set("AutoSaveInterval", (int)nudAutoSaveInterval.Value);
			Globals.Prefs.Set("FullScreen", cbFullScreen.Checked);
			Globals.Prefs.Set("Taskbar_Location", cbTaskbarLocation.SelectedIndex);
			Globals.Prefs.Set("PrintMode", cbPrintMode.SelectedIndex);
		}
	}
}
