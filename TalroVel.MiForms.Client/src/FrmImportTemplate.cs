/*
 * Shows a small progress dialog that imports one form template file. Loading the form starts a
 * one-shot timer, and the timer callback hands control back to the UI thread to run the import.
 * The import takes its file from _TemplateFile, which is only read when the timer fires, so it
 * must be set before the dialog is shown. It reports the outcome through _Success and then closes
 * the dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using static TalroVel.MiForms.AnotoProcessor;
using TalroVel.MiForms.Client.Resources;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;

namespace TalroVel.MiForms.Client
{
	/// <summary>
	/// Summary description for FrmImportTemplate.
	/// </summary>
	internal class FrmImportTemplate : System.Windows.Forms.Form
	{
		private Label lblMain;
		private ProgressBar pbMain;
		private Container components;
		internal bool _Success;
		internal string _TemplateFile = "";
		private System.Threading.Timer _ImportTimer;
		private ImportTemplateDelegate importTemplate;

		#region Constructor/Destructor

		public FrmImportTemplate()
		{
			InitializeComponent();
		}

		#endregion

		#region Windows Form Designer generated code

		#region Destructor

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblMain = new System.Windows.Forms.Label();
            this.pbMain = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lblMain
            // 
            this.lblMain.Location = new System.Drawing.Point(8, 11);
            this.lblMain.Name = "lblMain";
            this.lblMain.Size = new System.Drawing.Size(504, 37);
            this.lblMain.TabIndex = 12;
            // 
            // pbMain
            // 
            this.pbMain.Location = new System.Drawing.Point(8, 56);
            this.pbMain.Name = "pbMain";
            this.pbMain.Size = new System.Drawing.Size(504, 32);
            this.pbMain.TabIndex = 11;
            // 
            // FrmImportTemplate
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(522, 95);
            this.ControlBox = false;
            this.Controls.Add(this.lblMain);
            this.Controls.Add(this.pbMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FrmImportTemplate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Importing Form Template";
            this.Load += new System.EventHandler(this.FrmImportTemplate_Load);
            this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		private void FrmImportTemplate_Load(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			this.Text = Branding.Get("Product_Name") + " - " + this.Text;

			// Fires once after 500 ms on a thread-pool thread (the infinite period disables
			// repeats), so the dialog is painted before the import starts.
			_ImportTimer = new System.Threading.Timer(new System.Threading.TimerCallback(HandleImportTimer), null, 500, Timeout.Infinite);

		}

		private void HandleImportTimer(object state)
		{
			importTemplate = new ImportTemplateDelegate(ImportTemplate);
			// Invoke runs ImportTemplate on the UI thread, where the controls may be touched, and
			// blocks this timer thread until it returns.
			base.Invoke(importTemplate);
			
		}

		private delegate void ImportTemplateDelegate();

		private void ImportTemplate()
		{
			Cursor.Current = Cursors.WaitCursor;
			TopMost = true;

			pbMain.Minimum = 0;
			// The bar runs 0 to 13: one step here, one after the import, and pbMain is handed to
			// the manager's import in between.
			pbMain.Maximum = 13;
			pbMain.Step = 1;
			pbMain.PerformStep();

			string label = String.Format(Messages.Get("FrmImportTemplate_ImportingTemplate"), _TemplateFile);
			lblMain.Text = label;
			lblMain.Update();

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			FormManager manager = new FormManager(Globals.Logger);
			TemplateRecord record;

			// importing was a success
			if (manager.ImportTemplate(Globals.Component, Globals.AnotoProcessor, Globals.TemplateDatabase,
				Globals.TemplateDir, Globals.BackgroundImagesDir,
				Globals.TemplateThumbnailDir, _TemplateFile, pbMain, out record, Globals.AllowEncryption))
				_Success = true;
			else // error occurred
				_Success = false;

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

			pbMain.PerformStep();

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			Close();
		}

		#endregion
	}
}
