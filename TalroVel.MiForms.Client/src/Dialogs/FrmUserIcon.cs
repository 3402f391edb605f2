/*
 * Shows a grid of user icon images loaded from resources and records the chosen one in a
 * UserRecord. The constructor sizes the window from saved preferences. The Load handler first
 * fills the image list and then adds one list item per image, with each item's image index equal
 * to its position. The OK handler reads that index back. Cancel and Escape close the dialog
 * without touching UserRecord.
 */
namespace TalroVel.MiForms.Client.Dialogs
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    using TalroVel.MiForms.Storage.Database;

    /// <summary>
    /// Lets the user pick an account icon. OK writes the chosen image index into
    /// UserRecord.IconNum, so UserRecord must be set before OK is pressed.
    /// </summary>
    internal class FrmUserIcon : System.Windows.Forms.Form
    {
        #region Form Locals

        private Button btnCancel;
        private Button btnOK;
        private System.ComponentModel.IContainer components;
        private ImageList ilIcons;
        private XPListview.XPListView xplvIcons;

        /// <summary>
        /// Read only by btnOK_Click, and nothing in this dialog assigns it.
        /// </summary>
        internal UserRecord UserRecord;

        #endregion

        #region Init/Cleanup

        internal FrmUserIcon()
        {
            InitializeComponent();

            // Restores the saved window size, clamped to at least 300x200. Missing or zero
            // preferences therefore give 300x200.
            Size saveSize = new Size(
                Globals.Prefs.GetNumber("FrmUserIcon_Width"),
                Globals.Prefs.GetNumber("FrmUserIcon_Height"));

            // Example: a saved size of 500x120 gives 500x200, because only the dimension that is
            // below its minimum is raised.
            if (saveSize.Height < 200)
            {
                saveSize.Height = 200;
            }

            if (saveSize.Width < 300)
            {
                saveSize.Width = 300;
            }

            // Assigned after InitializeComponent, so it overrides the ClientSize set there.
            Size = saveSize;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmUserIcon));

            xplvIcons = new XPListview.XPListView();
            ilIcons = new ImageList(components);
            btnCancel = new Button();
            btnOK = new Button();
            SuspendLayout();

            //
            // xplvIcons
            //

            xplvIcons.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                    | AnchorStyles.Left)
                    | AnchorStyles.Right;
            xplvIcons.FullRowSelect = true;
            xplvIcons.HideSelection = false;
            xplvIcons.LargeImageList = ilIcons;
            xplvIcons.Location = new Point(8, 8);
            xplvIcons.MultiSelect = false;
            xplvIcons.Name = "xplvIcons";
            xplvIcons.Size = new Size(672, 542);
            xplvIcons.TabIndex = 0;
            xplvIcons.UseCompatibleStateImageBehavior = false;

            //
            // ilIcons
            //

            ilIcons.ColorDepth = ColorDepth.Depth32Bit;
            ilIcons.ImageSize = new Size(48, 48);
            ilIcons.TransparentColor = Color.Transparent;

            //
            // btnCancel
            //

            btnCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.FlatStyle = FlatStyle.System;
            btnCancel.Location = new Point(592, 558);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(88, 32);
            btnCancel.TabIndex = 8;
            btnCancel.Text = "Cancel";
            btnCancel.Click += new EventHandler(btnCancel_Click);

            //
            // btnOK
            //

            btnOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            btnOK.DialogResult = DialogResult.Cancel;
            btnOK.FlatStyle = FlatStyle.System;
            btnOK.Location = new Point(496, 558);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(88, 32);
            btnOK.TabIndex = 7;
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);

            //
            // FrmUserIcon
            //

            AcceptButton = btnOK;
            AutoScaleBaseSize = new Size(5, 13);
            CancelButton = btnCancel;
            ClientSize = new Size(688, 595);
            Controls.AddRange(new Control[] { btnCancel, btnOK, xplvIcons });
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmUserIcon";
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Change User Icon";
            Load += new EventHandler(FrmUserIcon_Load);
            ResumeLayout(false);
        }

        #endregion

        #region Event Handlers

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With nothing selected, UserRecord is left unchanged.
            if (xplvIcons.SelectedItems.Count == 0)
            {
                // The dialog stays open, so the user can select an icon and press OK again.
                MsgBox.ShowAlert(
                    this,
                    TalroVel.MiForms.Client.Resources.Messages.Get("Err_ChangeIcon_NoneSelected"));

                return;

            }

            // IconNum is the zero-based image index. Picking "Icon 3" (user3.png) stores 2.
            UserRecord.IconNum = xplvIcons.SelectedItems[0].ImageIndex;
            // btnOK is given a Cancel DialogResult in the designer, so the OK result has to be set
            // here.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void FrmUserIcon_Load(object sender, EventArgs e)
        {
            string sNumIcons = TalroVel.MiForms.Client.Resources.Messages.Get("Num_UserIcons");
            // The icon count comes from a string resource and must parse as an integer.
            int iNumIcons = Convert.ToInt32(sNumIcons);

            // Fill the image list with the available icons
            ilIcons.Images.Clear();
            // Resource names are numbered from 1 (user1.png to userN.png), while image indices
            // start at 0.
            for (int i = 1; i <= iNumIcons; i++)
            {
                Bitmap bmIcon = TalroVel.MiForms.Client.Resources.Messages.GetBitmap("UserIcons.user" + i + ".png");
                // The image list scales each bitmap to its 48x48 ImageSize at 32-bit colour depth.
                ilIcons.Images.Add(bmIcon);
            }

            // Initialize the icons listview
            for (int i = 0; i < ilIcons.Images.Count; i++)
            {
                // Labels use i + 1 so that each one matches its resource file number.
                XPListview.XPListViewItem xItem =
                    new XPListview.XPListViewItem(
                        new string[] {
                            TalroVel.MiForms.Client.Resources.Messages.Get("Icon")
                            + " " + (i + 1) },
                        i);
                // The item count follows ilIcons.Images.Count rather than iNumIcons, so items
                // always match the images that were actually added.
                xplvIcons.Items.Add(xItem);
            }
        }
        #endregion
    }
}
