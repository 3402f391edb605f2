/*
 * Shows the login dialog: a list of users that can be viewed as icons or details, a final row for
 * adding a new user, and commands to hide or show users and to open network setup. FrmLogin_Load
 * restores the saved view mode, fills ilIcons and then builds the list with RefreshUsers. The list
 * is built again whenever the hidden filter, a user's hidden flag or the network settings change.
 * Each row's Tag carries its UserRecord, and the OK, double-click and context-menu handlers read
 * it back from there. FrmLogin_FormClosing writes the view mode and column widths back to
 * SuperPrefs, and the next Load reads them again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalroVel.MiForms.Storage.Database;
using TalroVel.MiForms.Client.Resources;
using TalroVel.MiForms.Client;

namespace TalroVel.MiForms.Client.Dialogs
{
    /// <summary>
    /// Lists the users, lets one be picked, added, hidden or shown, and ends with OK and ChosenUser
    /// set.
    /// </summary>
    internal class FrmLogin : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnCancel;

        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// Filled at load time by SetupImageList. Each item's image number is a position in this
        /// list, so UserRecord.IconNum must be below the count of user icons.
        /// </summary>
        private System.Windows.Forms.ImageList ilIcons;
        private System.ComponentModel.IContainer components;
        private XPListview.XPListView xplvUsers;
        private System.Windows.Forms.Button btnNetworkSetup;
        private System.Windows.Forms.CheckBox cbAutomaticLogin;
        private TD.SandBar.SandBarManager sandBarManager1;
        private TD.SandBar.ToolBarContainer leftSandBarDock;
        private TD.SandBar.ToolBarContainer rightSandBarDock;
        private TD.SandBar.ToolBarContainer bottomSandBarDock;
        private TD.SandBar.ToolBarContainer topSandBarDock;
        private TD.SandBar.MenuBar menuBar1;
        private TD.SandBar.ContextMenuBarItem cmbiUsers;
        private TD.SandBar.MenuButtonItem mbiShow;
        private TD.SandBar.MenuButtonItem mbiHide;
        private System.Windows.Forms.CheckBox cbShowHidden;
        private TD.SandBar.ToolBar toolBar1;
        private TD.SandBar.ButtonItem biUserIcons;
        private TD.SandBar.ButtonItem biUserDetails;
        /// <summary>
        /// Set only on the paths that close the dialog with OK.
        /// </summary>
        internal UserRecord ChosenUser;
         
        /// <summary>
        /// Only the controls are built here; users, icons and saved settings are loaded in
        /// FrmLogin_Load.
        /// </summary>
        internal FrmLogin()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, the call comes from finalization and managed objects must
            // not be touched. components owns ilIcons and sandBarManager1, because both were
            // constructed with it.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLogin));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.xplvUsers = new XPListview.XPListView();
            this.ilIcons = new System.Windows.Forms.ImageList(this.components);
            this.btnNetworkSetup = new System.Windows.Forms.Button();
            this.cbAutomaticLogin = new System.Windows.Forms.CheckBox();
            this.sandBarManager1 = new TD.SandBar.SandBarManager(this.components);
            this.leftSandBarDock = new TD.SandBar.ToolBarContainer();
            this.rightSandBarDock = new TD.SandBar.ToolBarContainer();
            this.bottomSandBarDock = new TD.SandBar.ToolBarContainer();
            this.topSandBarDock = new TD.SandBar.ToolBarContainer();
            this.menuBar1 = new TD.SandBar.MenuBar();
            this.cmbiUsers = new TD.SandBar.ContextMenuBarItem();
            this.mbiShow = new TD.SandBar.MenuButtonItem();
            this.mbiHide = new TD.SandBar.MenuButtonItem();
            this.cbShowHidden = new System.Windows.Forms.CheckBox();
            this.toolBar1 = new TD.SandBar.ToolBar();
            this.biUserIcons = new TD.SandBar.ButtonItem();
            this.biUserDetails = new TD.SandBar.ButtonItem();
            this.topSandBarDock.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(433, 354);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(88, 32);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Exit";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(337, 354);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(88, 32);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // xplvUsers
            // 
            this.xplvUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xplvUsers.FullRowSelect = true;
            this.xplvUsers.HideSelection = false;
            this.xplvUsers.LargeImageList = this.ilIcons;
            this.xplvUsers.Location = new System.Drawing.Point(8, 41);
            this.xplvUsers.MultiSelect = false;
            this.xplvUsers.Name = "xplvUsers";
            this.menuBar1.SetSandBarMenu(this.xplvUsers, this.cmbiUsers);
            this.xplvUsers.Size = new System.Drawing.Size(513, 273);
            this.xplvUsers.TabIndex = 0;
            this.xplvUsers.UseCompatibleStateImageBehavior = false;
            this.xplvUsers.DoubleClick += new System.EventHandler(this.xplvUsers_DoubleClick);
            // 
            // ilIcons
            // 
            this.ilIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ilIcons.ImageSize = new System.Drawing.Size(48, 48);
            this.ilIcons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnNetworkSetup
            // 
            this.btnNetworkSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnNetworkSetup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnNetworkSetup.Location = new System.Drawing.Point(11, 354);
            this.btnNetworkSetup.Name = "btnNetworkSetup";
            this.btnNetworkSetup.Size = new System.Drawing.Size(88, 32);
            this.btnNetworkSetup.TabIndex = 1;
            this.btnNetworkSetup.Text = "Network Setup";
            this.btnNetworkSetup.Click += new System.EventHandler(this.btnNetworkSetup_Click);
            // 
            // cbAutomaticLogin
            // 
            this.cbAutomaticLogin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbAutomaticLogin.AutoSize = true;
            this.cbAutomaticLogin.Location = new System.Drawing.Point(16, 322);
            this.cbAutomaticLogin.Name = "cbAutomaticLogin";
            this.cbAutomaticLogin.Size = new System.Drawing.Size(238, 17);
            this.cbAutomaticLogin.TabIndex = 9;
            this.cbAutomaticLogin.Text = "Don\'t show this dialog again (automatic login)";
            // 
            // sandBarManager1
            // 
            this.sandBarManager1.OwnerForm = this;
            // 
            // leftSandBarDock
            // 
            this.leftSandBarDock.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftSandBarDock.Guid = new System.Guid("6754f5e7-ca94-465a-95d4-4a5ea004c495");
            this.leftSandBarDock.Location = new System.Drawing.Point(0, 23);
            this.leftSandBarDock.Manager = this.sandBarManager1;
            this.leftSandBarDock.Name = "leftSandBarDock";
            this.leftSandBarDock.Size = new System.Drawing.Size(0, 368);
            this.leftSandBarDock.TabIndex = 10;
            // 
            // rightSandBarDock
            // 
            this.rightSandBarDock.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightSandBarDock.Guid = new System.Guid("60af2770-05d0-4de5-ac78-fe94cc020032");
            this.rightSandBarDock.Location = new System.Drawing.Point(529, 23);
            this.rightSandBarDock.Manager = this.sandBarManager1;
            this.rightSandBarDock.Name = "rightSandBarDock";
            this.rightSandBarDock.Size = new System.Drawing.Size(0, 368);
            this.rightSandBarDock.TabIndex = 11;
            // 
            // bottomSandBarDock
            // 
            this.bottomSandBarDock.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomSandBarDock.Guid = new System.Guid("1a55a876-6a4d-455a-851e-d2ffedaf655e");
            this.bottomSandBarDock.Location = new System.Drawing.Point(0, 391);
            this.bottomSandBarDock.Manager = this.sandBarManager1;
            this.bottomSandBarDock.Name = "bottomSandBarDock";
            this.bottomSandBarDock.Size = new System.Drawing.Size(529, 0);
            this.bottomSandBarDock.TabIndex = 12;
            // 
            // topSandBarDock
            // 
            this.topSandBarDock.Controls.Add(this.menuBar1);
            this.topSandBarDock.Dock = System.Windows.Forms.DockStyle.Top;
            this.topSandBarDock.Guid = new System.Guid("1156662f-7f5c-4d77-a17c-3feb887aff77");
            this.topSandBarDock.Location = new System.Drawing.Point(0, 0);
            this.topSandBarDock.Manager = this.sandBarManager1;
            this.topSandBarDock.Name = "topSandBarDock";
            this.topSandBarDock.Size = new System.Drawing.Size(529, 23);
            this.topSandBarDock.TabIndex = 13;
            // 
            // menuBar1
            // 
            this.menuBar1.Guid = new System.Guid("ca827640-276b-4933-9d23-61adc4fa3041");
            this.menuBar1.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.cmbiUsers});
            this.menuBar1.Location = new System.Drawing.Point(2, 0);
            this.menuBar1.Name = "menuBar1";
            this.menuBar1.OwnerForm = this;
            this.menuBar1.Size = new System.Drawing.Size(527, 23);
            this.menuBar1.TabIndex = 0;
            this.menuBar1.Text = "menuBar1";
            this.menuBar1.Visible = false;
            // 
            // cmbiUsers
            // 
            // 
            // cmbiUsers.Items
            // 
            this.cmbiUsers.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiShow,
            this.mbiHide});
            this.cmbiUsers.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.cmbiUsers_BeforePopup);
            // 
            // mbiShow
            // 
            this.mbiShow.Icon = ((System.Drawing.Icon)(resources.GetObject("mbiShow.Icon")));
            this.mbiShow.Text = "Show";
            this.mbiShow.Activate += new System.EventHandler(this.mbiShow_Activate);
            // 
            // mbiHide
            // 
            this.mbiHide.Icon = ((System.Drawing.Icon)(resources.GetObject("mbiHide.Icon")));
            this.mbiHide.Text = "Hide";
            this.mbiHide.Activate += new System.EventHandler(this.mbiHide_Activate);
            // 
            // cbShowHidden
            // 
            this.cbShowHidden.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cbShowHidden.AutoSize = true;
            this.cbShowHidden.Location = new System.Drawing.Point(389, 322);
            this.cbShowHidden.Name = "cbShowHidden";
            this.cbShowHidden.Size = new System.Drawing.Size(116, 17);
            this.cbShowHidden.TabIndex = 14;
            this.cbShowHidden.Text = "Show hidden users";
            this.cbShowHidden.CheckedChanged += new System.EventHandler(this.cbShowHidden_CheckedChanged);
            // 
            // toolBar1
            // 
            this.toolBar1.Guid = new System.Guid("30b10bfd-40c9-46ac-8382-67155767f2c7");
            this.toolBar1.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.biUserIcons,
            this.biUserDetails});
            this.toolBar1.Location = new System.Drawing.Point(0, 23);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.Size = new System.Drawing.Size(529, 32);
            this.toolBar1.TabIndex = 15;
            this.toolBar1.Text = "toolBar1";
            // 
            // biUserIcons
            // 
            this.biUserIcons.IconSize = new System.Drawing.Size(24, 24);
            this.biUserIcons.Image = ((System.Drawing.Image)(resources.GetObject("biUserIcons.Image")));
            this.biUserIcons.Padding.Left = 13;
            this.biUserIcons.Padding.Right = 13;
            this.biUserIcons.ToolTipText = "Thumbnail View";
            this.biUserIcons.Activate += new System.EventHandler(this.biUserIcons_Activate);
            // 
            // biUserDetails
            // 
            this.biUserDetails.IconSize = new System.Drawing.Size(24, 24);
            this.biUserDetails.Image = ((System.Drawing.Image)(resources.GetObject("biUserDetails.Image")));
            this.biUserDetails.Padding.Left = 13;
            this.biUserDetails.Padding.Right = 13;
            this.biUserDetails.ToolTipText = "Details View";
            this.biUserDetails.Activate += new System.EventHandler(this.biUserDetails_Activate);
            // 
            // FrmLogin
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(529, 391);
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.cbShowHidden);
            this.Controls.Add(this.leftSandBarDock);
            this.Controls.Add(this.rightSandBarDock);
            this.Controls.Add(this.bottomSandBarDock);
            this.Controls.Add(this.topSandBarDock);
            this.Controls.Add(this.cbAutomaticLogin);
            this.Controls.Add(this.btnNetworkSetup);
            this.Controls.Add(this.xplvUsers);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 250);
            this.Name = "FrmLogin";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.FrmLogin_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmLogin_FormClosing);
            this.topSandBarDock.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        /// <summary>
        /// Either check can hide the network button on its own: the AllowNetworkSetup result or the
        /// SoftwareBuilder feature level.
        /// </summary>
        private void FrmLogin_Load(object sender, System.EventArgs e)
        {
            if(Globals.AllowNetworkSetup()==false)
            {
                btnNetworkSetup.Visible = false;
            }
			// enable the last user used thumbnail or details view
			if(Globals.SuperPrefs.GetNumber("FrmLogin_UserViewMode") == 0)
            {
                // A saved mode of 0 selects icons and any other number selects details. This
                // matches the 0 and 1 that FrmLogin_FormClosing writes.
                biUserIcons.Checked = true;
            } 
			else 
            {
				biUserDetails.Checked = true;
                xplvUsers.View = View.Details;
            }

            // This must run before RefreshUsers, because items are given image indexes into
            // ilIcons.
            SetupImageList();

            // The designer leaves the box unchecked, so a saved true raises CheckedChanged here.
            // cbShowHidden_CheckedChanged then rebuilds the list, and the call on the next line
            // builds it a second time.
            cbShowHidden.Checked = Globals.SuperPrefs.GetBool("ShowHiddenUsers");
            RefreshUsers();
            this.Text = Branding.Get("Product_Name") + " " + Messages.Get("Login");

            // Software Builder - don't display network settings.
            if(Globals.FeatureLevel == LicenseLevel.SoftwareBuilder)
            {
                btnNetworkSetup.Visible = false;
            }

            this.Hide();
            this.Show();

			// Without auto-login permission the checkbox stays hidden and unchecked, so
			// btnOK_Click never turns off RequireLogin.
			if(!Globals.AllowAutoLogin())
			{
				this.cbAutomaticLogin.Visible = false;
			}
		}


        private void SetupImageList()
        {
            // The icon count comes from the message resources, so it must agree with the
            // UserIcons.userN.png bitmaps that exist.
            string numIconsStr = Messages.Get("Num_UserIcons");
            // Convert.ToInt32 throws on text that is not a number.
            int numIcons = Convert.ToInt32(numIconsStr);

            // Clearing first makes the first user icon land at index 0 whenever this method runs.
            ilIcons.Images.Clear();

            // Indexes 0 to numIcons-1 hold the user icons and index numIcons holds the add-user
            // icon. For example, with Num_UserIcons = 8, user1.png to user8.png take 0–7 and
            // user_add.png takes 8.
            for(int i = 1; i <= numIcons; i++)
            {
                // For i = 3 this gives "UserIcons.user3.png".
                string file = "UserIcons.user" + i + ".png";
                System.Drawing.Bitmap icon = Messages.GetBitmap(file);
                
				ilIcons.Images.Add(icon);
            }
            ilIcons.Images.Add(Messages.GetBitmap("user_add.png"));
        }


        /// <summary>
        /// Rebuilds the columns and rows from the user database and the current prefs. The column
        /// set is re-added on every call, and the hidden-user column appears only while
        /// ShowHiddenUsers is true.
        /// </summary>
        private void RefreshUsers()
        {
            this.SuspendLayout();

            xplvUsers.Groups.Clear();
            xplvUsers.Clear();

            // The second argument to GetNumber is the width used when no width has been saved: 100
            // for the three name columns, 130 for last login and 90 for hidden.
            xplvUsers.Columns.Add(
					Messages.Get("Username"), 
					Globals.SuperPrefs.GetNumber("FrmLogin_UsersList_UsernameColumnWidth", 100),
					HorizontalAlignment.Left);
            xplvUsers.Columns.Add(
					Messages.Get("First_Name"), 
					Globals.SuperPrefs.GetNumber("FrmLogin_UsersList_FirstNameColumnWidth", 100),
					HorizontalAlignment.Left);
            xplvUsers.Columns.Add(
					Messages.Get("Last_Name"),
					Globals.SuperPrefs.GetNumber("FrmLogin_UsersList_LastNameColumnWidth", 100),
					HorizontalAlignment.Left);
            xplvUsers.Columns.Add(
					Messages.Get("Last_Login"),
					Globals.SuperPrefs.GetNumber("FrmLogin_UsersList_LastLoginColumnWidth", 130),
					HorizontalAlignment.Left);

            // The hidden-user column exists only while hidden users are shown.
            // FrmLogin_FormClosing checks the column count before saving its width.
            if(Globals.SuperPrefs.GetBool("ShowHiddenUsers"))
            {
                xplvUsers.Columns.Add(
						Messages.Get("Hidden_User"),
						Globals.SuperPrefs.GetNumber("FrmLogin_UsersList_HiddenUserColumnWidth", 90),
						HorizontalAlignment.Left);
            }
            
			int i;
            XPListview.XPListViewItem item;
            for(i = 0; i < Globals.UserDatabase.NumRecords; i++)
            {
                UserRecord record = Globals.UserDatabase.GetRecord(i) as UserRecord;
                // The filter reads ShowHiddenUsers from prefs rather than from the checkbox, so
                // the pref must be written before a rebuild.
                if(record.Hidden && !Globals.SuperPrefs.GetBool("ShowHiddenUsers"))
                    continue;
                // Only users matching the current server mode are listed. Local users are shown in
                // local mode and server users in server mode.
                if(record.ServerUser == Globals.SuperPrefs.GetBool("Network_UseServer"))
                {
                    // The two branches differ only in the fifth cell, Yes or No. The last-login
                    // format is year-month-day with 24-hour time and seconds.
                    if(record.Hidden)
                    {
                        item = new XPListview.XPListViewItem(
                            new string[] { record.UserName, record.FirstName, record.LastName,
                                             record.LastLogin.ToString("yyyy-MM-dd HH:mm:ss"),
                                             Messages.Get("Yes") },
                             record.IconNum);
                    }
                    else
                    {
                        item = new XPListview.XPListViewItem(
                            new string[] { record.UserName, record.FirstName, record.LastName,
                                             record.LastLogin.ToString("yyyy-MM-dd HH:mm:ss"),
                                             Messages.Get("No") },
                             record.IconNum);
                    }

                    // Keeping the record in Tag lets the OK, Hide and Show handlers change or
                    // return the same UserRecord object without looking it up again.
                    item.Tag = record;
                    xplvUsers.Items.Add(item);
                }
            }
            // This row is the "new user" entry. Its image is the last one in ilIcons, which
            // SetupImageList adds last, and its Tag stays null. btnOK_Click and
            // cmbiUsers_BeforePopup both use the null Tag to tell it apart from real users.
            item = new XPListview.XPListViewItem(new string[] { Messages.Get("FrmLogin_NewUser"), "", "", "", "" }, ilIcons.Images.Count - 1);
            xplvUsers.Items.Add(item);

            // Pairs with SuspendLayout at the start of this method.
            this.ResumeLayout();
        }


        /// <summary>
        /// Runs for the OK button, for Enter through AcceptButton, and for a double-click. btnOK
        /// has no designer DialogResult, so the dialog closes only through the code at the end of
        /// this method, and any early return keeps it open.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            if(xplvUsers.SelectedItems.Count == 0)
            {
                MsgBox.ShowAlert(this, Messages.Get("Err_Login_NoUser"));
                return;
            }

            // MultiSelect is off, so index 0 is the one selected row.
            XPListview.XPListViewItem item = xplvUsers.SelectedItems[0] as XPListview.XPListViewItem;
            // A null Tag means the "new user" row was chosen.
            if(item.Tag == null)
            {
                Cursor.Current = Cursors.WaitCursor;
                // A completed add makes the new record the chosen user without a password prompt.
                FrmAddUser frmAddUser = new FrmAddUser();
                if(frmAddUser.ShowDialog() == DialogResult.OK)
                {
                    this.ChosenUser = frmAddUser.AddedUser;
                } else {
                    // If adding a user is cancelled, the login dialog stays open with nothing
                    // chosen.
                    return;
                }
            } else {
                UserRecord record = item.Tag as UserRecord;

                // A password is asked for when the user has one, or always for server users.
                // Cancelling the prompt leaves the login dialog open.
                if(!string.IsNullOrEmpty(record.Password) || record.ServerUser)
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // Only a Cancel result stops the login. Any other result from the password
                    // dialog lets the record through as ChosenUser.
                    FrmLoginPassword frmLoginPassword = new FrmLoginPassword();
                    frmLoginPassword.ChosenRecord = record;
                    if(frmLoginPassword.ShowDialog() == DialogResult.Cancel)
                    {
                        return;
                    }
                }
                this.ChosenUser = record;
            }

            // Automatic login is switched off only after a user has actually been chosen.
            if(cbAutomaticLogin.Checked)
                Globals.SuperPrefs.Set("RequireLogin", false);

            // DialogResult is set before Close, so the caller of ShowDialog sees OK and can read
            // ChosenUser.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// btnCancel also has DialogResult.Cancel in the designer and is the form's CancelButton,
        /// so Escape leads to the same result.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// The null EventArgs does no harm because btnOK_Click never reads its arguments.
        /// </summary>
        private void xplvUsers_DoubleClick(object sender, System.EventArgs e)
        {
            // Double-click goes through the same checks and prompts as the OK button.
            btnOK_Click(this, null);
        }

        /// <summary>
        /// The list is rebuilt only when the setup dialog returns OK. On any other result the
        /// current list stays.
        /// </summary>
        private void btnNetworkSetup_Click(object sender, System.EventArgs e)
        {
            FrmNetworkSetup frmNetworkSetup = new FrmNetworkSetup();
            if(frmNetworkSetup.ShowDialog()==DialogResult.OK)
            {
                // Network settings may have changed the server mode, so the list is rebuilt to
                // show the matching set of users.
                FrmMain.SetupSingleSignOn();
                RefreshUsers();
            }
        }
        
        /// <summary>
        /// The flag is changed on the UserRecord objects held in the Tags. With Show hidden users
        /// off, the rebuild then drops the user from the list.
        /// </summary>
        private void mbiHide_Activate(object sender, System.EventArgs e)
        {
            foreach(XPListview.XPListViewItem item in xplvUsers.SelectedItems)
            {
                UserRecord userRecord = item.Tag as UserRecord;
                userRecord.Hidden = true;
            }
            RefreshUsers();
        }

        /// <summary>
        /// Clears the hidden flag on the selected records. The rebuild then shows No in their
        /// hidden column.
        /// </summary>
        private void mbiShow_Activate(object sender, System.EventArgs e)
        {
            foreach(XPListview.XPListViewItem item in xplvUsers.SelectedItems)
            {
                UserRecord userRecord = item.Tag as UserRecord;
                userRecord.Hidden = false;
            }
            RefreshUsers();
        }

        /// <summary>
        /// cmbiUsers is attached to xplvUsers through SetSandBarMenu, so this runs each time the
        /// list's context menu is about to open and sets which of Show and Hide can be used.
        /// </summary>
        private void cmbiUsers_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e)
        {
            // With nothing selected, both items are disabled and the menu still opens.
            if(xplvUsers.SelectedItems.Count < 1)
            {
                mbiHide.Enabled = false;
                mbiShow.Enabled = false;
                return;
            }
            // The popup is cancelled when the "new user" row is selected. That keeps Hide and Show
            // from being reached with a null Tag. The list is single-select, so the state of that
            // one user decides which item is enabled.
            foreach(XPListview.XPListViewItem item in xplvUsers.SelectedItems)
            {
                UserRecord userRecord = item.Tag as UserRecord;
                if(userRecord == null)
                {
                    e.Cancel = true;
                    return;
                }
                if(userRecord.Hidden)
                {
                    mbiShow.Enabled = true;
                    mbiHide.Enabled = false;
                    continue;
                } else {
                    mbiShow.Enabled = false;
                    mbiHide.Enabled = true;
                    continue;
                }
            }
        }

        /// <summary>
        /// The pref is written before RefreshUsers because RefreshUsers reads the filter from
        /// SuperPrefs and not from the checkbox.
        /// </summary>
        private void cbShowHidden_CheckedChanged(object sender, System.EventArgs e)
        {
            Globals.SuperPrefs.Set("ShowHiddenUsers", cbShowHidden.Checked);
            RefreshUsers();
        }

        /// <summary>
        /// The two buttons act as a toggle pair: exactly one stays checked, and the view always
        /// follows the checked button.
        /// </summary>
        private void biUserIcons_Activate(object sender, System.EventArgs e)
        {
            // Clicking Thumbnail View while it is already checked switches to Details. For
            // example, a click in icon view leaves details checked and the list in Details view.
            if(biUserIcons.Checked)
            {
                biUserIcons.Checked = false;
                biUserDetails.Checked = true;
                xplvUsers.View = View.Details;
            } else {
                biUserIcons.Checked = true;
                biUserDetails.Checked = false;
                xplvUsers.View = View.LargeIcon;
            }
        }

        /// <summary>
        /// Mirrors biUserIcons_Activate: clicking Details View while it is checked switches back to
        /// LargeIcon.
        /// </summary>
        private void biUserDetails_Activate(object sender, System.EventArgs e)
        {
            if(biUserDetails.Checked)
            {
                biUserIcons.Checked = true;
                biUserDetails.Checked = false;
                xplvUsers.View = View.LargeIcon;
            } else {
                biUserIcons.Checked = false;
                biUserDetails.Checked = true;
                xplvUsers.View = View.Details;
            }
        }

        /// <summary>
        /// Runs on every close: OK, Exit, Escape or the window's close box. Settings are therefore
        /// saved even when no user was chosen.
        /// </summary>
        private void FrmLogin_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
			// Saves the view mode that FrmLogin_Load reads back next time.
			if(biUserDetails.Checked)
			{
				Globals.SuperPrefs.Set("FrmLogin_UserViewMode", 1);
			} 
			else 
			{
				Globals.SuperPrefs.Set("FrmLogin_UserViewMode", 0);
			}

			// Columns 0–3 are always present, because RefreshUsers adds them on every rebuild.
			ColumnHeader header = xplvUsers.Columns[0];
            Globals.SuperPrefs.Set("FrmLogin_UsersList_UsernameColumnWidth", header.Width);

			header = xplvUsers.Columns[1];
			Globals.SuperPrefs.Set("FrmLogin_UsersList_FirstNameColumnWidth", header.Width);

			header = xplvUsers.Columns[2];
			Globals.SuperPrefs.Set("FrmLogin_UsersList_LastNameColumnWidth", header.Width);

			header = xplvUsers.Columns[3];
			Globals.SuperPrefs.Set("FrmLogin_UsersList_LastLoginColumnWidth", header.Width);

			// A fifth column exists only if the last rebuild ran while ShowHiddenUsers was true.
			// Otherwise the saved hidden-column width is left as it was.
			if(xplvUsers.Columns.Count > 4)
			{
				header = xplvUsers.Columns[4];
				Globals.SuperPrefs.Set("FrmLogin_UsersList_HiddenUserColumnWidth", header.Width);
			} 
        }
    }
}
