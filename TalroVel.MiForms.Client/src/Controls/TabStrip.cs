/*
 * Provides a toolbar strip that hides buttons by branding, license and preference settings, then
 * slides itself into view with a timer. The buttons change the shared ink, erase and pen state in
 * Globals.Component, save choices to Globals.Prefs, and pass file and page commands on to the main
 * form. Load runs InitPen, then ShowHideButtons, then SetButtonStates, then starts the slide-in.
 * Every pen, eraser and mode handler ends in SetButtonStates, so the checked marks follow the
 * component state. The strip keeps its right edge fixed whenever the toolbar changes size.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using TD.SandBar;
using System.Drawing;
using TalroVel.MiForms.Client.Resources;

namespace TalroVel.MiForms.Client.Controls
{
	using Point = System.Drawing.Point;
	using Size = System.Drawing.Size;
	
	internal class TabStrip : UserControl
	{
        /// <summary>
        /// One License shared by every TabStrip. InitializeDisabledToolbars reads it during Load,
        /// so assign it before the control loads.
        /// </summary>
        private static License _License;
        internal static License License
        {
            get { return _License; }
            set { _License = value; }
        }


        /// <summary>
        /// Read once in TabStrip_Load. True animates the strip down by its own height. False moves
        /// it straight to where that animation would end.
        /// </summary>
        internal bool SlideIn
        {
            get{ return _bSlideIn;}
            set{ _bSlideIn = value;}
        }
        /// <summary>
        /// Target for the file, page, attachment and fullscreen commands. While it is null, those
        /// handlers do nothing.
        /// </summary>
        internal Dialogs.FrmMain MainForm
        {
            get{ return _xMainForm;}
            set{ _xMainForm = value;}
        }
        /// <summary>
        /// Write-only. It sets the button directly, the same as SetPageTurnButtonState.
        /// </summary>
        internal bool NextPageEnabled
		{
			set
			{
				biNextPage.Enabled = value;
			}
		}
		internal bool PrevPageEnabled
		{
			set
			{
				biPrevPage.Enabled = value;
			}
		}
        internal bool FullscreenChecked
        {
            set
            {
                biFullscreen.Checked = value;
            }
        }

		//Slide in variables
		private int _nAnimateTime = 180;
		/// <summary>
		/// Sum of the steps taken in the current slide. It is reset at each start and stop.
		/// </summary>
		private int _nAnimateCount;
		/// <summary>
		/// Pixels moved on each tick. The speed changes only through the timer interval, never
		/// through this step.
		/// </summary>
		private int	_nFirstAnimateStep = 2;
		/// <summary>
		/// Starting tick interval, _nAnimateTime divided by the height. With a height of 36 it is
		/// 180 / 36 = 5 ms. The interval stops growing at 16 times this value.
		/// </summary>
		private int _nFirstTimerInterval;	
		private int _nAnimateStep;	
		/// <summary>
		/// Distance the strip must pass before the next slowdown. It starts at half the height and
		/// grows by half of itself each time it is passed.
		/// </summary>
		private int _nBrake;		
		/// <summary>
		/// Distance moved so far, clamped to the height. Reaching the height ends the slide on the
		/// next tick.
		/// </summary>
		private int _nDeltaY;		
		/// <summary>
		/// Y position when the slide began. Every tick places the strip relative to this value, not
		/// relative to where it was last drawn.
		/// </summary>
		private int _nStartY;	
		/// <summary>
		/// Chooses the direction. True moves the strip up and raises SlidOut when done. False moves
		/// it down.
		/// </summary>
		private bool _bSlidingOut;
        private bool _bSlideIn = true;

		
		//Main form
		Dialogs.FrmMain	_xMainForm;

        //Timer control for slide in/out
        Timer _xTimer = new Timer();

		/// <summary>
		/// The designer code wires every Activate handler, so all the fields below are set before
		/// any handler can run.
		/// </summary>
		internal TabStrip()
		{
			InitializeComponent();
		}
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private SandBarManager sandBarManager1;
		private ToolBarContainer leftSandBarDock;
		private ToolBarContainer rightSandBarDock;
		private ToolBarContainer bottomSandBarDock;
		private ToolBarContainer topSandBarDock;
		private TD.SandBar.ToolBar toolBar1;
		private MenuButtonItem mbiPenRed;
		private MenuButtonItem mbiPenBlue;
		private MenuButtonItem mbiPenBlack;
		private MenuButtonItem mbiPenGreen;
		private MenuButtonItem mbiPenCustom;
		private DropDownMenuItem ddmPen;
		private ButtonItem biOpen;
		private ButtonItem biSave;
		private ButtonItem biKeyboard;
		private ButtonItem biAttachment;
		private DropDownMenuItem ddmEraser;
		private MenuButtonItem mbiEraserSmall;
		private MenuButtonItem mbiEraserMedium;
		private MenuButtonItem mbiEraserLarge;
		private MenuButtonItem mbiHilighter;
		private MenuButtonItem mbiHilighterPink;
		private MenuButtonItem mbiHilighterBlue;
		private ButtonItem biFinish;
		private ButtonItem biPrevPage;
		private ButtonItem biNextPage;
		private ButtonItem biPrint;
		private ButtonItem biClose;
        private ButtonItem biFullscreen;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// components holds the SandBarManager, so disposing it here also releases the manager.
			if( disposing &&  components != null )
				components.Dispose();

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TabStrip));
			this.sandBarManager1 = new SandBarManager(this.components);
			this.leftSandBarDock = new ToolBarContainer();
			this.rightSandBarDock = new ToolBarContainer();
			this.bottomSandBarDock = new ToolBarContainer();
			this.topSandBarDock = new ToolBarContainer();
			this.toolBar1 = new TD.SandBar.ToolBar();
			this.biOpen = new ButtonItem();
			this.biSave = new ButtonItem();
			this.biPrint = new ButtonItem();
			this.biFinish = new ButtonItem();
			this.biClose = new ButtonItem();
			this.biPrevPage = new ButtonItem();
			this.biNextPage = new ButtonItem();
			this.biKeyboard = new ButtonItem();
			this.ddmPen = new DropDownMenuItem();
			this.mbiPenBlack = new MenuButtonItem();
			this.mbiPenBlue = new MenuButtonItem();
			this.mbiPenRed = new MenuButtonItem();
			this.mbiPenGreen = new MenuButtonItem();
			this.mbiHilighter = new MenuButtonItem();
			this.mbiHilighterBlue = new MenuButtonItem();
			this.mbiHilighterPink = new MenuButtonItem();
			this.mbiPenCustom = new MenuButtonItem();
			this.ddmEraser = new DropDownMenuItem();
			this.mbiEraserSmall = new MenuButtonItem();
			this.mbiEraserMedium = new MenuButtonItem();
			this.mbiEraserLarge = new MenuButtonItem();
			this.biAttachment = new ButtonItem();
			this.biFullscreen = new ButtonItem();
			this.topSandBarDock.SuspendLayout();
			this.SuspendLayout();
			// 
			// sandBarManager1
			// 
			this.sandBarManager1.OwnerForm = null;
			// 
			// leftSandBarDock
			// 
			resources.ApplyResources(this.leftSandBarDock, "leftSandBarDock");
			this.leftSandBarDock.Guid = new System.Guid("29525e6c-0161-48c5-92bc-ea5759dfc3dc");
			this.leftSandBarDock.Manager = this.sandBarManager1;
			this.leftSandBarDock.Name = "leftSandBarDock";
			// 
			// rightSandBarDock
			// 
			resources.ApplyResources(this.rightSandBarDock, "rightSandBarDock");
			this.rightSandBarDock.Guid = new System.Guid("f83b3e1a-d35c-4526-ba45-4d6e55684a13");
			this.rightSandBarDock.Manager = this.sandBarManager1;
			this.rightSandBarDock.Name = "rightSandBarDock";
			// 
			// bottomSandBarDock
			// 
			resources.ApplyResources(this.bottomSandBarDock, "bottomSandBarDock");
			this.bottomSandBarDock.Guid = new System.Guid("c19d0910-0152-43f2-b08e-beb4227c0a7b");
			this.bottomSandBarDock.Manager = this.sandBarManager1;
			this.bottomSandBarDock.Name = "bottomSandBarDock";
			// 
			// topSandBarDock
			// 
			this.topSandBarDock.Controls.Add(this.toolBar1);
			resources.ApplyResources(this.topSandBarDock, "topSandBarDock");
			this.topSandBarDock.Guid = new System.Guid("83f19314-3688-4f7f-9d8d-adb867a56e54");
			this.topSandBarDock.Manager = this.sandBarManager1;
			this.topSandBarDock.Name = "topSandBarDock";
			// 
			// toolBar1
			// 
			this.toolBar1.AddRemoveButtonsVisible = false;
			this.toolBar1.AllowVerticalDock = false;
			this.toolBar1.Closable = false;
			resources.ApplyResources(this.toolBar1, "toolBar1");
			this.toolBar1.DrawActionsButton = false;
			this.toolBar1.Guid = new System.Guid("2997dee5-b297-4998-9df9-a770cbe25d2c");
			this.toolBar1.Items.AddRange(new ToolbarItemBase[] {
            this.biOpen,
            this.biSave,
            this.biPrint,
            this.biFinish,
            this.biClose,
            this.biPrevPage,
            this.biNextPage,
            this.biKeyboard,
            this.ddmPen,
            this.ddmEraser,
            this.biAttachment,
            this.biFullscreen});
			this.toolBar1.Movable = false;
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.Tearable = false;
			this.toolBar1.TextAlign = ToolBarTextAlign.Right;
			this.toolBar1.ButtonClick += new TD.SandBar.ToolBar.ButtonClickEventHandler(this.toolBar1_ButtonClick);
			this.toolBar1.Resize += new System.EventHandler(this.toolBar1_Resize);
			// 
			// biOpen
			// 
			this.biOpen.IconSize = new System.Drawing.Size(24, 24);
			this.biOpen.Image = ((System.Drawing.Image)(resources.GetObject("biOpen.Image")));
			this.biOpen.Padding.Left = 13;
			this.biOpen.Padding.Right = 13;
			resources.ApplyResources(this.biOpen, "biOpen");
			this.biOpen.Activate += new System.EventHandler(this.biOpen_Activate);
			// 
			// biSave
			// 
			this.biSave.IconSize = new System.Drawing.Size(24, 24);
			this.biSave.Image = ((System.Drawing.Image)(resources.GetObject("biSave.Image")));
			this.biSave.Padding.Left = 13;
			this.biSave.Padding.Right = 13;
			resources.ApplyResources(this.biSave, "biSave");
			this.biSave.Activate += new System.EventHandler(this.biSave_Activate);
			// 
			// biPrint
			// 
			this.biPrint.Image = ((System.Drawing.Image)(resources.GetObject("biPrint.Image")));
			this.biPrint.Padding.Left = 13;
			this.biPrint.Padding.Right = 13;
			resources.ApplyResources(this.biPrint, "biPrint");
			this.biPrint.Activate += new System.EventHandler(this.biPrint_Activate);
			// 
			// biFinish
			// 
			this.biFinish.Image = ((System.Drawing.Image)(resources.GetObject("biFinish.Image")));
			this.biFinish.Padding.Left = 13;
			this.biFinish.Padding.Right = 13;
			resources.ApplyResources(this.biFinish, "biFinish");
			this.biFinish.Activate += new System.EventHandler(this.biFinish_Activate);
			// 
			// biClose
			// 
			this.biClose.Image = ((System.Drawing.Image)(resources.GetObject("biClose.Image")));
			this.biClose.Padding.Left = 13;
			this.biClose.Padding.Right = 13;
			resources.ApplyResources(this.biClose, "biClose");
			this.biClose.Activate += new System.EventHandler(this.biClose_Activate);
			// 
			// biPrevPage
			// 
			this.biPrevPage.BeginGroup = true;
			this.biPrevPage.Image = ((System.Drawing.Image)(resources.GetObject("biPrevPage.Image")));
			this.biPrevPage.Padding.Left = 13;
			this.biPrevPage.Padding.Right = 13;
			resources.ApplyResources(this.biPrevPage, "biPrevPage");
			this.biPrevPage.Activate += new System.EventHandler(this.biPrevPage_Activate);
			// 
			// biNextPage
			// 
			this.biNextPage.Image = ((System.Drawing.Image)(resources.GetObject("biNextPage.Image")));
			this.biNextPage.Padding.Left = 13;
			this.biNextPage.Padding.Right = 13;
			resources.ApplyResources(this.biNextPage, "biNextPage");
			this.biNextPage.Activate += new System.EventHandler(this.biNextPage_Activate);
			// 
			// biKeyboard
			// 
			this.biKeyboard.BeginGroup = true;
			this.biKeyboard.Image = ((System.Drawing.Image)(resources.GetObject("biKeyboard.Image")));
			this.biKeyboard.Padding.Left = 13;
			this.biKeyboard.Padding.Right = 13;
			resources.ApplyResources(this.biKeyboard, "biKeyboard");
			this.biKeyboard.Activate += new System.EventHandler(this.biKeyboard_Activate);
			// 
			// ddmPen
			// 
			this.ddmPen.Image = ((System.Drawing.Image)(resources.GetObject("ddmPen.Image")));
			this.ddmPen.Items.AddRange(new ToolbarItemBase[] {
            this.mbiPenBlack,
            this.mbiPenBlue,
            this.mbiPenRed,
            this.mbiPenGreen,
            this.mbiHilighter,
            this.mbiHilighterBlue,
            this.mbiHilighterPink,
            this.mbiPenCustom});
			this.ddmPen.Padding.Left = 13;
			this.ddmPen.Padding.Right = 13;
			resources.ApplyResources(this.ddmPen, "ddmPen");
			this.ddmPen.Activate += new System.EventHandler(this.ddmPen_Activate);
			// 
			// mbiPenBlack
			// 
			this.mbiPenBlack.Image = ((System.Drawing.Image)(resources.GetObject("mbiPenBlack.Image")));
			resources.ApplyResources(this.mbiPenBlack, "mbiPenBlack");
			this.mbiPenBlack.Activate += new System.EventHandler(this.mbiPenBlack_Activate);
			// 
			// mbiPenBlue
			// 
			this.mbiPenBlue.Image = ((System.Drawing.Image)(resources.GetObject("mbiPenBlue.Image")));
			resources.ApplyResources(this.mbiPenBlue, "mbiPenBlue");
			this.mbiPenBlue.Activate += new System.EventHandler(this.mbiPenBlue_Activate);
			// 
			// mbiPenRed
			// 
			this.mbiPenRed.Image = ((System.Drawing.Image)(resources.GetObject("mbiPenRed.Image")));
			resources.ApplyResources(this.mbiPenRed, "mbiPenRed");
			this.mbiPenRed.Activate += new System.EventHandler(this.mbiPenRed_Activate);
			// 
			// mbiPenGreen
			// 
			this.mbiPenGreen.Image = ((System.Drawing.Image)(resources.GetObject("mbiPenGreen.Image")));
			resources.ApplyResources(this.mbiPenGreen, "mbiPenGreen");
			this.mbiPenGreen.Activate += new System.EventHandler(this.mbiPenGreen_Activate);
			// 
			// mbiHilighter
			// 
			this.mbiHilighter.BeginGroup = true;
			this.mbiHilighter.Image = ((System.Drawing.Image)(resources.GetObject("mbiHilighter.Image")));
			resources.ApplyResources(this.mbiHilighter, "mbiHilighter");
			this.mbiHilighter.Activate += new System.EventHandler(this.mbiHilighter_Activate);
			// 
			// mbiHilighterBlue
			// 
			this.mbiHilighterBlue.Image = ((System.Drawing.Image)(resources.GetObject("mbiHilighterBlue.Image")));
			resources.ApplyResources(this.mbiHilighterBlue, "mbiHilighterBlue");
			this.mbiHilighterBlue.Activate += new System.EventHandler(this.mbiHilighterBlue_Activate);
			// 
			// mbiHilighterPink
			// 
			this.mbiHilighterPink.Image = ((System.Drawing.Image)(resources.GetObject("mbiHilighterPink.Image")));
			resources.ApplyResources(this.mbiHilighterPink, "mbiHilighterPink");
			this.mbiHilighterPink.Activate += new System.EventHandler(this.mbiHilighterPink_Activate);
			// 
			// mbiPenCustom
			// 
			this.mbiPenCustom.BeginGroup = true;
			this.mbiPenCustom.Image = ((System.Drawing.Image)(resources.GetObject("mbiPenCustom.Image")));
			resources.ApplyResources(this.mbiPenCustom, "mbiPenCustom");
			this.mbiPenCustom.Activate += new System.EventHandler(this.mbiPenCustom_Activate);
			// 
			// ddmEraser
			// 
			this.ddmEraser.IconSize = new System.Drawing.Size(24, 24);
			this.ddmEraser.Image = ((System.Drawing.Image)(resources.GetObject("ddmEraser.Image")));
			this.ddmEraser.Items.AddRange(new ToolbarItemBase[] {
            this.mbiEraserSmall,
            this.mbiEraserMedium,
            this.mbiEraserLarge});
			this.ddmEraser.Padding.Left = 13;
			this.ddmEraser.Padding.Right = 13;
			resources.ApplyResources(this.ddmEraser, "ddmEraser");
			this.ddmEraser.Activate += new System.EventHandler(this.ddmEraser_Activate);
			// 
			// mbiEraserSmall
			// 
			this.mbiEraserSmall.IconSize = new System.Drawing.Size(24, 24);
			this.mbiEraserSmall.Image = ((System.Drawing.Image)(resources.GetObject("mbiEraserSmall.Image")));
			resources.ApplyResources(this.mbiEraserSmall, "mbiEraserSmall");
			this.mbiEraserSmall.Activate += new System.EventHandler(this.mbiEraserSmall_Activate);
			// 
			// mbiEraserMedium
			// 
			this.mbiEraserMedium.IconSize = new System.Drawing.Size(24, 24);
			this.mbiEraserMedium.Image = ((System.Drawing.Image)(resources.GetObject("mbiEraserMedium.Image")));
			resources.ApplyResources(this.mbiEraserMedium, "mbiEraserMedium");
			this.mbiEraserMedium.Activate += new System.EventHandler(this.mbiEraserMedium_Activate);
			// 
			// mbiEraserLarge
			// 
			this.mbiEraserLarge.IconSize = new System.Drawing.Size(24, 24);
			this.mbiEraserLarge.Image = ((System.Drawing.Image)(resources.GetObject("mbiEraserLarge.Image")));
			resources.ApplyResources(this.mbiEraserLarge, "mbiEraserLarge");
			this.mbiEraserLarge.Activate += new System.EventHandler(this.mbiEraserLarge_Activate);
			// 
			// biAttachment
			// 
			this.biAttachment.BeginGroup = true;
			this.biAttachment.Image = ((System.Drawing.Image)(resources.GetObject("biAttachment.Image")));
			this.biAttachment.Padding.Left = 13;
			this.biAttachment.Padding.Right = 13;
			resources.ApplyResources(this.biAttachment, "biAttachment");
			this.biAttachment.Activate += new System.EventHandler(this.biAttachment_Activate);
			// 
			// biFullscreen
			// 
			this.biFullscreen.BeginGroup = true;
			this.biFullscreen.Image = ((System.Drawing.Image)(resources.GetObject("biFullscreen.Image")));
			resources.ApplyResources(this.biFullscreen, "biFullscreen");
			this.biFullscreen.Activate += new System.EventHandler(this.biFullscreen_Activate);
			// 
			// TabStrip
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.leftSandBarDock);
			this.Controls.Add(this.rightSandBarDock);
			this.Controls.Add(this.bottomSandBarDock);
			this.Controls.Add(this.topSandBarDock);
			this.Name = "TabStrip";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.TabStrip_Load);
			this.topSandBarDock.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Checks the menu item whose fixed RGB value equals the current pen color, then the eraser
        /// item matching width 200, 400 or 800. Any other color or width leaves none of them
        /// checked. Any exception while reading the component state is swallowed, so Load still
        /// goes on.
        /// </summary>
        private void InitPen()
		{
			try
			{
				Color xc = Globals.Component.CurrentPen.Color;
				// These RGB triples must stay equal to the colors set in the four pen handlers, or
				// the matching item will not get its check.
				if (xc.Equals(new Color(0, 0, 0)))
				{ mbiPenBlack.Checked = true;	}
				else if (xc.Equals(new Color(210, 0, 0)))
				{ mbiPenRed.Checked = true;	}
				else if (xc.Equals(new Color(0, 145, 0)))
				{ mbiPenGreen.Checked = true; }
				else if (xc.Equals(new Color(0, 0, 145)))
				{ mbiPenBlue.Checked = true; }

				if (Globals.Component.EraserWidth == 200)
				{ mbiEraserSmall.Checked = true;	}
				else if (Globals.Component.EraserWidth == 400)
				{ mbiEraserMedium.Checked = true; }
				else if (Globals.Component.EraserWidth == 800)
				{ mbiEraserLarge.Checked = true;	}
			}
			catch{}
		}

        /// <summary>
        /// Hides toolbar items by their position in toolBar1.Items, taken from a comma-separated
        /// branding value. For example, "0,3" hides biOpen and biFinish, following the AddRange
        /// order.
        /// </summary>
        internal void ApplyBrandingButtonVisibility()
        {
            Hashtable disabledButtons = new Hashtable();
            string disabledButtonsStr = Branding.Get("DisabledToolbarButtons");

            // A blank entry is skipped. A non-numeric or repeated entry throws inside the try and
            // is ignored, because Hashtable.Add rejects a duplicate key.
            foreach (string buttonNum in disabledButtonsStr.Split(','))
            {
                try
                {
                    if (!string.IsNullOrEmpty(buttonNum))
                    {
                        int num = int.Parse(buttonNum);
                        disabledButtons.Add(num, 1);
                    }
                }
                catch {}
            }
            // Positions are read from the current collection. ShowHideButtons removes hidden items
            // afterwards, so a second call would hit shifted positions. Numbers beyond the count
            // are simply never matched.
            for (int i = 0; i < toolBar1.Items.Count; i++)
            {
                if (disabledButtons.Contains(i))
                    toolBar1.Items[i].Visible = false;
            }
        }

        /// <summary>
        /// Hides toolbar buttons based on the disabled toolbar items 
        /// setting
        /// </summary>
        private void InitializeDisabledToolbars()
        {
            // Reads a semicolon-separated list of tooltip texts from the license and hides the
            // first ButtonItem whose ToolTipText equals each one, ignoring case. If the parameter
            // is missing, nothing changes.
            License xLicense = _License;
            string xDisabledToolbars = xLicense.GetApplicationParameter("DisabledToolbarItems");
          
            if (xDisabledToolbars !=null)
            {
                foreach(string xItem in xDisabledToolbars.Split(';'))
                {
                    string xToolTipText = "";
                    // Only the text before the first '|' counts, and every '&' is removed. For
                    // example, "&Save|x" becomes "Save".
                    if (xItem.Contains("|"))
                    {
                        xToolTipText = xItem.Split('|')[0].Replace("&", "");
                    }
                    else
                    {
                        xToolTipText = xItem.Replace("&", "");
                    }
                     bool xFound = false;
                  
                    foreach (ToolbarItemBase xDrop in toolBar1.Items)
                    {
                        // An exact type test. DropDownMenuItem entries such as ddmPen and
                        // ddmEraser never match, so they cannot be hidden this way.
                        if (xDrop.GetType() == typeof(ButtonItem))
                        {
                            ButtonItem xToolbarItem = (ButtonItem)xDrop;
                            if (string.Compare(xToolbarItem.ToolTipText, xToolTipText, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                xToolbarItem.Visible = false;
                                Globals.Logger.LogMessage("Disabled toolbar button item: " + xToolTipText);
                                xFound = true;
                                break;
                            }
                           
                        }
                    }
                    // An unmatched entry is only logged. The loop continues with the next entry.
                    if (!xFound)
                    {
                        Globals.Logger.LogMessage("Could not find a Toolbar Item with the ToolTipText of " +xToolTipText + " to disable.");
                    }
                }
            }
        }

		/// <summary>
		/// Branding hides first, then the license, then preferences. Each preference check runs
		/// only while the button is still visible, so a preference can hide a button but never show
		/// one that an earlier step hid.
		/// </summary>
		public void ShowHideButtons()
		{
            ApplyBrandingButtonVisibility();
            InitializeDisabledToolbars();

			if (biOpen.Visible) biOpen.Visible = Globals.Prefs.GetBool("TabStrip_Open");
			if (biSave.Visible) biSave.Visible = Globals.Prefs.GetBool("TabStrip_Save");
            if (biPrint.Visible) biPrint.Visible = Globals.Prefs.GetBool("TabStrip_Print");
			if (biFinish.Visible) biFinish.Visible = Globals.Prefs.GetBool("TabStrip_Finish");
			if (biClose.Visible) biClose.Visible = Globals.Prefs.GetBool("TabStrip_Close");
			if (biPrevPage.Visible) biPrevPage.Visible = Globals.Prefs.GetBool("TabStrip_Prev");
			if (biNextPage.Visible) biNextPage.Visible = Globals.Prefs.GetBool("TabStrip_Next");
			if (biKeyboard.Visible) biKeyboard.Visible = Globals.Prefs.GetBool("TabStrip_Keyboard");
			if (ddmPen.Visible) ddmPen.Visible = Globals.Prefs.GetBool("TabStrip_Pen");
			if (ddmEraser.Visible) ddmEraser.Visible = Globals.Prefs.GetBool("TabStrip_Eraser");
            if (biAttachment.Visible) biAttachment.Visible = Globals.Prefs.GetBool("TabStrip_Attachment");
            if (biFullscreen.Visible) biFullscreen.Visible = Globals.Prefs.GetBool("TabStrip_Fullscreen");
					  		
			//Resize if necessary
			int nButtonTotalWidth = 0;
            ArrayList xButtonsToBeRemoved = new ArrayList();

        // nButtonTotalWidth adds up the widths of the visible items. Hidden items are collected
        // for removal.
        foreach (ToolbarItemBase xItemBase in toolBar1.Items)
			{
                if(xItemBase.Visible)
                    nButtonTotalWidth += xItemBase.ButtonBounds.Width;
                if (!xItemBase.Visible)
                    xButtonsToBeRemoved.Add(xItemBase);         
			}

            // Removal happens in a second loop because changing Items inside the foreach above
            // would break its enumeration. Once removed, an item cannot be shown again by calling
            // this method later.
            foreach (ToolbarItemBase xItem in xButtonsToBeRemoved)
            {
                toolBar1.Items.Remove(xItem);
            }

            // Resizes the strip to the toolbar and shifts it left by the change in width, which
            // keeps the right edge in place. Example: Width 500 and a toolbar of width 400 at Left
            // 0 give x = 98. The new width is 402 and Left grows by 98, so the right edge stays
            // where it was.
            int x = this.Width - (toolBar1.Width + toolBar1.Left) - 2;
			this.Size = new Size( toolBar1.Width + toolBar1.Left + 2, toolBar1.Height);
			this.Left += x;
		}

		internal void SetPageTurnButtonState(bool bNext, bool bPrev)
		{
			biNextPage.Enabled = bNext;
			biPrevPage.Enabled = bPrev;
		}

		/// <summary>
		/// Erase mode wins and returns at once, with only the eraser checked. Otherwise ink mode
		/// checks the pen and any other mode checks the keyboard. This method can only disable the
		/// eraser; EnableButtons is what enables it again.
		/// </summary>
		internal void SetButtonStates()
		{
			if (Globals.Component.EraseMode)
			{ 
				ddmPen.Checked = false; 
				biKeyboard.Checked = false; 
				ddmEraser.Checked = true;
                return;
			}

            if (Globals.Component.InkEnabled)
            {
                // The eraser is disabled when the active form's session preferences disallow
                // erasing. The null checks skip this when there is no active form.
                if (Globals.Component.ActiveForm != null && Globals.Component.ActiveForm.Form != null && !Globals.Component.ActiveForm.Form.SessionPrefs.AllowErase)
                {
                    ddmEraser.Enabled = false;
                }

                ddmPen.Checked = true;
                biKeyboard.Checked = false;
                ddmEraser.Checked = false;
            }
            else
            {
                if (Globals.Component.ActiveForm != null && Globals.Component.ActiveForm.Form != null && !Globals.Component.ActiveForm.Form.SessionPrefs.AllowErase)
                {
                    ddmEraser.Enabled = false;
                }

                ddmPen.Checked = false;
                biKeyboard.Checked = true;
                ddmEraser.Checked = false;
            }
		}

		/// <summary>
		/// Top and right anchoring matches the right-edge keeping in the resize code. The order
		/// matters: the buttons are hidden and the strip resized before the slide reads
		/// this.Height.
		/// </summary>
		private void TabStrip_Load(object sender, System.EventArgs e)
		{
            this.Anchor = AnchorStyles.Top | AnchorStyles.Right;

			//Initialize pen state
			InitPen();
			//Hide buttons according to branding, license and preference settings
			ShowHideButtons();
			SetButtonStates();

            //Animate it if opening
            if (_bSlideIn)
            {
                _bSlidingOut = false;
                _nAnimateCount = 0;
                // Integer division. For example, a height of 36 gives a 5 ms first interval.
                _nFirstTimerInterval = _nAnimateTime / this.Height;

                _xTimer.Interval = _nFirstTimerInterval;

                _nStartY = this.Location.Y;
                _nDeltaY = 0;

                _nBrake = this.Height / 2;
                _nAnimateStep = _nFirstAnimateStep;

                // Subscribed with a plain +=. SlideOut removes the handler before adding it again,
                // so it runs once per tick.
                _xTimer.Tick += new EventHandler(this._xTimer_Tick);
                _xTimer.Enabled = true;
            }
            //Place it out of view if not opening
            else
            {
                // Shifts the strip down by its height, the same final spot a slide-in would reach.
                this.Location = new Point(this.Location.X, this.Location.Y + this.Height);
            }

		}

        /// <summary>
        /// Resets the same animation state as Load but moves the strip up by its height. The -=
        /// before += keeps exactly one Tick handler attached, whether or not Load subscribed one.
        /// </summary>
        internal void SlideOut()
        {
            _bSlidingOut = true;

            _nAnimateCount = 0;
            _nFirstTimerInterval = _nAnimateTime / this.Height;
            
            _xTimer.Interval = _nFirstTimerInterval;
            
            _nStartY = this.Location.Y;
            _nDeltaY = 0;
            
            _nBrake = this.Height / 2;
            _nAnimateStep = _nFirstAnimateStep;
            
            _xTimer.Tick -= new EventHandler(this._xTimer_Tick);
            _xTimer.Tick += new EventHandler(this._xTimer_Tick);
            _xTimer.Enabled = true;        
        }

        /// <summary>
        /// Raised with null EventArgs only when a slide-out finishes, not when a slide-in does.
        /// </summary>
        internal event EventHandler SlidOut;

		/// <summary>
		/// Moves the strip 2 px per tick and slows down by raising the interval each time _nDeltaY
		/// passes the brake point. Example, height 36: the interval starts at 5 with the brake at
		/// 18. At 20 the brake becomes 27 and the interval 12. At 28 the brake becomes 40 and the
		/// interval 30. The strip reaches 36, and the next tick stops the timer.
		/// </summary>
		private void _xTimer_Tick(object sender, EventArgs e)
		{

            if (_nDeltaY >= this.Height)
            {
                _nAnimateCount = 0;
                _xTimer.Enabled = false;

                if (_bSlidingOut && SlidOut != null)
                {
                    SlidOut(this, null);
                }
                return;

            }

            // The clamp makes the last step land exactly on the start position plus or minus the
            // height, even when the height is odd.
            _nDeltaY = Math.Min((_nDeltaY + _nAnimateStep), this.Height);

			int nTheY = _bSlidingOut? _nStartY - _nDeltaY: _nStartY + _nDeltaY;
		
			this.Location = new Point(this.Location.X, nTheY);

			_nAnimateCount += _nAnimateStep;

			// The interval check caps the slowdown at 16 times the first interval. The cast
			// truncates, so 5 * 2.5 gives 12.
			if (_xTimer.Interval  < _nFirstTimerInterval * 16 && _nDeltaY > _nBrake)
			{
				_nBrake += _nBrake/2;
				_xTimer.Interval = (int)((float)_xTimer.Interval * 2.5) ;
			}
		}

		/// <summary>
		/// Makes xpen the shared current pen, switches to ink mode and saves the color as "R,G,B"
		/// along with the width and highlighter flag. UncheckPens followed by InitPen leaves a
		/// check only on a pen whose color is one of InitPen's four values.
		/// </summary>
		private void SetNewPen(Pen xpen)
		{
			Globals.Component.CurrentPen = xpen;
			Globals.Component.InkEnabled = true;
			Globals.Component.EraseMode = false;

			SetButtonStates();
			
			Globals.Prefs.Set("PenColor", xpen.Color.Red + "," + xpen.Color.Green + "," + xpen.Color.Blue);
			Globals.Prefs.Set("PenWidth", xpen.Width);
			Globals.Prefs.Set("PenHighlighter", xpen.HighlighterMode);

			UncheckPens();
			InitPen();
		}

		#region Pens Event Handlers

		/// <summary>
		/// Each fixed-color pen builds a new opaque Pen of width 53. The check set here is cleared
		/// again inside SetNewPen and then restored by InitPen's color match.
		/// </summary>
		private void mbiPenBlue_Activate(object sender, System.EventArgs e)
		{
			UncheckPens();
			mbiPenBlue.Checked = true;

			Pen xpen = new Pen();
			xpen.Color = new Color(0, 0, 145);
			xpen.Width = 53F ;
			xpen.Transparency = 0;
			xpen.HighlighterMode = false;

			SetNewPen(xpen);
		}

		/// <summary>
		/// Same as the blue handler except for the color, which must match InitPen's black value.
		/// </summary>
		private void mbiPenBlack_Activate(object sender, System.EventArgs e)
		{
			UncheckPens();
			mbiPenBlack.Checked = true;
			
			Pen xpen = new Pen();
			xpen.Color = new Color(0, 0, 0);
			xpen.Width = 53F ;
			xpen.Transparency = 0;
			xpen.HighlighterMode = false;
			
			SetNewPen(xpen);	
		}

		private void mbiPenRed_Activate(object sender, System.EventArgs e)
		{
			UncheckPens();
			mbiPenRed.Checked = true;
			
			Pen xpen = new Pen();
			xpen.Color = new Color(210, 0, 0);
			xpen.Width = 53F ;
			xpen.Transparency = 0;
			xpen.HighlighterMode = false;
			
			SetNewPen(xpen);	
		}

		private void mbiPenGreen_Activate(object sender, System.EventArgs e)
		{
			UncheckPens();
			mbiPenGreen.Checked = true;
			
			Pen xpen = new Pen();
			xpen.Color = new Color(0, 145, 0);
			xpen.Width = 53F ;
			xpen.Transparency = 0;
			xpen.HighlighterMode = false;
			
			SetNewPen(xpen);		
		}
		#endregion

		/// <summary>
		/// Leaves mbiPenCustom and the eraser items as they are.
		/// </summary>
		private void UncheckPens()
		{
			mbiPenBlack.Checked = false;
			mbiPenBlue.Checked = false;
			mbiPenRed.Checked = false;
			mbiPenGreen.Checked = false;
			mbiHilighter.Checked = false;
			mbiHilighterBlue.Checked = false;
			mbiHilighterPink.Checked = false;
		}

		/// <summary>
		/// Turns on ink without changing the current pen and hides focus.
		/// </summary>
		private void ddmPen_Activate(object sender, System.EventArgs e)
		{
			Globals.Component.InkEnabled = true;
			Globals.Component.EraseMode = false;
			Globals.Component.ShowFocus = false;
			SetButtonStates();
		}

		/// <summary>
		/// Turns off both ink and erase and shows focus, so SetButtonStates checks the keyboard.
		/// </summary>
		private void biKeyboard_Activate(object sender, System.EventArgs e)
		{
			
			Globals.Component.EraseMode = false;
			Globals.Component.InkEnabled = false;
			Globals.Component.ShowFocus = true;
			SetButtonStates();
		}

		/// <summary>
		/// Sets both EraseMode and InkEnabled, and SetButtonStates gives erase mode priority.
		/// </summary>
		private void ddmEraser_Activate(object sender, System.EventArgs e)
		{
			Globals.Component.EraseMode = true;
			Globals.Component.InkEnabled = true;
			Globals.Component.ShowFocus = false;
			SetButtonStates();
		}

		/// <summary>
		/// Each forwarding handler passes this strip as the sender and null EventArgs to the main
		/// form's own handler.
		/// </summary>
		private void biOpen_Activate(object sender, System.EventArgs e)
		{
			if(_xMainForm != null)
			{
				_xMainForm.mbiFileOpen_Activate(this, null);
			}
		}

		private void biSave_Activate(object sender, System.EventArgs e)
		{
			if(_xMainForm != null)
			{
				_xMainForm.mbiFileSave_Activate(this, null);
			}
		}

		private void biFinish_Activate(object sender, System.EventArgs e)
		{
			if(_xMainForm != null)
			{
				_xMainForm.mbiFileFinish_Activate(this, null);
			}
		}

		private void biPrint_Activate(object sender, System.EventArgs e)
		{
			if(_xMainForm != null)
			{
				_xMainForm.mbiFilePrint_Activate(this, null);
			}
		}

		private void biClose_Activate(object sender, System.EventArgs e)
		{
			if(_xMainForm != null)
			{
				_xMainForm.mbiFileClose_Activate(this, null);
			}
		}

		private void biPrevPage_Activate(object sender, System.EventArgs e)
		{
			if(_xMainForm != null)
			{
				_xMainForm.biPrevPage_Activate(this, null);
			}
		}

		private void biNextPage_Activate(object sender, System.EventArgs e)
		{
			if(_xMainForm != null)
			{
				_xMainForm.biNextPage_Activate(this, null);
			}
		}

		/// <summary>
		/// Open, the page buttons and fullscreen are left alone here. They keep whatever state they
		/// had.
		/// </summary>
		internal void EnableButtons(bool bFormActive)
		{
			biSave.Enabled = bFormActive;
			biPrint.Enabled = bFormActive;
			biFinish.Enabled = bFormActive;
			biClose.Enabled = bFormActive;
			biKeyboard.Enabled = bFormActive;
			ddmPen.Enabled = bFormActive;
			ddmEraser.Enabled = bFormActive;
			biAttachment.Enabled = bFormActive;
		}

		private void biAttachment_Activate(object sender, System.EventArgs e)
		{
			if(_xMainForm != null)
			{
				_xMainForm.mbiEditAttachment_Activate(this, null);
			}
		}

		/// <summary>
		/// Loads the saved custom color list into the pen dialog and gives it a field-by-field copy
		/// of the current pen, so cancelling leaves the shared pen untouched. On OK, the chosen pen
		/// is applied and the dialog's custom colors are saved back as a comma-separated string.
		/// </summary>
		private void mbiPenCustom_Activate(object sender, System.EventArgs e)
		{
			Dialogs.FrmPenProperties xdlg = new Dialogs.FrmPenProperties();

			string strCustomColors = Globals.Prefs.Get("CustomColors", "-16777216,-16777079,-16740864,-3407866,-8947849,-16776961,-16711936,-65536,-7929601,-33024,-3596087,-1,-16712961,-326715,-65762,-12058855");
			if (!string.IsNullOrEmpty(strCustomColors))
			{
				string[] custArr = strCustomColors.Split(',');
				int[] customColors = new int[custArr.Length];
				for (int k = 0; k < custArr.Length; k++)
				{
					try
					{
						// An entry that cannot be converted is replaced with the fixed fallback,
						// so the array keeps one slot per saved entry.
						customColors[k] = Convert.ToInt32(custArr[k]);
					}
					catch
					{
						customColors[k] = 16777215;
					}
				}

				xdlg.CustomColors = customColors;
			}

			Pen xp = new Pen();
			xp.Color.Red	= Globals.Component.CurrentPen.Color.Red;
			xp.Color.Green = Globals.Component.CurrentPen.Color.Green;
			xp.Color.Blue	= Globals.Component.CurrentPen.Color.Blue;
			xp.Transparency = Globals.Component.CurrentPen.Transparency;
			xp.Width = Globals.Component.CurrentPen.Width;
			xp.HighlighterMode = Globals.Component.CurrentPen.HighlighterMode;
			xdlg.SelectedPen = xp;

			if (xdlg.ShowDialog() == DialogResult.OK)
			{
				UncheckPens();

				SetNewPen(xdlg.SelectedPen);


                string[] custColors = new string[xdlg.CustomColors.Length];
                for (int i = 0; i < xdlg.CustomColors.Length; i++)
                    custColors[i] = xdlg.CustomColors[i].ToString();
                strCustomColors = string.Join(",", custColors);

				Globals.Prefs.Set("CustomColors", strCustomColors);
			
			}
		}

		/// <summary>
		/// Each eraser size turns on erase mode, saves the width as text and checks only its own
		/// item. Widths 200, 400 and 800 must match InitPen.
		/// </summary>
		private void mbiEraserSmall_Activate(object sender, System.EventArgs e)
		{
			mbiEraserSmall.Checked = true;
			mbiEraserMedium.Checked = false;
			mbiEraserLarge.Checked = false;

			Globals.Component.EraseMode = true;
			Globals.Component.EraserWidth = 200;
			Globals.Prefs.Set("EraserWidth", "200");

			SetButtonStates();
		}

		private void mbiEraserMedium_Activate(object sender, System.EventArgs e)
		{
			mbiEraserSmall.Checked = false;
			mbiEraserMedium.Checked = true;
			mbiEraserLarge.Checked = false;

			Globals.Component.EraseMode = true;
			Globals.Component.EraserWidth = 400;
			Globals.Prefs.Set("EraserWidth", "400");

			SetButtonStates();
		}

		private void mbiEraserLarge_Activate(object sender, System.EventArgs e)
		{
			mbiEraserSmall.Checked = false;
			mbiEraserMedium.Checked = false;
			mbiEraserLarge.Checked = true;

			Globals.Component.EraseMode = true;
			Globals.Component.EraserWidth = 800;
			Globals.Prefs.Set("EraserWidth", "800");

			SetButtonStates();
		}

		/// <summary>
		/// The highlighters change the existing current pen object in place rather than building a
		/// new one. They set width 424, transparency 160 and highlighter mode, then save it through
		/// SetNewPen.
		/// </summary>
		private void mbiHilighter_Activate(object sender, System.EventArgs e)
		{
			UncheckPens();
			mbiHilighter.Checked = true;
			
			Pen p = Globals.Component.CurrentPen;
			p.Color = new Color(254, 255, 20);
			p.Width = 424F ;
			p.Transparency = 160;
			p.HighlighterMode = true;
			
			SetNewPen(p);
		}

		private void mbiHilighterBlue_Activate(object sender, System.EventArgs e)
		{
			UncheckPens();
			mbiHilighterBlue.Checked = true;
			
			Pen p = Globals.Component.CurrentPen;
			p.Color = new Color(0, 250, 255);
			p.Width = 424F ;
			p.Transparency = 160;
			p.HighlighterMode = true;
			
			SetNewPen(p);		
		}

		private void mbiHilighterPink_Activate(object sender, System.EventArgs e)
		{
			UncheckPens();
			mbiHilighterPink.Checked = true;
			
			Pen p = Globals.Component.CurrentPen;
			p.Color = new Color(241, 3, 189);
			p.Width = 424F ;
			p.Transparency = 160;
			p.HighlighterMode = true;
			
			SetNewPen(p);		
		}

		/// <summary>
		/// Same right-edge-keeping resize as the end of ShowHideButtons. It runs whenever the
		/// toolbar changes size.
		/// </summary>
		private void toolBar1_Resize(object sender, System.EventArgs e)
		{
			int x = this.Width - (toolBar1.Width + toolBar1.Left) - 2;
			this.Size = new Size( toolBar1.Width + toolBar1.Left + 2, toolBar1.Height);
			this.Left += x;
		}

		/// <summary>
		/// Flips the check and passes the new state to the main form. Without a main form, the
		/// check does not change.
		/// </summary>
		private void biFullscreen_Activate(object sender, System.EventArgs e)
		{
            if (_xMainForm != null)
            {
                if (biFullscreen.Checked)
                {
                    biFullscreen.Checked = false;
                    _xMainForm.ToggleFullscreenMode(false);
                }
                else
                {
                    biFullscreen.Checked = true;
                    _xMainForm.ToggleFullscreenMode(true);
                }
            }
		}

        /// <summary>
        /// Only sets the check mark and does not call the main form. It keeps the button in step
        /// with a fullscreen change made elsewhere.
        /// </summary>
        internal void ToggleFullscreenButton(bool bCheck)
        {
            if(bCheck)
                biFullscreen.Checked = true;
            else
                biFullscreen.Checked = false;
        
        }

        /// <summary>
        /// Runs for any toolbar button click, in addition to that item's Activate handler, and
        /// resets the main form's taskbar timer.
        /// </summary>
        private void toolBar1_ButtonClick(object sender, ToolBarItemEventArgs e)
        {
           if(_xMainForm != null)
             _xMainForm.ResetTaskbarTimer();
        }

        
    }
}
