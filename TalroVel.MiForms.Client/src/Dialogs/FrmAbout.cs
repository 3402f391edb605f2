/*
 * An About dialog whose Load handler fills its title, icon, logo and text from branding and
 * message resources. The licence block comes from the component that the caller assigns through
 * MFC before showing the dialog.
 */
using System;
using System.Windows.Forms;

using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Client.Dialogs
{
	/// <summary>
	/// The product, its version and the component's licence; the client log opens from here.
	/// </summary>
	internal class FrmAbout : System.Windows.Forms.Form
	{
		private MiFormsComponent _MFC;
		private System.Windows.Forms.PictureBox pbLogo;
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Label lblLicense;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnClientLog;

		public FrmAbout()
		{
			InitializeComponent();
		}

		internal MiFormsComponent MFC
		{
			get { return _MFC; }
			set { _MFC = value; }
		}

		private void InitializeComponent()
		{
			this.pbLogo = new System.Windows.Forms.PictureBox();
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblLicense = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnClientLog = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.pbLogo.Location = new System.Drawing.Point(12, 12);
			this.pbLogo.Size = new System.Drawing.Size(64, 64);
			this.pbLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.lblProduct.Location = new System.Drawing.Point(88, 12);
			this.lblProduct.Size = new System.Drawing.Size(280, 64);
			this.lblLicense.Location = new System.Drawing.Point(12, 88);
			this.lblLicense.Size = new System.Drawing.Size(356, 64);
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(293, 160);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnClientLog.Location = new System.Drawing.Point(12, 160);
			this.btnClientLog.Size = new System.Drawing.Size(100, 23);
			this.btnClientLog.Text = "Client Log";
			this.btnClientLog.Click += new System.EventHandler(this.btnClientLog_Click);
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(380, 195);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.pbLogo, this.lblProduct, this.lblLicense, this.btnOK, this.btnClientLog });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.FrmAbout_Load);
			this.ResumeLayout(false);
		}

		private void FrmAbout_Load(object sender, EventArgs e)
		{
			string strProduct = Branding.Get("Product_Name");
			this.Text = strProduct;
			this.Icon = Branding.GetIcon("appicon.ico");
			this.pbLogo.Image = Branding.GetBitmap("product_logo.png");
			this.lblProduct.Text = strProduct + "\n" + Messages.Get("Version") + " " + Application.ProductVersion + "\n" + string.Format(Branding.Get("Copyright"), DateTime.Now.Year);
			// If MFC was never set, or the component has no licence, lblLicense keeps its empty
			// text.
			License license = _MFC != null ? _MFC.License : null;
			if (license != null)
			{
				this.lblLicense.Text = license.Licensee + "\n" + license.Level + "\n" +
					(license.Expires ? license.Expiration.ToShortDateString() : Messages.Get("Never_Expires"));
			}
			// With no client logger, the log button stays disabled.
			this.btnClientLog.Enabled = Globals.Logger != null;
		}

		private void btnClientLog_Click(object sender, EventArgs e)
		{
			new FrmClientLog().ShowDialog(this);
		}
	}
}
