using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TalroVel.MiForms.Client.Resources;
using TD.SandBar;
using static TalroVel.MiForms.MiFormsComponent;
using TalroVel.MiForms.Storage;
using Microsoft.Ink;
using TalroVel.MiForms.Client.Dialogs;
using System.Collections.Generic;


namespace TalroVel.MiForms.Client.Dialogs
{
	/// <summary>
	/// Main MiForms Client-Application
	/// </summary>
	internal partial class FrmMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
	{

		#region Windows Form Code


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
			this.sandBarManager1 = new TD.SandBar.SandBarManager(this.components);
			this.leftSandBarDock = new TD.SandBar.ToolBarContainer();
			this.rightSandBarDock = new TD.SandBar.ToolBarContainer();
			this.bottomSandBarDock = new TD.SandBar.ToolBarContainer();
			this.tbSessions = new TD.SandBar.ToolBar();
			this.biPrevPage = new TD.SandBar.ButtonItem();
			this.biNextPage = new TD.SandBar.ButtonItem();
			this.cbPages = new TD.SandBar.ComboBoxItem();
			this.biValidation = new TD.SandBar.ButtonItem();
			this.ilTaskBar = new System.Windows.Forms.ImageList(this.components);
			this.topSandBarDock = new TD.SandBar.ToolBarContainer();
			this.toolBar1 = new TD.SandBar.ToolBar();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.biShowTabStrip = new TD.SandBar.ButtonItem();
			this.menuBar1 = new TD.SandBar.MenuBar();
			this.mbiFile = new TD.SandBar.MenuBarItem();
			this.mbiFileOpen = new TD.SandBar.MenuButtonItem();
			this.mbiFileClose = new TD.SandBar.MenuButtonItem();
			this.mbiFileSave = new TD.SandBar.MenuButtonItem();
			this.mbiFilePrintPreview = new TD.SandBar.MenuButtonItem();
			this.mbiFilePrint = new TD.SandBar.MenuButtonItem();
			this.mbiFileFinish = new TD.SandBar.MenuButtonItem();
			this.mbiFileFinishMultiple = new TD.SandBar.MenuButtonItem();
			this.mbiFileExit = new TD.SandBar.MenuButtonItem();
			this.mbiEdit = new TD.SandBar.MenuBarItem();
			this.mbiEditCut = new TD.SandBar.MenuButtonItem();
			this.mbiEditCopy = new TD.SandBar.MenuButtonItem();
			this.mbiEditPaste = new TD.SandBar.MenuButtonItem();
			this.mbiEditAttachment = new TD.SandBar.MenuButtonItem();
			this.mbiView = new TD.SandBar.MenuBarItem();
			this.mbiViewFloating = new TD.SandBar.MenuButtonItem();
			this.mbiViewVerification = new TD.SandBar.MenuButtonItem();
			this.mbiViewFullscreenMode = new TD.SandBar.MenuButtonItem();
			this.mbiViewFieldValues = new TD.SandBar.MenuButtonItem();
			this.mbiViewInk = new TD.SandBar.MenuButtonItem();
			this.mbiTools = new TD.SandBar.MenuBarItem();
			this.mbiToolsSync = new TD.SandBar.MenuButtonItem();
			this.mbiToolsOptions = new TD.SandBar.MenuButtonItem();
			this.mbiToolsNetworkSetup = new TD.SandBar.MenuButtonItem();
			this.mbiToolsChangePassword = new TD.SandBar.MenuButtonItem();
			this.mbiHelp = new TD.SandBar.MenuBarItem();
			this.mbiHelpContents = new TD.SandBar.MenuButtonItem();
			this.mbiHelpIndex = new TD.SandBar.MenuButtonItem();
			this.mbiHelpSearch = new TD.SandBar.MenuButtonItem();
			this.mbiHelpReco = new TD.SandBar.MenuButtonItem();
			this.mbiHelpAbout = new TD.SandBar.MenuButtonItem();
			this.mbiDebug = new TD.SandBar.MenuBarItem();
			this.mbiScriptLog = new TD.SandBar.MenuButtonItem();
			this.mbiProcessAnotoInk = new TD.SandBar.MenuButtonItem();
			this.mbICR = new TD.SandBar.MenuButtonItem();
			this.mbiGC0 = new TD.SandBar.MenuButtonItem();
			this.mbiGC1 = new TD.SandBar.MenuButtonItem();
			this.mbiGC2 = new TD.SandBar.MenuButtonItem();
			this.mbiGC3 = new TD.SandBar.MenuButtonItem();
			this.cmbiWeb = new TD.SandBar.ContextMenuBarItem();
			this.mbiWebBack = new TD.SandBar.MenuButtonItem();
			this.mbiWebCopy = new TD.SandBar.MenuButtonItem();
			this.printDialog = new PrintDialog();
			this.printDocument = new System.Drawing.Printing.PrintDocument();
			this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.tbFullscreen = new TD.SandBar.ToolBar();
			this.biFullscreenGrabberLeft = new TD.SandBar.ButtonItem();
			this.biFullscreenOff = new TD.SandBar.ButtonItem();
			this.biFullscreenHW = new TD.SandBar.ButtonItem();
			this.biFullscreenTB = new TD.SandBar.ButtonItem();
			this.biFullscreenFV = new TD.SandBar.ButtonItem();
			this.biFullscreenPP = new TD.SandBar.ButtonItem();
			this.biFullscreenNP = new TD.SandBar.ButtonItem();
			this.biFullscreenGrabberRight = new TD.SandBar.ButtonItem();
			this.bottomSandBarDock.SuspendLayout();
			this.topSandBarDock.SuspendLayout();
			this.SuspendLayout();
			// 
			// sandBarManager1
			// 
			this.sandBarManager1.EnableContextMenu = false;
			this.sandBarManager1.OwnerForm = this;
			// 
			// leftSandBarDock
			// 
			resources.ApplyResources(this.leftSandBarDock, "leftSandBarDock");
			this.leftSandBarDock.Guid = new System.Guid("5839a697-15cc-4d0b-bf43-89fb75629f95");
			this.leftSandBarDock.Manager = this.sandBarManager1;
			this.leftSandBarDock.Name = "leftSandBarDock";
			// 
			// rightSandBarDock
			// 
			resources.ApplyResources(this.rightSandBarDock, "rightSandBarDock");
			this.rightSandBarDock.Guid = new System.Guid("8d3d9136-42ba-465e-9cbb-d5fcea93e069");
			this.rightSandBarDock.Manager = this.sandBarManager1;
			this.rightSandBarDock.Name = "rightSandBarDock";
			// 
			// bottomSandBarDock
			// 
			this.bottomSandBarDock.Controls.Add(this.tbSessions);
			resources.ApplyResources(this.bottomSandBarDock, "bottomSandBarDock");
			this.bottomSandBarDock.Guid = new System.Guid("6201023e-3a2a-4716-a3a8-151149801895");
			this.bottomSandBarDock.Manager = this.sandBarManager1;
			this.bottomSandBarDock.Name = "bottomSandBarDock";
			// 
			// tbSessions
			// 
			this.tbSessions.AddRemoveButtonsVisible = false;
			this.tbSessions.DockLine = 1;
			this.tbSessions.Guid = new System.Guid("9753e5ea-d53c-4291-bfa9-a78acc141941");
			this.tbSessions.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.biPrevPage,
            this.biNextPage,
            this.cbPages,
            this.biValidation});
			resources.ApplyResources(this.tbSessions, "tbSessions");
			this.tbSessions.Movable = false;
			this.tbSessions.Name = "tbSessions";
			this.tbSessions.Resizable = false;
			this.tbSessions.Tearable = false;
			// 
			// biPrevPage
			// 
			this.biPrevPage.Image = ((System.Drawing.Image)(resources.GetObject("biPrevPage.Image")));
			this.biPrevPage.Padding.Left = 10;
			this.biPrevPage.Padding.Right = 10;
			resources.ApplyResources(this.biPrevPage, "biPrevPage");
			this.biPrevPage.Activate += new System.EventHandler(this.biPrevPage_Activate);
			// 
			// biNextPage
			// 
			this.biNextPage.Image = ((System.Drawing.Image)(resources.GetObject("biNextPage.Image")));
			this.biNextPage.Padding.Left = 10;
			this.biNextPage.Padding.Right = 10;
			resources.ApplyResources(this.biNextPage, "biNextPage");
			this.biNextPage.Activate += new System.EventHandler(this.biNextPage_Activate);
			// 
			// cbPages
			// 
			this.cbPages.ControlHeight = 24;
			this.cbPages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPages.MinimumControlWidth = 100;
			this.cbPages.Padding.Left = 10;
			this.cbPages.Padding.Right = 10;
			// 
			// biValidation
			// 
			this.biValidation.BeginGroup = true;
			this.biValidation.Enabled = false;
			this.biValidation.Image = ((System.Drawing.Image)(resources.GetObject("biValidation.Image")));
			this.biValidation.Activate += new System.EventHandler(this.biValidation_Activate);
			// 
			// ilTaskBar
			// 
			this.ilTaskBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilTaskBar.ImageStream")));
			this.ilTaskBar.TransparentColor = System.Drawing.Color.Transparent;
			this.ilTaskBar.Images.SetKeyName(0, "");
			// 
			// topSandBarDock
			// 
			this.topSandBarDock.Controls.Add(this.toolBar1);
			this.topSandBarDock.Controls.Add(this.menuBar1);
			resources.ApplyResources(this.topSandBarDock, "topSandBarDock");
			this.topSandBarDock.Guid = new System.Guid("2b16c06d-058c-4e4a-b915-3e05f2f2774f");
			this.topSandBarDock.Manager = this.sandBarManager1;
			this.topSandBarDock.Name = "topSandBarDock";
			this.topSandBarDock.Resize += new System.EventHandler(this.topSandBarDock_Resize);
			// 
			// toolBar1
			// 
			this.toolBar1.AddRemoveButtonsVisible = false;
			resources.ApplyResources(this.toolBar1, "toolBar1");
			this.toolBar1.DrawActionsButton = false;
			this.toolBar1.Guid = new System.Guid("7f341587-2e70-4c2e-9c80-b0d9da4780ef");
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.biShowTabStrip});
			this.toolBar1.Movable = false;
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.Resizable = false;
			this.toolBar1.Tearable = false;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			this.imageList1.Images.SetKeyName(4, "");
			this.imageList1.Images.SetKeyName(5, "");
			this.imageList1.Images.SetKeyName(6, "");
			this.imageList1.Images.SetKeyName(7, "");
			this.imageList1.Images.SetKeyName(8, "");
			this.imageList1.Images.SetKeyName(9, "");
			this.imageList1.Images.SetKeyName(10, "");
			this.imageList1.Images.SetKeyName(11, "");
			// 
			// biShowTabStrip
			// 
			this.biShowTabStrip.BeginGroup = true;
			this.biShowTabStrip.ImageIndex = 10;
			this.biShowTabStrip.Padding.Left = 20;
			this.biShowTabStrip.Padding.Right = 20;
			resources.ApplyResources(this.biShowTabStrip, "biShowTabStrip");
			this.biShowTabStrip.Activate += new System.EventHandler(this.biShowTabStrip_Activate);
			// 
			// menuBar1
			// 
			this.menuBar1.Guid = new System.Guid("06e595bb-0958-4aea-9332-b6be0c46fe91");
			this.menuBar1.ImageList = this.imageList1;
			this.menuBar1.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiFile,
            this.mbiEdit,
            this.mbiView,
            this.mbiTools,
            this.mbiHelp,
            this.mbiDebug,
            this.cmbiWeb});
			resources.ApplyResources(this.menuBar1, "menuBar1");
			this.menuBar1.Movable = false;
			this.menuBar1.Name = "menuBar1";
			this.menuBar1.OwnerForm = this;
			this.menuBar1.Resizable = false;
			this.menuBar1.Tearable = false;
			// 
			// mbiFile
			// 
			this.mbiFile.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiFileOpen,
            this.mbiFileClose,
            this.mbiFileSave,
            this.mbiFilePrintPreview,
            this.mbiFilePrint,
            this.mbiFileFinish,
            this.mbiFileFinishMultiple,
            this.mbiFileExit});
			resources.ApplyResources(this.mbiFile, "mbiFile");
			this.mbiFile.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.mbiFile_BeforePopup);
			// 
			// mbiFileOpen
			// 
			this.mbiFileOpen.ImageIndex = 0;
			resources.ApplyResources(this.mbiFileOpen, "mbiFileOpen");
			this.mbiFileOpen.Activate += new System.EventHandler(this.mbiFileOpen_Activate);
			// 
			// mbiFileClose
			// 
			this.mbiFileClose.Image = ((System.Drawing.Image)(resources.GetObject("mbiFileClose.Image")));
			resources.ApplyResources(this.mbiFileClose, "mbiFileClose");
			this.mbiFileClose.Activate += new System.EventHandler(this.mbiFileClose_Activate);
			// 
			// mbiFileSave
			// 
			this.mbiFileSave.ImageIndex = 1;
			resources.ApplyResources(this.mbiFileSave, "mbiFileSave");
			this.mbiFileSave.Activate += new System.EventHandler(this.mbiFileSave_Activate);
			// 
			// mbiFilePrintPreview
			// 
			this.mbiFilePrintPreview.BeginGroup = true;
			this.mbiFilePrintPreview.Image = ((System.Drawing.Image)(resources.GetObject("mbiFilePrintPreview.Image")));
			resources.ApplyResources(this.mbiFilePrintPreview, "mbiFilePrintPreview");
			this.mbiFilePrintPreview.Activate += new System.EventHandler(this.mbiFilePrintPreview_Activate);
			// 
			// mbiFilePrint
			// 
			this.mbiFilePrint.ImageIndex = 2;
			resources.ApplyResources(this.mbiFilePrint, "mbiFilePrint");
			this.mbiFilePrint.Activate += new System.EventHandler(this.mbiFilePrint_Activate);
			// 
			// mbiFileFinish
			// 
			this.mbiFileFinish.BeginGroup = true;
			this.mbiFileFinish.Image = ((System.Drawing.Image)(resources.GetObject("mbiFileFinish.Image")));
			resources.ApplyResources(this.mbiFileFinish, "mbiFileFinish");
			this.mbiFileFinish.Activate += new System.EventHandler(this.mbiFileFinish_Activate);
			// 
			// mbiFileFinishMultiple
			// 
			resources.ApplyResources(this.mbiFileFinishMultiple, "mbiFileFinishMultiple");
			this.mbiFileFinishMultiple.Activate += new System.EventHandler(this.mbiFileFinishMultiple_Activate);
			// 
			// mbiFileExit
			// 
			this.mbiFileExit.BeginGroup = true;
			this.mbiFileExit.ImageIndex = 4;
			resources.ApplyResources(this.mbiFileExit, "mbiFileExit");
			this.mbiFileExit.Activate += new System.EventHandler(this.mbiFileExit_Activate);
			// 
			// mbiEdit
			// 
			this.mbiEdit.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiEditCut,
            this.mbiEditCopy,
            this.mbiEditPaste,
            this.mbiEditAttachment});
			resources.ApplyResources(this.mbiEdit, "mbiEdit");
			// 
			// mbiEditCut
			// 
			this.mbiEditCut.ImageIndex = 5;
			resources.ApplyResources(this.mbiEditCut, "mbiEditCut");
			this.mbiEditCut.Activate += new System.EventHandler(this.mbiEditCut_Activate);
			// 
			// mbiEditCopy
			// 
			this.mbiEditCopy.ImageIndex = 6;
			resources.ApplyResources(this.mbiEditCopy, "mbiEditCopy");
			this.mbiEditCopy.Activate += new System.EventHandler(this.mbiEditCopy_Activate);
			// 
			// mbiEditPaste
			// 
			this.mbiEditPaste.ImageIndex = 7;
			resources.ApplyResources(this.mbiEditPaste, "mbiEditPaste");
			this.mbiEditPaste.Activate += new System.EventHandler(this.mbiEditPaste_Activate);
			// 
			// mbiEditAttachment
			// 
			this.mbiEditAttachment.BeginGroup = true;
			this.mbiEditAttachment.Image = ((System.Drawing.Image)(resources.GetObject("mbiEditAttachment.Image")));
			resources.ApplyResources(this.mbiEditAttachment, "mbiEditAttachment");
			this.mbiEditAttachment.Activate += new System.EventHandler(this.mbiEditAttachment_Activate);
			// 
			// mbiView
			// 
			this.mbiView.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiViewFloating,
            this.mbiViewVerification,
            this.mbiViewFullscreenMode,
            this.mbiViewFieldValues,
            this.mbiViewInk});
			resources.ApplyResources(this.mbiView, "mbiView");
			this.mbiView.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.mbiView_BeforePopup);
			// 
			// mbiViewFloating
			// 
			resources.ApplyResources(this.mbiViewFloating, "mbiViewFloating");
			this.mbiViewFloating.Activate += new System.EventHandler(this.mbiFloating_Activate);
			// 
			// mbiViewVerification
			// 
			this.mbiViewVerification.Image = ((System.Drawing.Image)(resources.GetObject("mbiViewVerification.Image")));
			resources.ApplyResources(this.mbiViewVerification, "mbiViewVerification");
			this.mbiViewVerification.Activate += new System.EventHandler(this.mbiToolsVerification_Activate);
			// 
			// mbiViewFullscreenMode
			// 
			this.mbiViewFullscreenMode.Image = ((System.Drawing.Image)(resources.GetObject("mbiViewFullscreenMode.Image")));
			resources.ApplyResources(this.mbiViewFullscreenMode, "mbiViewFullscreenMode");
			this.mbiViewFullscreenMode.Activate += new System.EventHandler(this.mbiViewFullscreenMode_Activate);
			// 
			// mbiViewFieldValues
			// 
			this.mbiViewFieldValues.BeginGroup = true;
			resources.ApplyResources(this.mbiViewFieldValues, "mbiViewFieldValues");
			this.mbiViewFieldValues.Activate += new System.EventHandler(this.mbiViewFieldValues_Activate);
			// 
			// mbiViewInk
			// 
			resources.ApplyResources(this.mbiViewInk, "mbiViewInk");
			this.mbiViewInk.Activate += new System.EventHandler(this.mbiViewInk_Activate);
			// 
			// mbiTools
			// 
			this.mbiTools.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiToolsSync,
            this.mbiToolsOptions,            
            this.mbiToolsNetworkSetup,
            this.mbiToolsChangePassword});
			resources.ApplyResources(this.mbiTools, "mbiTools");
			this.mbiTools.BeforePopup += new TD.SandBar.MenuItemBase.BeforePopupEventHandler(this.mbiTools_BeforePopup);
			// 
			// mbiToolsSync
			// 
			this.mbiToolsSync.ImageIndex = 9;
			resources.ApplyResources(this.mbiToolsSync, "mbiToolsSync");
			this.mbiToolsSync.Activate += new System.EventHandler(this.mbiToolsSync_Activate);
			// 
			// mbiToolsOptions
			// 
			this.mbiToolsOptions.ImageIndex = 8;
			resources.ApplyResources(this.mbiToolsOptions, "mbiToolsOptions");
			this.mbiToolsOptions.Activate += new System.EventHandler(this.mbiToolsOptions_Activate);
			// 
			// mbiToolsNetworkSetup
			// 
			this.mbiToolsNetworkSetup.Image = ((System.Drawing.Image)(resources.GetObject("mbiToolsNetworkSetup.Image")));
			resources.ApplyResources(this.mbiToolsNetworkSetup, "mbiToolsNetworkSetup");
			this.mbiToolsNetworkSetup.Activate += new System.EventHandler(this.mbiNetwork_Activate);
			// 
			// mbiToolsChangePassword
			// 
			this.mbiToolsChangePassword.Image = ((System.Drawing.Image)(resources.GetObject("mbiToolsChangePassword.Image")));
			resources.ApplyResources(this.mbiToolsChangePassword, "mbiToolsChangePassword");
			this.mbiToolsChangePassword.Activate += new System.EventHandler(this.mbiToolsChangePassword_Activate);
			// 
			// mbiHelp
			// 
			this.mbiHelp.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiHelpContents,
            this.mbiHelpIndex,
            this.mbiHelpSearch,
            this.mbiHelpReco,
            this.mbiHelpAbout});
			resources.ApplyResources(this.mbiHelp, "mbiHelp");
			// 
			// mbiHelpContents
			// 
			this.mbiHelpContents.Image = ((System.Drawing.Image)(resources.GetObject("mbiHelpContents.Image")));
			resources.ApplyResources(this.mbiHelpContents, "mbiHelpContents");
			this.mbiHelpContents.Activate += new System.EventHandler(this.mbiHelpContents_Activate);
			// 
			// mbiHelpIndex
			// 
			this.mbiHelpIndex.Image = ((System.Drawing.Image)(resources.GetObject("mbiHelpIndex.Image")));
			resources.ApplyResources(this.mbiHelpIndex, "mbiHelpIndex");
			this.mbiHelpIndex.Activate += new System.EventHandler(this.mbiHelpIndex_Activate);
			// 
			// mbiHelpSearch
			// 
			this.mbiHelpSearch.Image = ((System.Drawing.Image)(resources.GetObject("mbiHelpSearch.Image")));
			resources.ApplyResources(this.mbiHelpSearch, "mbiHelpSearch");
			this.mbiHelpSearch.Activate += new System.EventHandler(this.mbiHelpSearch_Activate);
			// 
			// mbiHelpReco
			// 
			resources.ApplyResources(this.mbiHelpReco, "mbiHelpReco");
			this.mbiHelpReco.Activate += new System.EventHandler(this.mbiHelpReco_Activate);
			// 
			// mbiHelpAbout
			// 
			this.mbiHelpAbout.BeginGroup = true;
			resources.ApplyResources(this.mbiHelpAbout, "mbiHelpAbout");
			this.mbiHelpAbout.Activate += new System.EventHandler(this.mbiHelpAbout_Activate);
			// 
			// mbiDebug
			// 
			this.mbiDebug.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiScriptLog,
            this.mbiProcessAnotoInk,
            this.mbICR,
            this.mbiGC0,
            this.mbiGC1,
            this.mbiGC2,
            this.mbiGC3});
			resources.ApplyResources(this.mbiDebug, "mbiDebug");
			this.mbiDebug.Visible = false;
			// 
			// mbiScriptLog
			// 
			resources.ApplyResources(this.mbiScriptLog, "mbiScriptLog");
			this.mbiScriptLog.Activate += new System.EventHandler(this.mbiScriptLog_Activate);
			// 
			// mbiProcessAnotoInk
			// 
			resources.ApplyResources(this.mbiProcessAnotoInk, "mbiProcessAnotoInk");
			this.mbiProcessAnotoInk.Activate += new System.EventHandler(this.mbiProcessAnotoInk_Activate);
			// 
			// mbICR
			// 
			resources.ApplyResources(this.mbICR, "mbICR");
			this.mbICR.Activate += new System.EventHandler(this.mbICR_Activate);
			// 
			// mbiGC0
			// 
			this.mbiGC0.BeginGroup = true;
			resources.ApplyResources(this.mbiGC0, "mbiGC0");
			this.mbiGC0.Activate += new System.EventHandler(this.mbiGC0_Activate);
			// 
			// mbiGC1
			// 
			resources.ApplyResources(this.mbiGC1, "mbiGC1");
			this.mbiGC1.Activate += new System.EventHandler(this.mbiGC1_Activate);
			// 
			// mbiGC2
			// 
			resources.ApplyResources(this.mbiGC2, "mbiGC2");
			this.mbiGC2.Activate += new System.EventHandler(this.mbiGC2_Activate);
			// 
			// mbiGC3
			// 
			resources.ApplyResources(this.mbiGC3, "mbiGC3");
			this.mbiGC3.Activate += new System.EventHandler(this.mbiGC3_Activate);
			// 
			// cmbiWeb
			// 
			this.cmbiWeb.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.mbiWebBack,
            this.mbiWebCopy});
			// 
			// mbiWebBack
			// 
			resources.ApplyResources(this.mbiWebBack, "mbiWebBack");
			this.mbiWebBack.Activate += new System.EventHandler(this.mbiWebBack_Activate);
			// 
			// mbiWebCopy
			// 
			this.mbiWebCopy.Image = ((System.Drawing.Image)(resources.GetObject("mbiWebCopy.Image")));
			resources.ApplyResources(this.mbiWebCopy, "mbiWebCopy");
			this.mbiWebCopy.Activate += new System.EventHandler(this.mbiWebCopy_Activate);
			// 
			// printDialog
			// 
			this.printDialog.AllowSomePages = true;
			this.printDialog.Document = this.printDocument;
			this.printDialog.PrintToFile = true;
			// 
			// printPreviewDialog1
			// 
			resources.ApplyResources(this.printPreviewDialog1, "printPreviewDialog1");
			this.printPreviewDialog1.Document = this.printDocument;
			this.printPreviewDialog1.Name = "printPreviewDialog1";
			this.printPreviewDialog1.UseAntiAlias = true;
			// 
			// webBrowser
			// 
			resources.ApplyResources(this.webBrowser, "webBrowser");
			this.webBrowser.IsWebBrowserContextMenuEnabled = false;
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.ScriptErrorsSuppressed = true;
			this.webBrowser.ScrollBarsEnabled = false;
			this.webBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser_Navigating);
			// 
			// tbFullscreen
			// 
			this.tbFullscreen.AddRemoveButtonsVisible = false;
			this.tbFullscreen.AllowRightToLeft = true;
			this.tbFullscreen.Closable = false;
			resources.ApplyResources(this.tbFullscreen, "tbFullscreen");
			this.tbFullscreen.DockLine = 1;
			this.tbFullscreen.Guid = new System.Guid("fe254204-cac8-420c-a41f-c5b4900119fb");
			this.tbFullscreen.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.biFullscreenGrabberLeft,
            this.biFullscreenOff,
            this.biFullscreenHW,
            this.biFullscreenTB,
            this.biFullscreenFV,
            this.biFullscreenPP,
            this.biFullscreenNP,
            this.biFullscreenGrabberRight});
			this.tbFullscreen.Name = "tbFullscreen";
			this.tbFullscreen.Tearable = false;
			this.tbFullscreen.MouseLeave += new System.EventHandler(this.tbFullscreen_MouseLeave);
			this.tbFullscreen.MouseHover += new System.EventHandler(this.tbFullscreen_MouseHover);
			// 
			// biFullscreenGrabberLeft
			// 
			this.biFullscreenGrabberLeft.Enabled = false;
			this.biFullscreenGrabberLeft.Image = ((System.Drawing.Image)(resources.GetObject("biFullscreenGrabberLeft.Image")));
			resources.ApplyResources(this.biFullscreenGrabberLeft, "biFullscreenGrabberLeft");
			// 
			// biFullscreenOff
			// 
			this.biFullscreenOff.Image = ((System.Drawing.Image)(resources.GetObject("biFullscreenOff.Image")));
			resources.ApplyResources(this.biFullscreenOff, "biFullscreenOff");
			this.biFullscreenOff.Activate += new System.EventHandler(this.biFullscreenOff_Activate);
			// 
			// biFullscreenHW
			// 
			this.biFullscreenHW.Activate += new System.EventHandler(this.biFullscreenHW_Activate);
			// 
			// biFullscreenTB
			// 
			this.biFullscreenTB.Activate += new System.EventHandler(this.biFullscreenTB_Activate);
			// 
			// biFullscreenFV
			// 
			this.biFullscreenFV.Activate += new System.EventHandler(this.biFullscreenFV_Activate);
			// 
			// biFullscreenPP
			// 
			this.biFullscreenPP.Image = ((System.Drawing.Image)(resources.GetObject("biFullscreenPP.Image")));
			this.biFullscreenPP.Activate += new System.EventHandler(this.biPrevPage_Activate);
			// 
			// biFullscreenNP
			// 
			this.biFullscreenNP.Image = ((System.Drawing.Image)(resources.GetObject("biFullscreenNP.Image")));
			this.biFullscreenNP.Activate += new System.EventHandler(this.biNextPage_Activate);
			// 
			// biFullscreenGrabberRight
			// 
			this.biFullscreenGrabberRight.AutoToggle = ((TD.SandBar.AutoToggleType)(1));
			this.biFullscreenGrabberRight.Enabled = false;
			this.biFullscreenGrabberRight.Image = ((System.Drawing.Image)(resources.GetObject("biFullscreenGrabberRight.Image")));
			// 
			// FrmMain
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.tbFullscreen);
			this.Controls.Add(this.leftSandBarDock);
			this.Controls.Add(this.rightSandBarDock);
			this.Controls.Add(this.bottomSandBarDock);
			this.Controls.Add(this.topSandBarDock);
			this.Controls.Add(this.webBrowser);
			this.Name = "FrmMain";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmMain_Closing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmMain_FormClosed);
			this.Load += new System.EventHandler(this.FrmMain_Load);
			this.Resize += new System.EventHandler(this.FrmMain_Resize);
			this.bottomSandBarDock.ResumeLayout(false);
			this.topSandBarDock.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
