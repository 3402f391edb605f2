/*
 * Holds one form, either a template or a filled-in session, as a tree of child objects, and moves
 * it to and from MI-FORM XML. Load hands the text to XMLParser, which calls back CreateChild,
 * AddAttribute and AddObject to build pages, controls and the other children; BuildXMLString goes
 * back out through XMLBuilder, BuildXML, WriteXMLAttributes and WriteXMLChildren. Controls are
 * found by name through a hashtable that is rebuilt on demand from every page, so lookups made
 * after controls change may trigger a rebuild. Merge and the MergeAndSort helpers join two
 * sessions of the same form. An optional security hash is checked when loading and recomputed when
 * saving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace TalroVel.MiForms
{
	/// <summary>
	/// The root of every template and session: the MI-FORM element with its pages, data paths,
	/// session data, preferences, scripts, reports, subforms and attachments.
	/// </summary>
	[Serializable]
	public class Form : FormObject
	{
		#region Nested types
		/// <summary>
		/// Carries the subform session that a SubformLoaded or SubformRemoved event refers to; only
		/// code in this assembly can create one.
		/// </summary>
		public class SubformEventArgs : EventArgs
		{
			private SubformSession _SubformSession;

			public SubformSession SubformSession
			{
				get { return _SubformSession; }
			}

			internal SubformEventArgs(SubformSession xSession)
			{
				_SubformSession = xSession;
			}
		}

		public delegate void SubformLoadedEventHandler(object sender, SubformEventArgs e);
		public delegate void SubformRemovedEventHandler(object sender, SubformEventArgs e);
		#endregion

		#region Declarations
		private string m_strFormID = "";
		private string m_strName = "";
		private int m_nRevision = 0;
		private string m_strDescriptor = "";
		private string m_strSystemVersion = "";
		private string m_strApprovalState = "";
		private DateTime m_xReleaseTime = DateTime.MinValue;
		private double m_dRecognitionThreshold = 0;
		private CTextFieldRecognitionBehavior m_xCTextFieldRecognitionBehavior = CTextFieldRecognitionBehavior.Default;
		private FreeformRecognitionBehavior m_xFreeformRecognitionBehavior = FreeformRecognitionBehavior.Default;
		private bool m_bDisplayCTextRecoValues = true;
		private char m_cBarcodeStartChar = '\0';
		private char m_cBarcodeStopChar = '\0';
		private string m_strBarcodeBuffer = "";
		private Barcode m_xFirstBarcode = null;

		// Tab chain, linked by FormPage.AddObject in load order across all pages
		internal FormControl m_xFirstTabStop = null;
		internal FormControl m_xLastTabStop = null;

		// Whether pages write their rendered and background images (BuildXMLString)
		internal bool _bXMLImages = true;
		internal string _RelatedFilesPath = "";

		private ArrayList m_xPages = new ArrayList();
		private ArrayList m_xDataPaths = new ArrayList();
		private ArrayList m_xSessionData = new ArrayList();
		private ArrayList m_xAttachments = new ArrayList();
		private ArrayList m_xCustomLexica = new ArrayList();
		private ArrayList m_xSubformTemplates = new ArrayList();
		private ArrayList m_xSubformSessions = new ArrayList();
		private ArrayList m_xBatchData = new ArrayList();
		private List<Section> _Sections = new List<Section>();
		private List<DataResource> _DataResources = new List<DataResource>();
		private List<EmailExport> _EmailExports = new List<EmailExport>();
		private List<Report> _Reports = new List<Report>();
		private List<Validation.ValidationRule> _ValidationRules = new List<Validation.ValidationRule>();
		private ImageLibrary _ImageLibrary = new ImageLibrary();

		private SessionPrefs m_xSessionPrefs = new SessionPrefs();
		private LayoutPrefs _LayoutPrefs = new LayoutPrefs();
		private Cost _Cost = new Cost();
		private Script m_xScript = null;
		private ScriptJS _ScriptJS = null;
		private ScriptWM _ScriptWM = null;
		private AnotoInfo _AnotoInfo = null;
		private SessionCapture _SessionCapture = null;
		private Validator m_xValidator = new Validator();

		/// <summary>
		/// Null means the form carries no hash. It is set either by SetupSecurityHash or when a
		/// SECURITY_HASH child is parsed in AddObject.
		/// </summary>
		private SecurityHash m_xSecurityHash = null;
		/// <summary>
		/// Changed only by Load, so a form built in code stays Unverified.
		/// </summary>
		private SecurityLevel m_xSecurityLevel = SecurityLevel.Unverified;

		private Credentials m_xCurrentCredentials = new Credentials();
		private LoadedForm m_xLoadedForm = null;
		/// <summary>
		/// Name-to-control lookup. It stays null until BuildControlHash first runs, which happens
		/// through PostParseProcess or the first lookup.
		/// </summary>
		private Hashtable m_xControlHash = null;

		private Func<Form, string, byte[], bool> _AttachmentStoreFunction = null;
		private Func<Form, string, byte[]> _AttachmentRetrievalFunction = null;
		#endregion

		#region Events
		/// <summary>
		/// Raised when RecognitionThreshold is set to a different value.
		/// </summary>
		public event EventHandler RecognitionThresholdChanged;
		public event SubformLoadedEventHandler SubformLoaded;
		public event SubformRemovedEventHandler SubformRemoved;
		#endregion

		#region Constructor
		/// <summary>
		/// Wires the default child objects to this form, so they resolve their owner even when the
		/// loaded XML has no element for them. Objects parsed later replace these in AddObject.
		/// </summary>
		public Form()
		{
			m_xSessionPrefs.Parent = this;
			m_xSessionPrefs.ParentForm = this;
			_LayoutPrefs.Parent = this;
			_LayoutPrefs.ParentForm = this;
			_Cost.Parent = this;
			_Cost.ParentForm = this;
			_ImageLibrary.Parent = this;
			_ImageLibrary.ParentForm = this;
		}
		#endregion

		#region Properties
		public string FormID
		{
			get { return m_strFormID; }
			internal set { m_strFormID = value; }
		}

		public string Name
		{
			get { return m_strName; }
			internal set { m_strName = value; }
		}

		public int Revision
		{
			get { return m_nRevision; }
			internal set { m_nRevision = value; }
		}

		public string Descriptor
		{
			get { return m_strDescriptor; }
			internal set { m_strDescriptor = value; }
		}

		public string SystemVersion
		{
			get { return m_strSystemVersion; }
			internal set { m_strSystemVersion = value; }
		}

		public DateTime ReleaseTime
		{
			get { return m_xReleaseTime; }
			internal set { m_xReleaseTime = value; }
		}

		public string ApprovalState
		{
			get { return m_strApprovalState; }
			internal set { m_strApprovalState = value; }
		}

		/// <summary>
		/// Recognition results with a lower confidence are treated as low-confidence values.
		/// </summary>
		public double RecognitionThreshold
		{
			get { return m_dRecognitionThreshold; }
			// The event fires only when the new value differs exactly. AddAttribute writes the
			// field directly, so loading a threshold from XML raises no event.
			set
			{
				if (m_dRecognitionThreshold != value)
				{
					m_dRecognitionThreshold = value;
					if (RecognitionThresholdChanged != null)
						RecognitionThresholdChanged(this, EventArgs.Empty);
				}
			}
		}

		public CTextFieldRecognitionBehavior CTextFieldRecognitionBehavior
		{
			get { return m_xCTextFieldRecognitionBehavior; }
			set { m_xCTextFieldRecognitionBehavior = value; }
		}

		public FreeformRecognitionBehavior FreeformRecognitionBehavior
		{
			get { return m_xFreeformRecognitionBehavior; }
			set { m_xFreeformRecognitionBehavior = value; }
		}

		public bool DisplayCTextRecoValues
		{
			get { return m_bDisplayCTextRecoValues; }
			set { m_bDisplayCTextRecoValues = value; }
		}

		public char BarcodeStartChar
		{
			get { return m_cBarcodeStartChar; }
			set { m_cBarcodeStartChar = value; }
		}

		public char BarcodeStopChar
		{
			get { return m_cBarcodeStopChar; }
			set { m_cBarcodeStopChar = value; }
		}

		internal string BarcodeBuffer
		{
			get { return m_strBarcodeBuffer; }
			set { m_strBarcodeBuffer = value; }
		}

		/// <summary>
		/// The first barcode control read on the form; keyboard-wedge scans go to it.
		/// </summary>
		public Barcode FirstBarcode
		{
			get { return m_xFirstBarcode; }
			internal set { m_xFirstBarcode = value; }
		}

		public ArrayList Pages
		{
			// A read-only wrapper over the live list. Callers see later additions but cannot add
			// or remove; changes go through AddPage or the parser.
			get { return ArrayList.ReadOnly(m_xPages); }
		}

		public ArrayList DataPaths
		{
			get { return ArrayList.ReadOnly(m_xDataPaths); }
		}

		public ArrayList SessionData
		{
			get { return ArrayList.ReadOnly(m_xSessionData); }
		}

		internal ArrayList SessionData_RW
		{
			// The writable list behind SessionData, used where session entries must be added or
			// changed.
			get { return m_xSessionData; }
		}

		public ArrayList Attachments
		{
			get { return ArrayList.ReadOnly(m_xAttachments); }
		}

		public ArrayList CustomLexica
		{
			get { return ArrayList.ReadOnly(m_xCustomLexica); }
		}

		public ArrayList SubformTemplates
		{
			get { return ArrayList.ReadOnly(m_xSubformTemplates); }
		}

		public ArrayList SubformSessions
		{
			get { return ArrayList.ReadOnly(m_xSubformSessions); }
		}

		public List<Section> Sections
		{
			// Unlike the ArrayList properties above, this and the following List properties hand
			// out the live list, so callers can change them directly.
			get { return _Sections; }
		}

		public List<DataResource> DataResources
		{
			get { return _DataResources; }
		}

		public List<EmailExport> EmailExports
		{
			get { return _EmailExports; }
		}

		public List<Report> Reports
		{
			get { return _Reports; }
		}

		public List<Validation.ValidationRule> ValidationRules
		{
			get { return _ValidationRules; }
		}

		public ImageLibrary ImageLibrary
		{
			get { return _ImageLibrary; }
		}

		public SessionPrefs SessionPrefs
		{
			get { return m_xSessionPrefs; }
			internal set { m_xSessionPrefs = value; }
		}

		public LayoutPrefs LayoutPrefs
		{
			get { return _LayoutPrefs; }
		}

		public Cost Cost
		{
			get { return _Cost; }
		}

		public Script Script
		{
			get { return m_xScript; }
			internal set { m_xScript = value; }
		}

		public ScriptJS ScriptJS
		{
			get { return _ScriptJS; }
			internal set { _ScriptJS = value; }
		}

		public AnotoInfo AnotoInfo
		{
			get { return _AnotoInfo; }
		}

		public Validator Validator
		{
			get { return m_xValidator; }
		}

		/// <summary>
		/// Result of checking the SECURITY_HASH of the XML the form was loaded from.
		/// </summary>
		public SecurityLevel SecurityLevel
		{
			get { return m_xSecurityLevel; }
		}

		public Credentials CurrentCredentials
		{
			get { return m_xCurrentCredentials; }
		}

		public LoadedForm LoadedForm
		{
			get { return m_xLoadedForm; }
		}

		internal LoadedForm LoadedForm_RW
		{
			set { m_xLoadedForm = value; }
		}

		/// <summary>
		/// When set, attachment contents go to this store (form, attachment ID, data) instead of
		/// into the XML or a temp file.
		/// </summary>
		public Func<Form, string, byte[], bool> AttachmentStoreFunction
		{
			get { return _AttachmentStoreFunction; }
			set { _AttachmentStoreFunction = value; }
		}

		/// <summary>
		/// Reads attachment contents (form, attachment ID) back from the store.
		/// </summary>
		public Func<Form, string, byte[]> AttachmentRetrievalFunction
		{
			get { return _AttachmentRetrievalFunction; }
			set { _AttachmentRetrievalFunction = value; }
		}
		#endregion

		#region Load / Save
		/// <summary>
		/// Parses form XML into this (empty) form. The security hash, if the XML has one, is
		/// checked against the text as given.
		/// </summary>
		public bool Load(string strXML)
		{
			// Parsing fills this form's fields and collections, including m_xSecurityHash when the
			// XML has a SECURITY_HASH element. For that reason the hash check can only run after a
			// successful parse.
			if (!new XMLParser().Parse(this, strXML))
				return false;

			if (m_xSecurityHash != null)
				m_xSecurityLevel = m_xSecurityHash.Validate(strXML, false);
			else
				m_xSecurityLevel = SecurityLevel.Unverified;

			return true;
		}

		public bool Load(TextReader xReader)
		{
			return Load(xReader.ReadToEnd());
		}

		/// <summary>
		/// Called once the form is parsed and before it is displayed.
		/// </summary>
		internal void PostParseProcess()
		{
			// Builds the name lookup up front, so the first GetFormControlByName after loading
			// does not have to.
			BuildControlHash();
		}

		public bool BuildXMLString(ref string strXML)
		{
			// Includes page images and produces the full, non-mergeable version, which gets a
			// fresh security hash when the form has one.
			return BuildXMLString(ref strXML, true, false);
		}

		/// <summary>
		/// Merges another session of this form into this one (the client's POD ink merge): each
		/// page's ink and each control's data and ink, joined by name and sorted by time; with
		/// bSessionData also the other form's session entries that this one lacks.
		/// </summary>
		public void Merge(Form xForm, bool bSessionData)
		{
			// Pages are paired by index, up to the shorter of the two page counts. Extra pages on
			// either side are left out of the ink merge.
			for (int i = 0; i < m_xPages.Count && i < xForm.Pages.Count; i++)
				((FormPage)m_xPages[i]).MergeFrom((FormPage)xForm.Pages[i]);
			// The other form's lookup is rebuilt so that its values cover every control and box it
			// currently has.
			xForm.BuildControlHash();
			foreach (FormControl xControl in xForm.m_xControlHash.Values)
			{
				// Controls that exist only in the other form are skipped. A name missing here
				// causes this form's hash to be rebuilt inside GetFormControlByName.
				FormControl xMine = GetFormControlByName(xControl.Name);
				if (xMine != null)
					xMine.MergeFrom(xControl);
			}
			if (bSessionData)
			{
				foreach (SessionData xData in xForm.m_xSessionData)
				{
					bool bFound = false;
					// An entry is matched by SessionID only. The entry object from the other form
					// is then added to this form's list itself, not copied.
					foreach (SessionData xMine in m_xSessionData)
						bFound |= xMine.SessionID == xData.SessionID;
					if (!bFound)
						m_xSessionData.Add(xData);
				}
			}
		}

		public bool WriteXMLFile(string strFile)
		{
			string strXML = "";
			if (!BuildXMLString(ref strXML))
				return false;
			// File.WriteAllText creates the file, or overwrites it when it already exists.
			System.IO.File.WriteAllText(strFile, strXML);
			return true;
		}

		/// <summary>
		/// Writes the form as MI-FORM XML. A form with a security hash gets a freshly computed
		/// SECURITY_HASH as its last child (not in the mergeable version).
		/// </summary>
		public bool BuildXMLString(ref string strXML, bool bXMLImages, bool bMergeableVersion)
		{
			StringBuilder sb = null;
			// The image flag is an instance field that pages read while writing, so it is switched
			// for this call only and put back afterwards.
			bool bXMLImagesBefore = _bXMLImages;
			_bXMLImages = bXMLImages;
			bool bRetval = XMLBuilder.BuildXMLString(this, ref sb, Formatting.Indented, bMergeableVersion);
			_bXMLImages = bXMLImagesBefore;

			strXML = sb.ToString();
			if (bRetval && m_xSecurityHash != null && !bMergeableVersion)
			{
				// Everything before the last closing tag is the hashed body. Without that tag, no
				// hash can be placed, and the call fails.
				int nEnd = strXML.LastIndexOf("</MI-FORM>", StringComparison.Ordinal);
				if (nEnd < 0)
					return false;

				StringBuilder sbBody = new StringBuilder(strXML.Substring(0, nEnd).TrimEnd());
				m_xSecurityHash.SetValidation(sbBody);
				// For a result ending in "</PAGE>\r\n</MI-FORM>", the body is cut back to
				// "</PAGE>". The hash is set over that body, and then "\r\n", the hash element,
				// "\r\n</MI-FORM>" are appended after it. The hash itself therefore stays outside
				// the text it covers.
				strXML = sbBody.ToString() + "\r\n" + m_xSecurityHash.GetValidationElement() + "\r\n</MI-FORM>";
			}
			return bRetval;
		}

		/// <summary>
		/// From now on the form's XML carries a security hash.
		/// </summary>
		public void SetupSecurityHash()
		{
			// Calling this again keeps the existing hash object.
			if (m_xSecurityHash == null)
			{
				m_xSecurityHash = new SecurityHash();
				m_xSecurityHash.Parent = this;
				m_xSecurityHash.ParentForm = this;
			}
		}

		/// <summary>
		/// Writes an InkML document holding the given strokes.
		/// </summary>
		public string BuildInkMLString(ArrayList xStrokes)
		{
			InkData xInkData = new InkData();
			// The strokes are added to a new, standalone InkData that belongs to no control, just
			// for writing.
			xInkData.Strokes_RW.AddRange(xStrokes);

			StringWriter sw = new StringWriter();
			XmlTextWriterMF xWriter = new XmlTextWriterMF(sw);
			xWriter.Formatting = Formatting.Indented;
			xInkData.BuildInkML(ref xWriter, false);
			// The writer is closed before the StringWriter is read, so all buffered output is in
			// the returned string.
			xWriter.Close();

			return sw.ToString();
		}

		public void Cleanup()
		{
			Close();
		}

		/// <summary>
		/// Children are closed before the lists are cleared. The tab chain, first barcode and
		/// loaded form are dropped so that no references to closed controls remain, and the base
		/// class is closed last.
		/// </summary>
		internal override void Close()
		{
			foreach (FormPage xPage in m_xPages)
				xPage.Close();
			m_xPages.Clear();

			foreach (AttachmentData xAttachment in m_xAttachments)
				xAttachment.Close();
			m_xAttachments.Clear();

			foreach (SubformSession xSession in m_xSubformSessions)
				xSession.Close();
			m_xSubformSessions.Clear();

			// The hashtable is cleared but kept. The next name lookup finds nothing and rebuilds
			// it from the now-empty page list.
			if (m_xControlHash != null)
				m_xControlHash.Clear();
			m_xFirstTabStop = null;
			m_xLastTabStop = null;
			m_xFirstBarcode = null;
			m_xLoadedForm = null;

			base.Close();
		}
		#endregion

		#region Controls
		internal void AddPage(FormPage xPage)
		{
			m_xPages.Add(xPage);
		}

		internal void AddDataPath(DataPath xDataPath)
		{
			m_xDataPaths.Add(xDataPath);
		}

		/// <summary>
		/// Rebuilds the name lookup over every control, including the boxes of text fields and
		/// checkbox groups. With duplicate names the first control wins.
		/// </summary>
		public void BuildControlHash()
		{
			Hashtable xHash = new Hashtable();
			foreach (FormControl xControl in ControlsAndBoxes())
			{
				// Controls with a null or empty name are not indexed. When two share a name, the
				// first in page order, control before its boxes, is kept. For example, "Total" on
				// page 1 wins over "Total" on page 3.
				if (!string.IsNullOrEmpty(xControl.Name) && !xHash.ContainsKey(xControl.Name))
					xHash.Add(xControl.Name, xControl);
			}
			// The new table replaces the old one only once it is complete.
			m_xControlHash = xHash;
		}

		/// <summary>
		/// Every control of every page, each followed by the boxes of a text field or checkbox group.
		/// </summary>
		private IEnumerable<FormControl> ControlsAndBoxes()
		{
			// This is a lazy iterator, so it walks the pages as they stand when enumerated.
			// Changing a page's controls during enumeration affects what it yields.
			foreach (FormPage xPage in m_xPages)
			{
				foreach (FormControl xControl in xPage.Controls)
				{
					yield return xControl;

					ArrayList aBoxes = null;
					if (xControl is CTextField)
						aBoxes = ((CTextField)xControl).Boxes;
					else if (xControl is CheckboxGroup)
						aBoxes = ((CheckboxGroup)xControl).Boxes;

					if (aBoxes != null)
					{
						foreach (FormControl xBox in aBoxes)
							yield return xBox;
					}
				}
			}
		}

		public FormControl GetFormControlByName(string strName)
		{
			if (strName == null)
				return null;

			// A miss triggers a rebuild, so a control added since the last build is still found.
			// Asking for a name that does not exist rebuilds the table on every call.
			if (m_xControlHash == null || !m_xControlHash.ContainsKey(strName))
				BuildControlHash();

			// The Hashtable indexer yields null for a name that is still absent after the rebuild.
			return (FormControl)m_xControlHash[strName];
		}

		public FormControl GetFormControlByGuid(string strGuid)
		{
			// The table is built only if it has never been built. Controls added later are not
			// seen here until something else rebuilds it. The search is a linear scan over all
			// indexed controls and boxes.
			if (m_xControlHash == null)
				BuildControlHash();

			foreach (FormControl xControl in m_xControlHash.Values)
			{
				if (xControl.Guid == strGuid)
					return xControl;
			}
			return null;
		}

		/// <summary>
		/// Finds the control on the page (0-based) that the stroke lands on most; a hit on a box
		/// of a group returns the box. Null when no control is hit.
		/// </summary>
		internal FormControl HitTestStroke(int nPage, Stroke xStroke, bool eraseTest, bool touchTest)
		{
			if (nPage < 0 || nPage >= m_xPages.Count)
				return null;

			System.Drawing.Rectangle xBounds = xStroke.BoundingRect.DrawingRect;
			FormControl xBest = null;
			int nBestHits = 0;

			foreach (FormControl xControl in ((FormPage)m_xPages[nPage]).Controls)
			{
				FormControl xSubControl = null;
				int nHits = xControl.HitTest(xStroke, xBounds, eraseTest, touchTest, ref xSubControl);
				// Because the comparison is strict, a tie keeps the earlier control in page order.
				// A control with zero hits can never be chosen, so a stroke that touches nothing
				// returns null.
				if (nHits > nBestHits)
				{
					nBestHits = nHits;
					// A control's HitTest can report the box inside it that was hit. The box is
					// then returned instead of its group.
					xBest = (xSubControl != null) ? xSubControl : xControl;
				}
			}
			return xBest;
		}

		/// <summary>
		/// A new value entry by the current user, not yet attached to a control.
		/// </summary>
		internal Data CreateData()
		{
			// The new entry is not added to any control. The user is taken from the credentials
			// current at the time of creation.
			Data xData = new Data();
			xData.ParentForm = this;
			xData.User = m_xCurrentCredentials.Username;
			return xData;
		}

		/// <summary>
		/// Sets the background image of a page (1-based) from an image file. bEmbed writes the
		/// image into the form XML; bReplace drops the page's other background images first.
		/// </summary>
		public void SetPageBackgroundImage(int nPageNum, string strImageFile, bool bEmbed, bool bReplace)
		{
			// Page numbers start at 1 here, while HitTestStroke uses 0-based indexes. An
			// out-of-range number makes the ArrayList indexer throw.
			FormPage xPage = (FormPage)m_xPages[nPageNum - 1];
			if (bReplace)
				xPage.BackgroundImages_RW.Clear();

			BackgroundImage xImage = new BackgroundImage();
			xImage.Parent = xPage;
			xImage.ParentForm = this;
			xImage.ImageFile_RW = strImageFile;
			// The file is opened only to read its pixel size, and is disposed before the image is
			// added to the page.
			using (System.Drawing.Image xBitmap = System.Drawing.Image.FromFile(strImageFile))
			{
				xImage.Width_RW = xBitmap.Width;
				xImage.Height_RW = xBitmap.Height;
				// Resolution is derived only when the page has a width, which avoids dividing by
				// zero; otherwise it keeps its default.
				if (xPage.Size.Width > 0)
					xImage.Resolution_RW = xBitmap.Width / xPage.Size.Width;
			}
			// This records whether the image contents belong inside the form XML.
			xImage.HadContents = bEmbed;
			xPage.BackgroundImages_RW.Add(xImage);
		}

		/// <summary>
		/// Keeps only the current value of every control, so a template carries no history.
		/// </summary>
		public void ClearAuditHistory()
		{
			foreach (FormControl xControl in ControlsAndBoxes())
			{
				ArrayList aData = xControl.Data_RW;
				// With three entries, RemoveRange(0, 2) leaves only the one at index 2. The last
				// entry is treated as the current value, and lists with zero or one entry are left
				// as they are.
				if (aData.Count > 1)
					aData.RemoveRange(0, aData.Count - 1);
			}
		}
		#endregion

		#region Merge helpers
		/// <summary>
		/// Both lists joined and ordered by time; an entry that is in both (same time, user and
		/// value) is kept once.
		/// </summary>
		internal ArrayList MergeAndSortData(ArrayList aCurrent, ArrayList aIncoming)
		{
			// This ArrayList overload casts each element to Data, so any other element type throws
			// here.
			return new ArrayList(MergeAndSortData(aCurrent.Cast<Data>().ToList(), aIncoming.Cast<Data>().ToList()));
		}

		internal List<Data> MergeAndSortData(List<Data> aCurrent, IList<Data> aIncoming)
		{
			// Data entries count as the same when their timestamp, user and value all match.
			return MergeAndSort(aCurrent, aIncoming, (a, b) => a.Timestamp == b.Timestamp && a.User == b.User && a.Value == b.Value, x => x.Timestamp);
		}

		internal ArrayList MergeAndSortInkData(ArrayList aCurrent, ArrayList aIncoming)
		{
			return new ArrayList(MergeAndSortInkData(aCurrent.Cast<InkData>().ToList(), aIncoming.Cast<InkData>().ToList()));
		}

		internal List<InkData> MergeAndSortInkData(List<InkData> aCurrent, IList<InkData> aIncoming)
		{
			// Ink entries compare stroke counts, not the strokes themselves. Two entries with the
			// same time and user and the same number of strokes are treated as one.
			return MergeAndSort(aCurrent, aIncoming, (a, b) => a.Timestamp == b.Timestamp && a.User == b.User && a.Strokes.Count == b.Strokes.Count, x => x.Timestamp);
		}

		internal List<ImageData> MergeAndSortImageData(List<ImageData> aCurrent, IList<ImageData> aIncoming)
		{
			// Image and file entries count as the same when they share an attachment ID and the
			// time they were added.
			return MergeAndSort(aCurrent, aIncoming, (a, b) => a.AttachmentID == b.AttachmentID && a.AddedTimestamp == b.AddedTimestamp, x => x.AddedTimestamp);
		}

		internal List<FileData> MergeAndSortFileData(List<FileData> aCurrent, IList<FileData> aIncoming)
		{
			return MergeAndSort(aCurrent, aIncoming, (a, b) => a.AttachmentID == b.AttachmentID && a.AddedTimestamp == b.AddedTimestamp, x => x.AddedTimestamp);
		}

		private static List<T> MergeAndSort<T>(List<T> aCurrent, IList<T> aIncoming, Func<T, T, bool> bSame, Func<T, DateTime> xTime)
		{
			// Incoming entries are checked against aCurrent only, not against each other, so a
			// duplicate appearing twice in aIncoming is kept twice. For example, current 10:00 and
			// 10:05 with incoming 10:02 and a copy of 10:05 gives 10:00, 10:02, 10:05.
			List<T> aResult = new List<T>(aCurrent);
			foreach (T xIn in aIncoming)
			{
				if (!aCurrent.Exists(x => bSame(x, xIn)))
					aResult.Add(xIn);
			}
			// OrderBy is stable, so entries with equal times keep their order.
			return aResult.OrderBy(xTime).ToList();
		}
		#endregion

		#region Session
		/// <summary>
		/// Starts a new session by the given user: the user becomes CurrentCredentials and a
		/// SESSION_DATA entry with the start time is added.
		/// </summary>
		internal void StartSession(Credentials xCredentials)
		{
			// A null argument keeps the present user. Otherwise a new Credentials built from the
			// argument becomes current.
			if (xCredentials != null)
				m_xCurrentCredentials = new Credentials(xCredentials);

			SessionData xSession = new SessionData();
			xSession.Parent = this;
			xSession.ParentForm = this;
			// The session entry gets its own Credentials object, so later changes to
			// CurrentCredentials do not replace it.
			xSession.Credentials_RW = new Credentials(m_xCurrentCredentials);
			// The start time is local time.
			xSession.StartTime_RW = DateTime.Now;
			m_xSessionData.Add(xSession);
		}

		/// <summary>
		/// The Descriptor with each [FieldName] replaced by that field's value; empty when the
		/// form has no descriptor.
		/// </summary>
		public string GetSessionDescriptor()
		{
			if (string.IsNullOrEmpty(m_strDescriptor))
				return "";

			StringBuilder sb = new StringBuilder();
			int nPos = 0;
			while (nPos < m_strDescriptor.Length)
			{
				int nOpen = m_strDescriptor.IndexOf('[', nPos);
				// No '[' or no matching ']' means the rest of the text is copied as is. For
				// example, "Order [OrderNo] for [Name" with OrderNo = 42 gives "Order 42 for
				// [Name".
				int nClose = (nOpen < 0) ? -1 : m_strDescriptor.IndexOf(']', nOpen);
				if (nClose < 0)
				{
					sb.Append(m_strDescriptor.Substring(nPos));
					break;
				}
				sb.Append(m_strDescriptor.Substring(nPos, nOpen - nPos));
				// The text between the brackets is taken exactly as written, spaces included, as
				// the control name. With "[a[b]", the name looked up is "a[b".
				FormControl xControl = GetFormControlByName(m_strDescriptor.Substring(nOpen + 1, nClose - nOpen - 1));
				if (xControl != null)
					sb.Append(xControl.Value);
				else
					sb.Append(m_strDescriptor.Substring(nOpen, nClose - nOpen + 1));
				nPos = nClose + 1;
			}
			// Leading and trailing blanks are trimmed, including those left when a field at either
			// end was empty.
			return sb.ToString().Trim();
		}

		/// <summary>
		/// True when the form has validation errors; with bCriticalOnly, only critical ones count.
		/// </summary>
		public bool HasValidationErrors(bool bCriticalOnly)
		{
			foreach (ValidationError xError in m_xValidator.ValidationErrors)
			{
				// For example, with one non-critical error, this returns true when bCriticalOnly
				// is false and false when it is true.
				if (!bCriticalOnly || xError.Critical)
					return true;
			}
			return false;
		}
		#endregion

		#region Attachments
		public AttachmentData CreateAttachmentData()
		{
			// Each call gets a new GUID string as its ID. The attachment is not part of the form
			// until AddAttachment is called.
			return CreateAttachmentData(System.Guid.NewGuid().ToString());
		}

		internal AttachmentData CreateAttachmentData(string strID)
		{
			AttachmentData xAttachment = new AttachmentData();
			xAttachment.Parent = this;
			xAttachment.ParentForm = this;
			xAttachment.ID_RW = strID;
			// The owner is the user current at creation time.
			xAttachment.User = m_xCurrentCredentials.Username;
			return xAttachment;
		}

		public void AddAttachment(AttachmentData xAttachment)
		{
			m_xAttachments.Add(xAttachment);
		}

		public void RemoveAttachment(AttachmentData xAttachment)
		{
			// ArrayList.Remove drops only the first equal entry and does nothing when the
			// attachment is absent. The removed attachment is not closed.
			m_xAttachments.Remove(xAttachment);
		}
		#endregion

		#region XML
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// The base class gets first chance at each attribute. A name neither the base nor this
			// list knows returns false to the caller.
			if (!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "FORM_ID")
					m_strFormID = strValue;
				else if (strName == "NAME")
					m_strName = strValue;
				else if (strName == "REVISION")
					m_nRevision = Convert.ToInt32(strValue);
				else if (strName == "DESCRIPTOR")
					m_strDescriptor = strValue;
				else if (strName == "SYSTEM_VERSION")
					m_strSystemVersion = strValue;
				else if (strName == "RELEASE_TIME")
					m_xReleaseTime = DateTimeUtils.UnixTimestampToDateTime(strValue);
				else if (strName == "APPROVAL_STATE")
					m_strApprovalState = strValue;
				else if (strName == "RECOGNITION_THRESHOLD")
					m_dRecognitionThreshold = Culture.ConvertToDouble(strValue);
				else if (strName == "CTEXT_RECOGNITION_BEHAVIOR")
					m_xCTextFieldRecognitionBehavior = (CTextFieldRecognitionBehavior)Enum.Parse(typeof(CTextFieldRecognitionBehavior), strValue, true);
				else if (strName == "FREEFORM_RECOGNITION_BEHAVIOR")
					m_xFreeformRecognitionBehavior = (FreeformRecognitionBehavior)Enum.Parse(typeof(FreeformRecognitionBehavior), strValue, true);
				else if (strName == "DISPLAY_CTEXT_RECO_VALUES")
					m_bDisplayCTextRecoValues = XMLParser.YesNoToBool(strValue);
				else if (strName == "BARCODE_START_CHAR")
					m_cBarcodeStartChar = (char)Convert.ToInt32(strValue);
				else if (strName == "BARCODE_STOP_CHAR")
					m_cBarcodeStopChar = (char)Convert.ToInt32(strValue);
				else
					return false;
			}
			return true;
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			// Element names are matched case-insensitively because the name is upper-cased first.
			switch (strObjectType.ToUpper())
			{
				case "PAGE": return new FormPage();
				case "DATAPATH": return new DataPath();
				case "SESSION_DATA": return new SessionData();
				case "SESSION_PREFS": return new SessionPrefs();
				case "LAYOUT_PREFS": return new LayoutPrefs();
				case "COST": return new Cost();
				case "SCRIPT": return new Script();
				case "SCRIPT_JS": return new ScriptJS();
				case "SCRIPT_WM": return new ScriptWM();
				case "ANOTO_INFO": return new AnotoInfo();
				case "SESSION_CAPTURE": return new SessionCapture();
				case "BATCH_DATA": return new BatchData();
				case "CUSTOM_LEXICON": return new CustomLexicon();
				case "SECTION": return new Section();
				case "DATARESOURCE": return new DataResource();
				case "EMAIL_EXPORT": return new EmailExport();
				case "IMAGE_LIBRARY": return new ImageLibrary();
				case "VR": return new Validation.ValidationRule();
				case "VALIDATION_ERROR": return new ValidationError();
				case "EXPORT_RESULT": return new ExportResult();
				case "SUBFORM_TEMPLATE": return new SubformTemplate();
				case "SUBFORM_SESSION": return new SubformSession();
				case "ATTACHMENT_DATA": return new AttachmentData();
				case "SECURITY_HASH": return new SecurityHash();
			}

			// Names that are none of the fixed types above are then offered to
			// Report.CreateSubtype, and only after that to the base class.
			Report xReport = Report.CreateSubtype(strObjectType);
			if (xReport != null)
				return xReport;

			return base.CreateChild(strObjectType);
		}

		internal override bool AddObject(FormObject xObj)
		{
			// The base class may claim the child first. Only unclaimed objects are sorted into
			// this form's members below.
			if (base.AddObject(xObj))
				return true;

			if (xObj is FormPage)
				m_xPages.Add(xObj);
			else if (xObj is DataPath)
				m_xDataPaths.Add(xObj);
			else if (xObj is SessionData)
				m_xSessionData.Add(xObj);
			else if (xObj is SessionPrefs)
				m_xSessionPrefs = (SessionPrefs)xObj;
			else if (xObj is LayoutPrefs)
				_LayoutPrefs = (LayoutPrefs)xObj;
			else if (xObj is Cost)
				_Cost = (Cost)xObj;
			else if (xObj is Script)
				m_xScript = (Script)xObj;
			else if (xObj is ScriptJS)
				_ScriptJS = (ScriptJS)xObj;
			else if (xObj is ScriptWM)
				_ScriptWM = (ScriptWM)xObj;
			else if (xObj is AnotoInfo)
				_AnotoInfo = (AnotoInfo)xObj;
			else if (xObj is SessionCapture)
				_SessionCapture = (SessionCapture)xObj;
			else if (xObj is BatchData)
				m_xBatchData.Add(xObj);
			else if (xObj is CustomLexicon)
				m_xCustomLexica.Add(xObj);
			else if (xObj is Section)
				_Sections.Add((Section)xObj);
			else if (xObj is DataResource)
				_DataResources.Add((DataResource)xObj);
			else if (xObj is EmailExport)
				_EmailExports.Add((EmailExport)xObj);
			else if (xObj is Report)
				_Reports.Add((Report)xObj);
			else if (xObj is ImageLibrary)
				_ImageLibrary = (ImageLibrary)xObj;
			else if (xObj is Validation.ValidationRule)
				_ValidationRules.Add((Validation.ValidationRule)xObj);
			else if (xObj is ValidationError)
				m_xValidator.AddError((ValidationError)xObj);
			else if (xObj is ExportResult)
				m_xValidator.AddExportResult((ExportResult)xObj);
			else if (xObj is SubformTemplate)
				m_xSubformTemplates.Add(xObj);
			else if (xObj is SubformSession)
			{
				((SubformSession)xObj).SetParentForm(this);
				// The parent form is set before the session is stored, so it is already attached
				// when it enters SubformSessions.
				m_xSubformSessions.Add(xObj);
			}
			else if (xObj is AttachmentData)
				m_xAttachments.Add(xObj);
			else if (xObj is SecurityHash)
				m_xSecurityHash = (SecurityHash)xObj;
			else
				return false;

			return true;
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			xXMLWriter.WriteAttributeString("FORM_ID", m_strFormID);
			xXMLWriter.WriteAttributeString("NAME", m_strName);
			xXMLWriter.WriteAttributeString("REVISION", m_nRevision.ToString());
			xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
			xXMLWriter.WriteAttributeString("DESCRIPTOR", m_strDescriptor);
			xXMLWriter.WriteAttributeString("SYSTEM_VERSION", m_strSystemVersion);
			// An unset release time, DateTime.MinValue, is left out. Reading XML without it leaves
			// the field at MinValue, so the value round-trips.
			if (m_xReleaseTime != DateTime.MinValue)
				xXMLWriter.WriteAttributeString("RELEASE_TIME", DateTimeUtils.DateTimeToUnixTimestamp(m_xReleaseTime).ToString());
			xXMLWriter.WriteAttributeString("APPROVAL_STATE", m_strApprovalState);
			xXMLWriter.WriteAttributeString("RECOGNITION_THRESHOLD", Culture.DoubleToString(m_dRecognitionThreshold));
			xXMLWriter.WriteAttributeString("CTEXT_RECOGNITION_BEHAVIOR", m_xCTextFieldRecognitionBehavior.ToString());
			xXMLWriter.WriteAttributeString("FREEFORM_RECOGNITION_BEHAVIOR", m_xFreeformRecognitionBehavior.ToString());
			xXMLWriter.WriteAttributeString("DISPLAY_CTEXT_RECO_VALUES", XMLBuilder.BoolToYesNo(m_bDisplayCTextRecoValues));
			// A '\0' barcode character is left out for the same reason, and parsing then keeps the
			// '\0' default.
			if (m_cBarcodeStartChar != '\0')
				xXMLWriter.WriteAttributeString("BARCODE_START_CHAR", ((int)m_cBarcodeStartChar).ToString());
			if (m_cBarcodeStopChar != '\0')
				xXMLWriter.WriteAttributeString("BARCODE_STOP_CHAR", ((int)m_cBarcodeStopChar).ToString());

			return true;
		}

		/// <summary>
		/// Children in a fixed order; writing stops at the first failure.
		/// </summary>
		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			List<FormObject> aChildren = new List<FormObject>();

			// This is the output order, with preferences and scripts first and pages and
			// attachments last. Reordering changes the XML layout that is produced.
			aChildren.Add(m_xSessionPrefs);
			aChildren.Add(_LayoutPrefs);
			aChildren.Add(_Cost);
			aChildren.Add(m_xScript);
			aChildren.Add(_ScriptJS);
			aChildren.Add(_ScriptWM);
			aChildren.Add(_AnotoInfo);
			aChildren.Add(_SessionCapture);
			foreach (FormObject xObj in m_xBatchData) aChildren.Add(xObj);
			foreach (FormObject xObj in m_xCustomLexica) aChildren.Add(xObj);
			foreach (FormObject xObj in m_xDataPaths) aChildren.Add(xObj);
			foreach (FormObject xObj in m_xSessionData) aChildren.Add(xObj);
			aChildren.AddRange(_Sections);
			aChildren.AddRange(_DataResources);
			aChildren.AddRange(_EmailExports);
			aChildren.AddRange(_Reports);
			aChildren.Add(_ImageLibrary);
			aChildren.AddRange(_ValidationRules);
			foreach (FormObject xObj in m_xValidator.ValidationErrors) aChildren.Add(xObj);
			foreach (FormObject xObj in m_xValidator.ExportResults) aChildren.Add(xObj);
			foreach (FormObject xObj in m_xSubformTemplates) aChildren.Add(xObj);
			foreach (FormObject xObj in m_xSubformSessions) aChildren.Add(xObj);
			foreach (FormObject xObj in m_xPages) aChildren.Add(xObj);
			foreach (FormObject xObj in m_xAttachments) aChildren.Add(xObj);

			bool bOk = true;
			foreach (FormObject xObj in aChildren)
			{
				// Null children, such as an absent script, are skipped. After the first failure,
				// the remaining children are passed over without being written.
				if (bOk && xObj != null)
					bOk = xObj.BuildXML(ref xXMLWriter, bMergeableVersion);
			}
			return bOk;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			xXMLWriter.WriteStartElement("MI-FORM");

			bool bRetval = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (bRetval)
				bRetval = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			// The end element is written even when writing attributes or children failed, so the
			// writer's element nesting stays balanced.
			xXMLWriter.WriteEndElement();

			return bRetval;
		}
		#endregion
	}
}
