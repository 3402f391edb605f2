/*
 * Hosts a forms canvas in a user control and manages the active loaded form, the current pen,
 * erase mode, focus display and the validation and verification side panels. Most display
 * properties store a value and, unless the component runs without a display, push it to the
 * canvas, which redraws. Init records the security scope, may switch to no-display mode, and runs
 * the shared init steps. A display-less init calls AfterLoad itself, while a displayed control
 * reaches it through OnLoad. Recognizer setup is serialized by a named mutex and may first
 * download a resources.zip, unpack it, and track Last-Modified headers in a resources.txt to
 * decide when to download again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using TalroVel.MiForms.Scripting;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Summary description for MiFormsComponent.
	/// </summary>
	[Serializable]
	[Designer(typeof(MiFormsComponent.UserDesigner))]
	public partial class MiFormsComponent : UserControl
	{
		#region Fields
		#region Protected Fields
		// misc. form elements
		protected SignaturePad m_xSignaturePad;

		// gps
		protected GPSDevice _GPSDevice;
		
		// barcode reading
		protected bool _bAcceptingBarcode;

		// security
		private Scope _Scope;
		#endregion Protected Fields

		#region Events
		// event triggering and dispatching
		protected event EventHandler StrokeAdded;
		#endregion Events

		#region Protected Fields - Timers
		/// <summary>
		/// The class is Serializable, so runtime objects such as timers and threads are marked
		/// NonSerialized to keep them out of serialization.
		/// </summary>
		[NonSerialized]
		protected System.Threading.Timer m_xCTextFieldRecoTimer;
		[NonSerialized]
		protected System.Threading.Timer m_xFreeformRecoTimer;
		[NonSerialized]
		protected System.Threading.Timer _xBarcodeTimer;
		[NonSerialized]
		protected System.Threading.Thread _RecoInitThread;
		#endregion Protected Fields - Timers

		#region Public Fields
		// debugging
		protected bool m_bScriptLogVerbose;
		#endregion Public Fields

		#region Private Fields
		// ctext visualization
		private bool _bShowCTextInkReview;
		#endregion Private Fields
		#endregion Fields

		#region Components
		/// <summary>
		/// Child controls are excluded from serialization in the same way as the timers.
		/// </summary>
		[NonSerialized]
		private System.Windows.Forms.Splitter spltValidation;
		[NonSerialized]
		private System.Windows.Forms.Panel PNRHS;
		[NonSerialized]
		private UCValidation ucValidation;
		[NonSerialized]
		internal UCVerification ucVerification;
		[NonSerialized]
		private System.Windows.Forms.Splitter spltVerification;
		[NonSerialized]
		protected System.Windows.Forms.Panel panel1;
		[NonSerialized]
		protected System.Windows.Forms.Integration.ElementHost canvasHost;
		[NonSerialized]
		internal TalroVel.MiForms.Canvas.Canvas formCanvas;
		private System.ComponentModel.IContainer components;
		#endregion Components

		#region Form State
		private FitType _FitTo;
		protected LoadedForm m_xActiveForm;
		protected Pen m_xCurrentPen;
		protected bool m_bInEraseStroke;
		protected bool m_bForcedEraseMode;
		protected bool m_bStylusEraseMode;
		protected Point m_xMaxTabletPoint;
		protected CTextField m_xRecoGroup;
		protected CTextBox m_xRecoBox;
		protected Freeform m_xRecoFreeform;
		protected bool m_bInitialized;
		protected bool _bOnLoadFired;
		protected bool _bOnLoadComplete;
		protected bool _bInitFailure;
		protected bool _RegisterPressure;
		[NonSerialized]
		protected ContextMenuStrip recoContextMenu;
		private TouchGestureEventHandler _TouchGesture;
		private bool _bInUpdate;
		protected bool _bNoDisplayMode;
		private bool _bLocked;
		#endregion Form State

		#region Validation Stuff
		[NonSerialized]
		internal FrmFloatingValidation _FloatingValidationWindow;

		protected bool _bShowFloatingValidation;

		FormControl _VerificationTrackingControl;

		private bool _bShowVerificationWindow;
		private bool _bShowValidationWindow;
		#endregion Validation Stuff

		#region Subforms
		protected LoadedForm _ReturnFromSubformForm;
		protected Form _SubformCausedReturn;
		#endregion Subforms

		#region Protected Events
		// general
		protected EventHandler _DataChangedEH;
		protected EventHandler _RowSelectionChangedEH;
		protected PropertyChangedEventHandler _GridPropertiesChangedEH;
		protected EventHandler _HighlightChangedEH;
		protected EventHandler _LockChangedEH;
		protected EventHandler _PicklistItemsChangedEH;
		protected EventHandler _PropertyChangedEH;
		protected EventHandler _InkAddedEH;
		protected EventHandler _InkRemovedEH;
		protected EventHandler _ControlNeedsRedrawEH;
		protected EventHandler _HotspotEH;
		protected EventHandler _PageInkAddedEH;
		internal Form.SubformLoadedEventHandler _SubformLoadedEH;
		internal Form.SubformRemovedEventHandler _SubformRemovedEH;
		protected EventHandler _RecognitionThresholdChangedEH;
		
		// verification
		internal DateTimeValidationEventHandler _DateTimeValidationEH;
		#endregion Protected Events

		#region Event Handlers - Canvas
		MiFormsComponent.SetPictureBoxFocusedDelegate setPictureBoxFocused;
		#endregion Event Handlers - Canvas

		#region Event Handler Fields
		private ModeChangeEventHandler _ModeChange;
		private ValidationWindowSizeChangedHandler _ValidationWindowSizeChanged;
		private VerificationWindowSizeChangedHandler _VerificationWindowSizeChanged;
		private FloatingValidationWindowClosedHandler _FloatingValidationWindowClosed;
		private FormFinishEventHandler _Finish;
		private FormSaveEventHandler _Save;
		private FormDiscardEventHandler _Discard;
		private FormOpenEventHandler _Open;
		private FormCloseEventHandler _Close;
		private FormLoadRequestedEventHandler _LoadRequested;
		private PrintRequestedEventHandler _PrintRequested;
		private SaveRequestedEventHandler _SaveRequested;
		private FormInkAddedEventHandler _InkAdded;
		private FormInkRemovedEventHandler _InkRemoved;
		private FormValidatedEventHandler _Validated;
		private ValidationRuleViolatedEventHandler _ValidationRuleViolated;
		private ValidationRuleSatisfiedEventHandler _ValidationRuleSatisfied;
		private FormDataChangedEventHandler _DataChanged;
		private FormHighlightChangedEventHandler _HighlightChanged;
		private FormLockChangedEventHandler _LockChanged;
		private GridRowSelectionChangedEventHandler _GridRowSelectionChanged;
		private GridPropertiesChangedEventHandler _GridPropertiesChanged;
		private PicklistItemsChangedEventHandler _PicklistItemsChanged;
		private PicklistFontChangedEventHandler _PicklistFontChanged;
		private InkEditFontChangedEventHandler _InkEditFontChanged;
		private ActiveFormChangedEventHandler _ActiveFormChanged;
		private AfterPageChangeEventHandler _AfterPageChange;
		#endregion Event Handler Fields

		#region Private Fields - Initialization
		/// <summary>
		/// Win32 ToAscii turns a virtual-key code and scan code, together with a 256-byte keyboard
		/// state, into character bytes in lpChar. Its return value is the number of characters
		/// written.
		/// </summary>
		[DllImport("User32.dll")]
		static extern Int32 ToAscii( int uVirtKey, int uScanCode, Byte[] lpbKeyState, Byte[] lpChar, int uFlags);

		/// <summary>
		/// Fills a 256-byte array with the state of every virtual key, which is the input ToAscii
		/// expects.
		/// </summary>
		[DllImport("User32.dll")]
		static extern Int32 GetKeyboardState( Byte[] pbKeyState);
		#endregion Private Fields - Initialization

		#region Public Properties
		public License License
		{
			get { return _xLicense; }
		}
		/// <summary>
		/// A static property can only read a static field, so this returns the same license object
		/// for every instance.
		/// </summary>
		public static License CurrentLicense
		{
			get { return _xLicense; }
		}

		public Scope Scope
		{
			get { return _Scope; }
		}

		public string ScopeSpecification { get; set; }
		#endregion Public Properties

		#region Protected Properties
		public string InitError
		{
			get { return _strInitError; }
		}

		public int BarcodeTimeout
		{
			get { return _nBarcodeTimeout; }
			set { _nBarcodeTimeout = value; }
		}

		public bool ScriptLogVerbose
		{
			get { return m_bScriptLogVerbose; }
			set { m_bScriptLogVerbose = value; }
		}

		internal bool ShowCTextInkReview
		{
			get
			{
				return _bShowCTextInkReview;
			}
			set
			{
				// Redraws on every assignment, even when the value is unchanged, unlike ShowFocus.
				_bShowCTextInkReview = value;
				formCanvas.Redraw();
			}
		}
		internal System.Drawing.Color CTextInkReviewBG
		{
			get { return _xCTextInkReviewBG; }
			set { _xCTextInkReviewBG = value; }
		}
		internal System.Drawing.Color CTextInkReviewBorder
		{
			get { return _xCTextInkReviewBorder; }
			set { _xCTextInkReviewBorder = value; }
		}

		public bool ShowFocus
		{
			get
			{
				return _bShowFocus;
			}
			set
			{
				// Redraws only on a real change and only when the component has a display.
				if ( _bShowFocus != value )
				{
					_bShowFocus = value;
					// don't bother redrawing a no-display form
					if ( !NoDisplayMode )
						formCanvas.Redraw(); 
				}
			}
		}
		public bool ShowCTextCursor
		{
			get
			{
				return _showCTextCursor;
			}
			set
			{
				_showCTextCursor = value;
				// don't bother redrawing a no-display form
				if ( !NoDisplayMode )
					formCanvas.Redraw(); 
			}
		}
		public int FocusWidth
		{
			// FocusWidth and FocusColor are static members of the canvas type, so setting them
			// here affects every canvas, not just this component's.
			get { return Canvas.Canvas.FocusWidth; }
			set { Canvas.Canvas.FocusWidth = value; }
		}

		public System.Drawing.Color FocusColor
		{
			// The canvas keeps a media color, so values are converted to and from
			// System.Drawing.Color at this boundary.
			get { return Canvas.Canvas.DrawingColorFromMediaColor(Canvas.Canvas.FocusColor); }
			set { Canvas.Canvas.FocusColor = Canvas.Canvas.DrawingColorToMediaColor(value); }
		}

		public VerificationTabBehavior VerificationTabBehavior
		{
			get { return ucVerification.TabBehavior; }
			set { ucVerification.TabBehavior = value; }
		}
		public VerificationTabCTextBehavior VerificationTabCTextBehavior
		{
			get { return ucVerification.TabCTextBehavior; }
			set { ucVerification.TabCTextBehavior = value; }
		}
		#endregion Protected Properties

		#region Public Properties - Display
		public bool SizeCanvasWithComponent
		{
			get { return _bSizeCanvasWithComponent; }
			set
			{
				_bSizeCanvasWithComponent = value;
				// Sizing the canvas with the component turns panel scrolling off. A fixed canvas
				// size lets the panel scroll instead.
				this.panel1.AutoScroll = !_bSizeCanvasWithComponent;
			}
		}
		public FitType FitTo
		{
			get { return _FitTo; }
			set
			{
				_FitTo = value;
				if ( !NoDisplayMode ) 
					formCanvas.FitTo = value; // this will cause redraw
			}
		}
		public bool ShowPageButtons
		{
			get { return _ShowPageButtons; }
			set
			{
				_ShowPageButtons = value;
				if ( !NoDisplayMode ) 
					formCanvas.ShowPageButtons = value; // this will cause redraw
			}
		}

		// This property does not work with native resolution mode because it actually changes
		// the size of the canvas. This is ok because the embedded canvas is now part of the component.
		public System.Drawing.Size CanvasSize { get { return canvasHost.Size; } set { canvasHost.Size = value; } }

		public TouchParameters TouchBehavior
		{
			get { return _TouchBehavior; }
			set { _TouchBehavior = value; }
		}
		[Obsolete("This property is obsolete and does not affect component behavior", false)]
		public bool InkEnabled
		{
			// Reads always return true and assignments are ignored.
			get { return true; }
			set { }
		}

		public bool MouseStylusEmulation { get; set; }

		/// <summary>
		/// Returns false with no active form or no focused control. When the verification panel is
		/// shown, a successful copy there returns true first. Otherwise the result is whether the
		/// focused control supports the clipboard.
		/// </summary>
		public bool CopyValueToClipboard()
		{
			if (ActiveForm == null)
				return false;
			if (ActiveForm.FocusControl == null)
				return false;

			if (_bShowVerificationWindow)
			{
				if (ucVerification.CopyValueToClipBoard())
				return true;
			}
			if (!ActiveForm.FocusControl.SupportsClipboard)
				return false;
			return true;
		}
		/// <summary>
		/// Follows the same checks and order as CopyValueToClipboard, using the verification
		/// panel's cut.
		/// </summary>
		public bool CutValueToClipboard()
		{
			if (ActiveForm == null)
				return false;
			if (ActiveForm.FocusControl == null)
				return false;

			if (_bShowVerificationWindow)
			{
				if (ucVerification.CutValueToClipBoard())
					return true;
			}
			if (!ActiveForm.FocusControl.SupportsClipboard)
				return false;
			return true;
		}
		/// <summary>
		/// Follows the same checks and order as CopyValueToClipboard, using the verification
		/// panel's paste.
		/// </summary>
		public bool PasteValueFromClipboard()
		{
			if (ActiveForm == null)
				return false;
			if (ActiveForm.FocusControl == null)
				return false;

			if (_bShowVerificationWindow)
			{
				if (ucVerification.PasteValueFromClipBoard())
					return true;
			}
			if (!ActiveForm.FocusControl.SupportsClipboard)
				return false;
			return true;
		}
		#endregion Public Properties - Display

		#region Public Properties - Forms
		/// <summary>
		/// ArrayList.ReadOnly returns a wrapper, not a copy. Callers cannot add or remove forms,
		/// but they see later changes to m_xForms.
		/// </summary>
		public ArrayList Forms
		{
			// Forms is readonly
			get { return ArrayList.ReadOnly(m_xForms); }
		}
		public LoadedForm ActiveForm
		{
			get { return m_xActiveForm; }
			set
			{
				// Null and the already active form are ignored, so no events fire for them.
				if ( value == null ) return;
				if ( (object)value == (object)m_xActiveForm ) return; // no change

				LoadedForm xOldForm = m_xActiveForm;

				m_xActiveForm = value;
				// m_xActiveForm is set first, so the page switch and the refresh of fields,
				// validation rules and low-confidence fields all work against the new form.
				GotoPage( value, value.CurrentPage );
				InvokeChangeAllFields();
				UpdateValidationRules();
				UpdateAllLowConfFields();

				// The script AfterActivate event fires only when the form has a dispatcher. After
				// that, host subscribers get both the old and the new form.
				if (m_xActiveForm.EvtDispatcher != null)
					m_xActiveForm.EvtDispatcher.FireEvent((int)FormScript.Events.AfterActivate, ScriptEventClass.Form, "", new AfterActivateEventArgs());

				if (_ActiveFormChanged != null)
				{
					ActiveFormChangedEventArgs xArgs = new ActiveFormChangedEventArgs { _OldForm = xOldForm, _NewForm = value };
					_ActiveFormChanged(this, xArgs);
				}

				UpdateVerificationView(value.FocusControl, false);

				// Applies the rule that the EraseMode setter checks when turning erase on. If
				// erase was forced on, it is turned off when the new form disallows erasing or the
				// component is locked.
				if ( m_bForcedEraseMode )
				{
					if ( !m_xActiveForm.Form.SessionPrefs.AllowErase || Locked )
						EraseMode = false;
				}
			}
		}
		#endregion Public Properties - Forms

		#region Protected Properties - Pens
		public Pen CurrentPen
		{
			get { return m_xCurrentPen; }
			set
			{
				// A null pen is ignored.
				if ( null == value ) return;

				bool bCancel = false;

				BeforePenChangeEventArgs xArgs;
				// Every loaded form gets BeforePenChange, even after an earlier form has
				// cancelled. A cancel from any form vetoes the change.
				foreach ( LoadedForm xForm in m_xForms )
				{
					xArgs = new BeforePenChangeEventArgs();
					xForm.EvtDispatcher.FireEvent((int)FormScript.Events.BeforePenChange, ScriptEventClass.Form, "", xArgs);
					if ( xArgs.Cancel )
						bCancel = true;
				}

				if (!bCancel)
				{
					// Stores the result of Pen.DeepCopy rather than the caller's object, pushes it
					// to the canvas when one exists, then raises ModeChange with null arguments.
					m_xCurrentPen = Pen.DeepCopy(value);
					if ((object)formCanvas != null)
						formCanvas.SetPen(m_xCurrentPen);
					if (_ModeChange != null)
						_ModeChange(this, null);
				}
			}
		}

		public Pen ImagePen
		{
			get { return _imagePen; }
			set
			{
				if (value == null) return;
				// Null is ignored, and the pen is stored through Pen.DeepCopy as with CurrentPen.
				_imagePen = Pen.DeepCopy(value);
			}
		}
		#endregion Protected Properties - Pens

		#region Protected Properties - Control attributes
		// events
		protected event EventHandler ErasePointAdded;
		
		public bool EraseMode
		{
			get { return m_bForcedEraseMode; }
			set
			{
				// Nothing happens when the value is unchanged or no form is active. Turning erase
				// on also needs the active form to allow erasing and the component to be unlocked.
				// Turning it off has no such checks.
				if ( value == m_bForcedEraseMode ) return; // no change
				if ( null == ActiveForm ) return;
				if ( value )
				{
					if ( !ActiveForm.Form.SessionPrefs.AllowErase || Locked ) return;
				}

				// Pending recognition is flushed before the mode flag changes.
				FlushReco();

				m_bForcedEraseMode = value; // set before firing event so ModeChange handler sees the exact mode
			
				if ( null != formCanvas ) formCanvas.SetEraseMode(m_bForcedEraseMode);

				if (_ModeChange != null)
					_ModeChange(this, null);
			}
		}
		public int EraserWidth
		{
			get { return 0; }
			set { }
		}

		public bool AutoScrollOnPageChange
		{
			get { return _AutoScrollOnPageChange; }
			set { _AutoScrollOnPageChange = value; }
		}

		internal Point MaxTabletPoint { get { return m_xMaxTabletPoint; } }

		public Recognizer Recognizer
		{
			get { return _RecognizerMS; }
		}
		public string RecognitionResourcePath
		{
			get { return m_strRecognizerResourceDir; }
			// Only the first non-empty assignment takes effect, and later sets are ignored.
			// RecoInit may rewrite the value: one starting with http becomes the source URL and is
			// replaced by the base directory plus Recognizer\.
			set { if (string.IsNullOrEmpty(m_strRecognizerResourceDir)) m_strRecognizerResourceDir = value; }
		}
		public RecognizerLanguage RecognizerLanguage
		{
			get
			{
				// Without a recognizer, the getter reports English_US and the setter does nothing.
				if (null != _RecognizerMS)
					return _RecognizerMS.Language;
				return RecognizerLanguage.English_US;
			}
			set
			{
				if (null != _RecognizerMS)
					_RecognizerMS.Language = value;
			}
		}

		public Credentials CurrentCredentials
		{
			get { return _xCurrentCredentials; }
			set { _xCurrentCredentials = value; }
		}

		public int FreeformRecoTimerInterval
		{
			get { return m_nFreeformRecoTimerInterval; }
			set { m_nFreeformRecoTimerInterval = value; }
		}
		public int CTextFieldRecoTimerInterval
		{
			get { return m_nCTextFieldRecoTimerInterval; }
			set { m_nCTextFieldRecoTimerInterval = value; }
		}
		#endregion Protected Properties - Control attributes

		#region Methods
		#region Protected Methods
		#region Protected Methods - unpacking resources
		/// <summary>
		/// Extracts each archive entry into the archive's own folder through a 16 KB buffer. A
		/// failure to open the archive is recorded as Err_RecoInit, any later failure as
		/// Err_UnpackResource, and both return false.
		/// </summary>
		private bool UnpackZIP(string strZIPfile)
		{
			byte[] buffer = new byte[16 * 1024];
			
			ICSharpCode.SharpZipLib.Zip.ZipFile zipfile = null;
			try
			{
				zipfile = new ICSharpCode.SharpZipLib.Zip.ZipFile(strZIPfile);
			}
			catch (Exception e)
			{
				_strInitError = Globals.rm.GetString("Err_RecoInit") + "\n" + e.Message;
				return false;
			}
			try
			{
				// The base path ends in a backslash, so the prefix test matches only paths inside
				// that folder. For example, with base C:\R\, an entry named ..\x.dat resolves to
				// C:\x.dat, which does not start with C:\R\ and is skipped.
				string strBaseDir = Path.GetFullPath(Path.GetDirectoryName(strZIPfile) + "\\");
				foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry xEntry in zipfile)
				{
					string strEntryPath = Path.GetFullPath(Path.GetDirectoryName(strZIPfile) + "\\" + xEntry.Name);
					if (!strEntryPath.StartsWith(strBaseDir, StringComparison.OrdinalIgnoreCase))
						continue;
					System.IO.Stream instream = zipfile.GetInputStream(xEntry);
					System.IO.Stream outstream = System.IO.File.Create(strEntryPath);
                    using (outstream)
                    {
                        int n;
                        while ((n = instream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            outstream.Write(buffer, 0, n);
                        }
                        outstream.Close();
                    }
				}
			}
			catch (Exception e)
			{
				_strInitError = Globals.rm.GetString("Err_UnpackResource") + "\n" + e.Message;
				return false;
			}
			finally
			{
				// Runs after both success and failure. An open failure has already returned, so
				// zipfile is set here.
				zipfile.Close();
			}
			return true;
		}

		/// <summary>
		/// The URL and the file path are built by plain concatenation, so the base URL and target
		/// path need trailing separators. The Last-Modified header is captured only when the caller
		/// passes a non-null string. Any failure stores a message in _strInitError and returns
		/// false.
		/// </summary>
		protected bool ExtractResourceFromWeb(string strURLBase, string strResource, string strTargetPath, ref string strLastModified)
		{
			// extract
			try
			{
				System.Net.WebClient xWebClient = new System.Net.WebClient();
				System.IO.Stream resourceStream = xWebClient.OpenRead(strURLBase+strResource);
				int bytesRead;
				byte[] data = new byte[32768];
				FileStream fsResource = new FileStream(strTargetPath+strResource, FileMode.Create, FileAccess.Write);
				while ((bytesRead = resourceStream.Read(data, 0, data.Length)) != 0)
				{
					fsResource.Write(data, 0, bytesRead);
				}
				if (null != strLastModified)
					strLastModified = xWebClient.ResponseHeaders["Last-Modified"];
				fsResource.Close();
				resourceStream.Close();
			}
			catch (System.Net.WebException e)
			{
				// For a WebException, the inner exception's message is preferred when there is
				// one.
				_strInitError = Globals.rm.GetString("Err_DownloadFailed") + "\n" + (e.InnerException != null ? e.InnerException.Message : e.Message);
				return false;
			}
			catch (Exception e)
			{
				_strInitError = Globals.rm.GetString("Err_DownloadFailed") + "\n" + e.Message;
				return false;
			}

			// unpack if zip file
			if (Regex.IsMatch(strResource, "\\.zip$", RegexOptions.IgnoreCase))
			{
				try
				{
					if (false == UnpackZIP(strTargetPath+strResource))
						return false;
				}
				catch (Exception e)
				{
					_strInitError = Globals.rm.GetString("Err_UnpackResource") + "\n" + e.Message;
					return false;
				}
			}

			return	true;
		}
		/// <summary>
		/// resources.txt holds one name|Last-Modified pair per line, and lines without exactly one
		/// '|' are ignored. The resource is downloaded when it is not listed or its file is
		/// missing. Otherwise a HEAD request compares the server's Last-Modified with the stored
		/// value and downloads again if they differ.
		/// </summary>
		protected bool ExtractResourceFromWeb_Advanced(string strURLBase, string strResource, string strTargetPath)
		{
			bool bExtract = false;
			Hashtable xTableModifiedDates = new Hashtable();

			// read list of downloaded resources/last-modified dates
			if (File.Exists(strTargetPath + "resources.txt"))
			{
				try
				{
					TextReader xReader = File.OpenText(strTargetPath + "resources.txt");
					string strLine = "";
					strLine = xReader.ReadLine();
					while (null != strLine)
					{
						string[] strSplit = strLine.Split(new[] { '|' });
						if (strSplit.Length == 2)
							xTableModifiedDates.Add(strSplit[0], strSplit[1]);
						strLine = xReader.ReadLine();
					}
					xReader.Close();
					// check time of download for this resource
					if (xTableModifiedDates.ContainsKey(strResource))
						bExtract = true;
				}
				catch
				{
				}
			}
			// extract the resource if need be
			if (false == bExtract || false == File.Exists(strTargetPath + strResource))
			{
				// Starts as an empty string rather than null, so ExtractResourceFromWeb fills in
				// the header.
				string strLastModified = "";
				bool bSuccess = ExtractResourceFromWeb(strURLBase, strResource, strTargetPath, ref strLastModified);
				if (bSuccess)
				{
					// Newly listed resources are recorded with the header just received.
					if (false == xTableModifiedDates.ContainsKey(strResource))
						xTableModifiedDates.Add(strResource, strLastModified);
				}
				else
					return false;
			}
			else
			{
				// need to check last modified date of server
				System.Net.WebRequest xRequest = System.Net.WebRequest.Create(strURLBase + strResource);
				xRequest.Method = "HEAD";
				try
				{
					System.Net.WebResponse xResponse = xRequest.GetResponse();
					System.Net.WebHeaderCollection headerCollection =xResponse.Headers;
					xResponse.Close();
					string strLastModified = headerCollection["Last-Modified"];
					// Any difference triggers a fresh download. For example, a missing header
					// (null) compared with a stored date string counts as changed.
					if (strLastModified != (string)xTableModifiedDates[strResource])
					{
						// resource has changed
						bool bSuccess = ExtractResourceFromWeb(strURLBase, strResource, strTargetPath, ref strLastModified);
						if (false == bSuccess)
							return false;
						else
							xTableModifiedDates[strResource] = strLastModified;
					}
				}
				catch (Exception)
				{
					// Any failure of the HEAD check returns false without rewriting resources.txt.
					return false;
				}
			}

			// The whole list is rewritten after each successful check or download.
			TextWriter xWriter = File.CreateText(strTargetPath + "resources.txt");
			foreach ( DictionaryEntry xEntry in xTableModifiedDates )
			{
				xWriter.WriteLine(xEntry.Key + "|" + xEntry.Value);
			}
			xWriter.Close();

			return true;
		}
		/// <summary>
		/// The manifest name is the fixed VOResources prefix plus strName. strPath is concatenated
		/// directly, so it needs a trailing separator. An empty path writes relative to the current
		/// working directory.
		/// </summary>
		protected static void ExtractResource(string strName, string strPath)
		{
			byte[] data = new byte[32768];
			int bytesRead;
			Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalroVel.MiForms.VOResources." + strName);
			FileStream fsResource = null;
			if (!string.IsNullOrEmpty(strPath))
				fsResource = new FileStream(strPath + strName, FileMode.Create, FileAccess.Write);
			else
				fsResource = new FileStream(strName, FileMode.Create, FileAccess.Write);
			while ((bytesRead = resourceStream.Read(data, 0, data.Length)) != 0)
			{
				fsResource.Write(data, 0, bytesRead);
			}
			fsResource.Close();
			resourceStream.Close();
		}
		#endregion Protected Methods - unpacking resources
		#region Protected Methods - recognizer resources
		/// <summary>
		/// An empty URL returns true without downloading anything, and any exception returns false.
		/// </summary>
		protected bool ExtractRecoResources(string strURL)
		{
			bool bTask = true;
			try
			{
				if ( false == string.IsNullOrEmpty(strURL) )
					bTask = ExtractResourceFromWeb_Advanced(strURL, "resources.zip", m_strRecognizerResourceDir);
			}
			catch
			{
				bTask = false;
			}
			return bTask;
		}
		#endregion Protected Methods - recognizer resources
		#endregion Protected Methods

		#region FormComponent Operation
		protected void AfterLoad()
		{
			// Splitter positions are read from preferences only on the first call, only with a
			// display, and only when preferences exist. The defaults are 200, 200 and 700.
			if ( false == _bOnLoadFired )
			{
				// first time
				if ( false == _bNoDisplayMode && null != Globals.Prefs )
				{
					this.spltValidation.SplitPosition = Globals.Prefs.GetNumber("ValidationWidth", 200);
					this.spltVerification.SplitPosition = Globals.Prefs.GetNumber("VerificationHeight", 200);
					this.ucValidation.spltTrees.SplitPosition = Globals.Prefs.GetNumber("AllFieldsHeight", 700);
				}
			}
			
			_bOnLoadFired = true;

			// Assigning the stored flags back runs them through their property setters, now that
			// the load has been flagged.
			ShowValidationWindow = _bShowValidationWindow;
			ShowVerificationWindow = _bShowVerificationWindow;

			_bOnLoadComplete = true;

			// we've added val/verify panels
			if ( false == _bNoDisplayMode )
				panel1_SizeChanged(null, null);
		}
		protected override void OnLoad(EventArgs e)
		{
			// Base handling runs first, then AfterLoad. This path is taken only for a control that
			// is shown.
			base.OnLoad(e);
			AfterLoad();
		}
		#endregion FormComponent Operation

		#region Initialization
		#region Public Methods - Initialization - full
		public bool Init(bool bRecoEnabled, bool bUsingDisplay, Scope xScope)
		{
			// m_bInitialized is set by RecoInit on success, so a second Init after success fails
			// with Err_AlreadyInit.
			if (m_bInitialized)
			{
				_strInitError = Globals.rm.GetString("Err_AlreadyInit");
				return false;
			}

			// The scope and no-display flag are set before the init steps run, so those steps see
			// them.
			_Scope = xScope;

			if ( false == bUsingDisplay )
				_bNoDisplayMode = true;

			bool bTask = PerformInitSteps(bRecoEnabled);

			if ( false == bUsingDisplay )
			{
				// missing the onload event
				if ( bTask )
					AfterLoad();
			}
			return bTask;
		}

		[Obsolete("This method is deprecated, please use the 3 parameter version that allows scope specification. Failure to do so will result in Scope being set to Client", false)]
		public bool Init(bool bRecoEnabled, bool bUsingDisplay)
		{
			return Init(bRecoEnabled, bUsingDisplay, Scope.Client);
		}

		[Obsolete("This method is deprecated, please use the version that allows scope specification. Failure to do so will result in Scope being set to Client", false)]
		public bool Init()
		{
			return Init(true, true);
		}

		/// <summary>
		/// Enables recognition and display with the given scope.
		/// </summary>
		public bool Init(Scope xScope)
		{
			return Init(true, true, xScope);
		}
		#endregion Public Methods - Initialization - full

		#region Protected Methods - Initialization - full component inits
		/// <summary>
		/// The result is discarded, so a failure on this path shows only through InitError.
		/// </summary>
		protected void RecoInitFromThread()
		{
			RecoInit();
		}
		protected bool RecoInit()
		{
			// this will only be called once per MiFormsComponent object instance, but multiple instances may be instantiated,
			// especially for server applications
			// this lock ensures that only one instance will do the actual recognizer resources initializations
			Mutex xRecoInitMutex = new Mutex(false, "MiFormsComponent.RecoInit");
			xRecoInitMutex.WaitOne();
			try
			{
				if (_RecognizerMS == null)
				{
					// check for web resource
					string strTargetURL = "";
					// A value starting with http becomes the download URL, and the local directory
					// becomes m_strBaseDir plus Recognizer\. A local path gains a trailing
					// backslash, for example D:\Reco becomes D:\Reco\.
					if (m_strRecognizerResourceDir.StartsWith("http", StringComparison.OrdinalIgnoreCase))
					{
						strTargetURL = m_strRecognizerResourceDir;
						m_strRecognizerResourceDir = m_strBaseDir + "Recognizer\\";
					}
					else if (false == m_strRecognizerResourceDir.EndsWith("\\", StringComparison.OrdinalIgnoreCase))
						m_strRecognizerResourceDir += "\\";

					if (!ExtractRecoResources(strTargetURL))
						return false;

					_RecognizerMS = new Recognizer(m_strBaseDir, m_strRecognizerResourceDir);
					// A failed recognizer Init clears the field, so a later call starts over and
					// tries to build it again.
					if (!_RecognizerMS.Init(_bNoDisplayMode))
					{
						_strInitError = Globals.rm.GetString("Err_RecoInit");
						_RecognizerMS = null;
						return false;
					}
				}
				// Reached both after building a recognizer and when one already exists.
				m_bInitialized = true;
				return true;
			}
			catch (Exception)
			{
				_strInitError = Globals.rm.GetString("Err_RecoInit");
				return false;
			}
			finally
			{
				xRecoInitMutex.ReleaseMutex();
			}
		}
		#endregion Protected Methods - Initialization - full component inits
		#endregion Initialization

		#region Methods - FormComponent Event Handlers
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
		}

		protected override void OnParentVisibleChanged(EventArgs e)
		{
		}
		#endregion Methods - FormComponent Event Handlers

		#region Methods - Activation/Deactivation - MiFormsComponent
		public void EnsurePrimaryComponent()
		{
		}
		#endregion Methods - Activation/Deactivation - MiFormsComponent
		#endregion Methods
	}
}
