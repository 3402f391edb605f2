/*
 * Shows a modal dialog with tabs for form templates, local sessions, pending pen sessions, remote
 * server sessions and sent sessions, and reports the user's pick through TemplateToLoad or
 * SessionToLoad with DialogResult.OK. FrmOpen_Load restores view modes, sizes and tab visibility
 * from Globals.Prefs and Globals.SuperPrefs, then each Refresh method rebuilds its list from the
 * matching global database, pairs each row with an image list entry by index and stores the record
 * in the row's Tag. The OK, double-click and context-menu handlers read those Tags back, and
 * _xClientFormsHash, filled through ClientForms before the dialog loads, marks sessions that are
 * already open so they are greyed out and refused. Lock, unlock, download, sync and merge actions
 * go through dialogs, NetworkUtil and the POD web service, then run the Refresh methods again so
 * the lists match the databases. Closing writes view modes and column widths back to Globals.Prefs
 * in one commit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalroVel.MiForms.Client.Dialogs;
using TalroVel.MiForms.Client.Resources;
using TalroVel.MiForms.Server;
using TalroVel.MiForms.Storage;
using TalroVel.MiForms.Storage.Database;
using Messages = TalroVel.MiForms.Client.Resources.Messages;
using FormManager = TalroVel.MiForms.Storage.FormManager;
using Branding = TalroVel.MiForms.Client.Resources.Branding;
using System.Drawing.Drawing2D;

namespace TalroVel.MiForms.Client
{
	using Color = System.Drawing.Color;
	/// <summary>
	/// Dialog that allows the user to select a template to use or a session to load
	/// </summary>
	internal class FrmOpen : System.Windows.Forms.Form
	{
		#region	Designer Items

		/// <summary>
		/// Starts disabled. EnableOKButton enables it when the current tab's list has a selection.
		/// As the AcceptButton, it also makes Enter run btnOK_Click.
		/// </summary>
		private Button btnOK;
		private Button btnCancel;
		private TabPage tabTemplates;
		private TabPage tabSessions;
		private XPListview.XPListView xplvTemplates;
		private XPListview.XPListView xplvSessions;
		private Button btnImportTemplate;
		private OpenFileDialog openFileDialogTemplates;
		private TabControl tabControl;
		private ToolTip toolTip1;
		private TD.SandBar.SandBarManager sandBarManager1;
		private TD.SandBar.ToolBarContainer leftSandBarDock;
		private TD.SandBar.ToolBarContainer rightSandBarDock;
		private TD.SandBar.ToolBarContainer bottomSandBarDock;
		private TD.SandBar.ToolBarContainer topSandBarDock;
		private TD.SandBar.ToolBar toolBar2;
		private TD.SandBar.ButtonItem biSessionIcons;
		private TD.SandBar.ButtonItem biSessionDetails;
		private ColumnHeader columnHeader1;
		private System.ComponentModel.IContainer components;
		private TD.SandBar.ToolBar toolBar1;
		private TD.SandBar.ButtonItem biTemplateIcons;
		private TD.SandBar.ButtonItem biTemplateDetails;
		private CheckBox cbShowHidden;
		private TD.SandBar.MenuBar menuBar1;
		private TD.SandBar.MenuButtonItem mbiShow;
		private TD.SandBar.MenuButtonItem mbiHide;
		private TD.SandBar.ContextMenuBarItem cmbiTemplates;
		private TD.SandBar.ContextMenuBarItem cmbiSessions;
		/// <summary>
		/// Unlike the other three context menus, its BeforePopup handler is attached in
		/// FrmOpen_Load, not in InitializeComponent.
		/// </summary>
		private TD.SandBar.ContextMenuBarItem cmbiPendingSessions;
		private TD.SandBar.ContextMenuBarItem cmbiRemoteSessions;
		private TD.SandBar.MenuButtonItem mbiDelete;
		private TD.SandBar.MenuButtonItem mbiPendingDelete;
		private TD.SandBar.MenuButtonItem mbiOpen;
		private TD.SandBar.MenuButtonItem mbiPendingOpen;
		private TD.SandBar.MenuButtonItem mbiLock;
		private TD.SandBar.MenuButtonItem mbiUnlock;
		private Button btnImportSession;
		private Button btnSyncTemplates;
		private ImageList ilSessions;
		private ImageList ilTemplates;
		private Button btnHelp;
		private TabPage tabRemoteSessions;
		private XPListview.XPListView xplvRemoteSessions;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader2;
		private TD.SandBar.ToolBar toolBar3;
		private TD.SandBar.ButtonItem biRemoteIcons;
		private TD.SandBar.ButtonItem biRemoteDetails;
		private TD.SandBar.ButtonItem buttonItem1;
		private TD.SandBar.ButtonItem buttonItem2;
		private Button btnDownloadRemoteSessions;
		private ImageList ilRemoteSessions;
		private TD.SandBar.ButtonItem biRemoteForms;
		private TD.SandBar.ButtonItem biRemoteQueues;
		private Button btnUnlockRemoteSessions;
		/// <summary>
		/// Decides whether DownloadRemoteSessions asks FrmDownloadSessionList for thumbnails. Its
		/// state is restored in FrmOpen_Load and saved in FrmOpen_Closing.
		/// </summary>
		private CheckBox cbRemoteThumbnails;
		private TD.SandBar.MenuButtonItem mbiDeleteTemplate;
		private TabPage tabPendingSessions;
		private TD.SandBar.ToolBar toolBar4;
		private TD.SandBar.ButtonItem biPendingIcons;
		private TD.SandBar.ButtonItem biPendingDetails;
		private ColumnHeader columnHeader4;
		private ImageList ilPendingSessions;
		private XPListview.XPListView xplvPendingSessions;
		private ColumnHeader columnHeader5;
		private TabPage tabSentSessions;
		/// <summary>
		/// The designer wires no context menu, selection handler or image list to this list and
		/// fixes it in Details view, so it only displays rows.
		/// </summary>
		private XPListview.XPListView xplvSentSessions;
		private Button btnSyncAndMerge;

		#endregion

		#region Constructor

		/// <summary>
		/// Only builds the controls. All list content is loaded in FrmOpen_Load, so ClientForms
		/// must be assigned before the dialog is shown for open sessions to be greyed out.
		/// </summary>
		internal FrmOpen()
		{
			InitializeComponent();
		}

		#endregion


		/// <summary>
		/// Setting the list rebuilds the lookup of session records already open in the client.
		/// Forms without a session record are skipped. Hashtable.Add throws ArgumentException if
		/// two forms share one SessionRecord. The lists use this lookup to grey out open sessions
		/// and refuse to open them twice.
		/// </summary>
		internal ArrayList ClientForms { get { return _xClientForms; } set { _xClientForms = value; _xClientFormsHash = new Hashtable(); foreach (ClientForm cf in _xClientForms) { if (cf.SessionRecord != null) { _xClientFormsHash.Add(cf.SessionRecord, 1); } } } }

		/// <summary>
		/// Starts empty, so the lookup stays empty and no session counts as open until ClientForms
		/// is assigned.
		/// </summary>
		private ArrayList _xClientForms = new ArrayList();
		/// <summary>
		/// Every session refresh, tooltip, popup and load check for local and pending sessions
		/// tests membership here with Contains. The stored value 1 is never read.
		/// </summary>
		private Hashtable _xClientFormsHash = new Hashtable();
		/// <summary>
		/// Output for the caller. LoadSession, LoadPendingSession or a remote double-click sets it.
		/// A null after OK means no session was picked.
		/// </summary>
		internal SessionRecord SessionToLoad = null;
		/// <summary>
		/// Output for the caller, set only from the templates tab. It stays null if OK is pressed
		/// with nothing selected.
		/// </summary>
		internal TemplateRecord TemplateToLoad = null;
		/// <summary>
		/// Selection for the remote tab, kept outside the control. It holds list item objects in
		/// click order, and the download and unlock buttons read each item's Tag to get the record.
		/// </summary>
		ArrayList _SelectedList = new ArrayList();

		/// <summary>
		/// The item whose tooltip is currently set. It is compared by reference so the tip is not
		/// rebuilt while the pointer stays on one row.
		/// </summary>
		private XPListview.XPListViewItem _LastTemplateHover = null;


		/// <summary>
		/// Same role as _LastTemplateHover, for the local sessions list.
		/// </summary>
		private XPListview.XPListViewItem _LastSessionHover = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components owns the image lists, the tooltip and the SandBar manager, which were all
			// created with it in InitializeComponent.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmOpen));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabTemplates = new System.Windows.Forms.TabPage();
            this.cbShowHidden = new System.Windows.Forms.CheckBox();
            this.toolBar1 = new TD.SandBar.ToolBar();
            this.biTemplateIcons = new TD.SandBar.ButtonItem();
            this.biTemplateDetails = new TD.SandBar.ButtonItem();
            this.xplvTemplates = new XPListview.XPListView();
            this.ilTemplates = new System.Windows.Forms.ImageList(this.components);
            this.btnImportTemplate = new System.Windows.Forms.Button();
            this.tabSessions = new System.Windows.Forms.TabPage();
            this.btnImportSession = new System.Windows.Forms.Button();
            this.toolBar2 = new TD.SandBar.ToolBar();
            this.biSessionIcons = new TD.SandBar.ButtonItem();
            this.biSessionDetails = new TD.SandBar.ButtonItem();
            this.xplvSessions = new XPListview.XPListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.ilSessions = new System.Windows.Forms.ImageList(this.components);
            this.tabPendingSessions = new System.Windows.Forms.TabPage();
            this.btnSyncAndMerge = new System.Windows.Forms.Button();
            this.xplvPendingSessions = new XPListview.XPListView();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.ilPendingSessions = new System.Windows.Forms.ImageList(this.components);
            this.toolBar4 = new TD.SandBar.ToolBar();
            this.biPendingIcons = new TD.SandBar.ButtonItem();
            this.biPendingDetails = new TD.SandBar.ButtonItem();
            this.tabRemoteSessions = new System.Windows.Forms.TabPage();
            this.btnUnlockRemoteSessions = new System.Windows.Forms.Button();
            this.cbRemoteThumbnails = new System.Windows.Forms.CheckBox();
            this.btnDownloadRemoteSessions = new System.Windows.Forms.Button();
            this.toolBar3 = new TD.SandBar.ToolBar();
            this.biRemoteIcons = new TD.SandBar.ButtonItem();
            this.biRemoteDetails = new TD.SandBar.ButtonItem();
            this.biRemoteForms = new TD.SandBar.ButtonItem();
            this.biRemoteQueues = new TD.SandBar.ButtonItem();
            this.xplvRemoteSessions = new XPListview.XPListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.ilRemoteSessions = new System.Windows.Forms.ImageList(this.components);
            this.tabSentSessions = new System.Windows.Forms.TabPage();
            this.xplvSentSessions = new XPListview.XPListView();
            this.openFileDialogTemplates = new System.Windows.Forms.OpenFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.sandBarManager1 = new TD.SandBar.SandBarManager(this.components);
            this.leftSandBarDock = new TD.SandBar.ToolBarContainer();
            this.rightSandBarDock = new TD.SandBar.ToolBarContainer();
            this.bottomSandBarDock = new TD.SandBar.ToolBarContainer();
            this.topSandBarDock = new TD.SandBar.ToolBarContainer();
            this.menuBar1 = new TD.SandBar.MenuBar();
            this.cmbiTemplates = new TD.SandBar.ContextMenuBarItem();
            this.mbiShow = new TD.SandBar.MenuButtonItem();
            this.mbiHide = new TD.SandBar.MenuButtonItem();
            this.mbiDeleteTemplate = new TD.SandBar.MenuButtonItem();
            this.cmbiSessions = new TD.SandBar.ContextMenuBarItem();
            this.mbiOpen = new TD.SandBar.MenuButtonItem();
            this.mbiDelete = new TD.SandBar.MenuButtonItem();
            this.cmbiPendingSessions = new TD.SandBar.ContextMenuBarItem();
            this.mbiPendingOpen = new TD.SandBar.MenuButtonItem();
            this.mbiPendingDelete = new TD.SandBar.MenuButtonItem();
            this.cmbiRemoteSessions = new TD.SandBar.ContextMenuBarItem();
            this.mbiLock = new TD.SandBar.MenuButtonItem();
            this.mbiUnlock = new TD.SandBar.MenuButtonItem();
            this.btnSyncTemplates = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.buttonItem1 = new TD.SandBar.ButtonItem();
            this.buttonItem2 = new TD.SandBar.ButtonItem();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.tabControl.SuspendLayout();
            this.tabTemplates.SuspendLayout();
            this.tabSessions.SuspendLayout();
            this.tabPendingSessions.SuspendLayout();
            this.tabRemoteSessions.SuspendLayout();
            this.tabSentSessions.SuspendLayout();
            this.topSandBarDock.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Enabled = false;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(370, 415);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(88, 32);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(466, 415);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(88, 32);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabTemplates);
            this.tabControl.Controls.Add(this.tabSessions);
            this.tabControl.Controls.Add(this.tabPendingSessions);
            this.tabControl.Controls.Add(this.tabRemoteSessions);
            this.tabControl.Controls.Add(this.tabSentSessions);
            this.tabControl.ItemSize = new System.Drawing.Size(100, 30);
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(659, 409);
            this.tabControl.TabIndex = 3;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabTemplates
            // 
            this.tabTemplates.Controls.Add(this.cbShowHidden);
            this.tabTemplates.Controls.Add(this.toolBar1);
            this.tabTemplates.Controls.Add(this.xplvTemplates);
            this.tabTemplates.Controls.Add(this.btnImportTemplate);
            this.tabTemplates.Location = new System.Drawing.Point(4, 34);
            this.tabTemplates.Name = "tabTemplates";
            this.tabTemplates.Size = new System.Drawing.Size(651, 371);
            this.tabTemplates.TabIndex = 0;
            this.tabTemplates.Text = "Form Templates";
            this.tabTemplates.UseVisualStyleBackColor = true;
            // 
            // cbShowHidden
            // 
            this.cbShowHidden.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cbShowHidden.Location = new System.Drawing.Point(456, 337);
            this.cbShowHidden.Name = "cbShowHidden";
            this.cbShowHidden.Size = new System.Drawing.Size(192, 25);
            this.cbShowHidden.TabIndex = 7;
            this.cbShowHidden.Text = "Show Hidden Form Templates";
            this.cbShowHidden.CheckedChanged += new System.EventHandler(this.cbShowHidden_CheckedChanged);
            // 
            // toolBar1
            // 
            this.toolBar1.Guid = new System.Guid("30b10bfd-40c9-46ac-8382-67155767f2c7");
            this.toolBar1.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.biTemplateIcons,
            this.biTemplateDetails});
            this.toolBar1.Location = new System.Drawing.Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.Size = new System.Drawing.Size(651, 32);
            this.toolBar1.TabIndex = 6;
            this.toolBar1.Text = "toolBar1";
            // 
            // biTemplateIcons
            // 
            this.biTemplateIcons.IconSize = new System.Drawing.Size(24, 24);
            this.biTemplateIcons.Image = ((System.Drawing.Image)(resources.GetObject("biTemplateIcons.Image")));
            this.biTemplateIcons.Padding.Left = 13;
            this.biTemplateIcons.Padding.Right = 13;
            this.biTemplateIcons.ToolTipText = "Thumbnail View";
            this.biTemplateIcons.Activate += new System.EventHandler(this.biTemplateIcons_Activate);
            // 
            // biTemplateDetails
            // 
            this.biTemplateDetails.IconSize = new System.Drawing.Size(24, 24);
            this.biTemplateDetails.Image = ((System.Drawing.Image)(resources.GetObject("biTemplateDetails.Image")));
            this.biTemplateDetails.Padding.Left = 13;
            this.biTemplateDetails.Padding.Right = 13;
            this.biTemplateDetails.ToolTipText = "Details View";
            this.biTemplateDetails.Activate += new System.EventHandler(this.biTemplateDetails_Activate);
            // 
            // xplvTemplates
            // 
            this.xplvTemplates.AllowColumnReorder = true;
            this.xplvTemplates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xplvTemplates.FullRowSelect = true;
            this.xplvTemplates.HideSelection = false;
            this.xplvTemplates.LargeImageList = this.ilTemplates;
            this.xplvTemplates.Location = new System.Drawing.Point(0, 32);
            this.xplvTemplates.MultiSelect = false;
            this.xplvTemplates.Name = "xplvTemplates";
            this.menuBar1.SetSandBarMenu(this.xplvTemplates, this.cmbiTemplates);
            this.xplvTemplates.Size = new System.Drawing.Size(648, 295);
            this.xplvTemplates.TabIndex = 0;
            this.xplvTemplates.UseCompatibleStateImageBehavior = false;
            this.xplvTemplates.SelectedIndexChanged += new System.EventHandler(this.xplvTemplates_SelectedIndexChanged);
            this.xplvTemplates.DoubleClick += new System.EventHandler(this.xplvTemplates_DoubleClick);
            this.xplvTemplates.MouseMove += new System.Windows.Forms.MouseEventHandler(this.xplvTemplates_MouseMove);
            // 
            // ilTemplates
            // 
            this.ilTemplates.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.ilTemplates.ImageSize = new System.Drawing.Size(80, 100);
            this.ilTemplates.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnImportTemplate
            // 
            this.btnImportTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnImportTemplate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnImportTemplate.Location = new System.Drawing.Point(8, 333);
            this.btnImportTemplate.Name = "btnImportTemplate";
            this.btnImportTemplate.Size = new System.Drawing.Size(192, 31);
            this.btnImportTemplate.TabIndex = 4;
            this.btnImportTemplate.Text = "Import New Template";
            this.btnImportTemplate.Click += new System.EventHandler(this.btnImportTemplate_Click);
            // 
            // tabSessions
            // 
            this.tabSessions.Controls.Add(this.btnImportSession);
            this.tabSessions.Controls.Add(this.toolBar2);
            this.tabSessions.Controls.Add(this.xplvSessions);
            this.tabSessions.Location = new System.Drawing.Point(4, 34);
            this.tabSessions.Name = "tabSessions";
            this.tabSessions.Size = new System.Drawing.Size(651, 371);
            this.tabSessions.TabIndex = 1;
            this.tabSessions.Text = "Local Sessions";
            this.tabSessions.UseVisualStyleBackColor = true;
            // 
            // btnImportSession
            // 
            this.btnImportSession.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnImportSession.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnImportSession.Location = new System.Drawing.Point(8, 333);
            this.btnImportSession.Name = "btnImportSession";
            this.btnImportSession.Size = new System.Drawing.Size(192, 31);
            this.btnImportSession.TabIndex = 1;
            this.btnImportSession.Text = "Import Session";
            this.btnImportSession.Click += new System.EventHandler(this.btnImportSession_Click);
            // 
            // toolBar2
            // 
            this.toolBar2.Guid = new System.Guid("7a6ccef1-081b-4fb2-8a07-2867cbc27af4");
            this.toolBar2.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.biSessionIcons,
            this.biSessionDetails});
            this.toolBar2.Location = new System.Drawing.Point(0, 0);
            this.toolBar2.Name = "toolBar2";
            this.toolBar2.Size = new System.Drawing.Size(651, 32);
            this.toolBar2.TabIndex = 2;
            this.toolBar2.Text = "toolBar2";
            // 
            // biSessionIcons
            // 
            this.biSessionIcons.Image = ((System.Drawing.Image)(resources.GetObject("biSessionIcons.Image")));
            this.biSessionIcons.Padding.Left = 13;
            this.biSessionIcons.Padding.Right = 13;
            this.biSessionIcons.ToolTipText = "Thumbnail View";
            this.biSessionIcons.Activate += new System.EventHandler(this.biSessionIcons_Activate);
            // 
            // biSessionDetails
            // 
            this.biSessionDetails.Image = ((System.Drawing.Image)(resources.GetObject("biSessionDetails.Image")));
            this.biSessionDetails.Padding.Left = 13;
            this.biSessionDetails.Padding.Right = 13;
            this.biSessionDetails.ToolTipText = "Details View";
            this.biSessionDetails.Activate += new System.EventHandler(this.biSessionDetails_Activate);
            // 
            // xplvSessions
            // 
            this.xplvSessions.AllowColumnReorder = true;
            this.xplvSessions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xplvSessions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.xplvSessions.FullRowSelect = true;
            this.xplvSessions.LargeImageList = this.ilSessions;
            this.xplvSessions.Location = new System.Drawing.Point(0, 32);
            this.xplvSessions.MultiSelect = false;
            this.xplvSessions.Name = "xplvSessions";
            this.menuBar1.SetSandBarMenu(this.xplvSessions, this.cmbiSessions);
            this.xplvSessions.Size = new System.Drawing.Size(648, 295);
            this.xplvSessions.TabIndex = 0;
            this.xplvSessions.UseCompatibleStateImageBehavior = false;
            this.xplvSessions.SelectedIndexChanged += new System.EventHandler(this.xplvSessions_SelectedIndexChanged);
            this.xplvSessions.DoubleClick += new System.EventHandler(this.xplvSessions_DoubleClick);
            this.xplvSessions.MouseMove += new System.Windows.Forms.MouseEventHandler(this.xplvSessions_MouseMove);
            // 
            // ilSessions
            // 
            this.ilSessions.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.ilSessions.ImageSize = new System.Drawing.Size(80, 100);
            this.ilSessions.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // tabPendingSessions
            // 
            this.tabPendingSessions.Controls.Add(this.btnSyncAndMerge);
            this.tabPendingSessions.Controls.Add(this.xplvPendingSessions);
            this.tabPendingSessions.Controls.Add(this.toolBar4);
            this.tabPendingSessions.Location = new System.Drawing.Point(4, 34);
            this.tabPendingSessions.Name = "tabPendingSessions";
            this.tabPendingSessions.Size = new System.Drawing.Size(651, 371);
            this.tabPendingSessions.TabIndex = 3;
            this.tabPendingSessions.Text = "Pending Digital Pen Sessions";
            this.tabPendingSessions.UseVisualStyleBackColor = true;
            // 
            // btnSyncAndMerge
            // 
            this.btnSyncAndMerge.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSyncAndMerge.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSyncAndMerge.Location = new System.Drawing.Point(366, 336);
            this.btnSyncAndMerge.Name = "btnSyncAndMerge";
            this.btnSyncAndMerge.Size = new System.Drawing.Size(278, 32);
            this.btnSyncAndMerge.TabIndex = 9;
            this.btnSyncAndMerge.Text = "Refresh Tab and Merge Sessions";
            this.btnSyncAndMerge.Click += new System.EventHandler(this.btnSyncAndMerge_Click);
            // 
            // xplvPendingSessions
            // 
            this.xplvPendingSessions.AllowColumnReorder = true;
            this.xplvPendingSessions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xplvPendingSessions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader5});
            this.xplvPendingSessions.FullRowSelect = true;
            this.xplvPendingSessions.LargeImageList = this.ilPendingSessions;
            this.xplvPendingSessions.Location = new System.Drawing.Point(0, 32);
            this.xplvPendingSessions.MultiSelect = false;
            this.xplvPendingSessions.Name = "xplvPendingSessions";
            this.menuBar1.SetSandBarMenu(this.xplvPendingSessions, this.cmbiPendingSessions);
            this.xplvPendingSessions.Size = new System.Drawing.Size(651, 295);
            this.xplvPendingSessions.TabIndex = 4;
            this.xplvPendingSessions.UseCompatibleStateImageBehavior = false;
            this.xplvPendingSessions.SelectedIndexChanged += new System.EventHandler(this.xplvPendingSessions_SelectedIndexChanged);
            this.xplvPendingSessions.DoubleClick += new System.EventHandler(this.xplvPendingSessions_DoubleClick);
            // 
            // ilPendingSessions
            // 
            this.ilPendingSessions.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.ilPendingSessions.ImageSize = new System.Drawing.Size(80, 100);
            this.ilPendingSessions.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // toolBar4
            // 
            this.toolBar4.Guid = new System.Guid("7a6ccef1-081b-4fb2-8a07-2867cbc27af4");
            this.toolBar4.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.biPendingIcons,
            this.biPendingDetails});
            this.toolBar4.Location = new System.Drawing.Point(0, 0);
            this.toolBar4.Name = "toolBar4";
            this.toolBar4.Size = new System.Drawing.Size(651, 32);
            this.toolBar4.TabIndex = 3;
            this.toolBar4.Text = "toolBar4";
            // 
            // biPendingIcons
            // 
            this.biPendingIcons.Image = ((System.Drawing.Image)(resources.GetObject("biPendingIcons.Image")));
            this.biPendingIcons.Padding.Left = 13;
            this.biPendingIcons.Padding.Right = 13;
            this.biPendingIcons.ToolTipText = "Thumbnail View";
            this.biPendingIcons.Activate += new System.EventHandler(this.biPendingIcons_Activate);
            // 
            // biPendingDetails
            // 
            this.biPendingDetails.Image = ((System.Drawing.Image)(resources.GetObject("biPendingDetails.Image")));
            this.biPendingDetails.Padding.Left = 13;
            this.biPendingDetails.Padding.Right = 13;
            this.biPendingDetails.ToolTipText = "Details View";
            this.biPendingDetails.Activate += new System.EventHandler(this.biPendingDetails_Activate);
            // 
            // tabRemoteSessions
            // 
            this.tabRemoteSessions.Controls.Add(this.btnUnlockRemoteSessions);
            this.tabRemoteSessions.Controls.Add(this.btnDownloadRemoteSessions);
            this.tabRemoteSessions.Controls.Add(this.cbRemoteThumbnails);
            this.tabRemoteSessions.Controls.Add(this.toolBar3);
            this.tabRemoteSessions.Controls.Add(this.xplvRemoteSessions);
            this.tabRemoteSessions.Location = new System.Drawing.Point(4, 34);
            this.tabRemoteSessions.Name = "tabRemoteSessions";
            this.tabRemoteSessions.Size = new System.Drawing.Size(651, 371);
            this.tabRemoteSessions.TabIndex = 2;
            this.tabRemoteSessions.Text = "Remote Sessions";
            this.tabRemoteSessions.UseVisualStyleBackColor = true;
            // 
            // cbRemoteThumbnails
            // 
            this.cbRemoteThumbnails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbRemoteThumbnails.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbRemoteThumbnails.Location = new System.Drawing.Point(500, 333);
            this.cbRemoteThumbnails.Name = "cbRemoteThumbnails";
            this.cbRemoteThumbnails.Size = new System.Drawing.Size(192, 31);
            this.cbRemoteThumbnails.TabIndex = 6;
            this.cbRemoteThumbnails.Text = "Download Thumbnails?";
            // 
            // btnUnlockRemoteSessions
            // 
            this.btnUnlockRemoteSessions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnUnlockRemoteSessions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnUnlockRemoteSessions.Location = new System.Drawing.Point(206, 333);
            this.btnUnlockRemoteSessions.Name = "btnUnlockRemoteSessions";
            this.btnUnlockRemoteSessions.Size = new System.Drawing.Size(192, 31);
            this.btnUnlockRemoteSessions.TabIndex = 5;
            this.btnUnlockRemoteSessions.Text = "Unlock and Discard Sessions";
            this.btnUnlockRemoteSessions.Click += new System.EventHandler(this.btnUnlockRemoteSessions_Click);
            // 
            // btnDownloadRemoteSessions
            // 
            this.btnDownloadRemoteSessions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDownloadRemoteSessions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnDownloadRemoteSessions.Location = new System.Drawing.Point(8, 333);
            this.btnDownloadRemoteSessions.Name = "btnDownloadRemoteSessions";
            this.btnDownloadRemoteSessions.Size = new System.Drawing.Size(192, 31);
            this.btnDownloadRemoteSessions.TabIndex = 4;
            this.btnDownloadRemoteSessions.Text = "Lock and Download Sessions";
            this.btnDownloadRemoteSessions.Click += new System.EventHandler(this.btnDownloadRemoteSessions_Click);
            // 
            // toolBar3
            // 
            this.toolBar3.Guid = new System.Guid("7a6ccef1-081b-4fb2-8a07-2867cbc27af4");
            this.toolBar3.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.biRemoteIcons,
            this.biRemoteDetails,
            this.biRemoteForms,
            this.biRemoteQueues});
            this.toolBar3.Location = new System.Drawing.Point(0, 0);
            this.toolBar3.Name = "toolBar3";
            this.toolBar3.Size = new System.Drawing.Size(651, 32);
            this.toolBar3.TabIndex = 3;
            this.toolBar3.Text = "toolBar3";
            // 
            // biRemoteIcons
            // 
            this.biRemoteIcons.Image = ((System.Drawing.Image)(resources.GetObject("biRemoteIcons.Image")));
            this.biRemoteIcons.Padding.Left = 13;
            this.biRemoteIcons.Padding.Right = 13;
            this.biRemoteIcons.ToolTipText = "Thumbnail View";
            this.biRemoteIcons.Activate += new System.EventHandler(this.biRemoteIcons_Activate);
            // 
            // biRemoteDetails
            // 
            this.biRemoteDetails.Image = ((System.Drawing.Image)(resources.GetObject("biRemoteDetails.Image")));
            this.biRemoteDetails.Padding.Left = 13;
            this.biRemoteDetails.Padding.Right = 13;
            this.biRemoteDetails.ToolTipText = "Details View";
            this.biRemoteDetails.Activate += new System.EventHandler(this.biRemoteDetails_Activate);
            // 
            // biRemoteForms
            // 
            this.biRemoteForms.BeginGroup = true;
            this.biRemoteForms.Image = ((System.Drawing.Image)(resources.GetObject("biRemoteForms.Image")));
            this.biRemoteForms.Padding.Left = 13;
            this.biRemoteForms.Padding.Right = 13;
            this.biRemoteForms.ToolTipText = "Group by Forms";
            this.biRemoteForms.Activate += new System.EventHandler(this.biRemoteForms_Activate);
            // 
            // biRemoteQueues
            // 
            this.biRemoteQueues.Image = ((System.Drawing.Image)(resources.GetObject("biRemoteQueues.Image")));
            this.biRemoteQueues.Padding.Left = 13;
            this.biRemoteQueues.Padding.Right = 13;
            this.biRemoteQueues.ToolTipText = "Group by Queues";
            this.biRemoteQueues.Activate += new System.EventHandler(this.biRemoteQueues_Activate);
            // 
            // xplvRemoteSessions
            // 
            this.xplvRemoteSessions.AllowColumnReorder = true;
            this.xplvRemoteSessions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xplvRemoteSessions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3});
            this.xplvRemoteSessions.FullRowSelect = true;
            this.xplvRemoteSessions.LargeImageList = this.ilRemoteSessions;
            this.xplvRemoteSessions.Location = new System.Drawing.Point(0, 32);
            this.xplvRemoteSessions.Name = "xplvRemoteSessions";
            this.menuBar1.SetSandBarMenu(this.xplvRemoteSessions, this.cmbiRemoteSessions);
            this.xplvRemoteSessions.Size = new System.Drawing.Size(648, 295);
            this.xplvRemoteSessions.TabIndex = 1;
            this.xplvRemoteSessions.UseCompatibleStateImageBehavior = false;
            this.xplvRemoteSessions.SelectedIndexChanged += new System.EventHandler(this.xplvRemoteSessions_SelectedIndexChanged);
            this.xplvRemoteSessions.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.xplvRemoteSessions_MouseDoubleClick);
            this.xplvRemoteSessions.MouseDown += new System.Windows.Forms.MouseEventHandler(this.xplvRemoteSessions_MouseDown);
            // 
            // ilRemoteSessions
            // 
            this.ilRemoteSessions.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.ilRemoteSessions.ImageSize = new System.Drawing.Size(80, 100);
            this.ilRemoteSessions.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // tabSentSessions
            // 
            this.tabSentSessions.Controls.Add(this.xplvSentSessions);
            this.tabSentSessions.Location = new System.Drawing.Point(4, 34);
            this.tabSentSessions.Name = "tabSentSessions";
            this.tabSentSessions.Padding = new System.Windows.Forms.Padding(3);
            this.tabSentSessions.Size = new System.Drawing.Size(651, 371);
            this.tabSentSessions.TabIndex = 4;
            this.tabSentSessions.Text = "Sent Sessions";
            this.tabSentSessions.UseVisualStyleBackColor = true;
            // 
            // xplvSentSessions
            // 
            this.xplvSentSessions.AllowColumnReorder = true;
            this.xplvSentSessions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.xplvSentSessions.FullRowSelect = true;
            this.xplvSentSessions.Location = new System.Drawing.Point(1, 0);
            this.xplvSentSessions.MultiSelect = false;
            this.xplvSentSessions.Name = "xplvSentSessions";
            this.xplvSentSessions.Size = new System.Drawing.Size(648, 371);
            this.xplvSentSessions.TabIndex = 2;
            this.xplvSentSessions.UseCompatibleStateImageBehavior = false;
            this.xplvSentSessions.View = System.Windows.Forms.View.Details;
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
            this.leftSandBarDock.Size = new System.Drawing.Size(0, 432);
            this.leftSandBarDock.TabIndex = 4;
            // 
            // rightSandBarDock
            // 
            this.rightSandBarDock.Dock = System.Windows.Forms.DockStyle.Right;
            this.rightSandBarDock.Guid = new System.Guid("60af2770-05d0-4de5-ac78-fe94cc020032");
            this.rightSandBarDock.Location = new System.Drawing.Point(660, 23);
            this.rightSandBarDock.Manager = this.sandBarManager1;
            this.rightSandBarDock.Name = "rightSandBarDock";
            this.rightSandBarDock.Size = new System.Drawing.Size(0, 432);
            this.rightSandBarDock.TabIndex = 5;
            // 
            // bottomSandBarDock
            // 
            this.bottomSandBarDock.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomSandBarDock.Guid = new System.Guid("1a55a876-6a4d-455a-851e-d2ffedaf655e");
            this.bottomSandBarDock.Location = new System.Drawing.Point(0, 455);
            this.bottomSandBarDock.Manager = this.sandBarManager1;
            this.bottomSandBarDock.Name = "bottomSandBarDock";
            this.bottomSandBarDock.Size = new System.Drawing.Size(660, 0);
            this.bottomSandBarDock.TabIndex = 6;
            // 
            // topSandBarDock
            // 
            this.topSandBarDock.Controls.Add(this.menuBar1);
            this.topSandBarDock.Dock = System.Windows.Forms.DockStyle.Top;
            this.topSandBarDock.Guid = new System.Guid("1156662f-7f5c-4d77-a17c-3feb887aff77");
            this.topSandBarDock.Location = new System.Drawing.Point(0, 0);
            this.topSandBarDock.Manager = this.sandBarManager1;
            this.topSandBarDock.Name = "topSandBarDock";
            this.topSandBarDock.Size = new System.Drawing.Size(660, 23);
            this.topSandBarDock.TabIndex = 7;
            // 
            // menuBar1
            // 
            this.menuBar1.Guid = new System.Guid("ca827640-276b-4933-9d23-61adc4fa3041");
            this.menuBar1.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.cmbiTemplates,
            this.cmbiSessions,
            this.cmbiPendingSessions,
            this.cmbiRemoteSessions});
            this.menuBar1.Location = new System.Drawing.Point(2, 0);
            this.menuBar1.Name = "menuBar1";
            this.menuBar1.OwnerForm = this;
            this.menuBar1.Size = new System.Drawing.Size(658, 23);
            this.menuBar1.TabIndex = 0;
            this.menuBar1.Text = "menuBar1";
            // 
            // cmbiTemplates
            // 
            this.cmbiTemplates.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiShow,
            this.mbiHide,
            this.mbiDeleteTemplate});
            this.cmbiTemplates.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.cmbiTemplates_BeforePopup);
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
            // mbiDeleteTemplate
            // 
            this.mbiDeleteTemplate.BeginGroup = true;
            this.mbiDeleteTemplate.Icon = ((System.Drawing.Icon)(resources.GetObject("mbiDeleteTemplate.Icon")));
            this.mbiDeleteTemplate.Text = "Delete";
            this.mbiDeleteTemplate.Activate += new System.EventHandler(this.mbiDeleteTemplate_Activate);
            // 
            // cmbiSessions
            // 
            this.cmbiSessions.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiOpen,
            this.mbiDelete});
            this.cmbiSessions.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.cmbiSessions_BeforePopup);
            // 
            // mbiOpen
            // 
            this.mbiOpen.Image = ((System.Drawing.Image)(resources.GetObject("mbiOpen.Image")));
            this.mbiOpen.Text = "Open";
            this.mbiOpen.Activate += new System.EventHandler(this.mbiOpen_Activate);
            // 
            // mbiDelete
            // 
            this.mbiDelete.Image = ((System.Drawing.Image)(resources.GetObject("mbiDelete.Image")));
            this.mbiDelete.Text = "Delete";
            this.mbiDelete.Activate += new System.EventHandler(this.mbiDelete_Activate);
            // 
            // cmbiPendingSessions
            // 
            this.cmbiPendingSessions.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiPendingOpen,
            this.mbiPendingDelete});
            // 
            // mbiPendingOpen
            // 
            this.mbiPendingOpen.Image = ((System.Drawing.Image)(resources.GetObject("mbiPendingOpen.Image")));
            this.mbiPendingOpen.Text = "Open";
            this.mbiPendingOpen.Activate += new System.EventHandler(this.mbiPendingOpen_Activate);
            // 
            // mbiPendingDelete
            // 
            this.mbiPendingDelete.Image = ((System.Drawing.Image)(resources.GetObject("mbiPendingDelete.Image")));
            this.mbiPendingDelete.Text = "Delete";
            this.mbiPendingDelete.Activate += new System.EventHandler(this.mbiPendingDelete_Activate);
            // 
            // cmbiRemoteSessions
            // 
            this.cmbiRemoteSessions.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiLock,
            this.mbiUnlock});
            this.cmbiRemoteSessions.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.cmbiRemoteSessions_BeforePopup);
            // 
            // mbiLock
            // 
            this.mbiLock.Image = ((System.Drawing.Image)(resources.GetObject("mbiLock.Image")));
            this.mbiLock.Text = "Lock and Download";
            this.mbiLock.Activate += new System.EventHandler(this.mbiLock_Activate);
            // 
            // mbiUnlock
            // 
            this.mbiUnlock.Image = ((System.Drawing.Image)(resources.GetObject("mbiUnlock.Image")));
            this.mbiUnlock.Text = "Unlock and Discard";
            this.mbiUnlock.Activate += new System.EventHandler(this.mbiUnlock_Activate);
            // 
            // btnSyncTemplates
            // 
            this.btnSyncTemplates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnSyncTemplates.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSyncTemplates.Location = new System.Drawing.Point(12, 415);
            this.btnSyncTemplates.Name = "btnSyncTemplates";
            this.btnSyncTemplates.Size = new System.Drawing.Size(164, 32);
            this.btnSyncTemplates.TabIndex = 2;
            this.btnSyncTemplates.Text = "Synchronize With Server";
            this.btnSyncTemplates.Click += new System.EventHandler(this.btnSyncTemplates_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnHelp.Location = new System.Drawing.Point(562, 415);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(88, 32);
            this.btnHelp.TabIndex = 8;
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // buttonItem1
            // 
            this.buttonItem1.Image = ((System.Drawing.Image)(resources.GetObject("buttonItem1.Image")));
            this.buttonItem1.Padding.Left = 13;
            this.buttonItem1.Padding.Right = 13;
            this.buttonItem1.ToolTipText = "Thumbnail View";
            // 
            // buttonItem2
            // 
            this.buttonItem2.Image = ((System.Drawing.Image)(resources.GetObject("buttonItem2.Image")));
            this.buttonItem2.Padding.Left = 13;
            this.buttonItem2.Padding.Right = 13;
            this.buttonItem2.ToolTipText = "Details View";
            // 
            // FrmOpen
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(660, 455);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnSyncTemplates);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.leftSandBarDock);
            this.Controls.Add(this.rightSandBarDock);
            this.Controls.Add(this.bottomSandBarDock);
            this.Controls.Add(this.topSandBarDock);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "FrmOpen";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Open";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmOpen_Closing);
            this.Load += new System.EventHandler(this.FrmOpen_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.FrmOpen_HelpRequested);
            this.tabControl.ResumeLayout(false);
            this.tabTemplates.ResumeLayout(false);
            this.tabSessions.ResumeLayout(false);
            this.tabPendingSessions.ResumeLayout(false);
            this.tabRemoteSessions.ResumeLayout(false);
            this.tabSentSessions.ResumeLayout(false);
            this.topSandBarDock.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region  Events

		/// <summary>
		/// Selection and outputs are reset first, so nothing picked during an earlier showing
		/// carries into this one.
		/// </summary>
		private void FrmOpen_Load(object sender, EventArgs e)
		{
			_SelectedList.Clear();
			xplvSessions.SelectedItems.Clear();
			xplvTemplates.SelectedItems.Clear();
			SessionToLoad = null;
			TemplateToLoad = null;
			// The dialog size is restored from preferences and saved again on closing.
			Size = new System.Drawing.Size(Globals.Prefs.GetNumber("FrmOpen_Width"), Globals.Prefs.GetNumber("FrmOpen_Height"));
			// Stored view mode 0 means icons and any other number means details. In icon mode View
			// is left at the designer default, so only the toolbar check changes.
			if (Globals.Prefs.GetNumber("FrmOpen_TemplateViewMode") == 0)
			{
				biTemplateIcons.Checked = true;
			}
			else
			{
				biTemplateDetails.Checked = true;
				xplvTemplates.View = View.Details;
			}
			if (Globals.Prefs.GetNumber("FrmOpen_SessionViewMode") == 0)
			{
				biSessionIcons.Checked = true;
			}
			else
			{
				biSessionDetails.Checked = true;
				xplvSessions.View = View.Details;
			}
			if (Globals.Prefs.GetNumber("FrmOpen_RemoteSessionList_ViewMode") == 0)
			{
				biRemoteIcons.Checked = true;
			}
			else
			{
				biRemoteDetails.Checked = true;
				xplvRemoteSessions.View = View.Details;
			}
			// Only the toolbar check is set here. GroupRemoteSessionsList reads the same
			// preference again at the end of Load to apply the grouping.
			if (Globals.Prefs.GetNumber("FrmOpen_RemoteSessionList_GroupColumn") == 0)
			{
				biRemoteForms.Checked = true;
			}
			else
			{
				biRemoteQueues.Checked = true;
			}
			cbRemoteThumbnails.Checked = Globals.Prefs.GetBool("FrmOpen_RemoteSessionList_Thumbnails", true);
			// Server mode shows the remote and pending tabs and the sync button. Offline mode
			// removes them and offers template import instead.
			if (Globals.SuperPrefs.GetBool("Network_UseServer"))
			{
				btnImportTemplate.Visible = false;
				// Pages added here go to the end of the tab strip, so the pending tab can come
				// after the remote tab. This is why btnOK_Click and EnableOKButton match that tab
				// by page, not by position.
				if (!tabControl.TabPages.Contains(tabRemoteSessions))
				{
					tabControl.TabPages.Add(tabRemoteSessions);
				}
				if (!tabControl.TabPages.Contains(tabPendingSessions))
				{
					tabControl.TabPages.Add(tabPendingSessions);
				}
				btnSyncTemplates.Visible = true;
				btnImportTemplate.Visible = false;
			}
			else
			{
				// Removing a page that is not in the collection has no effect, so this branch
				// works whether or not the pages are present.
				tabControl.TabPages.Remove(tabRemoteSessions);
				tabControl.TabPages.Remove(tabPendingSessions);
				btnSyncTemplates.Visible = false;
				btnImportTemplate.Visible = true;
			}
			// The pending tab also needs the license parameter "POD" equal to "1". This check runs
			// after the server block so it can remove a tab that block kept.
			string pod = Globals.Component.License.GetApplicationParameter("POD");
			if (pod != "1")
			{
				if (tabControl.TabPages.Contains(tabPendingSessions))
				{
					tabControl.TabPages.Remove(tabPendingSessions);
				}
			}
			if (Globals.Prefs.GetBool("FrmOpen_ShowHiddenTemplates"))
			{
				cbShowHidden.Checked = true;
			}
			// The pending list is built twice during Load, because RefreshSessions also ends by
			// calling RefreshPendingSessions.
			RefreshTemplates();
			RefreshSessions();
			RefreshPendingSessions();
			RefreshSentSessions();
			xplvSessions.ColumnClicked += new EventHandler(xplvSessions_ColumnClicked);
			xplvTemplates.ColumnClicked += new EventHandler(xplvTemplates_ColumnClicked);
			cmbiPendingSessions.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.cmbiPendingSessions_BeforePopup);
			// RefreshRemoteSessions is not called during Load. The remote list stays empty until a
			// tab switch in always-connected mode, a remote toolbar toggle or a server action
			// rebuilds it.
			GroupRemoteSessionsList();
		}

		/// <summary>
		/// Both buttons and the window close box end in FrmOpen_Closing, which saves preferences
		/// whatever the dialog result.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Three fixed columns. Each row carries its SentSessionRecord in Tag.
		/// </summary>
		private void RefreshSentSessions()
		{
			xplvSentSessions.BeginUpdate();
			xplvSentSessions.Clear();
			xplvSentSessions.Columns.Add("Form Name (Rev #)", 150, HorizontalAlignment.Left);
			xplvSentSessions.Columns.Add("Descriptor", 125, HorizontalAlignment.Left);
			xplvSentSessions.Columns.Add("Date Uploaded", 125, HorizontalAlignment.Left);
			if (Globals.SentSessionDatabase.NumRecords > 0)
			{
				for (int i = 0; i < Globals.SentSessionDatabase.NumRecords; i++)
				{
					XPListview.XPListViewItem item;
					SentSessionRecord record = (SentSessionRecord)Globals.SentSessionDatabase.GetRecord(i);
					// Dates use the yyyy-MM-dd HH:mm:ss layout, so sorting the text of that column
					// also sorts by date and time.
					item = new XPListview.XPListViewItem(new string[] {record.FormName, record.Descriptor, record.TimeFinish.ToString("yyyy-MM-dd HH:mm:ss")});
					item.Tag = record;
					xplvSentSessions.Items.Add(item);
				}
			}
			xplvSentSessions.EndUpdate();
		}

		/// <summary>
		/// Makes two passes over the template database. The first fills ilTemplates and the second
		/// adds rows whose image index is ndx. Both passes apply the same filter (not pending
		/// deployment, and not hidden unless Show Hidden is checked), and that is what keeps row n
		/// on image n. Changing the filter in one pass only would pair rows with the wrong
		/// thumbnails.
		/// </summary>
		private void RefreshTemplates()
		{
			xplvTemplates.BeginUpdate();
			xplvTemplates.Groups.Clear();
			// ListView.Clear removes columns as well as items, so the columns are added again on
			// every refresh.
			xplvTemplates.Clear();
			// FrmOpen_Closing saves these widths by column position 0 to 4, so the column order
			// here must match the order it saves in.
			xplvTemplates.Columns.Add(Messages.Get("Name"), Globals.Prefs.GetNumber("FrmOpen_TemplateList_NameColumnWidth"), HorizontalAlignment.Left);
			xplvTemplates.Columns.Add(Messages.Get("ID"), Globals.Prefs.GetNumber("FrmOpen_TemplateList_IDColumnWidth"), HorizontalAlignment.Right);
			xplvTemplates.Columns.Add(Messages.Get("Version"), Globals.Prefs.GetNumber("FrmOpen_TemplateList_VersionColumnWidth"), HorizontalAlignment.Right);
			xplvTemplates.Columns.Add(Messages.Get("Description"), Globals.Prefs.GetNumber("FrmOpen_TemplateList_DescriptionColumnWidth"), HorizontalAlignment.Left);
			xplvTemplates.Columns.Add(Messages.Get("Date"), Globals.Prefs.GetNumber("FrmOpen_TemplateList_DateColumnWidth"), HorizontalAlignment.Left);
			// Any stored order other than "Ascending" maps to SortOrder.Descending.
			xplvTemplates.SortExplicit(Globals.Prefs.GetNumber("FrmOpen_TemplateList_SortColumn"), (Globals.Prefs.Get("FrmOpen_TemplateList_SortOrder") == "Ascending") ? SortOrder.Ascending : SortOrder.Descending);
			ilTemplates.Images.Clear();
			Bitmap bitmap;
			for (int i = 0; i < Globals.TemplateDatabase.NumRecords; i++)
			{
				TemplateRecord record = (TemplateRecord)Globals.TemplateDatabase.GetRecord(i);
				// A positive FutureDeploymentDate marks a template that is not yet deployed. Such
				// a template gets no image here and no row in the next loop, which keeps the two
				// passes aligned.
				if ((record.FutureDeploymentDate <= 0) && (cbShowHidden.Checked || !record.Hide))
				{
					// The path is built by concatenation, so TemplateThumbnailDir must end with a
					// separator.
					if (File.Exists(Globals.TemplateThumbnailDir + record.ThumbnailFileName))
					{
						try
						{
							bitmap = new Bitmap(Globals.TemplateThumbnailDir + record.ThumbnailFileName);
						}
						catch (Exception e)
						{
							Globals.Logger.LogException(e);
							// A thumbnail file that exists but cannot be decoded is logged and
							// replaced by the placeholder, so one bad image does not stop the list
							// from building.
							bitmap = Messages.GetBitmap("nothumbnail.png");
						}
					}
					else
					{
						bitmap = Messages.GetBitmap("nothumbnail.png");
					}
					if (record.Hide)
					{
						ilTemplates.Images.Add(bitmap);
					}
					else
					{
						ilTemplates.Images.Add(bitmap);
					}
					bitmap.Dispose();
				}
			}
			{
				int ndx = 0;
				for (int i = 0; i < Globals.TemplateDatabase.NumRecords; i++)
				{
					XPListview.XPListViewItem item;
					TemplateRecord record = (TemplateRecord)Globals.TemplateDatabase.GetRecord(i);
					// Don't show forms that are pending deployment.
					if (record.FutureDeploymentDate <= 0)
					{
						if (cbShowHidden.Checked || !record.Hide)
						{
							// FormID and revision are left-padded with spaces so text sorting
							// orders them by length first. "7" becomes "         7" and sorts
							// before "        42". DownloadDate is held as DateTime ticks.
							String[] items = new string[] {record.FormName, record.FormID.PadLeft(10, ' '), record.FormRevisionString().PadLeft(6, ' '), record.FormDescription, new DateTime(record.DownloadDate).ToString("yyyy-MM-dd HH:mm:ss")};
							// Each item's image index is ndx, its position among the items added.
							// ilTemplates is indexed in the order the loop above filled it.
							item = new XPListview.XPListViewItem(items, ndx++);
							item.Tag = record;
							// Hidden templates are listed only while Show Hidden is checked. They
							// are drawn in aqua italics on every sub-item.
							if (record.Hide == true)
							{
								item.ForeColor = Color.Aqua;
								// One italic Font object is shared by the item and all its
								// sub-items. Sub-items keep their own style, so each one has to be
								// set for the whole row to look hidden.
								Font italicFont = new Font(item.Font, FontStyle.Italic);
								item.Font = italicFont;
								foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
								{
									sub.ForeColor = Color.Aqua;
									sub.Font = italicFont;
								}
							}
							xplvTemplates.Items.Add(item);
						}
					}
				}
			}
			xplvTemplates.EndUpdate();
		}

		/// <summary>
		/// Replaces each of the nine characters Windows forbids in file names with an underscore
		/// and keeps everything else, dots included. Example: "a&lt;b&gt;?.png" becomes
		/// "a_b__.png".
		/// </summary>
		private static string SafeFileName(string fileName)
		{
			// Replace changes every occurrence and no replacement adds a character that a later
			// step would change, so the order of these calls does not matter.
			string s = fileName;
			s = s.Replace("\\", @"_");
			s = s.Replace("/", @"_");
			s = s.Replace(":", @"_");
			s = s.Replace("*", @"_");
			s = s.Replace("?", @"_");
			s = s.Replace("\"", @"_");
			s = s.Replace("<", @"_");
			s = s.Replace(">", @"_");
			s = s.Replace("|", @"_");
			return (s);
		}

		/// <summary>
		/// Brings Globals.RemoteDatabase in line with the session list that FrmDownloadSessionList
		/// fetched. A server session whose ID matches a stored record refreshes its thumbnail, a
		/// new ID becomes a new record, and IDs the server no longer reports are removed with their
		/// thumbnail files. It does not touch the list control, so callers follow it with
		/// RefreshRemoteSessions.
		/// </summary>
		internal void DownloadRemoteSessions()
		{
			// Auto-commit stays off while records are added, updated and removed. The whole batch
			// is committed at the end.
			Globals.RemoteDatabase.AutoCommit = false;
			var fdsl = new FrmDownloadSessionList();
			// Without thumbnails the icon view would show only placeholders, so the list is
			// switched to details. The check runs before and after the download dialog.
			if ((cbRemoteThumbnails.Checked == false) && (biRemoteDetails.Checked == false))
			{
				biRemoteDetails_Activate(null, null);
			}
			fdsl.GetThumbnails = cbRemoteThumbnails.Checked;
			fdsl.ShowDialog();
			// Null Sessions means the dialog brought no list back, so the stored records and
			// thumbnails are left as they were.
			if (fdsl.Sessions == null)
			{
				return;
			}
			if ((fdsl.GetThumbnails == false) && (biRemoteDetails.Checked == false))
			{
				biRemoteDetails_Activate(null, null);
			}
			int count = 0;
			// Thumbnails is read at the same position as Sessions, so count must advance once per
			// session, whether or not it matched a stored record.
			foreach (SessionDescription sd in fdsl.Sessions)
			{
				bool found = false;
				// Linear scan for each server session, so the work grows with the number of server
				// sessions times the number of stored records.
				for (int i = 0; i < Globals.RemoteDatabase.NumRecords; i++)
				{
					var rsr = (RemoteSessionRecord)Globals.RemoteDatabase.GetRecord(i);
					if (rsr.SessionID == sd.SessionID)
					{
						// Thumbnails is read in step with Sessions through count. A null entry
						// means no image came back for that session.
						Bitmap bm = fdsl.Thumbnails[count];
						if (bm != null)
						{
							Directory.CreateDirectory(Globals.RemoteSessionThumbnailDir);
							// The file is named from the session ID. Example: ID "Q1/42:7" is
							// stored as "Q1_42_7.png".
							bm.Save(Path.Combine(Globals.RemoteSessionThumbnailDir, SafeFileName(rsr.SessionID + ".png")));
							// Thumbnail keeps only the file name. RefreshRemoteSessions joins it
							// with RemoteSessionThumbnailDir when it loads the image.
							rsr.Thumbnail = SafeFileName(rsr.SessionID + ".png");
							bm.Dispose();
						}
						else
						{
							if (string.IsNullOrEmpty(rsr.Thumbnail) == false)
							{
								string fn = Path.Combine(Globals.RemoteSessionThumbnailDir, rsr.Thumbnail);
								// The stale thumbnail is deleted on a pool thread and failures are
								// ignored, so a locked file only leaves an orphan image behind.
								Task.Run(() =>
								{
									if (File.Exists(fn))
									{
										try
										{
											File.Delete(fn);
										}
										catch { }
									}
								});
							}
							// An empty Thumbnail makes RefreshRemoteSessions skip the file load
							// for this record, so its row gets no image of its own.
							rsr.Thumbnail = "";
						}
						found = true;
						break;
					}
				}
				if (found == false)
				{
					// New records take the server's fields here. The second pass below copies the
					// same fields again, because the record is already in the database by then.
					var rsr = new RemoteSessionRecord();
					rsr.Descriptor = sd.Descriptor;
					rsr.FormID = sd.FormID;
					rsr.FormName = sd.FormName;
					rsr.FormRevision = sd.FormRevision;
					rsr.LockDate = sd.LockDate;
					rsr.Locked = sd.Locked;
					rsr.LockUser = sd.LockUser;
					rsr.Queue = sd.Queue;
					rsr.SessionID = sd.SessionID;
					// The record is added before its Thumbnail is set. The change is made on the
					// added object and is written with the final Commit, because AutoCommit is
					// off.
					Globals.RemoteDatabase.AddRecord(rsr);
					Bitmap bm = fdsl.Thumbnails[count];
					if (bm != null)
					{
						Directory.CreateDirectory(Globals.RemoteSessionThumbnailDir);
						bm.Save(Path.Combine(Globals.RemoteSessionThumbnailDir, SafeFileName(rsr.SessionID + ".png")));
						rsr.Thumbnail = SafeFileName(rsr.SessionID + ".png");
						bm.Dispose();
					}
					else
					{
						rsr.Thumbnail = "";
					}
				}
				count++;
			}
			{
				// Second pass: records still on the server take the server's fields. The rest are
				// collected first and removed after the loop, since removing by position while
				// indexing would skip the record that moves into the freed slot.
				List<RemoteSessionRecord> recordsToRemove = new List<RemoteSessionRecord>();
				for (int i = 0; i < Globals.RemoteDatabase.NumRecords; i++)
				{
					var rsr = (RemoteSessionRecord)Globals.RemoteDatabase.GetRecord(i);
					bool exists = false;
					foreach (SessionDescription sd in fdsl.Sessions)
					{
						if (sd.SessionID == rsr.SessionID)
						{
							rsr.Descriptor = sd.Descriptor;
							rsr.FormID = sd.FormID;
							rsr.FormName = sd.FormName;
							rsr.FormRevision = sd.FormRevision;
							rsr.LockDate = sd.LockDate;
							rsr.Locked = sd.Locked;
							rsr.LockUser = sd.LockUser;
							rsr.Queue = sd.Queue;
							rsr.SessionID = sd.SessionID;
							exists = true;
							break;
						}
					}
					if (exists == false)
					{
						recordsToRemove.Add(rsr);
					}
				}
				foreach (RemoteSessionRecord rsr in recordsToRemove)
				{
					// A failed file delete is only logged and the record is removed anyway, so a
					// locked image can stay on disk without a record.
					if (string.IsNullOrEmpty(rsr.Thumbnail) == false)
					{
						try
						{
							File.Delete(Path.Combine(Globals.RemoteSessionThumbnailDir, rsr.Thumbnail));
						}
						catch (Exception ex)
						{
							Globals.Logger.LogException(ex);
						}
					}
					Globals.RemoteDatabase.RemoveRecord(rsr);
				}
				// AutoCommit is switched back on before the explicit Commit that writes every add,
				// update and removal from this call at once.
				Globals.RemoteDatabase.AutoCommit = true;
				Globals.RemoteDatabase.Commit();
			}
		}

		private void GroupRemoteSessionsList()
		{
			// Preference 0 groups by column 2 (Form Name), anything else by column 1 (Queue),
			// matching the column order added in RefreshRemoteSessions.
			if (Globals.Prefs.GetNumber("FrmOpen_RemoteSessionList_GroupColumn") == 0)
			{
				xplvRemoteSessions.AutoGroupByColumn(2);
			}
			else
			{
				xplvRemoteSessions.AutoGroupByColumn(1);
			}
		}

		/// <summary>
		/// Rebuilds the remote list from Globals.RemoteDatabase with five columns under a wait
		/// cursor. Unlike the local lists, it fills images and rows in one pass, so only rows whose
		/// thumbnail is loaded get an ImageIndex. The other rows keep the item's default index.
		/// </summary>
		private void RefreshRemoteSessions()
		{
			Cursor = Cursors.WaitCursor;
			xplvRemoteSessions.BeginUpdate();
			xplvRemoteSessions.Groups.Clear();
			xplvRemoteSessions.Clear();
			// The list is rebuilt with new item objects, so the items held in _SelectedList would
			// no longer match anything and are dropped here.
			_SelectedList.Clear();
			foreach (var bm in ilRemoteSessions.Images) { ((Bitmap)bm).Dispose(); }
			ilRemoteSessions.Images.Clear();
			xplvRemoteSessions.Columns.Add(Messages.Get("Descriptor"), Globals.Prefs.GetNumber("FrmOpen_RemoteSessionList_DescriptorColumnWidth"), HorizontalAlignment.Left);
			xplvRemoteSessions.Columns.Add(Messages.Get("Queue"), Globals.Prefs.GetNumber("FrmOpen_RemoteSessionList_QueueColumnWidth"), HorizontalAlignment.Left);
			xplvRemoteSessions.Columns.Add(Messages.Get("Form Name"), Globals.Prefs.GetNumber("FrmOpen_RemoteSessionList_FormNameColumnWidth"), HorizontalAlignment.Left);
			xplvRemoteSessions.Columns.Add(Messages.Get("Locked_Date"), Globals.Prefs.GetNumber("FrmOpen_RemoteSessionList_LockedDateColumnWidth"), HorizontalAlignment.Left);
			// This width key has no Width suffix. FrmOpen_Closing saves under the same key, so the
			// two must change together.
			xplvRemoteSessions.Columns.Add(Messages.Get("Locking_User"), Globals.Prefs.GetNumber("FrmOpen_RemoteSessionList_LockingUserColumn"), HorizontalAlignment.Left);
			int count = 0;
			// Image 0 is always the placeholder, so count starts at 1 and each loaded thumbnail
			// takes the next index. Example: with three records where only the second has a
			// thumbnail, the images are [placeholder, thumb] and that item gets index 1.
			Bitmap noThumbnail = Messages.GetBitmap("nothumbnail.png");
			ilRemoteSessions.Images.Add(noThumbnail);
			count++;
			for (int i = 0; i < Globals.RemoteDatabase.NumRecords; i++)
			{
				XPListview.XPListViewItem item;
				var record  = (RemoteSessionRecord)Globals.RemoteDatabase.GetRecord(i);
				item = null;
				string desc = record.Descriptor;
				// Descriptors over 100 characters are cut to 100 plus "...", then padded with one
				// space on each side. A 150-character descriptor shows as 105 characters.
				if (record.Descriptor.Length > 100) { desc = desc.Substring(0, 100) + @"..."; }
				desc = @" " + desc + @" ";
				// bm stays null when Thumbnail is empty, and the row is then added without an
				// explicit ImageIndex.
				Bitmap bm = null;
				if (string.IsNullOrEmpty(record.Thumbnail) == false)
				{
					try
					{
						using (Bitmap fileBm = new Bitmap(Path.Combine(Globals.RemoteSessionThumbnailDir, record.Thumbnail)))
						{
							// The file image is copied into a new Bitmap, so the file handle is
							// released when the using block ends. DownloadRemoteSessions can then
							// overwrite or delete the file later.
							bm = new Bitmap(fileBm);
						}
					}
					catch (Exception ex)
					{
						// A thumbnail that fails to load is replaced by the placeholder, which is
						// then added again under a new index.
						bm = noThumbnail;
						Globals.Logger.LogException(ex);
					}
				}
				if (record.Locked)
				{
					item = new XPListview.XPListViewItem(new string[] { desc, record.Queue, record.FormName, record.LockDate.ToString("yyyy-MM-dd HH:mm:ss"), record.LockUser });
				}
				else
				{
					// Unlocked sessions get empty date and user cells, so every item has the five
					// sub-items the columns expect.
					item = new XPListview.XPListViewItem(new string[] { desc, record.Queue, record.FormName, @"", @"" });
				}
				// f and c start as the regular font and the item's own color. Only locked rows
				// change them, so unlocked rows keep the default style.
				Font f = new Font(item.Font, System.Drawing.FontStyle.Regular);
				Color c = item.ForeColor;
				// Sessions locked by the current user (case-insensitive) are italic. Those locked
				// by someone else are italic and gray.
				if (record.Locked)
				{
					if (string.Compare(record.LockUser, Globals.Username, StringComparison.OrdinalIgnoreCase) == 0)
					{
						f = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Italic);
					}
					else
					{
						f = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Italic);
						c = System.Drawing.Color.Gray;
					}
				}
				item.Font = f;
				item.ForeColor = c;
				item.Tag = record;
				foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
				{
					sub.ForeColor = c;
					sub.Font = f;
				}
				if (bm != null)
				{
					ilRemoteSessions.Images.Add(bm);
					item.ImageIndex = count;
					count++;
				}
				xplvRemoteSessions.Items.Add(item);
			}
			// Grouping runs after all rows are added, so every row is placed in a group by the
			// chosen column.
			GroupRemoteSessionsList();
			xplvRemoteSessions.EndUpdate();
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Uses the same two-pass build as RefreshTemplates. Both passes apply the filter not
		/// Temporary and not SharedSession, so image n belongs to row n.
		/// </summary>
		private void RefreshSessions()
		{
			xplvSessions.BeginUpdate();
			xplvSessions.Groups.Clear();
			xplvSessions.Clear();

			xplvSessions.Columns.Add(Messages.Get("Descriptor"), Globals.Prefs.GetNumber("FrmOpen_SessionList_DescriptorColumnWidth"), HorizontalAlignment.Left);
			xplvSessions.Columns.Add(Messages.Get("Form Name"), Globals.Prefs.GetNumber("FrmOpen_SessionList_NameColumnWidth"), HorizontalAlignment.Left);
			xplvSessions.Columns.Add(Messages.Get("Modified Date"), Globals.Prefs.GetNumber("FrmOpen_SessionList_DateColumnWidth"), HorizontalAlignment.Left);
			xplvSessions.Columns.Add(Messages.Get("Validation Errors"), Globals.Prefs.GetNumber("FrmOpen_SessionList_ValidationErrorsColumnWidth"), HorizontalAlignment.Left);
			xplvSessions.Columns.Add(Messages.Get("Partially Exported"), Globals.Prefs.GetNumber("FrmOpen_SessionList_PartiallyExportedColumnWidth"), HorizontalAlignment.Left);
			// Column and order come from the preferences that xplvSessions_ColumnClicked writes,
			// so the last header click is restored on the next build.
			xplvSessions.SortExplicit(Globals.Prefs.GetNumber("FrmOpen_SessionList_SortColumn"), (Globals.Prefs.Get("FrmOpen_SessionList_SortOrder") == "Ascending") ? SortOrder.Ascending : SortOrder.Descending);
			ilSessions.Images.Clear();
			Bitmap bitmap;
			for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
			{
				SessionRecord record = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
				// Local Sessions shows only non-temporary, non-shared records. Temporary ones
				// belong to the pending tab.
				if (!record.Temporary && !record.SharedSession)
				{
					if (File.Exists(Globals.SessionThumbnailDir + record.ThumbnailFileName))
					{
						try
						{
							bitmap = new Bitmap(Globals.SessionThumbnailDir + record.ThumbnailFileName);
						}
						catch (Exception e)
						{
							bitmap = Messages.GetBitmap("nothumbnail.png");
							Globals.Logger.LogException(e);
						}
					}
					else
					{
						bitmap = Messages.GetBitmap("nothumbnail.png");
					}
					// An open session gets the same image as any other. The grey italic style that
					// marks it open is applied to the row in the next loop.
					if (_xClientFormsHash.Contains(record))
					{
						ilSessions.Images.Add(bitmap);
					}
					else
					{
						ilSessions.Images.Add(bitmap);
					}
					bitmap.Dispose();
				}
			}
			{
				int ndx = 0;
				for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
				{
					XPListview.XPListViewItem item;
					SessionRecord record = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
					if (!record.Temporary && (record.SharedSession == false))
					{
						string desc = record.Descriptor;
						// Descriptors over 100 characters are cut to 100 characters plus "...".
						// Unlike the remote list, no padding spaces are added.
						if (record.Descriptor.Length > 100) { desc = desc.Substring(0, 100) + @"..."; }
						// LastModifiedTime is stored as ticks and formatted so the text sorts in
						// date order. The last two cells show HasValidationErrors and DatapathsRun
						// as localized Yes or No.
						string[] items = new string[] {desc, record.FormName, new DateTime(record.LastModifiedTime).ToString("yyyy-MM-dd HH:mm:ss"), (record.HasValidationErrors ? Messages.Get("Yes") : Messages.Get("No")), (record.DatapathsRun ? Messages.Get("Yes") : Messages.Get("No"))};
						item = new XPListview.XPListViewItem(items, ndx++);
						// Sessions already open in the client are drawn gray italic.
						if (_xClientFormsHash.Contains(record))
						{
							item.ForeColor = Color.Gray;
							Font italicFont = new Font(item.Font, FontStyle.Italic);
							item.Font = italicFont;
							foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
							{
								sub.ForeColor = Color.Gray;
								sub.Font = italicFont;
							}
						}
						item.Tag = record;
						xplvSessions.Items.Add(item);
					}
				}
			}
			// Groups by column 1, Form Name, after all rows are added.
			xplvSessions.AutoGroupByColumn(1);
			xplvSessions.EndUpdate();
			// The pending list is rebuilt alongside, so a record moved by a Temporary change shows
			// on the right tab.
			RefreshPendingSessions();
		}

		/// <summary>
		/// Lists temporary, non-shared sessions, the POD sessions that SynchronizeMergePopulate
		/// found not leading.
		/// </summary>
		private void RefreshPendingSessions()
		{
			xplvPendingSessions.BeginUpdate();
			xplvPendingSessions.Groups.Clear();
			xplvPendingSessions.Clear();
			// The column order set here must match the seven-element items array built below for
			// each row.
			BuildPendingSessionsListViewColumns(xplvPendingSessions);
			ilPendingSessions.Images.Clear();
			Bitmap bitmap;
			for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
			{
				SessionRecord record = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
				// This filter is the opposite of RefreshSessions for non-shared records, so a
				// record appears in exactly one of the two lists. Shared sessions appear in
				// neither.
				if (record.Temporary && (record.SharedSession == false))
				{
					if (File.Exists(Globals.SessionThumbnailDir + record.ThumbnailFileName))
					{
						try
						{
							bitmap = new Bitmap(Globals.SessionThumbnailDir + record.ThumbnailFileName);
						}
						catch (Exception e)
						{
							bitmap = Messages.GetBitmap("nothumbnail.png");
							Globals.Logger.LogException(e);
						}
					}
					else
					{
						bitmap = Messages.GetBitmap("nothumbnail.png");
					}
					if (_xClientFormsHash.Contains(record))
					{
						ilPendingSessions.Images.Add(bitmap);
					}
					else
					{
						ilPendingSessions.Images.Add(bitmap);
					}
					bitmap.Dispose();
				}
			}
			{
				int ndx = 0;
				for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
				{
					XPListview.XPListViewItem item;
					SessionRecord record = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
					if (record.Temporary && (record.SharedSession == false))
					{
						string desc = record.Descriptor;
						if (record.Descriptor.Length > 100) { desc = desc.Substring(0, 100) + @"..."; }
						// LockedMachine fills the Locked By column. SynchronizeMergePopulate sets
						// it from the server's reply and uses "-" when the reply is empty.
						string[] items = new string[] {desc, record.FormName, record.FormID, record.LockedMachine, new DateTime(record.LastModifiedTime).ToString("yyyy-MM-dd HH:mm:ss"), (record.HasValidationErrors ? Messages.Get("Yes") : Messages.Get("No")), (record.DatapathsRun ? Messages.Get("Yes") : Messages.Get("No"))};
						item = new XPListview.XPListViewItem(items, ndx++);
						if (_xClientFormsHash.Contains(record))
						{
							item.ForeColor = Color.Gray;
							Font italicFont = new Font(item.Font, FontStyle.Italic);
							item.Font = italicFont;
							foreach (ListViewItem.ListViewSubItem sub in item.SubItems)
							{
								sub.ForeColor = Color.Gray;
								sub.Font = italicFont;
							}
						}
						item.Tag = record;
						xplvPendingSessions.Items.Add(item);
					}
				}
			}
			xplvPendingSessions.AutoGroupByColumn(1);
			xplvPendingSessions.EndUpdate();
		}

		private void btnImportTemplate_Click(object sender, EventArgs e)
		{
			// The button is shown only in offline mode. In server mode FrmOpen_Load hides it and
			// templates come from the sync button instead.
			openFileDialogTemplates.Filter = Branding.Get("Mi-Forms Template Files") + @" (*.mft)|*.mft";
			if (openFileDialogTemplates.ShowDialog() == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				// FrmImportTemplate does the import. This dialog only passes in the chosen path
				// and reads _Success afterwards.
				var import = new FrmImportTemplate();
				import._TemplateFile = openFileDialogTemplates.FileName;
				import.ShowDialog();
				// On success the template list is rebuilt. Otherwise an import alert is shown.
				if (import._Success == true)
				{
					Cursor.Current = Cursors.WaitCursor;
					RefreshTemplates();
				}
				else
				{
					MsgBox.ShowAlert(this, Messages.Get("Err_Open_ImportTemplate"));
				}
				Cursor.Current = Cursors.Default;
			}
		}

		private void xplvTemplates_MouseMove(object sender, MouseEventArgs e)
		{
			// The tooltip is rebuilt only when the pointer reaches a different item, not on every
			// move. Leaving all items clears it and resets the hover marker.
			if (tabControl.SelectedIndex == 0)
			{
				XPListview.XPListViewItem item;
				item = (XPListview.XPListViewItem)xplvTemplates.GetItemAt(e.X, e.Y);
				if (item != null)
				{
					if (item != _LastTemplateHover)
					{
						_LastTemplateHover = item;
						// RefreshTemplates sets a TemplateRecord on every row, so this cast holds
						// for any item the pointer can reach.
						TemplateRecord record = (TemplateRecord)item.Tag;
						string tip = "";
						tip = Messages.Get("Description");
						tip += ": ";
						tip += record.FormDescription;
						tip += "\n";
						tip += Messages.Get("Form ID");
						tip += ": ";
						tip += record.FormID;
						tip += "\n";
						tip += Messages.Get("Form Revision");
						tip += ": ";
						tip += record.FormRevisionString();
						// One tooltip covers the whole list control, so each new tip replaces the
						// previous one.
						toolTip1.SetToolTip(xplvTemplates, tip);
					}
				}
				else
				{
					_LastTemplateHover = null;
					toolTip1.RemoveAll();
				}
			}
		}

		/// <summary>
		/// The remote and sent tabs have no branch here. OK on those tabs does nothing, and
		/// EnableOKButton does not change the button's state there.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			// Positions 0 and 1 are always templates and local sessions. The pending tab may be
			// removed, so it is matched by page.
			if (tabControl.SelectedIndex == 0)
			{
				// MultiSelect is off, so at most one template is picked. With nothing selected,
				// TemplateToLoad stays null but the dialog still closes with OK.
				foreach (XPListview.XPListViewItem item in xplvTemplates.SelectedItems)
				{
					TemplateToLoad = (TemplateRecord)item.Tag;
				}
				DialogResult = DialogResult.OK;
				Close();
			}
			else if (tabControl.SelectedIndex == 1)
			{
				LoadSession();
			}
			else if (tabControl.SelectedTab == tabPendingSessions)
			{
				LoadPendingSession();
			}
		}

		/// <summary>
		/// Unlike btnOK_Click this does not check the tab, because the event can only come from the
		/// templates list.
		/// </summary>
		private void xplvTemplates_DoubleClick(object sender, EventArgs e)
		{
			foreach (XPListview.XPListViewItem item in xplvTemplates.SelectedItems)
			{
				TemplateToLoad = (TemplateRecord)item.Tag;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void LoadSession()
		{
			// An already-open session raises an alert and keeps the dialog open. With no
			// selection, the dialog closes with OK and SessionToLoad null.
			foreach (XPListview.XPListViewItem item in xplvSessions.SelectedItems)
			{
				// MultiSelect is off on this list, so the loop runs at most once and SessionToLoad
				// is set by at most one item.
				if (_xClientFormsHash.Contains(((SessionRecord)item.Tag)))
				{
					MsgBox.ShowAlert(this, Messages.Get("Session_Loaded"));
					return;
				}
				else
				{
					SessionToLoad = (SessionRecord)item.Tag;
				}
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void xplvSessions_DoubleClick(object sender, EventArgs e)
		{
			LoadSession();
		}

		/// <summary>
		/// The two buttons act as a toggle: activating the checked icon button switches to details,
		/// so a click on either button flips the view. The mode is saved only in FrmOpen_Closing,
		/// unlike the remote buttons, which save at once.
		/// </summary>
		private void biTemplateIcons_Activate(object sender, EventArgs e)
		{
			if (biTemplateIcons.Checked)
			{
				biTemplateIcons.Checked = false;
				biTemplateDetails.Checked = true;
				xplvTemplates.View = View.Details;
			}
			else
			{
				biTemplateIcons.Checked = true;
				biTemplateDetails.Checked = false;
				xplvTemplates.View = View.LargeIcon;
			}
		}

		/// <summary>
		/// Mirror of biTemplateIcons_Activate. The two handlers keep exactly one of the two buttons
		/// checked.
		/// </summary>
		private void biTemplateDetails_Activate(object sender, EventArgs e)
		{
			if (biTemplateDetails.Checked)
			{
				biTemplateIcons.Checked = true;
				biTemplateDetails.Checked = false;
				xplvTemplates.View = View.LargeIcon;
			}
			else
			{
				biTemplateIcons.Checked = false;
				biTemplateDetails.Checked = true;
				xplvTemplates.View = View.Details;
			}
		}

		/// <summary>
		/// Same toggle as the template view buttons, applied to the local sessions list.
		/// </summary>
		private void biSessionIcons_Activate(object sender, EventArgs e)
		{
			if (biSessionIcons.Checked)
			{
				biSessionIcons.Checked = false;
				biSessionDetails.Checked = true;
				xplvSessions.View = View.Details;
			}
			else
			{
				biSessionIcons.Checked = true;
				biSessionDetails.Checked = false;
				xplvSessions.View = View.LargeIcon;
			}
		}

		/// <summary>
		/// Mirror of biSessionIcons_Activate for the details button.
		/// </summary>
		private void biSessionDetails_Activate(object sender, EventArgs e)
		{
			if (biSessionDetails.Checked)
			{
				biSessionIcons.Checked = true;
				biSessionDetails.Checked = false;
				xplvSessions.View = View.LargeIcon;
			}
			else
			{
				biSessionIcons.Checked = false;
				biSessionDetails.Checked = true;
				xplvSessions.View = View.Details;
			}
		}

		/// <summary>
		/// Uses the same hover caching as the template tooltip. It adds the last modified time, and
		/// a loaded note for sessions already open.
		/// </summary>
		private void xplvSessions_MouseMove(object sender, MouseEventArgs e)
		{
			if (tabControl.SelectedIndex == 1)
			{
				XPListview.XPListViewItem item;
				item = (XPListview.XPListViewItem)xplvSessions.GetItemAt(e.X, e.Y);
				if (item != null)
				{
					if (item != _LastSessionHover)
					{
						_LastSessionHover = item;
						SessionRecord record = (SessionRecord)item.Tag;
						string tip = "";
						tip = Messages.Get("Form Name");
						tip += ": ";
						tip += record.FormName;
						tip += "\n";
						tip += Messages.Get("Form ID");
						tip += ": ";
						tip += record.FormID;
						tip += "\n";
						tip += Messages.Get("Form Revision");
						tip += ": ";
						tip += record.FormRevision;
						tip += "\n";
						tip += Messages.Get("Last Modified");
						tip += ": ";
						tip += new DateTime(record.LastModifiedTime).ToString("yyyy-MM-dd HH:mm:ss");
						// The extra line tells the user in advance that opening this session will
						// be refused.
						if (_xClientFormsHash.Contains(record))
						{
							tip += "\n";
							tip += Messages.Get("Session_Loaded");
						}
						toolTip1.SetToolTip(xplvSessions, tip);
					}
				}
				else
				{
					_LastSessionHover = null;
					toolTip1.RemoveAll();
				}
			}
		}

		/// <summary>
		/// Runs on every close, whether through OK, Cancel or the window, and groups all writes
		/// into one commit.
		/// </summary>
		private void FrmOpen_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Save prefs first
			Globals.Prefs.AutoCommit = false;
			Globals.Prefs.Set("FrmOpen_ShowHiddenTemplates", cbShowHidden.Checked);
			if (biTemplateDetails.Checked)
			{
				Globals.Prefs.Set("FrmOpen_TemplateViewMode", 1);
			}
			else
			{
				Globals.Prefs.Set("FrmOpen_TemplateViewMode", 0);
			}
			if (biSessionDetails.Checked)
			{
				Globals.Prefs.Set("FrmOpen_SessionViewMode", 1);
			}
			else
			{
				Globals.Prefs.Set("FrmOpen_SessionViewMode", 0);
			}
			// Columns are read by position. RefreshTemplates and RefreshSessions always build five
			// columns each in this order, so indexes 0 to 4 exist.
			ColumnHeader header = xplvTemplates.Columns[0];
			Globals.Prefs.Set("FrmOpen_TemplateList_NameColumnWidth", header.Width);
			header = xplvTemplates.Columns[1];
			Globals.Prefs.Set("FrmOpen_TemplateList_IDColumnWidth", header.Width);
			header = xplvTemplates.Columns[2];
			Globals.Prefs.Set("FrmOpen_TemplateList_VersionColumnWidth", header.Width);
			header = xplvTemplates.Columns[3];
			Globals.Prefs.Set("FrmOpen_TemplateList_DescriptionColumnWidth", header.Width);
			header = xplvTemplates.Columns[4];
			Globals.Prefs.Set("FrmOpen_TemplateList_DateColumnWidth", header.Width);
			header = xplvSessions.Columns[0];
			Globals.Prefs.Set("FrmOpen_SessionList_DescriptorColumnWidth", header.Width);
			header = xplvSessions.Columns[1];
			Globals.Prefs.Set("FrmOpen_SessionList_NameColumnWidth", header.Width);
			header = xplvSessions.Columns[2];
			Globals.Prefs.Set("FrmOpen_SessionList_DateColumnWidth", header.Width);
			header = xplvSessions.Columns[3];
			Globals.Prefs.Set("FrmOpen_SessionList_ValidationErrorsColumnWidth", header.Width);
			header = xplvSessions.Columns[4];
			Globals.Prefs.Set("FrmOpen_SessionList_PartiallyExportedColumnWidth", header.Width);
			// The remote widths are saved only after RefreshRemoteSessions has built its five
			// columns. Before that the list holds just the designer's single column.
			if (xplvRemoteSessions.Columns.Count > 4)
			{
				header = xplvRemoteSessions.Columns[0];
				Globals.Prefs.Set("FrmOpen_RemoteSessionList_DescriptorColumnWidth", header.Width);
				header = xplvRemoteSessions.Columns[1];
				Globals.Prefs.Set("FrmOpen_RemoteSessionList_QueueColumnWidth", header.Width);
				header = xplvRemoteSessions.Columns[2];
				Globals.Prefs.Set("FrmOpen_RemoteSessionList_FormNameColumnWidth", header.Width);
				header = xplvRemoteSessions.Columns[3];
				Globals.Prefs.Set("FrmOpen_RemoteSessionList_LockedDateColumnWidth", header.Width);
				header = xplvRemoteSessions.Columns[4];
				Globals.Prefs.Set("FrmOpen_RemoteSessionList_LockingUserColumn", header.Width);
			}
			Globals.Prefs.Set("FrmOpen_RemoteSessionList_Thumbnails", cbRemoteThumbnails.Checked);
			// Width and Height are read back by FrmOpen_Load the next time the dialog is shown.
			Globals.Prefs.Set("FrmOpen_Width", this.Width);
			Globals.Prefs.Set("FrmOpen_Height", this.Height);
			Globals.Prefs.Commit();
			Globals.Prefs.AutoCommit = true;
		}
		#endregion

		/// <summary>
		/// Rebuilds the list so hidden templates appear or disappear at once. The checkbox state is
		/// saved on closing.
		/// </summary>
		private void cbShowHidden_CheckedChanged(object sender, EventArgs e)
		{
			RefreshTemplates();
		}

		/// <summary>
		/// mbiDeleteTemplate is not changed here, so Delete stays enabled even with no selection.
		/// In that case mbiDeleteTemplate_Activate loops over nothing.
		/// </summary>
		private void cmbiTemplates_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e)
		{
			if (xplvTemplates.SelectedItems.Count < 1)
			{
				mbiHide.Enabled = false;
				mbiShow.Enabled = false;
			}
			else
			{
				// With single selection, the one item's Hide flag decides whether Show or Hide is
				// enabled.
				foreach (XPListview.XPListViewItem item in xplvTemplates.SelectedItems)
				{
					TemplateRecord record = (TemplateRecord)item.Tag;
					if (record.Hide == true)
					{
						mbiShow.Enabled = true;
						mbiHide.Enabled = false;
					}
					else
					{
						mbiShow.Enabled = false;
						mbiHide.Enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Only SelectedItems[0] is checked, which covers the whole selection because MultiSelect
		/// is off on this list.
		/// </summary>
		private void cmbiSessions_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e)
		{
			if (xplvSessions.SelectedItems.Count < 1)
			{
				mbiOpen.Enabled = false;
				mbiDelete.Enabled = false;
			}
			else
			{
				var record = (SessionRecord)xplvSessions.SelectedItems[0].Tag;
				// Open and Delete are disabled for a session already open in the client.
				if (_xClientFormsHash.Contains(record))
				{
					mbiOpen.Enabled = false;
					mbiDelete.Enabled = false;
				}
				else
				{
					mbiOpen.Enabled = true;
					mbiDelete.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Same rule as cmbiSessions_BeforePopup, applied to the pending list and its own Open and
		/// Delete items.
		/// </summary>
		private void cmbiPendingSessions_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e)
		{
			if (xplvPendingSessions.SelectedItems.Count < 1)
			{
				mbiPendingOpen.Enabled = false;
				mbiPendingDelete.Enabled = false;
			}
			else
			{
				var record = (SessionRecord)xplvPendingSessions.SelectedItems[0].Tag;
				if (_xClientFormsHash.Contains(record))
				{
					mbiPendingOpen.Enabled = false;
					mbiPendingDelete.Enabled = false;
				}
				else
				{
					mbiPendingOpen.Enabled = true;
					mbiPendingDelete.Enabled = true;
				}
			}
		}

		private void cmbiRemoteSessions_BeforePopup(object sender, TD.SandBar.MenuPopupEventArgs e)
		{
			// Lock and unlock act on SelectedItems[0], so both stay disabled unless exactly one
			// row is selected. Own lock allows unlock only. Another user's lock allows a read-only
			// download. Unlocked allows lock and download.
			if (xplvRemoteSessions.SelectedItems.Count != 1)
			{
				mbiLock.Enabled = false;
				mbiUnlock.Enabled = false;
			}
			else
			{
				var record = (RemoteSessionRecord)xplvRemoteSessions.SelectedItems[0].Tag;
				if (record.Locked)
				{
					if (string.Compare(record.LockUser, Globals.Username, StringComparison.OrdinalIgnoreCase) == 0)
					{
						mbiLock.Image = Messages.GetBitmap("lock.png");
						mbiLock.Enabled = false;
						mbiUnlock.Enabled = true;
					}
					else
					{
						// Text and image are set on each popup because one menu item serves both
						// lock-and-download and read-only download, depending on who holds the
						// lock.
						mbiLock.Text = Messages.Get("FrmOpen_DownloadReadOnlyCopy");
						mbiLock.Image = Messages.GetBitmap("lock_view.png");
						mbiLock.Enabled = true;
						mbiUnlock.Enabled = false;
					}
				}
				else
				{
					mbiLock.Text = Messages.Get("FrmOpen_LockandDownload");
					mbiLock.Image = Messages.GetBitmap("lock.png");
					mbiLock.Enabled = true;
					mbiUnlock.Enabled = false;
				}
			}
		}

		private void mbiOpen_Activate(object sender, EventArgs e)
		{
			LoadSession();
		}

		private void mbiPendingOpen_Activate(object sender, EventArgs e)
		{
			LoadPendingSession();
		}

		/// <summary>
		/// Downloads the single selected session through FrmDownloadSessions, then rebuilds the
		/// local and remote lists. An exception shows the lock error and is logged with the session
		/// ID.
		/// </summary>
		private void mbiLock_Activate(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			// Works because the popup enables this item only when exactly one row is selected.
			RemoteSessionRecord record = (RemoteSessionRecord)xplvRemoteSessions.SelectedItems[0].Tag;
			var list = new List<RemoteSessionRecord>();
			list.Add(record);
			try
			{
				var d = new FrmDownloadSessions();
				d.Sessions = list;
				d.ShowDialog();
				RefreshSessions();
				RefreshRemoteSessions();
				Cursor.Current = Cursors.Default;
			}
			catch (Exception ex)
			{
				MsgBox.ShowAlert(Messages.Get("Err_Open_Lock"), Messages.Get("Err_Open_Lock"));
				Globals.Logger.LogMessage(@"ERROR: Unlocking session failed. Session ID: " + record.SessionID);
				Globals.Logger.LogException(ex);
			}
		}

		/// <summary>
		/// Unlock Selected Record
		/// </summary>
		private bool UnlockSession(RemoteSessionRecord session)
		{
			// Unlocks on the server, then discards the first local session with the same ID. On
			// server failure it logs and returns false, leaving the record and local data
			// untouched.
			var sr = NetworkUtil.NetworkRequest(NetworkUtil.Method.UnlockSession, this, Messages.Get("Err_Open_Unlock"), true, false, session.SessionID);
			if (sr.Success == false)
			{
				Globals.Logger.LogMessage("ERROR: Locking session failed. Session ID: " + session.SessionID);
				if (sr.Error.Exception != null)
				{
					Globals.Logger.LogMessage("ERROR: Locking session failed. Session ID: " + session.SessionID);
				}
				return false;
			}
			// Only the in-memory record is marked unlocked and nothing is committed here.
			// btnUnlockRemoteSessions_Click follows with DownloadRemoteSessions, which reads lock
			// states from the server again.
			session.Locked = false;
			// Remove any local session with this session ID.
			for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
			{
				var record  = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
				if (record.SessionID == session.SessionID)
				{
					var fm = new FormManager(Globals.Logger);
					fm.DiscardSession(Globals.SessionDatabase, record, Globals.SessionDir);
					// break limits each call to one discarded local session. Continuing would also
					// work from indexes that the removal could have shifted.
					break;
				}
			}
			return true;
		}

		private void mbiUnlock_Activate(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			RemoteSessionRecord record = (RemoteSessionRecord)xplvRemoteSessions.SelectedItems[0].Tag;
			// The lists are rebuilt only when the unlock succeeded.
			if (UnlockSession(record))
			{
				RefreshSessions();
				RefreshRemoteSessions();
			}
			Cursor.Current = Cursors.Default;
		}

		#region Discard session
		/// <summary>
		/// Order: confirm, check that the session file exists, load it, run the form's discard
		/// action, then close it. The record is discarded only when FormAction_Discard leaves
		/// success false and the docking-table step returns "Removed" or "Not Found".
		/// </summary>
		private void mbiDelete_Activate(object sender, EventArgs e)
		{
			if (xplvSessions.SelectedItems.Count < 1)
			{
				// Returns before the wait cursor is set, so no cursor reset is needed on this
				// path.
				return;
			}

			Cursor.Current = Cursors.WaitCursor;
			XPListview.XPListViewItem item = (XPListview.XPListViewItem)xplvSessions.SelectedItems[0];
			SessionRecord record = (SessionRecord)item.Tag;
			string desc = record.FormName;
			if (string.IsNullOrEmpty(record.Descriptor) == false)
			{
				desc = desc + "\n" + record.Descriptor;
			}
			// Confirm_Discard is a format string. Its {0} receives the form name, with the
			// descriptor on a second line when there is one.
			string s = string.Format(Messages.Get("Confirm_Discard"), desc);
			if (MsgBox.ShowYesNoQuestion(Messages.Get("Confirm_Discard_Title"), s) == DialogResult.Yes)
			{
				// The path is built by concatenation, so SessionDir must end with a separator, as
				// in the thumbnail checks in the Refresh methods.
				if (File.Exists(Globals.SessionDir + record.FileName) == false)
				{
					MsgBox.ShowError(Messages.Get("Error_Discarding_Session"), Messages.Get("Error_Discarding_Session_Description"));
					return;
				}
				var fm = new FormManager(Globals.Logger);
				LoadedForm loadedForm;
				// With _OverrideDir set, the session is loaded under a fixed user name instead of
				// Globals.Username.
				if (Globals._OverrideDir == false)
				{
					loadedForm = fm.LoadFileIntoComponent(Globals.Component, Globals.TemplateDatabase, Globals.BackgroundImagesDir, Globals.SessionDir + record.FileName, true, Globals.Username, Globals.TemplateDir);
				}
				else
				{
					loadedForm = fm.LoadFileIntoComponent(Globals.Component, Globals.TemplateDatabase, Globals.BackgroundImagesDir, Globals.SessionDir + record.FileName, true, @"Mi-Forms User", Globals.TemplateDir);
				}
				if (loadedForm == null)
				{
					MsgBox.ShowError(Messages.Get("Error_Discarding_Session"), Messages.Get("Error_Discarding_Session_Description"));
				}
				else
				{
					bool success = true;
					Globals.Component.FormAction_Discard(loadedForm, ref success);
					// The form is closed whatever success came back, so the discard action runs on
					// a loaded copy that never stays open.
					Globals.Component.CloseForm(loadedForm);
					if (success == false)
					{
						string result = "";
						// Sessions using the non-POD pattern skip the server call and count as
						// "Not Found".
						if (record.UseNonPODPattern)
						{
							result = "Not Found";
						}
						else
						{
							result = RemoveDockingTableRows(record.SessionID);
						}
						if ((result != "Not Found") && (result != "Removed"))
						{
							MsgBox.ShowError(Messages.Get("Error_Discarding_Session"), Messages.Get("Error_Discarding_Session_Description"));
							return;
						}
						else
						{
							fm.DiscardSession(Globals.SessionDatabase, record, Globals.SessionDir);
							// RefreshSessions also rebuilds the pending list, so both tabs drop
							// the discarded session.
							RefreshSessions();
						}
					}
				}
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Same flow as mbiDelete_Activate, but it always asks the server and only rebuilds the
		/// pending list.
		/// </summary>
		private void mbiPendingDelete_Activate(object sender, EventArgs e)
		{
			if (xplvPendingSessions.SelectedItems.Count < 1)
			{
				return;
			}

			Cursor.Current = Cursors.WaitCursor;
			XPListview.XPListViewItem item = (XPListview.XPListViewItem)xplvPendingSessions.SelectedItems[0];
			SessionRecord record = (SessionRecord)item.Tag;
			string desc = record.FormName;
			if (string.IsNullOrEmpty(record.Descriptor) == false)
			{
				desc = desc + "\n" + record.Descriptor;
			}
			string s = string.Format(Messages.Get("Confirm_Discard"), desc);
			if (MsgBox.ShowYesNoQuestion(Messages.Get("Confirm_Discard_Title"), s) == DialogResult.Yes)
			{
				if (File.Exists(Globals.SessionDir + record.FileName) == false)
				{
					MsgBox.ShowError(Messages.Get("Error_Discarding_Session"), Messages.Get("Error_Discarding_Session_Description"));
					return;
				}
				var fm = new FormManager(Globals.Logger);
				LoadedForm loadedForm;
				if (Globals._OverrideDir == false)
				{
					loadedForm = fm.LoadFileIntoComponent(Globals.Component, Globals.TemplateDatabase, Globals.BackgroundImagesDir, Globals.SessionDir + record.FileName, true, Globals.Username, Globals.TemplateDir);
				}
				else
				{
					loadedForm = fm.LoadFileIntoComponent(Globals.Component, Globals.TemplateDatabase, Globals.BackgroundImagesDir, Globals.SessionDir + record.FileName, true, @"Mi-Forms User", Globals.TemplateDir);
				}
				if (loadedForm == null)
				{
					MsgBox.ShowError(Messages.Get("Error_Discarding_Session"), Messages.Get("Error_Discarding_Session_Description"));
				}
				else
				{
					bool success = true;
					Globals.Component.FormAction_Discard(loadedForm, ref success);
					Globals.Component.CloseForm(loadedForm);
					if (success == false)
					{
						string result = RemoveDockingTableRows(record.SessionID);
						if ((result != "Not Found") && (result != "Removed"))
						{
							MsgBox.ShowError(Messages.Get("Error_Discarding_Session"), Messages.Get("Error_Discarding_Session_Description"));
							return;
						}
						else
						{
							fm.DiscardSession(Globals.SessionDatabase, record, Globals.SessionDir);
							// Only the pending list is rebuilt. Local Sessions never shows
							// Temporary records, so it needs no rebuild.
							RefreshPendingSessions();
						}
					}
				}
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Returns one of three strings: "Removed", "Not Found" or "Exception". If no session
		/// matches, or the session has no ink file, the result is "Not Found" and the server is not
		/// called. Callers treat "Removed" and "Not Found" alike.
		/// </summary>
		private string RemoveDockingTableRows(string localSessionID)
		{
			bool removed = false;
			bool exception = false;
			string anotoResplitFile = "";
			try
			{
				// Stops at the first record with this ID, so a later record with the same ID is
				// never consulted.
				for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
				{
					SessionRecord record = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
					if (record.SessionID == localSessionID)
					{
						anotoResplitFile = record.AnotoInkFile;
						if (string.IsNullOrEmpty(anotoResplitFile) == true)
						{
							break;
						}
						// RefreshDockingTable sets exception, which is checked before removed. An
						// unsuccessful reply therefore yields "Exception" even though removed is
						// false.
						removed = RefreshDockingTable(anotoResplitFile, ref exception);
						break;
					}
				}
				if (exception)
				{
					return "Exception";
				}
				if (removed)
				{
					return "Removed";
				}
				return "Not Found";
			}
			catch (Exception)
			{
				// Stop if we have an error
				return "Exception";
			}
		}

		/// <summary>
		/// Asks the POD web service to drop the docks for the ink file. An unsuccessful reply sets
		/// exception, so the caller returns "Exception".
		/// </summary>
		private static bool RefreshDockingTable(string anotoResplitFile, ref bool exception)
		{
			try
			{
				// Call the POD webservice
				var podWSI = new POD.PODWebserviceInterfaceEx();
				// The proxy is passed by ref to the shared network setup before any call, as
				// SynchronizeMergePopulate does with its own proxy.
				NetworkUtil.SetupNetworkRequest(ref podWSI);
				POD.PODServerResponse response = podWSI.RemoveDocksOnSession(anotoResplitFile);
				exception = response.Success == false;
				return response.Success;
			}
			catch (Exception)
			{
				exception = true;
				MsgBox.ShowError(Messages.Get("Error_Discarding_Session"), Messages.Get("Error_Discarding_Session_Description"));
				return false;
			}
		}
		#endregion

		#region Import stuff

		private void btnImportSession_Click(object sender, EventArgs e)
		{
			// Offers two filter entries, plain and encrypted session files.
			openFileDialogTemplates.Filter = Branding.Get("Mi-Forms Session Files") + @" (*.mfs)|*.mfs|Mi-Forms Encrypted Session Files) (*.mfse)|*.mfse";

			if (openFileDialogTemplates.ShowDialog() == DialogResult.OK)
			{
				// Anything not ending in ".mfs" (case-insensitive) takes the path below, which
				// only acts on ".mfse".
				if (openFileDialogTemplates.FileName.ToLower().EndsWith(".mfs"))
				{
					Cursor.Current = Cursors.WaitCursor;
					var fm = new FormManager(Globals.Logger);
					try
					{
						// A false result and a thrown exception end in the same alert. Only the
						// exception is logged.
						if (fm.ImportSession(Globals.Component, Globals.SessionDatabase, Globals.SessionDir, Globals.SessionThumbnailDir, Globals.Username, openFileDialogTemplates.FileName, Globals.TemplateDatabase, Globals.BackgroundImagesDir, null, false, Globals.AllowEncryption))
						{
							RefreshSessions();
							Cursor.Current = Cursors.Default;
						}
						else
						{
							MsgBox.ShowAlert(this, Messages.Get("Err_Open_ImportSession"));
							Cursor.Current = Cursors.Default;
						}
					}
					catch (Exception ex)
					{
						Globals.Logger.LogException(ex);
						MsgBox.ShowAlert(this, Messages.Get("Err_Open_ImportSession"));
						Cursor.Current = Cursors.Default;
					}
				}
				else
				{
					try
					{
						Cursor.Current = Cursors.WaitCursor;
						var fm = new FormManager(Globals.Logger);
						string data = string.Empty;
						string tempFile = Globals.BaseDir + @"targetfile.mfs";
						TalroVel.MiForms.Storage.Encryption encryption = null;
						// The encryption helper is created with the current user name and reads
						// the whole selected file as one string.
						encryption = new TalroVel.MiForms.Storage.Encryption(Globals.Logger, Globals.Username);
						string encryptedFile = openFileDialogTemplates.FileName;
						// The file is decrypted into targetfile.mfs under BaseDir. That file is
						// overwritten on each import and deleted once the import is done.
						if (encryptedFile.ToLower().EndsWith(".mfse"))
						{
							data = encryption.ReadStringFromFile(encryptedFile);
							// StreamWriter overwrites any earlier temp file. WriteLine adds a line
							// break after the decrypted text.
							TextWriter tw = new StreamWriter(tempFile);
							tw.WriteLine(data);
							tw.Close();
							try
							{
								// The session database is reopened from disk before importing. If
								// it cannot be read, its file is deleted and a new database is
								// created at the same path, so records in the unreadable file are
								// lost.
								Globals.SessionDatabase = new SessionDatabase("Session", Globals.BaseDir + @"\" + Globals.Username + @"\session.xml");
							}
							catch (Exception)
							{
								File.Delete(Globals.BaseDir + @"\" + Globals.Username + @"\session.xml");
								Globals.SessionDatabase = new SessionDatabase("Session", Globals.BaseDir + @"\" + Globals.Username + @"\session.xml");
							}

							bool goodToGo = true;
							// The temp file is loaded here only to read its credentials.
							// ImportSession reads the same file again on its own.
							LoadedForm loadedForm = Globals.Component.LoadFormFromFile(tempFile, true);
							if (loadedForm != null)
							{
								// The last SessionData entry decides ownership. Its CustomerID
								// must equal Network_CustomerName (case-sensitive compare), or the
								// import is refused. An empty SessionData list throws here and
								// ends in the import alert.
								SessionData sessionData = (SessionData)loadedForm.Form.SessionData[loadedForm.Form.SessionData.Count - 1];
								if (string.Compare(sessionData.Credentials.CustomerID, Globals.SuperPrefs.Get("Network_CustomerName")) != 0)
								{
									goodToGo = false;
									MessageBox.Show(Messages.Get("Import_Session_Failure") + "\n\n" + encryptedFile, "Mi-Forms", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								}
							}
							if (goodToGo)
							{
								bool result = fm.ImportSession(Globals.Component, Globals.SessionDatabase, Globals.SessionDir, Globals.SessionThumbnailDir, Globals.Username, tempFile, Globals.TemplateDatabase, Globals.BackgroundImagesDir, null, false, Globals.AllowEncryption);
								if (result)
								{
									RefreshSessions();
									Cursor.Current = Cursors.Default;
								}
							}
							File.Delete(tempFile);
						}
					}
					catch (Exception ex)
					{
						Globals.Logger.LogException(ex);
						MsgBox.ShowAlert(this, Messages.Get("Err_Open_ImportSession"));
						Cursor.Current = Cursors.Default;
					}
				}
			}
		}

		#endregion
		#region Help related events

		/// <summary>
		/// Server mode maps four tabs to help topics and offline mode two. Other tabs open nothing.
		/// The button passes null arguments, which this handler never reads.
		/// </summary>
		private void FrmOpen_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			if (Globals.SuperPrefs.GetBool("Network_UseServer"))
			{
				if (tabControl.SelectedTab == tabSessions)
				{
					Help.ShowHelp(this, Globals.HelpFile, HelpNavigator.Topic, "dg_open_server.htm#dgo_sessions");
				}
				else if (tabControl.SelectedTab == tabTemplates)
				{
					Help.ShowHelp(this, Globals.HelpFile, HelpNavigator.Topic, "dg_open_server.htm#dgo_templates");
				}
				else if (tabControl.SelectedTab == tabRemoteSessions)
				{
					Help.ShowHelp(this, Globals.HelpFile, HelpNavigator.Topic, "dg_open_server.htm#dgo_remotesessions");
				}
				else if (tabControl.SelectedTab == tabSentSessions)
				{
					Help.ShowHelp(this, Globals.HelpFile, HelpNavigator.Topic, "dg_open_server.htm#dgo_sent_sessions");
				}
			}
			else
			{
				if (tabControl.SelectedTab == tabSessions)
				{
					Help.ShowHelp(this, Globals.HelpFile, HelpNavigator.Topic, "dg_open.htm#dgo_sessions");
				}
				else if (tabControl.SelectedTab == tabTemplates)
				{
					Help.ShowHelp(this, Globals.HelpFile, HelpNavigator.Topic, "dg_open.htm#dgo_templates");
				}
			}
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			FrmOpen_HelpRequested(this, null);
		}
		#endregion

		/// <summary>
		/// FrmDownloadTemplates does the server transfer. If it was cancelled, every refresh is
		/// skipped and the lists stay as they were.
		/// </summary>
		private void btnSyncTemplates_Click(object sender, EventArgs e)
		{
			var ftemplate = new FrmDownloadTemplates();
			ftemplate.ShowDialog();
			if (ftemplate.Cancelled == false)
			{
				RefreshTemplates();
				// After a template sync, the remote session list is fetched again from the server
				// before it is rebuilt.
				DownloadRemoteSessions();
				RefreshRemoteSessions();
			}
		}

		/// <summary>
		/// On the remote and sent tabs no branch runs, so the button keeps whatever state it had
		/// before the tab switch.
		/// </summary>
		private void EnableOKButton()
		{
			if (tabControl.SelectedTab == tabTemplates)
			{
				if (xplvTemplates.SelectedIndices.Count > 0)
				{
					btnOK.Enabled = true;
				}
				else
				{
					btnOK.Enabled = false;
				}
			}
			else if (tabControl.SelectedTab == tabSessions)
			{
				if (xplvSessions.SelectedIndices.Count > 0)
				{
					btnOK.Enabled = true;
				}
				else
				{
					btnOK.Enabled = false;
				}
			}
			else if (tabControl.SelectedTab == tabPendingSessions)
			{
				if (xplvPendingSessions.SelectedIndices.Count > 0)
				{
					btnOK.Enabled = true;
				}
				else
				{
					btnOK.Enabled = false;
				}
			}
		}

		private void xplvTemplates_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableOKButton();
		}

		private void xplvSessions_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableOKButton();
		}

		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableOKButton();
			// Entering the remote tab refreshes it only in always-connected mode. Otherwise the
			// list stays as last built.
			if ((tabControl.SelectedTab == tabRemoteSessions) && (Globals.SuperPrefs.GetBool("Network_AlwaysConnected")))
			{
				RefreshRemoteSessions();
			}
		}

		private void xplvSessions_ColumnClicked(object sender, EventArgs e)
		{
			// The sort settings are stored on every header click, outside the batch written on
			// closing.
			Globals.Prefs.Set("FrmOpen_SessionList_SortColumn", xplvSessions.SortColumn);
			// RefreshSessions and BuildPendingSessionsListViewColumns treat the stored value as
			// ascending only when it reads back as the text "Ascending". Any other value sorts
			// descending.
			Globals.Prefs.Set("FrmOpen_SessionList_SortOrder", xplvSessions.Sorting);
		}

		private void xplvTemplates_ColumnClicked(object sender, EventArgs e)
		{
			// Template sort settings, read back by RefreshTemplates with the same "Ascending"
			// rule.
			Globals.Prefs.Set("FrmOpen_TemplateList_SortColumn", xplvTemplates.SortColumn);
			Globals.Prefs.Set("FrmOpen_TemplateList_SortOrder", xplvTemplates.Sorting);
		}

		/// <summary>
		/// The two view buttons act as a toggle: activating the checked one hands off to the other.
		/// It stops after one hop because Load checks exactly one of them and each branch keeps
		/// them opposite. Each switch stores the preference at once and rebuilds the list.
		/// </summary>
		private void biRemoteIcons_Activate(object sender, EventArgs e)
		{
			if (biRemoteIcons.Checked)
			{
				biRemoteDetails_Activate(sender, e);
			}
			else
			{
				// Saved at once, unlike the template and session view modes, which are saved only
				// on closing.
				Globals.Prefs.Set("FrmOpen_RemoteSessionList_ViewMode", 0);
				biRemoteIcons.Checked = true;
				biRemoteDetails.Checked = false;
				xplvRemoteSessions.View = View.LargeIcon;
				// The rebuild also empties _SelectedList, so switching views drops the remote
				// selection.
				RefreshRemoteSessions();
			}
		}

		private void biRemoteDetails_Activate(object sender, EventArgs e)
		{
			if (biRemoteDetails.Checked)
			{
				biRemoteIcons_Activate(sender, e);
			}
			else
			{
				Globals.Prefs.Set("FrmOpen_RemoteSessionList_ViewMode", 1);
				biRemoteDetails.Checked = true;
				biRemoteIcons.Checked = false;
				xplvRemoteSessions.View = View.Details;
				RefreshRemoteSessions();
			}
		}

		/// <summary>
		/// Same toggle pattern as the view buttons, applied to the grouping column.
		/// </summary>
		private void biRemoteForms_Activate(object sender, EventArgs e)
		{
			if (biRemoteForms.Checked)
			{
				biRemoteQueues_Activate(sender, e);
			}
			else
			{
				Globals.Prefs.Set("FrmOpen_RemoteSessionList_GroupColumn", 0);
				biRemoteForms.Checked = true;
				biRemoteQueues.Checked = false;
				// RefreshRemoteSessions ends with GroupRemoteSessionsList, which reads the
				// preference stored just above, so the new grouping takes effect in that rebuild.
				RefreshRemoteSessions();
			}
		}

		private void biRemoteQueues_Activate(object sender, EventArgs e)
		{
			if (biRemoteQueues.Checked)
			{
				biRemoteForms_Activate(sender, e);
			}
			else
			{
				Globals.Prefs.Set("FrmOpen_RemoteSessionList_GroupColumn", 1);
				biRemoteQueues.Checked = true;
				biRemoteForms.Checked = false;
				RefreshRemoteSessions();
			}
		}

		private void btnDownloadRemoteSessions_Click(object sender, EventArgs e)
		{
			List<RemoteSessionRecord> list = new List<RemoteSessionRecord>();
			// Works from _SelectedList, not the control's SelectedItems, because the mouse
			// handlers above own the remote selection.
			foreach (XPListview.XPListViewItem item in _SelectedList)
			{
				// Records are copied out of the item Tags first, because the refreshes below
				// rebuild the items and empty _SelectedList.
				RemoteSessionRecord record = (RemoteSessionRecord)item.Tag;
				list.Add(record);
			}
			if (list.Count == 0)
			{
				MsgBox.ShowAlert(this, Messages.Get("Err_Open_NoSessionsSelected"));
				return;
			}
			var fs = new FrmDownloadSessions();
			fs.Sessions = list;
			// The session lists are rebuilt whatever FrmDownloadSessions reports, so partly
			// finished downloads still appear.
			fs.ShowDialog();
			RefreshSessions();
			// After downloading, the server's session list is fetched again so lock states are
			// current.
			DownloadRemoteSessions();
			RefreshRemoteSessions();
		}

		private void btnUnlockRemoteSessions_Click(object sender, EventArgs e)
		{
			List<RemoteSessionRecord> list = new List<RemoteSessionRecord>();
			foreach (XPListview.XPListViewItem item in _SelectedList)
			{
				RemoteSessionRecord record = (RemoteSessionRecord)item.Tag;
				list.Add(record);
			}
			if (list.Count == 0)
			{
				MsgBox.ShowAlert(this, Messages.Get("Err_Open_NoSessionsSelected"));
				return;
			}
			bool anyLockedByUser = false;
			foreach (RemoteSessionRecord record in list)
			{
				if (record.Locked && (string.Compare(record.LockUser, Globals.Username, StringComparison.OrdinalIgnoreCase) == 0))
				{
					anyLockedByUser = true;
					break;
				}
			}
			if (!anyLockedByUser)
			{
				MsgBox.ShowAlert(this, Messages.Get("Err_Open_NoLockedSessions"));
				return;
			}
			// Only sessions locked by the current user are unlocked. Other selected sessions are
			// skipped, and the check above requires at least one to qualify.
			foreach (RemoteSessionRecord record in list)
			{
				// The true argument makes this comparison case-insensitive under the current
				// culture, while the check above uses ordinal case-insensitive rules.
				if (record.Locked && (string.Compare(record.LockUser, Globals.Username, true) == 0))
				{
					// The return value is not checked. A failed unlock is logged inside
					// UnlockSession and the loop moves on to the next record.
					UnlockSession(record);
				}
			}
			// Local sessions are rebuilt first, because UnlockSession may have discarded local
			// copies. Then the remote database is fetched from the server again and the remote
			// list is redrawn.
			RefreshSessions();
			DownloadRemoteSessions();
			RefreshRemoteSessions();
		}

		/// <summary>
		/// The remote list keeps its own selection in _SelectedList. A left click on a selected row
		/// removes it from the list, and a click on any other row adds it once. RedoSelections then
		/// makes the control match, so plain clicks build up a multi-selection instead of replacing
		/// it.
		/// </summary>
		private void xplvRemoteSessions_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				XPListview.XPListViewItem item;
				item = (XPListview.XPListViewItem)xplvRemoteSessions.GetItemAt(e.X, e.Y);
				if (item != null)
				{
					if (item.Selected)
					{
						_SelectedList.Remove(item);
						// Clearing Selected raises SelectedIndexChanged, and RedoSelections then
						// keeps this item unselected because it has left _SelectedList.
						item.Selected = false;
					}
					else
					{
						// Only the list changes here. RedoSelections later marks this item, and
						// keeps every other listed item marked, when the control's own click
						// handling changes the selection.
						if (_SelectedList.Contains(item) == false) { _SelectedList.Add(item); }
					}
				}
			}
		}

		/// <summary>
		/// Sets each item's Selected flag to match its membership in _SelectedList. Changing
		/// Selected raises SelectedIndexChanged, which calls back here. It settles because after
		/// the first full pass nothing differs.
		/// </summary>
		private void RedoSelections()
		{
			foreach (XPListview.XPListViewItem item in xplvRemoteSessions.Items)
			{
				if (_SelectedList.Contains(item))
				{
					if (item.Selected == false)
					{
						item.Selected = true;
					}
				}
				else
				{
					if (item.Selected)
					{
						item.Selected = false;
					}
				}
			}
		}

		private void xplvRemoteSessions_SelectedIndexChanged(object sender, EventArgs e)
		{
			RedoSelections();
		}

		private void mbiHide_Activate(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			foreach (XPListview.XPListViewItem item in xplvTemplates.SelectedItems)
			{
				TemplateRecord record = (TemplateRecord)item.Tag;
				// Only the in-memory record changes. This method commits nothing to
				// TemplateDatabase, and the flag takes effect in the rebuild below.
				record.Hide = true;
			}
			RefreshTemplates();
			Cursor.Current = Cursors.Default;
		}

		private void mbiShow_Activate(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			foreach (XPListview.XPListViewItem item in xplvTemplates.SelectedItems)
			{
				TemplateRecord record = (TemplateRecord)item.Tag;
				record.Hide = false;
			}
			RefreshTemplates();
			Cursor.Current = Cursors.Default;
		}

		private void mbiDeleteTemplate_Activate(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			// Each selected template is confirmed separately. The list is rebuilt only if at least
			// one was deleted.
			bool deleted = false;
			foreach (XPListview.XPListViewItem item in xplvTemplates.SelectedItems)
			{
				TemplateRecord record = (TemplateRecord)item.Tag;
				var fm = new FormManager(Globals.Logger);
				if (MsgBox.ShowYesNoQuestion(Messages.Get("Delete_Form_Template"), string.Format(Messages.Get("Delete_Template_Confirmation"), record.FormName)) == DialogResult.Yes)
				{
					// DeleteTemplate receives the form's ID and revision along with the template
					// database and each folder where template files, background images and
					// thumbnails are kept.
					fm.DeleteTemplate(record.FormID, record.FormRevision, Globals.TemplateDatabase, Globals.TemplateDir, Globals.BackgroundImagesDir, Globals.TemplateThumbnailDir);
					deleted = true;
				}
			}
			if (deleted)
			{
				RefreshTemplates();
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Downloads the one session, then opens its local copy. If the read-only prompt was
		/// cancelled, the dialog stays open. If no local record matches, the dialog still closes,
		/// but without OK.
		/// </summary>
		private void xplvRemoteSessions_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			XPListview.XPListViewItem item;
			item = (XPListview.XPListViewItem)xplvRemoteSessions.GetItemAt(e.X, e.Y);
			if (item == null)
			{
				Cursor.Current = Cursors.Default;
				return;
			}
			RemoteSessionRecord record = (RemoteSessionRecord)item.Tag;
			var list = new List<RemoteSessionRecord>();
			list.Add(record);
			try
			{
				var d = new FrmDownloadSessions();
				d.Sessions = list;
				d.ShowDialog();
				if (d._ReadOnlyCanceled == true)
				{
					Cursor.Current = Cursors.Default;
					return;
				}
				for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
				{
					var sessionRecord  = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
					// After the download, the local copy is found by SessionID in the local
					// session database.
					if (sessionRecord.SessionID == record.SessionID)
					{
						SessionToLoad = sessionRecord;
						DialogResult = DialogResult.OK;
						break;
					}
				}
				Close();
				Cursor.Current = Cursors.Default;
			}
			catch (Exception ex)
			{
				MsgBox.ShowAlert(Messages.Get("Err_Open_Lock"), Messages.Get("Err_Open_Lock"));
				Globals.Logger.LogMessage(@"ERROR: Unlocking session failed. Session ID: " + record.SessionID);
				Globals.Logger.LogException(ex);
			}
		}

		/// <summary>
		/// The merge pass changes Temporary flags, so RefreshSessions rebuilds both Local Sessions
		/// and the pending list afterwards.
		/// </summary>
		private void btnSyncAndMerge_Click(object sender, EventArgs e)
		{
			SynchronizeMergePopulate();
			RefreshSessions();
		}

		/// <summary>
		/// Only runs in server mode with POD processing on. It reclassifies every POD session as
		/// leading or pending, then merges earlier ink into the leading ones.
		/// </summary>
		private void SynchronizeMergePopulate()
		{
			if ((Globals.SuperPrefs.GetBool("Network_UseServer") == false) || (Globals.AnotoProcessor.UsePOD == false))
			{
				return;
			}
			// Refuses while any form is open, because InkMerge loads sessions into
			// Globals.Component and afterwards closes every form it holds.
			if (Globals.Component.Forms.Count > 0)
			{
				MsgBox.ShowAlert(Messages.Get("SessionMerging"), Messages.Get("InkMerge_Warning_Forms_Open_Message"));
				return;
			}
			var podWSI = new POD.PODWebserviceInterfaceEx();
			NetworkUtil.SetupNetworkRequest(ref podWSI);
			// The list is cleared and its columns rebuilt at once, so the pending rows added
			// during the first pass have headers.
			xplvPendingSessions.Clear();
			xplvPendingSessions.BeginUpdate();
			BuildPendingSessionsListViewColumns(xplvPendingSessions);
			xplvPendingSessions.EndUpdate();
			XPListview.XPListViewItem item = null;
			int ndx = 0;
			// First pass: the server reports which POD session leads for its ink file. Leading
			// sessions get Temporary false and appear under Local Sessions. The others get
			// Temporary true and are listed here as pending. Each change is committed at once. A
			// failed reply stops the pass with an error, and records already updated keep their
			// new state.
			for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
			{
				SessionRecord record = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
				if (record.UseNonPODPattern == false)
				{
					// The record's ink file identifies the session to the server. Records flagged
					// UseNonPODPattern are never sent to the server.
					POD.PODServerResponse sessionResponse = podWSI.IsSessionLeading(record.AnotoInkFile);
					if (sessionResponse.Success == false)
					{
						MsgBox.ShowError(Messages.Get("Error_Ink_Merge"), Messages.Get("Error_Ink_Merge_Description"));
						return;
					}
					string s = "";
					// A dash replaces an empty machine name so the Locked By column is never
					// blank.
					if (string.IsNullOrEmpty(sessionResponse.StringData))
					{
						s = "-";
					}
					else
					{
						s = sessionResponse.StringData;
					}
					record.LockedMachine = s;
					// BoolData true means this session leads for its ink file. It then moves to
					// Local Sessions on the next RefreshSessions.
					if (sessionResponse.BoolData)
					{
						record.Temporary = false;
						Globals.SessionDatabase.Commit();
					}
					else
					{
						record.Temporary = true;
						Globals.SessionDatabase.Commit();
						// This array must follow the seven-column order from
						// BuildPendingSessionsListViewColumns. Unlike RefreshPendingSessions, the
						// descriptor is not truncated here.
						string[] items = new string[] {record.Descriptor, record.FormName, record.FormID, s, new DateTime(record.LastModifiedTime).ToString("yyyy-MM-dd HH:mm:ss"), (record.HasValidationErrors ? Messages.Get("Yes") : Messages.Get("No")), (record.DatapathsRun ? Messages.Get("Yes") : Messages.Get("No"))};
						item = new XPListview.XPListViewItem(items, ndx++);
						xplvPendingSessions.BeginUpdate();
						item.Tag = record;
						xplvPendingSessions.Items.Add(item);
						xplvPendingSessions.EndUpdate();
					}
				}
			}
			int count = 0;
			// Second pass: only regular POD sessions are merged. An ID of -1 from
			// GetPreviousSessionID means the ink file has no earlier session.
			for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
			{
				SessionRecord record = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
				if ((record.UseNonPODPattern == false) && (record.Temporary == false))
				{
					POD.PODServerResponse sessionResponse = podWSI.GetPreviousSessionID(record.AnotoInkFile);
					int previousSessionID = sessionResponse.IntegerData;
					if (previousSessionID != -1)
					{
						// Each merge loads, saves and closes forms in Globals.Component, which the
						// earlier check required to be empty.
						InkMerge(previousSessionID, record.SessionID, podWSI);
						count++;
					}
				}
			}
			// Every merge reuses these two work files, so they are removed only after all merges
			// are done.
			if (File.Exists(Path.Combine(Globals.AnotoDir, "previousSession.mfs")))
			{
				File.Delete(Path.Combine(Globals.AnotoDir, "previousSession.mfs"));
			}
			if (File.Exists(Path.Combine(Globals.AnotoDir, "mergedSession.mfs")))
			{
				File.Delete(Path.Combine(Globals.AnotoDir, "mergedSession.mfs"));
			}
		}

		/// <summary>
		/// Fetches the earlier session from the server and merges the local session into it. The
		/// result is saved under the local record. Any exception is caught and shown as the
		/// ink-merge error.
		/// </summary>
		private static void InkMerge(int previousSessionID, string localSessionId, POD.PODWebserviceInterfaceEx podWSI)
		{
			string errorData = "";
			try
			{
				// The ID goes to the server as text. The earlier session's content comes back as
				// text in StringData.
				POD.PODServerResponse sessionResponse = podWSI.GetSession(previousSessionID.ToString());
				string previousSessionFile = Path.Combine(Globals.AnotoDir, "previousSession.mfs");
				// The earlier session passes through previousSession.mfs in AnotoDir, which is
				// overwritten on each merge.
				TextWriter tw = File.CreateText(previousSessionFile);
				tw.Write(sessionResponse.StringData);
				tw.Close();
				Form fsessionPrevious = new Form();
				// Form.Load parses the text read back from the file just written, so the earlier
				// session is held in memory separately from the component.
				fsessionPrevious.Load(File.ReadAllText(previousSessionFile));

				// load the local session
				var fm = new FormManager(Globals.Logger);
				LoadedForm loadedForm = null;
				SessionRecord record = null;
				for (int i = 0; i < Globals.SessionDatabase.NumRecords; i++)
				{
					record = (SessionRecord)Globals.SessionDatabase.GetRecord(i);
					if (record.SessionID == localSessionId)
					{
						// The loop goes on past a record whose load returned null and tries later
						// records with the same ID.
						loadedForm = fm.LoadFileIntoComponent(Globals.Component, Globals.TemplateDatabase, Globals.BackgroundImagesDir, Path.Combine(Globals.SessionDir, record.FileName), true, Globals.Username, Globals.TemplateDir);
						if (loadedForm != null)
						{
							break;
						}
					}
				}
				// If no record loaded, loadedForm is null and this line throws. The catch below
				// turns that into the ink-merge error box.
				Form localSession = loadedForm.Form;
				// fsessionPrevious receives the merge. The result is written to mergedSession.mfs
				// and loaded back, so SaveSession gets a LoadedForm.
				fsessionPrevious.Merge(localSession, true);
				string mergedFile = Path.Combine(Globals.AnotoDir, "mergedSession.mfs");
				fsessionPrevious.WriteXMLFile(mergedFile);
				LoadedForm loadedFormMerged = Globals.Component.LoadFormFromFile(mergedFile);
				// record is passed by ref, so SaveSession may replace the SessionRecord object
				// that the loop found.
				fm.SaveSession(Globals.SessionDatabase, ref record, loadedFormMerged, Globals.Username, Globals.SessionDir, Globals.SessionThumbnailDir, Globals.AllowEncryption);
				// Closes every form in the component, not only the ones opened here.
				// SynchronizeMergePopulate only calls this when none were open before.
				while (Globals.Component.Forms.Count > 0)
				{
					LoadedForm form = (LoadedForm)Globals.Component.Forms[0];
					Globals.Component.CloseForm(form);
				}
			}
			catch (Exception)
			{
				if (string.IsNullOrEmpty(errorData) == false)
				{
					MsgBox.ShowError(Messages.Get("Error_Ink_Merge"), errorData);
				}
				else
				{
					MsgBox.ShowError(Messages.Get("Error_Ink_Merge"), Messages.Get("Error_Ink_Merge_Description"));
				}
			}
		}

		/// <summary>
		/// Applies the source's data entries to the target in list order through SetCurrentData.
		/// </summary>
		private static void CopyFormControlAuditTrail(FormControl sourceFormControl, ref FormControl targetFormControl)
		{
			ArrayList data = sourceFormControl.Data;
			Data dataPoint = null;
			if ((data != null) && (data.Count > 0))
			{
				for (int i = 0; i < data.Count; i++)
				{
					// A null entry leaves dataPoint holding the previous entry, which is then
					// applied again at that position.
					if (sourceFormControl.Data[i] != null)
					{
						dataPoint = (Data)sourceFormControl.Data[i];
					}
					if (dataPoint != null)
					{
						targetFormControl.SetCurrentData(dataPoint);
					}
				}
			}
		}

		/// <summary>
		/// Adds each source attachment to the target in list order.
		/// </summary>
		private static void CopyFormAttachmentData(Form sourceForm, ref Form targetForm)
		{
			ArrayList attachments = sourceForm.Attachments;
			AttachmentData attachment = null;
			if ((attachments != null) && (attachments.Count > 0))
			{
				for (int i = 0; i < attachments.Count; i++)
				{
					// A null attachment leaves the previous attachment in the variable, so it is
					// added again for that position.
					if (attachments[i] != null)
					{
						attachment = (AttachmentData)attachments[i];
					}
					if (attachment != null)
					{
						targetForm.AddAttachment(attachment);
					}
				}
			}
		}

		/// <summary>
		/// Moves each stroke by the offset between the two controls' positions. Example: source at
		/// (100, 200) and target at (150, 180) turn point (110, 230) into (160, 210).
		/// </summary>
		private static void CopyFormControlInk(FormControl sourceCtl, ref FormControl destCtl)
		{
			double fromX = sourceCtl.Position.X;
			double fromY = sourceCtl.Position.Y;
			double toX = destCtl.Position.X;
			double toY = destCtl.Position.Y;
			foreach (InkData id in sourceCtl.InkData)
			{
				foreach (Stroke stroke in id.Strokes)
				{
					Stroke s = new Stroke();
					foreach (Point point in stroke.Points)
					{
						// Each point is a new object, so the source control's strokes are left
						// unchanged by the copy.
						Point np = new Point();
						np.X = point.X - fromX + toX;
						np.Y = point.Y - fromY + toY;
						s.Points.Add(np);
					}
					destCtl.AddInk(s);
				}
			}
		}

		/// <summary>
		/// Copies page i to page i without any offset. The target must have at least as many pages
		/// as the source, or the indexing throws.
		/// </summary>
		private static void CopyFormCanvasInk(Form sourceForm, ref Form targetForm)
		{
			for (int i = 0; i < sourceForm.Pages.Count; i++)
			{
				FormPage sourcePage = (FormPage)sourceForm.Pages[i];
				FormPage targetPage = (FormPage)targetForm.Pages[i];
				foreach (InkData id in sourcePage.InkData)
				{
					foreach (Stroke stroke in id.Strokes)
					{
						Stroke s = new Stroke();
						foreach (Point point in stroke.Points)
						{
							s.Points.Add(point);
						}
						targetPage.AddInk(s);
					}
				}
			}
		}

		/// <summary>
		/// Seven columns, in the order the item arrays in RefreshPendingSessions and
		/// SynchronizeMergePopulate use. Widths and sort come from the local session list
		/// preferences. Form ID and Locked By have fixed widths of 70 and 80.
		/// </summary>
		private void BuildPendingSessionsListViewColumns(XPListview.XPListView xplvPendingSessions)
		{
			// The parameter has the same name as the field, but each line writes through this, so
			// the field is always the target whatever list is passed in.
			this.xplvPendingSessions.Columns.Add(Messages.Get("Descriptor"), Globals.Prefs.GetNumber("FrmOpen_SessionList_DescriptorColumnWidth"), HorizontalAlignment.Left);
			this.xplvPendingSessions.Columns.Add(Messages.Get("Form Name"), Globals.Prefs.GetNumber("FrmOpen_SessionList_NameColumnWidth"), HorizontalAlignment.Left);
			this.xplvPendingSessions.Columns.Add(@"Form ID", 70, HorizontalAlignment.Right);
			this.xplvPendingSessions.Columns.Add(@"Locked By", 80, HorizontalAlignment.Left);
			this.xplvPendingSessions.Columns.Add(Messages.Get("Modified Date"), Globals.Prefs.GetNumber("FrmOpen_SessionList_DateColumnWidth"), HorizontalAlignment.Left);
			this.xplvPendingSessions.Columns.Add(Messages.Get("Validation Errors"), Globals.Prefs.GetNumber("FrmOpen_SessionList_ValidationErrorsColumnWidth"), HorizontalAlignment.Left);
			this.xplvPendingSessions.Columns.Add(Messages.Get("Partially Exported"), Globals.Prefs.GetNumber("FrmOpen_SessionList_PartiallyExportedColumnWidth"), HorizontalAlignment.Left);
			// Sorting uses the local session list's stored column and order, so a header click on
			// Local Sessions also decides this list's order on its next rebuild.
			this.xplvPendingSessions.SortExplicit(Globals.Prefs.GetNumber("FrmOpen_SessionList_SortColumn"), (Globals.Prefs.Get("FrmOpen_SessionList_SortOrder") == "Ascending") ? SortOrder.Ascending : SortOrder.Descending);
		}

		/// <summary>
		/// Same rules as LoadSession, applied to the pending list: an open session is refused, and
		/// no selection still closes the dialog with OK.
		/// </summary>
		private void LoadPendingSession()
		{
			foreach (XPListview.XPListViewItem item in xplvPendingSessions.SelectedItems)
			{
				if (_xClientFormsHash.Contains(((SessionRecord)item.Tag)))
				{
					MsgBox.ShowAlert(this, Messages.Get("Session_Loaded"));
					return;
				}
				else
				{
					SessionToLoad = (SessionRecord)item.Tag;
				}
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void xplvPendingSessions_DoubleClick(object sender, EventArgs e)
		{
			LoadPendingSession();
		}

		/// <summary>
		/// Unlike the other view buttons, this one always selects icons and does not toggle. The
		/// choice is not saved, so the pending list opens in the designer's default view each time.
		/// </summary>
		private void biPendingIcons_Activate(object sender, EventArgs e)
		{
			biPendingDetails.Checked = false;
			biPendingIcons.Checked = true;
			xplvPendingSessions.View = View.LargeIcon;
		}

		/// <summary>
		/// Always selects details. Like the icon button, it saves nothing to preferences.
		/// </summary>
		private void biPendingDetails_Activate(object sender, EventArgs e)
		{
			biPendingIcons.Checked = false;
			biPendingDetails.Checked = true;
			xplvPendingSessions.View = View.Details;
		}

		private void xplvPendingSessions_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableOKButton();
		}
	}
}
