/*
 * Shows a modal list of a loaded form's user attachments and lets the user add, rename, extract
 * and remove them, keeping the dialog's size, view mode and column widths in Globals.Prefs. The
 * constructor reads the size and view mode. Load then calls RefreshAttachments, which rebuilds the
 * columns, icons and items from _LoadedForm.Form.Attachments and tags each item with its
 * AttachmentData. The add, rename and remove handlers change that data and then rebuild the whole
 * list, while the extract handler only writes a file. LoadedForm must be assigned before the
 * dialog is shown, because Load dereferences _LoadedForm without a check. Closing writes the view
 * mode and column widths back to Prefs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Client.Dialogs
{
	using Size = System.Drawing.Size;
	internal class FrmAttachments : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		/// <summary>
		/// Each item's Tag holds the AttachmentData it shows, and the edit, extract, remove and
		/// tooltip code casts Tag back to read it.
		/// </summary>
		private XPListview.XPListView xplvAttachments;
		/// <summary>
		/// Serves as the list view's LargeImageList, and RefreshAttachments refills it in the same
		/// order as the items, so the position of each image is the index of its item.
		/// </summary>
		private System.Windows.Forms.ImageList ilAttachments;
		private TD.SandBar.SandBarManager sandBarManager1;
		private TD.SandBar.ToolBarContainer leftSandBarDock;
		private TD.SandBar.ToolBarContainer rightSandBarDock;
		private TD.SandBar.ToolBarContainer bottomSandBarDock;
		private TD.SandBar.ToolBarContainer topSandBarDock;
		private TD.SandBar.ToolBar toolBar1;
		private TD.SandBar.ButtonItem biDetailsView;
		private System.Windows.Forms.Button btnAddAttachment;
		private System.Windows.Forms.Button btnRemoveAttachment;
		private System.Windows.Forms.OpenFileDialog openFileDialogAttachments;
		private System.ComponentModel.IContainer components;
	    private TD.SandBar.ButtonItem biListView;
		private System.Windows.Forms.Button btnEditAttachment;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button btnExtractAttachment;
		private System.Windows.Forms.SaveFileDialog saveFileDialogAttachment;
		/// <summary>
		/// Holds the loaded form whose Attachments collection is listed, and is set only through
		/// the LoadedForm property.
		/// </summary>
		private LoadedForm _LoadedForm;
		internal LoadedForm LoadedForm
		{
			get
			{
				return _LoadedForm;
			}
			set
			{
				_LoadedForm = value;
			}
		}

		/// <summary>
		/// The preferences are read after InitializeComponent, because the toolbar buttons and list
		/// view must already exist before Checked and View are set.
		/// </summary>
		internal FrmAttachments()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // The stored size is raised to at least 520 x 200, so a zero or tiny saved value still
            // opens a usable window. MinimumSize applies on top of this.
            Size size = new Size(Globals.Prefs.GetNumber("FrmAttachment_Width"), Globals.Prefs.GetNumber("FrmAttachment_Height"));
            if (size.Height < 200) size.Height = 200;
            if (size.Width < 520) size.Width = 520;
            // InitializeComponent has already set MinimumSize to 676 x 300, so a stored width of
            // 600 still opens 676 wide.
            Size = size;

			// A view mode of 0 means the icon view and any other value means details. The closing
			// handler writes only 0 or 1.
			if(Globals.Prefs.GetNumber("FrmAttachment_ViewMode") == 0)
			{
				// Only the button is checked here. The designer sets no View, so the list keeps
				// the ListView default of LargeIcon.
				biListView.Checked = true;
			}
			else
			{
				biDetailsView.Checked = true;
				xplvAttachments.View = View.Details;
			}

		}
        private System.Windows.Forms.Button btnHelp;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The image list, tooltip and SandBar manager were created inside the components
			// container, so disposing it also disposes them.
			if (disposing )
			{
                if (components != null)
                {
				    components.Dispose();
                }
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAttachments));
            this.xplvAttachments = new XPListview.XPListView();
            this.ilAttachments = new System.Windows.Forms.ImageList(this.components);
            this.btnOK = new System.Windows.Forms.Button();
            this.sandBarManager1 = new TD.SandBar.SandBarManager(this.components);
            this.leftSandBarDock = new TD.SandBar.ToolBarContainer();
            this.rightSandBarDock = new TD.SandBar.ToolBarContainer();
            this.bottomSandBarDock = new TD.SandBar.ToolBarContainer();
            this.topSandBarDock = new TD.SandBar.ToolBarContainer();
            this.toolBar1 = new TD.SandBar.ToolBar();
            this.biListView = new TD.SandBar.ButtonItem();
            this.biDetailsView = new TD.SandBar.ButtonItem();
            this.btnAddAttachment = new System.Windows.Forms.Button();
            this.btnRemoveAttachment = new System.Windows.Forms.Button();
            this.openFileDialogAttachments = new System.Windows.Forms.OpenFileDialog();
            this.btnEditAttachment = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnExtractAttachment = new System.Windows.Forms.Button();
            this.saveFileDialogAttachment = new System.Windows.Forms.SaveFileDialog();
            this.btnHelp = new System.Windows.Forms.Button();
            this.topSandBarDock.SuspendLayout();
            this.SuspendLayout();
            // 
            // xplvAttachments
            // 
            this.xplvAttachments.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xplvAttachments.FullRowSelect = true;
            this.xplvAttachments.HideSelection = false;
            this.xplvAttachments.LargeImageList = this.ilAttachments;
            this.xplvAttachments.Location = new System.Drawing.Point(0, 37);
            this.xplvAttachments.MultiSelect = false;
            this.xplvAttachments.Name = "xplvAttachments";
            this.xplvAttachments.Size = new System.Drawing.Size(654, 333);
            this.xplvAttachments.TabIndex = 0;
            this.xplvAttachments.UseCompatibleStateImageBehavior = false;
            this.xplvAttachments.SelectedIndexChanged += new System.EventHandler(this.xplvAttachments_SelectedIndexChanged);
            this.xplvAttachments.MouseMove += new System.Windows.Forms.MouseEventHandler(this.xplvAttachments_MouseMove);
            // 
            // ilAttachments
            // 
            this.ilAttachments.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ilAttachments.ImageSize = new System.Drawing.Size(32, 32);
            this.ilAttachments.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(425, 425);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(105, 37);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // sandBarManager1
            // 
            this.sandBarManager1.OwnerForm = this;
            // 
            // leftSandBarDock
            // 
            this.leftSandBarDock.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftSandBarDock.Guid = new System.Guid("27eae8e5-007d-43f3-aa7c-eb69bba8a45f");
            this.leftSandBarDock.Location = new System.Drawing.Point(0, 34);
            this.leftSandBarDock.Manager = this.sandBarManager1;
            this.leftSandBarDock.Name = "leftSandBarDock";
            this.leftSandBarDock.Size = new System.Drawing.Size(0, 439);
            this.leftSandBarDock.TabIndex = 8;
            // 
            // rightSandBarDock
            // 
            this.rightSandBarDock.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightSandBarDock.Guid = new System.Guid("7e25fde6-2799-4e74-94b7-4df208aa3d9b");
            this.rightSandBarDock.Location = new System.Drawing.Point(658, 34);
            this.rightSandBarDock.Manager = this.sandBarManager1;
            this.rightSandBarDock.Name = "rightSandBarDock";
            this.rightSandBarDock.Size = new System.Drawing.Size(0, 439);
            this.rightSandBarDock.TabIndex = 9;
            // 
            // bottomSandBarDock
            // 
            this.bottomSandBarDock.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomSandBarDock.Guid = new System.Guid("db814ed6-26e9-4937-b2f2-8ed3f581c104");
            this.bottomSandBarDock.Location = new System.Drawing.Point(0, 473);
            this.bottomSandBarDock.Manager = this.sandBarManager1;
            this.bottomSandBarDock.Name = "bottomSandBarDock";
            this.bottomSandBarDock.Size = new System.Drawing.Size(658, 0);
            this.bottomSandBarDock.TabIndex = 10;
            // 
            // topSandBarDock
            // 
            this.topSandBarDock.Controls.Add(this.toolBar1);
            this.topSandBarDock.Dock = System.Windows.Forms.DockStyle.Top;
            this.topSandBarDock.Guid = new System.Guid("a0a2ca40-190a-4528-a8fd-5ff12a03936b");
            this.topSandBarDock.Location = new System.Drawing.Point(0, 0);
            this.topSandBarDock.Manager = this.sandBarManager1;
            this.topSandBarDock.Name = "topSandBarDock";
            this.topSandBarDock.Size = new System.Drawing.Size(658, 34);
            this.topSandBarDock.TabIndex = 11;
            // 
            // toolBar1
            // 
            this.toolBar1.AddRemoveButtonsVisible = false;
            this.toolBar1.DockLine = 1;
            this.toolBar1.DrawActionsButton = false;
            this.toolBar1.Guid = new System.Guid("728e30d2-9f11-4e2b-8c23-c20cc405eb96");
            this.toolBar1.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.biListView,
            this.biDetailsView});
            this.toolBar1.Location = new System.Drawing.Point(2, 0);
            this.toolBar1.Movable = false;
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.Resizable = false;
            this.toolBar1.Size = new System.Drawing.Size(68, 34);
            this.toolBar1.TabIndex = 1;
            this.toolBar1.Tearable = false;
            this.toolBar1.Text = "toolBar1";
            // 
            // biListView
            // 
            this.biListView.IconSize = new System.Drawing.Size(24, 24);
            this.biListView.Image = ((System.Drawing.Image)(resources.GetObject("biListView.Image")));
            this.biListView.Activate += new System.EventHandler(this.biListView_Activate);
            // 
            // biDetailsView
            // 
            this.biDetailsView.IconSize = new System.Drawing.Size(24, 24);
            this.biDetailsView.Image = ((System.Drawing.Image)(resources.GetObject("biDetailsView.Image")));
            this.biDetailsView.Activate += new System.EventHandler(this.biDetailsView_Activate);
            // 
            // btnAddAttachment
            // 
            this.btnAddAttachment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAddAttachment.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAddAttachment.Location = new System.Drawing.Point(10, 379);
            this.btnAddAttachment.Name = "btnAddAttachment";
            this.btnAddAttachment.Size = new System.Drawing.Size(144, 37);
            this.btnAddAttachment.TabIndex = 1;
            this.btnAddAttachment.Text = "Add Attachment";
            this.btnAddAttachment.Click += new System.EventHandler(this.btnAddAttachment_Click);
            // 
            // btnRemoveAttachment
            // 
            this.btnRemoveAttachment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRemoveAttachment.Enabled = false;
            this.btnRemoveAttachment.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnRemoveAttachment.Location = new System.Drawing.Point(470, 379);
            this.btnRemoveAttachment.Name = "btnRemoveAttachment";
            this.btnRemoveAttachment.Size = new System.Drawing.Size(144, 37);
            this.btnRemoveAttachment.TabIndex = 4;
            this.btnRemoveAttachment.Text = "Remove Attachment";
            this.btnRemoveAttachment.Click += new System.EventHandler(this.btnRemoveAttachment_Click);
            // 
            // btnEditAttachment
            // 
            this.btnEditAttachment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnEditAttachment.Enabled = false;
            this.btnEditAttachment.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnEditAttachment.Location = new System.Drawing.Point(163, 379);
            this.btnEditAttachment.Name = "btnEditAttachment";
            this.btnEditAttachment.Size = new System.Drawing.Size(144, 37);
            this.btnEditAttachment.TabIndex = 2;
            this.btnEditAttachment.Text = "Edit Attachment";
            this.btnEditAttachment.Click += new System.EventHandler(this.btnEditAttachment_Click);
            // 
            // btnExtractAttachment
            // 
            this.btnExtractAttachment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnExtractAttachment.Enabled = false;
            this.btnExtractAttachment.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnExtractAttachment.Location = new System.Drawing.Point(317, 379);
            this.btnExtractAttachment.Name = "btnExtractAttachment";
            this.btnExtractAttachment.Size = new System.Drawing.Size(144, 37);
            this.btnExtractAttachment.TabIndex = 3;
            this.btnExtractAttachment.Text = "Extract Attachment";
            this.btnExtractAttachment.Click += new System.EventHandler(this.btnExtractAttachment_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnHelp.Location = new System.Drawing.Point(540, 425);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(106, 37);
            this.btnHelp.TabIndex = 12;
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // FrmAttachments
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(658, 473);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnExtractAttachment);
            this.Controls.Add(this.btnEditAttachment);
            this.Controls.Add(this.btnRemoveAttachment);
            this.Controls.Add(this.btnAddAttachment);
            this.Controls.Add(this.xplvAttachments);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.leftSandBarDock);
            this.Controls.Add(this.rightSandBarDock);
            this.Controls.Add(this.bottomSandBarDock);
            this.Controls.Add(this.topSandBarDock);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(676, 300);
            this.Name = "FrmAttachments";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Attachments";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmAttachments_Closing);
            this.Load += new System.EventHandler(this.FrmAttachments_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.FrmAttachments_HelpRequested);
            this.topSandBarDock.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The designer gives this button DialogResult.Cancel. Setting OK here makes a click,
			// or Enter through AcceptButton, return OK.
			DialogResult = DialogResult.OK;
			// Close raises Closing, where the view mode and column widths are saved.
			Close();
		}

		private void FrmAttachments_Load(object sender, System.EventArgs e)
		{
			// The first fill happens here and reads _LoadedForm.
			RefreshAttachments();
		}

		/// <summary>
		/// Rebuilds the whole view from scratch each time. Load calls it, and it runs again after
		/// each add, rename and remove. Items are recreated, so a previous selection does not carry
		/// over.
		/// </summary>
		private void RefreshAttachments()
		{
			SuspendLayout();

			//Clear out the existing items
			this.xplvAttachments.Groups.Clear();
			// ListView.Clear removes the columns as well as the items, so the four columns are
			// added again on every refresh instead of piling up.
			this.xplvAttachments.Clear();

			//Create the columns
			this.xplvAttachments.Columns.Add(Messages.Get("Name"),Globals.Prefs.GetNumber("FrmAttachment_NameColumnWidth"),HorizontalAlignment.Left);
			this.xplvAttachments.Columns.Add(Messages.Get("File Name"),Globals.Prefs.GetNumber("FrmAttachment_FileNameColumnWidth"),HorizontalAlignment.Left);
			this.xplvAttachments.Columns.Add(Messages.Get("Size"),Globals.Prefs.GetNumber("FrmAttachment_SizeColumnWidth"),HorizontalAlignment.Left);
			this.xplvAttachments.Columns.Add(Messages.Get("Date"),Globals.Prefs.GetNumber("FrmAttachment_DateColumnWidth"),HorizontalAlignment.Left);

			this.xplvAttachments.Sort();

			// Clearing the images here, together with the items, makes the index i below start
			// again at 0 on every refresh.
			ilAttachments.Images.Clear();
			int i = 0;

			foreach(AttachmentData attInfo in _LoadedForm.Form.Attachments)
			{
				// System-added and locked attachments are never listed, so this dialog cannot
				// rename, extract or remove them.
				if(!attInfo.SystemAdded)
				{
					if(!attInfo.Locked)
					{
						string strFile = "";
						// The File Name column stays blank when the original file no longer exists
						// on disk.
						if(File.Exists(attInfo.OriginalFilename))
						{
							strFile = attInfo.OriginalFilename;
						}

						double dSize;
						if(attInfo.BinaryData != null)
						{
							// Sizes use 1000 bytes per kB and round to whole numbers, so 1,600
							// bytes shows as "2 kB". A missing payload shows as "0 kB".
							dSize = attInfo.BinaryData.Length / 1000.0;
						}
						else
						{
							dSize = 0;
						}

						// The image index i must match the image added to ilAttachments in this
						// same pass. i only advances for listed items, so every listed item must
						// add exactly one image below, or later icons shift.
						XPListview.XPListViewItem item = new XPListview.XPListViewItem(new string[] {attInfo.Name,strFile,dSize.ToString("0") + " kB",attInfo.Timestamp.ToString()},i);
						// Every listed item must carry its AttachmentData in Tag, because all of
						// the selection handlers and the tooltip cast it without checking.
						item.Tag = attInfo;

						// The shell icon is only read while the original file still exists.
						// Otherwise the paperclip image keeps the image list in step with the
						// items.
						if(File.Exists(attInfo.OriginalFilename))
						{
							//Get the icon
							SHFILEINFO fileInfo = new SHFILEINFO();
							// With SHGFI_ICON and SHGFI_LARGEICON, SHGetFileInfo fills
							// fileInfo.hIcon with the large icon the shell shows for that file's
							// type.
							Win32.SHGetFileInfo(attInfo.OriginalFilename,0,ref fileInfo,(uint)Marshal.SizeOf(fileInfo),Win32.SHGFI_ICON | Win32.SHGFI_LARGEICON);
							Icon icon = Icon.FromHandle(fileInfo.hIcon);
							this.ilAttachments.Images.Add(icon);
						}
						else
						{
							Bitmap bmp = Branding.GetBitmap(@"paperclip_32x32.png");
							this.ilAttachments.Images.Add(bmp);
						}

						xplvAttachments.Items.Add(item);

						i++;
					}
				}
			}

			ResumeLayout();
		}

		/// <summary>
		/// Lets the user pick a file, offers a name for it, reads its bytes into a new
		/// AttachmentData from the loaded form and adds it, then rebuilds the list.
		/// </summary>
		private void btnAddAttachment_Click(object sender, System.EventArgs e)
		{
			string strFilter = "";

			// The Filter string alternates a label and a pattern, separated by "|", which gives
			// seven choices. The first choice, image files, is selected by default.
			strFilter += Messages.Get("Image Files");
			strFilter += " (*.emf;*.wmf;*.jpg;*.jpeg;*.jfif;*.jpe;*.png;*.bmp;*.dib;*.rle;*.bmz;*.gif;*.gfa;*.emz;*.wmz;*.pcz;*.pcd;*.pcx;*.cdr;*.cgm;*.eps;*.fpx;*.mix;*.pct;*.pict;*.tif;*.tiff;*.wpg)";
			strFilter += "|*.emf;*.wmf;*.jpg;*.jpeg;*.jfif;*.jpe;*.png;*.bmp;*.dib;*.rle;*.bmz;*.gif;*.gfa;*.emz;*.wmz;*.pcz;*.pcd;*.pcx;*.cdr;*.cgm;*.eps;*.fpx;*.mix;*.pct;*.pict;*.tif;*.tiff;*.wpg";
			strFilter += "|";
			strFilter += Messages.Get("Sound Files");
			strFilter += " (*.wav;*.aiff;*.mp3)";
			strFilter += "|*.wav;*.aiff;*.mp3";
			strFilter += "|";
			strFilter += Messages.Get("Video Files");
			strFilter += " (*.avi;*.wmv;*.mpg;*.mov)";
			strFilter += "|*.avi;*.wmv;*.mpg;*.mov";
            strFilter += "|";
            strFilter += Messages.Get("Adobe Acrobat Documents");
            strFilter += " (*.pdf;*.fdf;*.xfdf)";
            strFilter += "|*.pdf;*.fdf;*.xfdf";
            strFilter += "|";
            strFilter += Messages.Get("Microsoft Word Documents");
            strFilter += " (*.doc)";
            strFilter += "|*.doc";
            strFilter += "|";
            strFilter += Messages.Get("Microsoft Excel Worksheets");
            strFilter += " (*.xls)";
            strFilter += "|*.xls";
			strFilter += "|";
			strFilter += Messages.Get("All Files");
			strFilter += " (*.*)";
			strFilter += "|*.*";

			openFileDialogAttachments.Filter = strFilter;

			if(openFileDialogAttachments.ShowDialog() == DialogResult.OK)
			{
				FrmAttachmentName frmAttachmentName = new FrmAttachmentName();

				// This keeps the text after the last backslash, so "C:\docs\a.pdf" becomes
				// "a.pdf". A path without a backslash is kept whole, because -1 + 1 is 0.
				string strAttachName = openFileDialogAttachments.FileName.Substring(openFileDialogAttachments.FileName.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase) + 1);

				// The description is set from this value, which stays empty, so new attachments
				// get an empty description.
				string strAttachNote = "";

				frmAttachmentName.ieName.Text = strAttachName;

				// If the name dialog is cancelled, the file name from the path is kept and the
				// file is still attached.
				if(frmAttachmentName.ShowDialog() == DialogResult.OK)
				{
					strAttachName = frmAttachmentName.ieName.Text;
				}

				// The new object is not part of the form until AddAttachment runs below.
				AttachmentData attInfo = _LoadedForm.Form.CreateAttachmentData();
				attInfo.Name = strAttachName;
				// The full path is kept. RefreshAttachments later uses it for the File Name column
				// and the icon, and extraction uses it for the default file name.
				attInfo.OriginalFilename = openFileDialogAttachments.FileName;

				// The attachment is only added when its data could be read. The list is rebuilt
				// either way.
				if(attInfo.SetBinaryDataFromFile(openFileDialogAttachments.FileName))
				{
					attInfo.SetMIMETypeFromFile(openFileDialogAttachments.FileName);
					attInfo.Description = strAttachNote;

					_LoadedForm.Form.AddAttachment(attInfo);
				}
				else
				{
					MsgBox.ShowError(Messages.Get("Attachment_Could_Not_Add"),Messages.Get("Attachment_Could_Not_Add_Details"));
				}

				RefreshAttachments();
			}
		}

		/// <summary>
		/// Both toolbar buttons flip between the two views, so their Checked flags always stay
		/// opposite.
		/// </summary>
		private void biListView_Activate(object sender, System.EventArgs e)
		{
			if(biListView.Checked)
			{
				biListView.Checked = false;
				biDetailsView.Checked = true;
				xplvAttachments.View = View.Details;
			}
			else
			{
				biListView.Checked = true;
				biDetailsView.Checked = false;
				xplvAttachments.View = View.LargeIcon;
			}
		}

		/// <summary>
		/// Mirrors biListView_Activate. Clicking details while details is checked switches back to
		/// icons, so either button toggles the view.
		/// </summary>
		private void biDetailsView_Activate(object sender, System.EventArgs e)
		{
			if(biDetailsView.Checked)
			{
				biListView.Checked = true;
				biDetailsView.Checked = false;
				xplvAttachments.View = View.LargeIcon;
			}
			else
			{
				biListView.Checked = false;
				biDetailsView.Checked = true;
				xplvAttachments.View = View.Details;
			}
		}

		/// <summary>
		/// Runs on every close, including OK and the window's close box, and saves the view mode
		/// and column widths.
		/// </summary>
		private void FrmAttachments_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//Save out the view type
			if(biDetailsView.Checked)
			{
				Globals.Prefs.Set("FrmAttachment_ViewMode", 1);
			}
			else
			{
				Globals.Prefs.Set("FrmAttachment_ViewMode", 0);
			}

			//Save the column widths
			ColumnHeader ch;

			// Indexes 0 to 3 must follow the column order built in RefreshAttachments, or the
			// widths are saved under the wrong keys.
			ch = xplvAttachments.Columns[0];
			// The columns exist in both views, so their widths are saved even while the list shows
			// icons.
			Globals.Prefs.Set("FrmAttachment_NameColumnWidth",ch.Width);
			ch = xplvAttachments.Columns[1];
			Globals.Prefs.Set("FrmAttachment_FileNameColumnWidth",ch.Width);
			ch = xplvAttachments.Columns[2];
			Globals.Prefs.Set("FrmAttachment_SizeColumnWidth",ch.Width);
			ch = xplvAttachments.Columns[3];
			Globals.Prefs.Set("FrmAttachment_DateColumnWidth",ch.Width);
		}

		/// <summary>
		/// Renames the selected attachment. Cancelling the name dialog leaves both the attachment
		/// and the list unchanged.
		/// </summary>
		private void btnEditAttachment_Click(object sender, System.EventArgs e)
		{
			if(xplvAttachments.SelectedItems.Count > 0)
			{
				// MultiSelect is false, so at most one item is selected and index 0 is that item.
				ListViewItem li = xplvAttachments.SelectedItems[0];

				FrmAttachmentName frmAttachmentName = new FrmAttachmentName();

				AttachmentData attInfo = (AttachmentData)li.Tag;
				frmAttachmentName.ieName.Text = attInfo.Name;

				if(frmAttachmentName.ShowDialog() == DialogResult.OK)
				{
					//Only the name can be changed
					attInfo.Name = frmAttachmentName.ieName.Text;

					RefreshAttachments();
				}

			}
		}

		private void btnRemoveAttachment_Click(object sender, System.EventArgs e)
		{
			if(xplvAttachments.SelectedItems.Count > 0)
			{
				// If the user answers No, nothing is removed and the list is not rebuilt.
				DialogResult ret = MsgBox.ShowYesNoQuestion(this,Messages.Get("Attachment_Confirm_Remove"));

				if(ret == DialogResult.Yes)
				{
					ListViewItem li = xplvAttachments.SelectedItems[0];

					AttachmentData attInfo = (AttachmentData)li.Tag;

					// The attachment is removed from the loaded form first, then the rebuild drops
					// its item.
					_LoadedForm.Form.RemoveAttachment(attInfo);
					RefreshAttachments();
				}
			}
		}

		/// <summary>
		/// The tooltip is attached to the whole list view, so its text is rewritten on each mouse
		/// move over an item to describe whichever item is under the cursor.
		/// </summary>
		private void xplvAttachments_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//In icon view, show the size and date of the attachment under the mouse
			if(xplvAttachments.View == View.LargeIcon)
			{
				// The tooltip is only shown in icon view, because the details view already shows
				// size and date in columns.
				XPListview.XPListViewItem li = (XPListview.XPListViewItem)xplvAttachments.GetItemAt(e.X,e.Y);
				if(li != null)
				{
					AttachmentData attInfo = (AttachmentData)li.Tag;
					string strToolTip = "";

					strToolTip = Messages.Get("Size");
					strToolTip += ": ";

					double dSize;
					if(attInfo.BinaryData != null)
					{
						// For 1,234,567 bytes, this gives 1234.567, which shows as "1235 kB
						// (1,234,567 bytes)". The group separator follows the current culture.
						dSize = attInfo.BinaryData.Length / 1000.0;
						// "N0" adds group separators to the exact byte count.
						strToolTip += dSize.ToString("0") + " kB (" + attInfo.BinaryData.Length.ToString("N0") + " bytes)\n";
					}
					else
					{
						dSize = 0;
						strToolTip += dSize.ToString("0") + " kB\n";
					}

					strToolTip += Messages.Get("Date");
					strToolTip += ": ";
					strToolTip += attInfo.Timestamp.ToString();

					toolTip1.SetToolTip(xplvAttachments,strToolTip);
				}
				else
				{
					toolTip1.RemoveAll();
				}
			}
		}

		/// <summary>
		/// Saves the selected attachment's bytes to a file that the user picks. The loaded form is
		/// not changed.
		/// </summary>
		private void btnExtractAttachment_Click(object sender, System.EventArgs e)
		{
			if(xplvAttachments.SelectedItems.Count > 0)
			{
				ListViewItem li = xplvAttachments.SelectedItems[0];

				AttachmentData attInfo = (AttachmentData)li.Tag;

				string strDefaultFilename;

				// The default save name is the last path segment of the original file. If no
				// original path is stored, the attachment name is used.
				if(!string.IsNullOrEmpty(attInfo.OriginalFilename))
				{
					// This uses the same last-backslash rule as adding, so "C:\docs\a.pdf"
					// suggests "a.pdf".
					strDefaultFilename = attInfo.OriginalFilename.Substring(attInfo.OriginalFilename.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase) + 1);
				}
				else
				{
					strDefaultFilename = attInfo.Name;
				}

				string strFilter = "";
				strFilter += Messages.Get("All Files");
				strFilter += " (*.*)";
				strFilter += "|*.*";

				saveFileDialogAttachment.Filter = strFilter;

				// The suggested location is the user's Personal folder.
				saveFileDialogAttachment.FileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + strDefaultFilename;

				if(saveFileDialogAttachment.ShowDialog() == DialogResult.OK)
				{
					try
					{
						FileStream fsout;
						// File.Create overwrites an existing file. Any failure here is only logged
						// and the user is not told.
						fsout = File.Create(saveFileDialogAttachment.FileName);
						// A null BinaryData makes the Length read throw, and the catch below logs
						// it.
						fsout.Write(attInfo.BinaryData,0,attInfo.BinaryData.Length);
						fsout.Close();
					}
					catch(Exception ex)
					{
						Globals.Logger.LogException(ex);
					}
				}
			}
		}

		private void FrmAttachments_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			// Opens Globals.HelpFile at the dg_attachment.htm topic. This handler runs both for F1
			// and through the Help button.
			Help.ShowHelp(this,Globals.HelpFile,HelpNavigator.Topic,"dg_attachment.htm");
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			// The help handler does not read its arguments, so passing null is enough.
			FrmAttachments_HelpRequested(this, null);
		}

		/// <summary>
		/// Edit, extract and remove all act on the selected item, so all three are enabled together
		/// and disabled together.
		/// </summary>
		private void xplvAttachments_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The handlers check the selection again themselves. These flags only keep the buttons
			// in step with it.
			if(xplvAttachments.SelectedIndices.Count > 0)
			{
				btnEditAttachment.Enabled = true;
				btnExtractAttachment.Enabled = true;
				btnRemoveAttachment.Enabled = true;
			}
			else
			{
				btnEditAttachment.Enabled = false;
				btnExtractAttachment.Enabled = false;
				btnRemoveAttachment.Enabled = false;
			}
		}
	}
}
