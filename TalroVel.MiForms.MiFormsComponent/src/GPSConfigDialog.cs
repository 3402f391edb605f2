/*
 * Lets the user pick the GPS receiver type, serial port, baud rate and reset flag. The constructor
 * fills the type list from every GPSType value and the baud list from BAUD_RATES. It then shows
 * the stored preferences, or defaults when Prefs is null. OK checks the baud text, writes the four
 * preference keys and closes with DialogResult.OK. Cancel closes through its DialogResult without
 * writing anything.
 */
using System;
using System.Windows.Forms;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Asks for the GPS receiver's settings: its type, serial port number, baud rate and whether a
	/// reset is sent when the port opens. OK stores them in the preferences GPSDevice reads.
	/// </summary>
	internal class GPSConfigDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Offered as strings only; cbBaud keeps the default editable style, so other rates can be
		/// typed and are checked on OK.
		/// </summary>
		private static readonly int[] BAUD_RATES = new int[] { 4800, 9600, 19200, 38400, 57600, 115200 };

		private ComboBox cbType;
		private NumericUpDown nudPort;
		private ComboBox cbBaud;
		private CheckBox chkReset;
		private Button btnOK;
		private Button btnCancel;

		internal GPSConfigDialog()
		{
			InitializeComponent();

			foreach (GPSType xType in Enum.GetValues(typeof(GPSType)))
				cbType.Items.Add(xType);
			foreach (int nBaud in BAUD_RATES)
				cbBaud.Items.Add(nBaud.ToString());

			// The stored settings are shown; the first serial port and 4800 baud, the NMEA rate,
			// when none are stored.
			GPSType xStoredType = GPSType.NMEA_0183_v22;
			int nPort = 1;
			int nStoredBaud = 4800;
			bool bReset = false;
			if (Globals.Prefs != null)
			{
				// A stored type of 0 or less keeps the NMEA_0183_v22 default.
				if (Globals.Prefs.GetNumber("GPSType", 0) > 0)
					xStoredType = (GPSType)Globals.Prefs.GetNumber("GPSType", 0);
				nPort = Globals.Prefs.GetNumber("GPSSerialPort", 1);
				nStoredBaud = Globals.Prefs.GetNumber("GPSBaudRate", 4800);
				bReset = Globals.Prefs.GetBool("GPSReset", false);
			}
			cbType.SelectedItem = xStoredType;
			// Clamped to 1..256 because NumericUpDown.Value throws outside Minimum/Maximum; a
			// stored 300 shows as 256.
			nudPort.Value = Math.Max(nudPort.Minimum, Math.Min(nudPort.Maximum, nPort));
			// Text is set rather than SelectedItem so a stored rate missing from the list, such as
			// 14400, still appears.
			cbBaud.Text = nStoredBaud.ToString();
			chkReset.Checked = bReset;
		}

		private void InitializeComponent()
		{
			Label lblType = new Label();
			Label lblPort = new Label();
			Label lblBaud = new Label();
			this.cbType = new ComboBox();
			this.nudPort = new NumericUpDown();
			this.cbBaud = new ComboBox();
			this.chkReset = new CheckBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			((System.ComponentModel.ISupportInitialize)(this.nudPort)).BeginInit();
			this.SuspendLayout();

			lblType.Text = "GPS";
			lblType.Location = new System.Drawing.Point(12, 15);
			lblType.Size = new System.Drawing.Size(80, 20);
			this.cbType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbType.Location = new System.Drawing.Point(100, 12);
			this.cbType.Size = new System.Drawing.Size(160, 21);

			lblPort.Text = "COM";
			lblPort.Location = new System.Drawing.Point(12, 45);
			lblPort.Size = new System.Drawing.Size(80, 20);
			this.nudPort.Location = new System.Drawing.Point(100, 42);
			this.nudPort.Size = new System.Drawing.Size(60, 20);
			this.nudPort.Minimum = 1;
			this.nudPort.Maximum = 256;

			lblBaud.Text = "Baud";
			lblBaud.Location = new System.Drawing.Point(12, 75);
			lblBaud.Size = new System.Drawing.Size(80, 20);
			this.cbBaud.Location = new System.Drawing.Point(100, 72);
			this.cbBaud.Size = new System.Drawing.Size(100, 21);

			this.chkReset.Text = "Reset";
			this.chkReset.Location = new System.Drawing.Point(100, 102);
			this.chkReset.Size = new System.Drawing.Size(160, 20);

			this.btnOK.Text = "OK";
			this.btnOK.Location = new System.Drawing.Point(104, 135);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Click += new EventHandler(this.btnOK_Click);

			this.btnCancel.Text = Globals.rm.GetString("Cancel");
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(185, 135);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(272, 170);
			this.Controls.AddRange(new Control[] { lblType, this.cbType, lblPort, this.nudPort, lblBaud, this.cbBaud, this.chkReset, this.btnOK, this.btnCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GPSConfigDialog";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "GPS";
			((System.ComponentModel.ISupportInitialize)(this.nudPort)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Stores the settings and closes with OK; a baud rate that is not a number keeps the
		/// dialog open.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			int nBaud;
			// Zero or negative rates are refused like non-numeric text, and nothing is saved.
			if (!int.TryParse(cbBaud.Text, out nBaud) || nBaud <= 0)
			{
				cbBaud.Focus();
				return;
			}
			// With no type selected, GPSType.None is stored.
			GPSType xType = cbType.SelectedItem == null ? GPSType.None : (GPSType)cbType.SelectedItem;
			Globals.Prefs.Set("GPSType", (int)xType);
			Globals.Prefs.Set("GPSSerialPort", (int)nudPort.Value);
			Globals.Prefs.Set("GPSBaudRate", nBaud);
			Globals.Prefs.Set("GPSReset", chkReset.Checked);
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
