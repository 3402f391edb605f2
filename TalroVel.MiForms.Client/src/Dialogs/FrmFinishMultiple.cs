/*
 * Fills a checked list, on load, with each session record in the session database that is neither
 * read-only nor temporary. A record starts checked when OpenSessions holds it, so the caller must
 * fill OpenSessions before the dialog loads. Pressing OK copies the records behind the checked
 * items into SelectedSessions and closes with DialogResult.OK. If nothing is checked, it alerts
 * and stays open.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using TalroVel.MiForms.Client.Resources;
using TalroVel.MiForms.Storage.Database;

namespace TalroVel.MiForms.Client.Dialogs
{
	/// <summary>
	/// Lists the user's saved, writable sessions to finish together; the sessions open in the
	/// client are listed checked.
	/// </summary>
	internal class FrmFinishMultiple : System.Windows.Forms.Form
	{
		private ArrayList _OpenSessions = new ArrayList();
		private ArrayList _SelectedSessions = new ArrayList();

		private System.Windows.Forms.CheckedListBox clbSessions;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public FrmFinishMultiple()
		{
			InitializeComponent();
			this.Text = Messages.Get("Finish Multiple");
		}

		internal ArrayList OpenSessions { get { return _OpenSessions; } }
		internal ArrayList SelectedSessions { get { return _SelectedSessions; } }

		private void InitializeComponent()
		{
			this.clbSessions = new System.Windows.Forms.CheckedListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.clbSessions.Location = new System.Drawing.Point(12, 12);
			this.clbSessions.Size = new System.Drawing.Size(400, 244);
			this.clbSessions.CheckOnClick = true;
			this.btnOK.Location = new System.Drawing.Point(256, 266);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(337, 266);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(424, 301);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.clbSessions, this.btnOK, this.btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.FrmFinishMultiple_Load);
			this.ResumeLayout(false);
		}

		private void FrmFinishMultiple_Load(object sender, EventArgs e)
		{
			// The list is cleared first, so a second load does not repeat the items.
			clbSessions.Items.Clear();
			for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
			{
				SessionRecord record = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
				if (record.ReadOnly || record.Temporary)
					continue;
				clbSessions.Items.Add(new SessionItem(record), _OpenSessions.Contains(record));
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// SelectedSessions is rebuilt on every OK press, so an empty press leaves it empty.
			_SelectedSessions.Clear();
			foreach (SessionItem item in clbSessions.CheckedItems)
				_SelectedSessions.Add(item.Record);
			if (_SelectedSessions.Count == 0)
			{
				MsgBox.ShowAlert(this, Messages.Get("Err_Open_NoSessionsSelected"));
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private class SessionItem
		{
			internal readonly SessionRecord Record;

			internal SessionItem(SessionRecord record)
			{
				Record = record;
			}

			/// <summary>
			/// The list box shows this text for each item.
			/// </summary>
			public override string ToString()
			{
				return Record.FormName + " - " + Record.Descriptor;
			}
		}
	}
}
