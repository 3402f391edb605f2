/*
 * Hosts the main client window around an embedded WebBrowser and serves as that browser's
 * IDocHostUIHandler, so MSHTML queries this form for its UI behaviour. Most handler callbacks do
 * nothing or hand back null or empty outputs. GetHostInfo is the one that does real work: it
 * re-checks whether the browser is on the splash URL and picks border and scrollbar flags from
 * that. When the splash state changes, it also repositions the tab strip. The constructor builds
 * the designer controls, installs a SandBar renderer and loads six status bitmaps, while the
 * fields hold state shared with the class's other parts.
 */
using static TalroVel.MiForms.AnotoProcessor;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO.Ports;
using TD.SandBar;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;

using System.Xml.Schema;
using System.Text.RegularExpressions;
using System.IO.Compression;

using System.Resources;
using System.Threading;

using System.Runtime.InteropServices;


using static TalroVel.MiForms.MiFormsComponent;

using TalroVel.MiForms.Storage.Database;
using TalroVel.MiForms.POD;
using TalroVel.MiForms.Client.XPListview;

using TalroVel.MiForms.Client.Controls;
using TalroVel.MiForms.Client.Resources;

using MsHtmHst;
using MsHtmHstInterop;


namespace TalroVel.MiForms.Client.Dialogs
{
    internal partial class FrmMain : System.Windows.Forms.Form, MsHtmHstInterop.IDocHostUIHandler
    {
        /// <summary>
        /// Untyped list, so every read needs a cast to the element type the rest of the class
        /// stores.
        /// </summary>
        ArrayList _Forms = new ArrayList();

        /// <summary>
        /// Starts true, so the first GetHostInfo call that finds a non-splash page counts as a
        /// change and triggers RepositionTabStrip.
        /// </summary>
        bool _bOnSplashPage = true;

        bool _bSupressDialogs = true;
        string _strCommandLineArgs = "";

        FutureDeploymentTemplateImporter _FutureDeploymentTemplateImporter = new
                                FutureDeploymentTemplateImporter();

        bool _FirstUser = true;

        private Bitmap _bmpRedIndicator;
        private Bitmap _bmpGreenIndicator;
        private Bitmap _bmpYellowIndicator;

        private Bitmap _bmpRedWindow;
        private Bitmap _bmpGreenWindow;
        private Bitmap _bmpYellowWindow;

        private TalroVel.MiForms.Client.Controls.TabStrip _xTabStrip;

        /// <summary>
        /// -1 stands for no previous combo selection, which matches the ComboBox convention for an
        /// empty selection.
        /// </summary>
        int _nCBOldIndex = -1;

        #region IDocHostUIHandler Members

        public void EnableModeless(int fEnable)
        {
        }

        public void FilterDataObject(MsHtmHstInterop.IDataObject pDO, out MsHtmHstInterop.IDataObject ppDORet)
        {
            // Returning null supplies no replacement data object.
            ppDORet = null;
        }

        public void GetDropTarget(MsHtmHstInterop.IDropTarget pDropTarget, out MsHtmHstInterop.IDropTarget
                                ppDropTarget)
        {
            // A null target supplies no replacement drop target.
            ppDropTarget = null;
        }

        public void GetExternal(out object ppDispatch)
        {
            // No external object is exposed, so script sees nothing from the host through this
            // call.
            ppDispatch = null;
        }

        /// <summary>
        /// MSHTML calls this to read display flags, and the splash check is re-run on each call
        /// because the document may have navigated since the last one.
        /// </summary>
        public void GetHostInfo(ref MsHtmHstInterop._DOCHOSTUIINFO pInfo)
        {
            // The old value is kept so the tab strip is moved only when the splash state actually
            // flips, not on every call.
            bool bWasOnSplashPage = _bOnSplashPage;
            CheckURLForSplash(webBrowser.Document.Url.ToString());
            if (_bOnSplashPage)
            {
                // The splash page gets no scrollbars as well as no 3D border and themed controls.
                pInfo.dwFlags = (uint)(
                            DOCHOSTUIFLAG.DOCHOSTUIFLAG_NO3DBORDER |
                            DOCHOSTUIFLAG.DOCHOSTUIFLAG_SCROLL_NO |
                            DOCHOSTUIFLAG.DOCHOSTUIFLAG_THEME
                            );
            }
            else
            {
                // Ordinary pages keep scrolling and only drop the 3D border and use theming.
                pInfo.dwFlags =
                    (uint)(
                          DOCHOSTUIFLAG.DOCHOSTUIFLAG_NO3DBORDER |
                          DOCHOSTUIFLAG.DOCHOSTUIFLAG_THEME
                          );
            }

            // Example: moving from the splash URL to a form page turns true into false, so the tab
            // strip is repositioned once; a second form page leaves both values false and skips
            // it.
            if (bWasOnSplashPage != _bOnSplashPage)
            {
                RepositionTabStrip();
            }
        }

        public void GetOptionKeyPath(out string pchKey, uint dw)
        {
            // An empty key path means no alternative registry key is offered.
            pchKey = "";
        }

        public void HideUI()
        {
        }

        public void OnDocWindowActivate(int fActivate)
        {
        }

        public void OnFrameWindowActivate(int fActivate)
        {
        }

        public void ResizeBorder(ref MsHtmHstInterop.tagRECT prcBorder, MsHtmHstInterop.IOleInPlaceUIWindow pUIWindow,
                                int fRameWindow)
        {
        }

        public void ShowContextMenu(uint dwID, ref MsHtmHstInterop.tagPOINT ppt,
                                object pcmdtReserved,
                                object pdispReserved)
        {
            // The HRESULT carried back to MSHTML is 1 (S_FALSE), which reports that the host did
            // not show its own menu.
            throw new COMException("", 1);
        }

        public void ShowUI(uint dwID, MsHtmHstInterop.IOleInPlaceActiveObject pActiveObject,
                            MsHtmHstInterop.IOleCommandTarget pCommandTarget,
                            MsHtmHstInterop.IOleInPlaceFrame pFrame, MsHtmHstInterop.IOleInPlaceUIWindow pDoc)
        {
        }

        public void TranslateAccelerator(ref MsHtmHstInterop.tagMSG lpmsg, ref System.Guid pguidCmdGroup, uint nCmdID)
        {
            // HRESULT 1 (S_FALSE) reports that the host did not handle the keystroke, so it is not
            // consumed here.
            throw new COMException("", 1);
        }

        public void TranslateUrl(uint dwTranslate, ref ushort pchURLIn, System.IntPtr ppchURLOut)
        {
        }

        public void UpdateUI()
        {
        }

        #endregion

        /// <summary>
        /// Sets _bOnSplashPage from an exact, case-sensitive comparison after both sides have their
        /// backslashes turned into forward slashes.
        /// </summary>
        void CheckURLForSplash(string strURL)
        {
            // Example: "C:\app\splash.htm" becomes "C:/app/splash.htm", which then matches a
            // splash URL stored with either slash style.
            strURL = Regex.Replace(strURL, @"\\", "/");
            // _strSplashURL is normalised again on every call rather than cached, so changing it
            // takes effect immediately.
            if (strURL == Regex.Replace(_strSplashURL, @"\\", "/"))
            {
                _bOnSplashPage = true;
                return;
            }

            _bOnSplashPage = false;
        }

        internal FrmMain()
        {
            
            // Must run first, because the renderer and the later code need the designer-created
            // controls such as sandBarManager1.
            InitializeComponent();

            // Replaces the default SandBar renderer for every bar that this manager controls.
            sandBarManager1.Renderer = new NoActionButtonRenderer();

            // Loads three indicator bitmaps and three window bitmaps in red, green and yellow,
            // held for the life of the form.
            _bmpRedIndicator = Messages.GetBitmap("red_indicator.png");
            _bmpGreenIndicator = Messages.GetBitmap("green_indicator.png");
            _bmpYellowIndicator = Messages.GetBitmap("yellow_indicator.png");

            _bmpRedWindow = Messages.GetBitmap("red_window.png");
            _bmpGreenWindow = Messages.GetBitmap("green_window.png");
            _bmpYellowWindow = Messages.GetBitmap("yellow_window.png");
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the six bitmaps and the timers are not
            // released in this method.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private TD.SandBar.SandBarManager sandBarManager1;
        private TD.SandBar.ToolBarContainer leftSandBarDock;
        private TD.SandBar.ToolBarContainer rightSandBarDock;
        private TD.SandBar.ToolBarContainer bottomSandBarDock;
        private TD.SandBar.ToolBarContainer topSandBarDock;
        private TD.SandBar.MenuBar menuBar1;
        private TD.SandBar.MenuBarItem mbiTools;
        private TD.SandBar.MenuButtonItem mbiFileOpen;
        private TD.SandBar.MenuButtonItem mbiFileSave;
        private TD.SandBar.MenuButtonItem mbiFilePrint;
        private TD.SandBar.MenuButtonItem mbiFileFinishMultiple;
        private TD.SandBar.MenuButtonItem mbiFileExit;
        private TD.SandBar.MenuButtonItem mbiFileFinish;
        private TD.SandBar.MenuButtonItem mbiEditCut;
        private TD.SandBar.MenuButtonItem mbiEditCopy;
        private TD.SandBar.MenuButtonItem mbiEditPaste;
        private TD.SandBar.MenuButtonItem mbiToolsSync;
        private TD.SandBar.MenuButtonItem mbiToolsOptions;
        private System.Windows.Forms.ImageList imageList1;
        private TD.SandBar.MenuButtonItem mbiHelpAbout;
        private TD.SandBar.MenuButtonItem mbiHelpContents;
        private TD.SandBar.MenuButtonItem mbiHelpIndex;
        private TD.SandBar.MenuButtonItem mbiHelpSearch;

        private TD.SandBar.ToolBar toolBar1;

        private MiFormsComponent _mfc;
        private TD.SandBar.MenuButtonItem mbiEditAttachment;
        private TD.SandBar.MenuBarItem mbiFile;
        private TD.SandBar.MenuBarItem mbiEdit;
        private TD.SandBar.MenuBarItem mbiHelp;
        private TD.SandBar.ButtonItem biShowTabStrip;
        private System.ComponentModel.IContainer components;
        private TD.SandBar.ToolBar tbSessions;
        private System.Windows.Forms.ImageList ilTaskBar;
        private TD.SandBar.MenuButtonItem mbiScriptLog;
        private TD.SandBar.MenuBarItem mbiDebug;
        private TD.SandBar.ButtonItem biPrevPage;
        private TD.SandBar.ButtonItem biNextPage;
        private TD.SandBar.MenuButtonItem mbiFilePrintPreview;
        private System.Windows.Forms.PrintDialog printDialog;
        private System.Drawing.Printing.PrintDocument printDocument;
        private System.Windows.Forms.PrintPreviewDialog printPreviewDialog1;
        private TD.SandBar.MenuButtonItem mbiFileClose;
        private TD.SandBar.MenuButtonItem mbiToolsNetworkSetup;
        private System.Windows.Forms.WebBrowser webBrowser;
        private TD.SandBar.ComboBoxItem cbPages;
        private TD.SandBar.MenuButtonItem mbiHelpReco;
        private TD.SandBar.ContextMenuBarItem cmbiWeb;
        private TD.SandBar.MenuButtonItem mbiWebBack;
        private TD.SandBar.MenuButtonItem mbiProcessAnotoInk;
        private TD.SandBar.MenuButtonItem mbiGC0;
        private TD.SandBar.MenuButtonItem mbiGC1;
        private TD.SandBar.MenuButtonItem mbiGC2;
        private TD.SandBar.MenuButtonItem mbiGC3;
        private TD.SandBar.MenuBarItem mbiView;
        private TD.SandBar.MenuButtonItem mbiViewFieldValues;
        private TD.SandBar.MenuButtonItem mbiViewInk;
        private TD.SandBar.MenuButtonItem mbiViewFloating;
        private TD.SandBar.ButtonItem biValidation;
        private TD.SandBar.MenuButtonItem mbiViewVerification;
        private TD.SandBar.MenuButtonItem mbiViewFullscreenMode;
        private TD.SandBar.ToolBar tbFullscreen;
        private TD.SandBar.ButtonItem biFullscreenOff;
        private TD.SandBar.ButtonItem biFullscreenGrabberLeft;
        private TD.SandBar.ButtonItem biFullscreenGrabberRight;
        private TD.SandBar.ButtonItem biFullscreenHW;
        private TD.SandBar.ButtonItem biFullscreenTB;
        private TD.SandBar.ButtonItem biFullscreenFV;
        private TD.SandBar.ButtonItem biFullscreenPP;
        private TD.SandBar.ButtonItem biFullscreenNP;
        private TD.SandBar.MenuButtonItem mbiToolsChangePassword;
        private TD.SandBar.MenuButtonItem mbICR;
        private TD.SandBar.MenuButtonItem mbiWebCopy;
        private bool _bDataReview = false;
        private bool _bNeedExit = false;
        /// <summary>
        /// The System.Threading.Timer fields below fire on thread-pool threads, not the UI thread,
        /// and null means the timer has not been created.
        /// </summary>
        private System.Threading.Timer _MFSImportTimer = null;
        private System.Threading.Timer _RelaunchTimer = null;
        private MiFormsComponent.FormCloseEventHandler _FormCloseEventHandler = null;
        private MiFormsComponent.FormOpenEventHandler _FormOpenEventHandler = null;
        private System.Threading.Timer _TaskbarAutoHideTimer = null;
        private System.Threading.Timer _AutoSaveTimer = null;
        private bool _bAutoExport = false;
        private FrmOpen _FrmOpen = null;
        private bool _bFinishMultiple = false;
        private bool _bLastMultiple = false;
        private bool _bIgnorePageComboChange = false;
        private ClientButton _HomeButton = null;

        private bool _bOverridePrintPrefs = false;
        /// <summary>
        /// Used together with _bOverridePrintPrefs for print rendering.
        /// </summary>
        private RenderSettings _xPrintRenderSettings;
        private bool _bPrintPreview = false;
        private bool _bPagesPrinted = false;
        /// <summary>
        /// Index of the next page during a print or preview pass, starting at 0.
        /// </summary>
        private int _nPageToPrint = 0;

        private SessionRecord _SessionLoaded = null;
        private bool _bShowLoadedForm = false; 

        private ClientForm _ActiveForm = null;
        private bool _bFinishFailure = false;
        private bool _bServerUsedDuringFinish = false;

        /// <summary>
        /// Another thread-pool timer, grouped with _bTopDockInit for the resize handling.
        /// </summary>
        private System.Threading.Timer _ResizeTimer;
        private bool _bTopDockInit = false;

        private string _strSplashURL;

        private bool bMouseMove = false;
        private int iMouseMove = 0;
        
        /// <summary>
        /// A field initializer cannot refer to instance members, so SwitchToFirstForm bound here
        /// cannot depend on this form's instance state.
        /// </summary>
        private SwitchToFirstFormDelegate _SwitchToFirstFormDelegate = 
                                new SwitchToFirstFormDelegate(SwitchToFirstForm);

        private int _nMaxButtonSize = 40;
    }
}
