/*
 * Shows the validation panel in a resizable tool window that stays off the taskbar, with its own
 * coloured title bar. ShowValidationState stores the critical and non-critical counts, sets the
 * title, and recolours the bar. Each colour setter recolours the bar straight away, using the
 * counts last stored.
 */
using System;
using System.Windows.Forms;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Tool window that shows the validation panel apart from the component. Its title bar shows
	/// the state of the errors in the colours set for it: critical errors, only non-critical
	/// errors, or none.
	/// </summary>
	public class FrmFloatingValidation : System.Windows.Forms.Form
	{
		internal UCValidation ucValidation;
		internal PictureBox pbWindowIcon;
		private Panel pnlTitleBar;
		private Label lblTitle;

		private System.Drawing.Color _CriticalValidationErrorsFontColor = System.Drawing.Color.White;
		private System.Drawing.Color _CriticalValidationErrorsTitleBarColor = System.Drawing.Color.Red;
		private System.Drawing.Color _NonCriticalValidationErrorsFontColor = System.Drawing.Color.Black;
		private System.Drawing.Color _NonCriticalValidationErrorsTitleBarColor = System.Drawing.Color.Yellow;
		private System.Drawing.Color _NoValidationErrorsFontColor = System.Drawing.Color.White;
		private System.Drawing.Color _NoValidationErrorsTitleBarColor = System.Drawing.Color.Green;
		/// <summary>
		/// The last counts passed to ShowValidationState, kept so that a colour setter can recolour
		/// the bar without being given the counts again.
		/// </summary>
		private int _nCritical;
		private int _nNonCritical;

		public FrmFloatingValidation()
		{
			InitializeComponent();
			// Starts with zero counts, so the bar first shows the no-error colours.
			ShowValidationState(0, 0, Globals.rm.GetString("No Validation Errors"));
		}

		private void InitializeComponent()
		{
			this.ucValidation = new UCValidation();
			this.pnlTitleBar = new Panel();
			this.pbWindowIcon = new PictureBox();
			this.lblTitle = new Label();
			this.pnlTitleBar.SuspendLayout();
			this.SuspendLayout();
			//
			// pbWindowIcon
			//
			this.pbWindowIcon.Dock = DockStyle.Left;
			this.pbWindowIcon.Name = "pbWindowIcon";
			this.pbWindowIcon.Width = 24;
			this.pbWindowIcon.SizeMode = PictureBoxSizeMode.Zoom;
			//
			// lblTitle
			//
			this.lblTitle.Dock = DockStyle.Fill;
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// pnlTitleBar
			//
			this.pnlTitleBar.Controls.Add(this.lblTitle);
			this.pnlTitleBar.Controls.Add(this.pbWindowIcon);
			this.pnlTitleBar.Dock = DockStyle.Top;
			this.pnlTitleBar.Height = 24;
			this.pnlTitleBar.Name = "pnlTitleBar";
			//
			// ucValidation
			//
			this.ucValidation.Dock = DockStyle.Fill;
			this.ucValidation.Name = "ucValidation";
			//
			// FrmFloatingValidation
			//
			this.ClientSize = new System.Drawing.Size(200, 320);
			this.Controls.Add(this.ucValidation);
			this.Controls.Add(this.pnlTitleBar);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Name = "FrmFloatingValidation";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.pnlTitleBar.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public System.Drawing.Color CriticalValidationErrorsFontColor
		{
			get { return _CriticalValidationErrorsFontColor; }
			// Each colour setter calls ApplyColors, so a new colour shows at once, but only if it
			// belongs to the state currently shown.
			set { _CriticalValidationErrorsFontColor = value; ApplyColors(); }
		}

		public System.Drawing.Color CriticalValidationErrorsTitleBarColor
		{
			get { return _CriticalValidationErrorsTitleBarColor; }
			set { _CriticalValidationErrorsTitleBarColor = value; ApplyColors(); }
		}

		public System.Drawing.Color NonCriticalValidationErrorsFontColor
		{
			get { return _NonCriticalValidationErrorsFontColor; }
			set { _NonCriticalValidationErrorsFontColor = value; ApplyColors(); }
		}

		public System.Drawing.Color NonCriticalValidationErrorsTitleBarColor
		{
			get { return _NonCriticalValidationErrorsTitleBarColor; }
			set { _NonCriticalValidationErrorsTitleBarColor = value; ApplyColors(); }
		}

		public System.Drawing.Color NoValidationErrorsFontColor
		{
			get { return _NoValidationErrorsFontColor; }
			set { _NoValidationErrorsFontColor = value; ApplyColors(); }
		}

		public System.Drawing.Color NoValidationErrorsTitleBarColor
		{
			get { return _NoValidationErrorsTitleBarColor; }
			set { _NoValidationErrorsTitleBarColor = value; ApplyColors(); }
		}

		/// <summary>
		/// Called by the panel after each update with the number of errors of each kind.
		/// </summary>
		internal void ShowValidationState(int nCritical, int nNonCritical, string strTitle)
		{
			_nCritical = nCritical;
			_nNonCritical = nNonCritical;
			lblTitle.Text = strTitle;
			// The same text goes into both the custom bar label and the window caption.
			this.Text = strTitle;
			ApplyColors();
		}

		private void ApplyColors()
		{
			// Critical errors take precedence. For example, 2 critical and 5 non-critical errors
			// show the critical colours. Zero or negative counts for both show the no-error
			// colours.
			if (_nCritical > 0)
			{
				pnlTitleBar.BackColor = _CriticalValidationErrorsTitleBarColor;
				lblTitle.ForeColor = _CriticalValidationErrorsFontColor;
			}
			else if (_nNonCritical > 0)
			{
				pnlTitleBar.BackColor = _NonCriticalValidationErrorsTitleBarColor;
				lblTitle.ForeColor = _NonCriticalValidationErrorsFontColor;
			}
			else
			{
				pnlTitleBar.BackColor = _NoValidationErrorsTitleBarColor;
				lblTitle.ForeColor = _NoValidationErrorsFontColor;
			}
		}
	}
}
