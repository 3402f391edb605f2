/*
 * Lets the user edit the client's network settings: server address and ports, customer name,
 * proxy, timeout and connection options. On load, every control is filled from Globals.SuperPrefs
 * and EnableControls then sets which controls can be edited. On OK with the server enabled, the
 * fields are trimmed, checked by CheckValidParameters and then tried against the server through
 * CheckValidServer, in that order, before anything is saved. The form's controls are the only
 * state these methods share, and preferences are written only when OK gets past every check.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Server.Error;
using TalroVel.MiForms.Client.Resources;

#endregion

namespace TalroVel.MiForms.Client.Dialogs
{
	/// <summary>
	/// Three checkboxes sit above the tab control and apply to the whole dialog. Server, proxy and
	/// advanced fields are split across three tab pages.
	/// </summary>
	internal class FrmNetworkSetup : System.Windows.Forms.Form
	{
		private Button btnCancel;
		private Button btnOK;
		private TextBox ieProxyUsername;
		private CheckBox cbUseServer;
		private CheckBox cbAlwaysConnected;
		private TextBox ieServerHostname;
		private TextBox iePort;
		private TextBox ieSecurePort;
		private Label lblPort;
		private Label lblHostname;
		private Label lblSecurePort;
		private Label lblProxyPassword;
		private Label lblProxyUsername;
		private Label lblCustomerID;
		private TextBox ieCustomerID;
		private System.ComponentModel.Container components;
		private TextBox tbProxyPassword;
		private Button btnHelp;
		private TextBox ieTimeout;
		private Label lblTimeout;
		private Label lblSeconds;
		private TextBox iePath;
		private Label label1;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private TabPage tabPage3;
		private TextBox ieProxyPort;
		private Label lblProxyPort;
		private TextBox ieProxyServer;
		private Label lblProxyServer;
		private CheckBox cbDefaultProxy;
		private CheckBox cbUseAgent;
		/// <summary>
		/// Starts hidden in the designer, and EnableControls decides whether it is shown.
		/// </summary>
		private CheckBox cbUseSingleSignOn;
		/// <summary>
		/// Chooses which of the two port fields CheckValidServer sends and whether SSL is set.
		/// </summary>
		private CheckBox cbSecureCxn;

		internal FrmNetworkSetup()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing &&
				components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Because btnOK is the AcceptButton, pressing Enter runs btnOK_Click. btnCancel is the
		/// CancelButton with DialogResult Cancel, so Escape closes the dialog. The secure port box
		/// starts disabled until EnableControls runs.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmNetworkSetup));
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			cbUseServer = new System.Windows.Forms.CheckBox();
			cbAlwaysConnected = new System.Windows.Forms.CheckBox();
			this.iePath = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ieCustomerID = new System.Windows.Forms.TextBox();
			this.lblCustomerID = new System.Windows.Forms.Label();
			this.cbSecureCxn = new System.Windows.Forms.CheckBox();
			this.lblSecurePort = new System.Windows.Forms.Label();
			this.ieSecurePort = new System.Windows.Forms.TextBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.lblHostname = new System.Windows.Forms.Label();
			this.ieServerHostname = new System.Windows.Forms.TextBox();
			this.iePort = new System.Windows.Forms.TextBox();
			this.tbProxyPassword = new System.Windows.Forms.TextBox();
			this.ieProxyUsername = new System.Windows.Forms.TextBox();
			this.lblProxyPassword = new System.Windows.Forms.Label();
			this.lblProxyUsername = new System.Windows.Forms.Label();
			this.btnHelp = new System.Windows.Forms.Button();
			this.lblSeconds = new System.Windows.Forms.Label();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.ieTimeout = new System.Windows.Forms.TextBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.ieProxyPort = new System.Windows.Forms.TextBox();
			this.lblProxyPort = new System.Windows.Forms.Label();
			this.ieProxyServer = new System.Windows.Forms.TextBox();
			this.lblProxyServer = new System.Windows.Forms.Label();
			this.cbDefaultProxy = new System.Windows.Forms.CheckBox();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.cbUseAgent = new System.Windows.Forms.CheckBox();
			this.cbUseSingleSignOn = new System.Windows.Forms.CheckBox();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(265, 305);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(89, 31);
			this.btnCancel.TabIndex = 91;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(169, 305);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(88, 31);
			this.btnOK.TabIndex = 90;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// cbUseServer
			// 
			this.cbUseServer.Location = new System.Drawing.Point(8, 10);
			this.cbUseServer.Name = "cbUseServer";
			this.cbUseServer.Size = new System.Drawing.Size(104, 24);
			this.cbUseServer.TabIndex = 0;
			this.cbUseServer.Text = "Use server";
			this.cbUseServer.CheckedChanged += new System.EventHandler(this.cbUseServer_CheckedChanged);
			// 
			// cbAlwaysConnected
			// 
			this.cbAlwaysConnected.Location = new System.Drawing.Point(8, 40);
			this.cbAlwaysConnected.Name = "cbAlwaysConnected";
			this.cbAlwaysConnected.Size = new System.Drawing.Size(368, 24);
			this.cbAlwaysConnected.TabIndex = 1;
			this.cbAlwaysConnected.Text = "Always connected to network (disable network confirmation dialogs)";
			// 
			// iePath
			// 
			this.iePath.Location = new System.Drawing.Point(106, 43);
			this.iePath.Multiline = false;
			this.iePath.Name = "iePath";
			this.iePath.Size = new System.Drawing.Size(305, 24);
			this.iePath.TabIndex = 4;
			this.iePath.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(40, 43);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(60, 24);
			this.label1.TabIndex = 9;
			this.label1.Text = "URL Prefix";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ieCustomerID
			// 
			this.ieCustomerID.Location = new System.Drawing.Point(106, 73);
			this.ieCustomerID.Multiline = false;
			this.ieCustomerID.Name = "ieCustomerID";
			this.ieCustomerID.Size = new System.Drawing.Size(305, 24);
			this.ieCustomerID.TabIndex = 5;
			this.ieCustomerID.Text = "";
			// 
			// lblCustomerID
			// 
			this.lblCustomerID.Location = new System.Drawing.Point(2, 73);
			this.lblCustomerID.Name = "lblCustomerID";
			this.lblCustomerID.Size = new System.Drawing.Size(98, 24);
			this.lblCustomerID.TabIndex = 6;
			this.lblCustomerID.Text = "Customer Name";
			this.lblCustomerID.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbSecureCxn
			// 
			this.cbSecureCxn.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbSecureCxn.Location = new System.Drawing.Point(150, 103);
			this.cbSecureCxn.Name = "cbSecureCxn";
			this.cbSecureCxn.Size = new System.Drawing.Size(139, 24);
			this.cbSecureCxn.TabIndex = 7;
			this.cbSecureCxn.Text = "Secure Connection";
			this.cbSecureCxn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbSecureCxn.CheckedChanged += new System.EventHandler(this.cbSecureCxn_CheckedChanged);
			// 
			// lblSecurePort
			// 
			this.lblSecurePort.Location = new System.Drawing.Point(295, 103);
			this.lblSecurePort.Name = "lblSecurePort";
			this.lblSecurePort.Size = new System.Drawing.Size(71, 21);
			this.lblSecurePort.TabIndex = 5;
			this.lblSecurePort.Text = "Secure port";
			this.lblSecurePort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ieSecurePort
			// 
			this.ieSecurePort.Enabled = false;
			this.ieSecurePort.Location = new System.Drawing.Point(371, 103);
			this.ieSecurePort.Multiline = false;
			this.ieSecurePort.Name = "ieSecurePort";
			this.ieSecurePort.Size = new System.Drawing.Size(40, 24);
			this.ieSecurePort.TabIndex = 8;
			this.ieSecurePort.Text = "";
			// 
			// lblPort
			// 
			this.lblPort.Location = new System.Drawing.Point(68, 103);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(32, 16);
			this.lblPort.TabIndex = 3;
			this.lblPort.Text = "Port";
			this.lblPort.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblHostname
			// 
			this.lblHostname.Location = new System.Drawing.Point(44, 13);
			this.lblHostname.Name = "lblHostname";
			this.lblHostname.Size = new System.Drawing.Size(56, 16);
			this.lblHostname.TabIndex = 2;
			this.lblHostname.Text = "Hostname";
			this.lblHostname.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ieServerHostname
			// 
			this.ieServerHostname.Location = new System.Drawing.Point(106, 13);
			this.ieServerHostname.Multiline = false;
			this.ieServerHostname.Name = "ieServerHostname";
			this.ieServerHostname.Size = new System.Drawing.Size(305, 24);
			this.ieServerHostname.TabIndex = 3;
			this.ieServerHostname.Text = "";
			// 
			// iePort
			// 
			this.iePort.Location = new System.Drawing.Point(106, 103);
			this.iePort.Multiline = false;
			this.iePort.Name = "iePort";
			this.iePort.Size = new System.Drawing.Size(40, 24);
			this.iePort.TabIndex = 6;
			this.iePort.Text = "";
			// 
			// tbProxyPassword
			// 
			this.tbProxyPassword.Location = new System.Drawing.Point(85, 122);
			this.tbProxyPassword.Name = "tbProxyPassword";
			this.tbProxyPassword.PasswordChar = '*';
			this.tbProxyPassword.Size = new System.Drawing.Size(160, 20);
			this.tbProxyPassword.TabIndex = 4;
			// 
			// ieProxyUsername
			// 
			this.ieProxyUsername.Location = new System.Drawing.Point(85, 92);
			this.ieProxyUsername.Multiline = false;
			this.ieProxyUsername.Name = "ieProxyUsername";
			this.ieProxyUsername.Size = new System.Drawing.Size(160, 24);
			this.ieProxyUsername.TabIndex = 3;
			this.ieProxyUsername.Text = "";
			// 
			// lblProxyPassword
			// 
			this.lblProxyPassword.Location = new System.Drawing.Point(23, 122);
			this.lblProxyPassword.Name = "lblProxyPassword";
			this.lblProxyPassword.Size = new System.Drawing.Size(56, 23);
			this.lblProxyPassword.TabIndex = 3;
			this.lblProxyPassword.Text = "Password";
			this.lblProxyPassword.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblProxyUsername
			// 
			this.lblProxyUsername.Location = new System.Drawing.Point(23, 92);
			this.lblProxyUsername.Name = "lblProxyUsername";
			this.lblProxyUsername.Size = new System.Drawing.Size(56, 23);
			this.lblProxyUsername.TabIndex = 2;
			this.lblProxyUsername.Text = "Username";
			this.lblProxyUsername.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnHelp.Location = new System.Drawing.Point(361, 305);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(88, 31);
			this.btnHelp.TabIndex = 92;
			this.btnHelp.Text = "Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// lblSeconds
			// 
			this.lblSeconds.Location = new System.Drawing.Point(154, 28);
			this.lblSeconds.Name = "lblSeconds";
			this.lblSeconds.Size = new System.Drawing.Size(56, 23);
			this.lblSeconds.TabIndex = 7;
			this.lblSeconds.Text = "seconds";
			// 
			// lblTimeout
			// 
			this.lblTimeout.Location = new System.Drawing.Point(44, 14);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.Size = new System.Drawing.Size(56, 23);
			this.lblTimeout.TabIndex = 6;
			this.lblTimeout.Text = "Timeout";
			this.lblTimeout.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ieTimeout
			// 
			this.ieTimeout.Location = new System.Drawing.Point(106, 14);
			this.ieTimeout.Multiline = false;
			this.ieTimeout.Name = "ieTimeout";
			this.ieTimeout.Size = new System.Drawing.Size(48, 24);
			this.ieTimeout.TabIndex = 5;
			this.ieTimeout.Text = "";
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Location = new System.Drawing.Point(8, 126);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(445, 174);
			this.tabControl1.TabIndex = 2;
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage1.Controls.Add(this.iePath);
			this.tabPage1.Controls.Add(this.ieCustomerID);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Controls.Add(this.iePort);
			this.tabPage1.Controls.Add(this.ieServerHostname);
			this.tabPage1.Controls.Add(this.lblCustomerID);
			this.tabPage1.Controls.Add(this.lblHostname);
			this.tabPage1.Controls.Add(this.cbSecureCxn);
			this.tabPage1.Controls.Add(this.lblPort);
			this.tabPage1.Controls.Add(this.lblSecurePort);
			this.tabPage1.Controls.Add(this.ieSecurePort);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(437, 148);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Server Settings";
			// 
			// tabPage2
			// 
			this.tabPage2.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage2.Controls.Add(this.ieProxyPort);
			this.tabPage2.Controls.Add(this.lblProxyPort);
			this.tabPage2.Controls.Add(this.ieProxyServer);
			this.tabPage2.Controls.Add(this.lblProxyServer);
			this.tabPage2.Controls.Add(this.cbDefaultProxy);
			this.tabPage2.Controls.Add(this.tbProxyPassword);
			this.tabPage2.Controls.Add(this.lblProxyPassword);
			this.tabPage2.Controls.Add(this.ieProxyUsername);
			this.tabPage2.Controls.Add(this.lblProxyUsername);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(437, 148);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Proxy Settings";
			// 
			// ieProxyPort
			// 
			this.ieProxyPort.Location = new System.Drawing.Point(107, 57);
			this.ieProxyPort.Multiline = false;
			this.ieProxyPort.Name = "ieProxyPort";
			this.ieProxyPort.Size = new System.Drawing.Size(71, 24);
			this.ieProxyPort.TabIndex = 2;
			this.ieProxyPort.Text = "";
			// 
			// lblProxyPort
			// 
			this.lblProxyPort.Location = new System.Drawing.Point(45, 57);
			this.lblProxyPort.Name = "lblProxyPort";
			this.lblProxyPort.Size = new System.Drawing.Size(56, 23);
			this.lblProxyPort.TabIndex = 8;
			this.lblProxyPort.Text = "Port";
			this.lblProxyPort.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ieProxyServer
			// 
			this.ieProxyServer.Location = new System.Drawing.Point(107, 27);
			this.ieProxyServer.Multiline = false;
			this.ieProxyServer.Name = "ieProxyServer";
			this.ieProxyServer.Size = new System.Drawing.Size(314, 24);
			this.ieProxyServer.TabIndex = 1;
			this.ieProxyServer.Text = "";
			// 
			// lblProxyServer
			// 
			this.lblProxyServer.Location = new System.Drawing.Point(45, 27);
			this.lblProxyServer.Name = "lblProxyServer";
			this.lblProxyServer.Size = new System.Drawing.Size(56, 23);
			this.lblProxyServer.TabIndex = 6;
			this.lblProxyServer.Text = "Server";
			this.lblProxyServer.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbDefaultProxy
			// 
			this.cbDefaultProxy.AutoSize = true;
			this.cbDefaultProxy.Location = new System.Drawing.Point(26, 6);
			this.cbDefaultProxy.Name = "cbDefaultProxy";
			this.cbDefaultProxy.Size = new System.Drawing.Size(152, 17);
			this.cbDefaultProxy.TabIndex = 0;
			this.cbDefaultProxy.Text = "Use Default Proxy Settings";
			this.cbDefaultProxy.UseVisualStyleBackColor = true;
			this.cbDefaultProxy.CheckedChanged += new System.EventHandler(this.cbDefaultProxy_CheckedChanged);
			// 
			// tabPage3
			// 
			this.tabPage3.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage3.Controls.Add(this.lblSeconds);
			this.tabPage3.Controls.Add(this.lblTimeout);
			this.tabPage3.Controls.Add(this.ieTimeout);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage3.Size = new System.Drawing.Size(437, 148);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Advanced Settings";
			// 
			// cbUseAgent
			// 
			this.cbUseAgent.Location = new System.Drawing.Point(8, 68);
			this.cbUseAgent.Name = "cbUseAgent";
			this.cbUseAgent.Size = new System.Drawing.Size(345, 24);
			this.cbUseAgent.TabIndex = 93;
			this.cbUseAgent.Text = "Use agent, do not perform automatic network tasks";
			// 
			// cbUseSingleSignOn
			// 
			this.cbUseSingleSignOn.Location = new System.Drawing.Point(8, 98);
			this.cbUseSingleSignOn.Name = "cbUseSingleSignOn";
			this.cbUseSingleSignOn.Size = new System.Drawing.Size(345, 24);
			this.cbUseSingleSignOn.TabIndex = 93;
			this.cbUseSingleSignOn.Text = "Use Single Sign-On (Automatically log in as";
			this.cbUseSingleSignOn.Visible = false;
			// 
			// FrmNetworkSetup
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(457, 341);
			this.Controls.Add(this.cbUseSingleSignOn);
			this.Controls.Add(this.cbUseAgent);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.cbAlwaysConnected);
			this.Controls.Add(this.cbUseServer);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = (System.Drawing.Icon) (resources.GetObject("$this.Icon"));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmNetworkSetup";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Network Setup";
			this.Load += new System.EventHandler(this.FrmNetworkSetup_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.FrmNetworkSetup_HelpRequested);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Stops at the first bad field and shows that field's message. Convert.ToInt32 throws on
		/// empty or non-numeric text and on values outside the Int32 range, so the catch blocks
		/// report those as invalid. Values of zero or below are rejected, and there is no upper
		/// limit.
		/// </summary>
		private bool CheckValidParameters()
		{
			// Server must be specified
			if (string.IsNullOrEmpty(ieServerHostname.Text))
			{
				// Hostname and customer name are trimmed before this check, so text of only spaces
				// counts as empty.
				MsgBox.ShowAlert(this, Messages.Get("Err_Network_ServerNotSpecified"));
				return false;
			}

			// CID must be specified
			if (string.IsNullOrEmpty(ieCustomerID.Text))
			{
				MsgBox.ShowAlert(this, Messages.Get("Err_Network_CIDNotSpecified"));
				return false;
			}

            // Must specify valid port number
			int portnum;
			try
			{
				// For example, "8080" gives 8080 and passes, "0" reaches the alert below, and
				// "80a" throws and goes to the catch block.
				portnum = Convert.ToInt32(iePort.Text);

			    if (portnum < 1)
			    {
			        MsgBox.ShowAlert(this, Messages.Get("Err_Network_InvalidPort"));
			        return false;
			    }
			}
			catch (Exception e)
			{
				MsgBox.ShowAlert(this, Messages.Get("Err_Network_InvalidPort"));
				Globals.Logger.LogException(e);
				return false;
			}

            // Must also specify valid secure port number
			try
			{
				// The secure port is required even when Secure Connection is unchecked, because
				// CheckValidServer may still need either port.
				portnum = Convert.ToInt32(ieSecurePort.Text);

			    if (portnum < 1)
			    {
			        MsgBox.ShowAlert(this, Messages.Get("Err_Network_InvalidSecurePort"));
			        return false;
			    }
			}
			catch (Exception e)
			{
				MsgBox.ShowAlert(this, Messages.Get("Err_Network_InvalidSecurePort"));
				Globals.Logger.LogException(e);
				return false;
			}

            // Must also specify valid proxy port number
		    if (!cbDefaultProxy.Checked)
		    {
		        // With default proxy settings on, the proxy port box is disabled and its text is
		        // not checked at all.
		        try
		        {
                    portnum = Convert.ToInt32(ieProxyPort.Text);

                    if (portnum < 1)
                    {
                        MsgBox.ShowAlert(this, Messages.Get("Err_Network_InvalidProxyPort"));
                        return false;
                    }
                }
		        catch (Exception e)
		        {
		            MsgBox.ShowAlert(this, Messages.Get("Err_Network_InvalidProxyPort"));
		            Globals.Logger.LogException(e);
		            return false;
		        }
		    }

		    // Timeout should also be valid positive number
			try
			{
				// The port variable is reused here to hold the timeout value.
				portnum = Convert.ToInt32(ieTimeout.Text);

			    if (portnum < 1)
			    {
			        MsgBox.ShowAlert(this, Messages.Get("Err_Network_InvalidTimeout"));
			        return false;
			    }
			}
			catch (Exception e)
			{
				MsgBox.ShowAlert(this, Messages.Get("Err_Network_InvalidTimeout"));
				Globals.Logger.LogException(e);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Check if the server setup is OK
		/// </summary>
		/// <returns>success of the server</returns>
		private ServerResponse CheckValidServer()
		{
			// Setup the webservice interface
			WebserviceInterfaceEx WSInterface = new WebserviceInterfaceEx();

			// Each check builds a new interface from the current field text, not from saved
			// preferences, so unsaved edits are what gets tested.
			WSInterface.NetworkSettings.Server = ieServerHostname.Text;

			// Determine which port to use
			if (cbSecureCxn.Checked)
			{
				// These conversions rely on CheckValidParameters having passed, because an invalid
				// port would throw here.
				WSInterface.NetworkSettings.Port = System.Convert.ToInt32(ieSecurePort.Text);
				WSInterface.NetworkSettings.SSL = true;
			}
			else
			{
				WSInterface.NetworkSettings.Port = System.Convert.ToInt32(iePort.Text);
				WSInterface.NetworkSettings.SSL = false;
			}

			// The timeout and proxy fields are not passed to this check.
			WSInterface.NetworkSettings.URLPrefix = iePath.Text;
			WSInterface.Credentials.CustomerName = ieCustomerID.Text;

			// Attempt to verify the server
			Cursor.Current = Cursors.WaitCursor;
			// The call blocks the UI thread, so the wait cursor is the only feedback until it
			// returns.
			ServerResponse response = WSInterface.VerifyServer();
			Cursor.Current = Cursors.Default;
			return response;
		}

		/// <summary>
		/// Path, proxy server, proxy port and proxy password are left as entered.
		/// </summary>
		private void TrimFields()
		{
			ieServerHostname.Text = ieServerHostname.Text.Trim();
			iePort.Text = iePort.Text.Trim();
			ieSecurePort.Text = ieSecurePort.Text.Trim();
			ieTimeout.Text = ieTimeout.Text.Trim();
			ieProxyUsername.Text = ieProxyUsername.Text.Trim();
			ieCustomerID.Text = ieCustomerID.Text.Trim(); 
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Validation and the server check run only when the server is enabled. With it off,
			// every field is saved as entered.
			if (cbUseServer.Checked)
			{
				// Trimming runs before validation, so the trimmed text is both checked and saved.
				TrimFields();
				if (!CheckValidParameters())
				{
					return;
				}

				// The proxy password is left out of this log line.
				Globals.Logger.LogMessage("Attempting to configure network: " + ieServerHostname.Text + " -- " + iePort.Text + " -- " + ieSecurePort.Text + " -- " + ieCustomerID.Text + " -- " + ieTimeout.Text);

				// Verify the server using the settings specified
				ServerResponse response = CheckValidServer();
				// A failed verify shows the product-branded error together with the response
				// details.
				if (!response.Success)
				{
					NetworkUtil.ShowNetworkErrorMessage(this, String.Format(Messages.Get("Err_Network_InvalidServer"), Branding.Get("Product_Name")), false, response);
					// Returning leaves the dialog open with nothing written to preferences.
					return;
				}

				// Check for invalid CID
				AuthenticationError err = response.Error as AuthenticationError;
				// A successful response can still carry an authentication error, so an unknown
				// customer name is caught only here, after the Success check.
				if (err != null && err.CustomerNotFound)
				{
					MsgBox.ShowAlert(this, Messages.Get("AuthError_CustomerNotFound"));
					return;
				}
			}

			// All fields are written whenever this point is reached, including those left
			// unchecked while the server is off. Ports and timeout are stored as their text, not
			// as numbers.
			Globals.SuperPrefs.Set("Network_UseServer", cbUseServer.Checked);
			Globals.SuperPrefs.Set("Network_AlwaysConnected", cbAlwaysConnected.Checked);
            Globals.SuperPrefs.Set("Network_UseAgent", cbUseAgent.Checked);
			Globals.SuperPrefs.Set("Network_HostName", ieServerHostname.Text);
			Globals.SuperPrefs.Set("Network_Path", iePath.Text);
			Globals.SuperPrefs.Set("Network_Port", iePort.Text);
			Globals.SuperPrefs.Set("Network_SecurePort", ieSecurePort.Text);
			Globals.SuperPrefs.Set("Network_Timeout", ieTimeout.Text);
			Globals.SuperPrefs.Set("Network_ProxyUsername", ieProxyUsername.Text);
			Globals.SuperPrefs.Set("Network_ProxyPassword", tbProxyPassword.Text);
			Globals.SuperPrefs.Set("Network_CustomerName", ieCustomerID.Text);
			Globals.SuperPrefs.Set("Network_UseHTTPS", cbSecureCxn.Checked);
            Globals.SuperPrefs.Set("Network_DefaultProxy", cbDefaultProxy.Checked); 
            Globals.SuperPrefs.Set("Network_ProxyServer", ieProxyServer.Text);
            Globals.SuperPrefs.Set("Network_ProxyPort", ieProxyPort.Text);

		    // The sign-on choice is stored only while its checkbox is visible, which means a
		    // domain user with auto-login allowed.
		    if (cbUseSingleSignOn.Visible)
		    {
		        // The sign-on checkbox is reloaded from preferences by EnableControls, so a
		        // difference here means the user changed it in this session.
		        if (Globals.SuperPrefs.GetBool("Network_UseSingleSignOn") != cbUseSingleSignOn.Checked)
		        {
                    // Single sign-on turned off, so a login is required
		            if (!cbUseSingleSignOn.Checked)
		            {
                        // Turning sign-on back on does not clear this flag.
                        Globals.SuperPrefs.Set("RequireLogin", true);
		            }
		        }

		        Globals.SuperPrefs.Set("Network_UseSingleSignOn", cbUseSingleSignOn.Checked);
		    }

			// The OK button has no DialogResult of its own, so the dialog closes only when this
			// line is reached.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Nothing is written to preferences on cancel.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// These string fields are filled directly from preferences, so a field with nothing stored
		/// stays as the preference store returns it.
		/// </summary>
		private void FrmNetworkSetup_Load(object sender, EventArgs e)
		{
			cbUseServer.Checked = Globals.SuperPrefs.GetBool("Network_UseServer");
			cbAlwaysConnected.Checked = Globals.SuperPrefs.GetBool("Network_AlwaysConnected");
            cbUseAgent.Checked = Globals.SuperPrefs.GetBool("Network_UseAgent");

			ieServerHostname.Text = Globals.SuperPrefs.Get("Network_HostName");
			// The path falls back to "MFS" when no preference is stored.
			iePath.Text = Globals.SuperPrefs.Get("Network_Path", "MFS");
			iePort.Text = Globals.SuperPrefs.Get("Network_Port");
			ieSecurePort.Text = Globals.SuperPrefs.Get("Network_SecurePort");
			ieTimeout.Text = Globals.SuperPrefs.Get("Network_Timeout");
			ieCustomerID.Text = Globals.SuperPrefs.Get("Network_CustomerName");

			ieProxyUsername.Text = Globals.SuperPrefs.Get("Network_ProxyUsername");
			tbProxyPassword.Text = Globals.SuperPrefs.Get("Network_ProxyPassword");

			// Setting this checkbox fires cbSecureCxn_CheckedChanged, which enables the secure
			// port box from this checkbox alone.
			cbSecureCxn.Checked = Globals.SuperPrefs.GetBool("Network_UseHTTPS");

            cbDefaultProxy.Checked = Globals.SuperPrefs.GetBool("Network_DefaultProxy");
            ieProxyServer.Text = Globals.SuperPrefs.Get("Network_ProxyServer");
            ieProxyPort.Text = Globals.SuperPrefs.Get("Network_ProxyPort");

			// Setting the checkboxes above fires their CheckedChanged handlers. This call settles
			// every enabled state once all values are loaded.
			EnableControls();
		}

		/// <summary>
		/// Most controls follow Use server. The proxy server and port follow only the default-proxy
		/// checkbox, but the proxy username and password follow Use server.
		/// </summary>
		private void EnableControls()
		{
            cbAlwaysConnected.Enabled = cbUseServer.Checked;
			cbUseAgent.Enabled = cbUseServer.Checked;
            cbUseSingleSignOn.Enabled = cbUseServer.Checked;
		    // Visibility is recomputed on every call from FrmMain.IsDomainUser, and the caption is
		    // taken from FrmMain.SingleSignOnSettingText.
		    cbUseSingleSignOn.Visible = FrmMain.IsDomainUser();
            cbUseSingleSignOn.Text = FrmMain.SingleSignOnSettingText();
            // Each call reloads the stored value, so toggling Use server discards an unsaved
            // sign-on choice.
            cbUseSingleSignOn.Checked = Globals.SuperPrefs.GetBool("Network_UseSingleSignOn"); 
			ieServerHostname.Enabled = cbUseServer.Checked;
			iePort.Enabled = cbUseServer.Checked;
			// The secure port is editable only when both the server and the secure connection are
			// on.
			if (cbUseServer.Checked)
			{
				ieSecurePort.Enabled = cbSecureCxn.Checked;
			}
			else
			{
				// This branch runs only when the server is unchecked, so it always disables the
				// secure port.
				ieSecurePort.Enabled = cbUseServer.Checked;
			}
			ieTimeout.Enabled = cbUseServer.Checked;
			ieCustomerID.Enabled = cbUseServer.Checked;
			ieProxyUsername.Enabled = cbUseServer.Checked;
			tbProxyPassword.Enabled = cbUseServer.Checked;

			lblHostname.Enabled = cbUseServer.Checked;
			iePath.Enabled = cbUseServer.Checked;
			lblPort.Enabled = cbUseServer.Checked;
			lblSecurePort.Enabled = cbUseServer.Checked;
			// Disabling the secure checkbox here keeps cbSecureCxn_CheckedChanged from re-enabling
			// the secure port while the server is off.
			cbSecureCxn.Enabled = cbUseServer.Checked;
			lblProxyUsername.Enabled = cbUseServer.Checked;
			lblProxyPassword.Enabled = cbUseServer.Checked;
			lblCustomerID.Enabled = cbUseServer.Checked;

            // Proxy setting enabled state
            UpdateProxyFields();

		    // This must stay after the visibility set from IsDomainUser, or that set would
		    // override it.
		    if (!Globals.AllowAutoLogin())
		    {
		        cbUseSingleSignOn.Visible = false;
		    }
		}

		/// <summary>
		/// This recomputes the whole enabled state, not just the controls that depend on the
		/// server.
		/// </summary>
		private void cbUseServer_CheckedChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		/// <summary>
		/// Pressing F1 raises HelpRequested and opens the network topic in the help file.
		/// </summary>
		private void FrmNetworkSetup_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			Help.ShowHelp(this, Globals.HelpFile, HelpNavigator.Topic, "dg_network.htm");
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			// The help handler ignores its event arguments, so null is passed.
			FrmNetworkSetup_HelpRequested(this, null);
		}

		/// <summary>
		/// This handler also fires when Load sets the checkbox, before EnableControls runs.
		/// </summary>
		private void cbSecureCxn_CheckedChanged(object sender, EventArgs e)
		{
			// This toggles on the secure checkbox alone. That checkbox is itself disabled while
			// the server is off.
			ieSecurePort.Enabled = cbSecureCxn.Checked;
		}

        /// <summary>
        /// When default proxy is checked, the server and port boxes and their labels are disabled,
        /// but their text is kept and still saved on OK.
        /// </summary>
        private void UpdateProxyFields()
        {
            lblProxyServer.Enabled = !cbDefaultProxy.Checked;
            ieProxyServer.Enabled = !cbDefaultProxy.Checked;
            lblProxyPort.Enabled = !cbDefaultProxy.Checked;
            ieProxyPort.Enabled = !cbDefaultProxy.Checked;
        }

        /// <summary>
        /// Proxy fields react immediately, without running the full EnableControls pass.
        /// </summary>
        private void cbDefaultProxy_CheckedChanged(object sender, EventArgs e)
        {
            UpdateProxyFields();
        }
    }
}
