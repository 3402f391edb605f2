/*
 * Models one field on a form: its identity, geometry, design-time attributes, a history of typed
 * values (Data) and per-user handwriting (InkData), plus its highlight and tab-order state. Values
 * come in through Value or SetCurrentData, which append a cloned Data to m_xData, and the last
 * entry is taken as the current value. Ink comes in through AddInk into the signed-in user's
 * InkData, and removals only flag strokes as deleted. State changes are reported to the host
 * through the internal events. The control is filled from XML by AddAttribute, CreateChild and
 * AddObject, written back by WriteXMLAttributes and WriteXMLChildren, and torn down by Close.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using System.IO.Compression;
using System.Security.Cryptography;


namespace TalroVel.MiForms
{
	[Serializable]
	public class FormControl : FormObject
	{
    		
            internal virtual event EventHandler InkAdded;
	
	
            internal virtual event EventHandler InkRemoved;
	
	
            internal virtual event EventHandler DataChanged;
	
	
            internal virtual event EventHandler LockChanged;
	
	
            internal virtual event EventHandler HighlightChanged;
	
		
            internal virtual event EventHandler ControlNeedsRedraw;
	
		/// <summary>
		/// The three capability flags choose whether HitTest counts a stroke at all: erase tests
		/// read the erase flag, touch tests read the touch flag, and plain ink uses the ink flag.
		/// All default to false here.
		/// </summary>
		protected bool						m_bInkTestCapable;
		protected bool						m_bEraseTestCapable;
		protected bool						m_bTouchTestCapable;
		/// <summary>
		/// One-shot flag: SetCurrentData skips exactly one ControlNeedsRedraw raise while it is
		/// set, then resets it.
		/// </summary>
		protected bool						_bSuppressRedraw;
		protected Int32?					m_nDataResourceBindingId;
		protected String					m_strDataResourceBindingField;
		protected UInt32					m_nTabOrder;
		protected FormControl				m_xNextTabStop;
		protected FormControl				m_xPrevTabStop;
		protected bool						m_bLocked;
		protected DataType					_DataType;
		protected bool						_bNoTrim;

		/// <summary>
		/// Cached target for AddInk so that later strokes skip the same-user lookup. It is not
		/// reset here when the user changes.
		/// </summary>
		protected InkData					m_xCurrentInkData;
		protected bool						_bInkVisibleOnScreen;


		protected bool						_bHighlightChange;

		public String Name
		{
			get { return m_strName; }
			internal set { m_strName = value; }
		}

		protected String					m_strName = "";
		internal String						Name_RW
		{
			get { return m_strName; }
			set { m_strName = value; }
		}

		public String Guid
		{
			get { return _Guid; }
			internal set { _Guid = value; }
		}

		protected String 					_Guid = System.Guid.NewGuid().ToString();
		
		public String SourceField
		{
			get { return _SourceField; }
			internal set { _SourceField = value; }
		}

		protected String 					_SourceField = "";

		/// <summary>
		/// The getter lazily wires the geometry back to this control and its form on first access,
		/// so a Geometry assigned by AddObject or the setter gets its owners when it is next read.
		/// </summary>
		public Geometry Geometry
		{
			get
			{ 
				if(_Geometry.Parent == null)
				{
					_Geometry.Parent = this;
				}

				if(_Geometry.ParentForm == null)
				{
					_Geometry.ParentForm = this.ParentForm;
				}

				return _Geometry; 
			}
			internal set { _Geometry = value; }
		}

		private Geometry _Geometry = new Geometry();
		public Point Position
		{
			get { return new Point(this.Geometry.X, this.Geometry.Y); }
		}

		public Size Size
		{
			get { return new Size(this.Geometry.Width, this.Geometry.Height); }
		}

		public virtual String	DesignValue
		{
			get { return m_strDesignValue; }
			internal set { m_strDesignValue = value; }
		}
		protected String		m_strDesignValue = "";
		
		public virtual Int32?	DataResourceBindingId
		{
			get { return m_nDataResourceBindingId; }
			set { m_nDataResourceBindingId = value; }
		}
		
		public virtual String	DataResourceBindingField
		{
			get { return m_strDataResourceBindingField; }
			set { m_strDataResourceBindingField = value; }
		}
		
			
		public String Caption
		{
			get { return m_strCaption; }
			internal set { m_strCaption = value; }
		}
		protected String					m_strCaption = "";

		public virtual WebLayout WebLayout
		{
			get { return m_WebLayout; }
			internal set { m_WebLayout = value; }
		}
		protected WebLayout					m_WebLayout = new WebLayout();	

		[Obsolete("This property is deprecated, please use WebLayout.WebGroup instead", false)]
		public String WebGroup
		{
			get { return m_WebLayout.WebGroup; }
		}	

		public UInt32 TabOrder
		{
			get { return m_nTabOrder; }
			internal set { m_nTabOrder = value; }
		}

		internal bool TabStop
		{
			get { return m_bTabStop; }
			set { m_bTabStop = value; }
		}
		protected bool						m_bTabStop = true;		

		internal virtual FormControl NextTabStop
		{
			get { return m_xNextTabStop; }
			set { m_xNextTabStop = value; }
		}

		internal virtual FormControl PrevTabStop
		{
			get { return m_xPrevTabStop; }
			set { m_xPrevTabStop = value; }
		} 
		
		/// <summary>
		/// Only an actual change raises LockChanged; setting the same value is silent.
		/// </summary>
		public virtual bool	Locked
		{
			get { return m_bLocked; }
			set 
			{ 
				//Flag is under the control of outside application (much like Suppress redraws)
				//just because it gets locked/unlocked does not mean we need to redraw the control.
				if(m_bLocked != value)
				{
					m_bLocked = value;

					if (LockChanged!= null)
					{
						LockChanged(this, null);				
					}
				}
			}
		}
		
		public bool ShouldExportData
		{
			get { return _ShouldExportData; }
			internal set { _ShouldExportData = value; }
		}
		protected bool _ShouldExportData = true;

		public DataType DataType
		{
			get { return _DataType; }
			internal set { _DataType = value; }
		}

		public virtual Data CurrentData
		{
			get 
			{
				// The newest entry is the current value. An empty history gives null, which Value
				// turns into "".
				if(m_xData.Count > 0)
				{
					return (Data)m_xData[m_xData.Count - 1];
				}

				return null;
			}
		}

		public bool NoTrim
		{
			get { return _bNoTrim; }
			set { _bNoTrim = value; }
		}

		/// <summary>
		/// The getter trims surrounding whitespace unless NoTrim is set. The setter needs
		/// ParentForm, because the Data instance comes from the form's factory and then goes
		/// through SetCurrentData.
		/// </summary>
		public virtual String Value
		{
			get 
			{
				if (CurrentData != null && CurrentData.Value != null)
				{
					if(_bNoTrim)
					{
						return CurrentData.Value;
					}
					else
					{
						return CurrentData.Value.Trim();
					}
				}

				return "";
			}
			set 
			{
				Data xdata = ParentForm.CreateData();
				xdata.Value = value;
				SetCurrentData(xdata);
			}
		}

		public virtual Double NumericValue
		{
			// Parses with the current culture, then rejects values whose comma grouping is not in
			// threes. For example, "1,234" becomes "1,234." and is scanned right to left from
			// before the '.': 4, 3, 2 are digits, the fourth position is ',' (a separator, valid),
			// then 1, so it keeps 1234. "12,34" hits ',' at the third digit position, which is
			// neither a leading '$' nor a leading '-', so the result is 0.
			get 
			{ 
				Double f = 0;
				Double.TryParse(this.Value,
					System.Globalization.NumberStyles.AllowLeadingWhite |
					System.Globalization.NumberStyles.AllowTrailingWhite |
					System.Globalization.NumberStyles.AllowLeadingSign |
					System.Globalization.NumberStyles.AllowDecimalPoint |
					System.Globalization.NumberStyles.AllowThousands |
					System.Globalization.NumberStyles.AllowCurrencySymbol,
					null, out f);
				const string DEC_SEP = ".";
				const string GRP_SEP = ",";
				const string NEGATIVE_SIGN = "-";
				const string CURRENCY_SYMBOL = "$";
				const int DEFAULT_GROUP = 3;

				Int32 nGroupCounter = 0;
				Int32 i = -1;
				String strValue;
				bool bIsValidValue = true;

				strValue = this.Value;
				// Appending a '.' to whole numbers gives the grouping scan a fixed right edge to
				// start from.
				if (strValue.IndexOf(DEC_SEP, StringComparison.OrdinalIgnoreCase) == -1)
					strValue = strValue + DEC_SEP;

				//Comma-separated values must group the digits in threes
				if (strValue.IndexOf(GRP_SEP) != -1)
				{
					int nFormatIndex = strValue.IndexOf(DEC_SEP);
					i = nFormatIndex - 1;
					while (i > (-1) && bIsValidValue != false)
					{
						// Positions 0 to 2 of each group must be digits; every fourth position
						// must be a non-digit separator, and the counter then restarts.
						if (nGroupCounter < DEFAULT_GROUP)
						{
							if (char.IsDigit(strValue, i) == false)
							{
								//A leading currency symbol is allowed
								if ((i == 0 && strValue.Substring(i, 1) == CURRENCY_SYMBOL) == false)
								{
									//A leading negative sign is allowed
									bIsValidValue = (i == 0 && strValue.Substring(i, 1) == NEGATIVE_SIGN);
								}
							}

							nGroupCounter++;
							i--;
						}
						else
						{
							//Position of a group separator
							bIsValidValue = (char.IsDigit(strValue, i) == false);
							nGroupCounter = 0;
							i--;
						}
					}
				}

				// A failed parse has already left f at 0, so invalid grouping and unparseable text
				// both give 0.
				if (bIsValidValue == false)
					return 0;

				return f; 
			}

		}

		public virtual DateTime DateTimeValue
		{
			get 
			{
				// Any parse failure, including an empty Value, maps to DateTime.MinValue rather
				// than throwing.
				try
				{
					return TalroVel.MiForms.Culture.ParseDate(this.Value);
				}
				catch
				{
					return DateTime.MinValue;
				}
			} 
			set 
			{ 
				// "g" is the general short date and short time pattern of the current culture, so
				// reading it back depends on Culture.ParseDate accepting that culture's format.
				this.Value = value.ToString("g"); 
			} 
		}


		public virtual bool KeepAuditTrail
		{
			// A Basic license forces false whatever was stored. With false, SetCurrentData clears
			// the history before each write, so only the latest value survives.
			get 
			{ 
				//if level is basic they dont get keep audit trail functionality
				if(MiFormsComponent.CurrentLicense != null &&
					MiFormsComponent.CurrentLicense.Level == LicenseLevel.Basic)
				{
					return false;
				}
				else
				{ 
					return _KeepAuditTrail; 
				}
			}
			set { _KeepAuditTrail = value; }
		}
		protected bool				_KeepAuditTrail = true;

		public ArrayList Data
		{
			// Callers get a read-only wrapper over the live list; internal code writes through
			// Data_RW.
			get { return ArrayList.ReadOnly(m_xData); }
		}
		
		internal ArrayList Data_RW
		{
			get { return m_xData; }
			set { m_xData = value; }
		}
		
		protected ArrayList		m_xData = new ArrayList();


		internal InkData CurrentInkData
		{ 
			get { return m_xCurrentInkData; }
			set { m_xCurrentInkData = value; }
		}
		public ArrayList InkData
		{
			get { return ArrayList.ReadOnly(m_xInkData); }
		}
		internal ArrayList InkData_RW
		{
			get { return m_xInkData; }
			set { m_xInkData = value; }
		}

		protected ArrayList		m_xInkData = new ArrayList();

		internal virtual bool InkVisibleOnScreen
		{
			get { return _bInkVisibleOnScreen; }
			set { _bInkVisibleOnScreen = value; }
		}				

		//HIGHLIGHTING DATA
		protected Rect			_HighlightRectangle = new Rect();		

		internal virtual Rect HighlightRectangle
		{
			get { return _HighlightRectangle ;}
			// Unlike the colour setters, this raises HighlightChanged whether or not the rectangle
			// differed, and it asks for a redraw whenever highlighting is on. _bHighlightChange
			// records whether the values differed.
			set 
			{   
				_bHighlightChange = false;

				if(_HighlightRectangle.Location.X		!=	value.Location.X		||
					_HighlightRectangle.Location.Y		!=	value.Location.Y		||
					_HighlightRectangle.Size.Width		!=	value.Size.Width		||
					_HighlightRectangle.Size.Height		!=	value.Size.Height)
				{
					_HighlightRectangle = value;
					_bHighlightChange = true;
				}

				if(_bHighlight == true)
				{
					if (ControlNeedsRedraw != null)
					{						
						ControlNeedsRedraw(this, null);
					}
				}

				if (HighlightChanged != null)
				{
					HighlightChanged(this, null);	
				}

				
			}
		}

		protected System.Drawing.Color			_HighlightColor = System.Drawing.Color.FromArgb(64, 255, 255, 0);
		protected System.Drawing.Color			_HighlightRectangleColor = System.Drawing.Color.FromArgb(160,255,255,0);
		
		public virtual System.Drawing.Color HighlightColor
		{
			get {return _HighlightColor;}
			set
			{
				_bHighlightChange = false;

				// Compared channel by channel; an equal colour leaves _bHighlightChange false and
				// raises nothing.
				if(_HighlightColor.A != value.A ||
					_HighlightColor.R != value.R ||
					_HighlightColor.G != value.G ||
					_HighlightColor.B != value.B)
				{
					_HighlightColor = value;
					_bHighlightChange = true;
				}

				// Events fire only when highlighting is on and the colour actually changed. A
				// change made while it is off is stored silently and shows once Highlight is
				// turned on.
				if(_bHighlight == true && _bHighlightChange)
				{

				  if (ControlNeedsRedraw != null) 
					{	
						ControlNeedsRedraw(this, null);
					}

				  if (HighlightChanged != null)
					{
						HighlightChanged(this, null) ;
					}

				}

			}
		}
		
		public virtual System.Drawing.Color HighlightRectangleColor
		{
			get { return _HighlightRectangleColor; }
			set 
			{
				_bHighlightChange = false;

				if(_HighlightRectangleColor.A != value.A ||
					_HighlightRectangleColor.R != value.R ||
					_HighlightRectangleColor.G != value.G ||
					_HighlightRectangleColor.B != value.B)
				{
					_HighlightRectangleColor = value;
					_bHighlightChange = true;
				}

				if(_bHighlight == true && _bHighlightChange)
				{						
					if (ControlNeedsRedraw != null) 
					{	
						ControlNeedsRedraw(this, null);
					}
						
						if (HighlightChanged != null)
						{
							HighlightChanged(this, null) ;
						}
					
				}
				
			}

		}

		protected bool					_bHighlight;
		public virtual bool Highlight
		{
			get { return _bHighlight; }
			set 
			{
				// Toggling raises both a redraw and HighlightChanged; setting the current value
				// again does nothing.
				if(_bHighlight != value)
				{
					this._bHighlight = value;

					if (ControlNeedsRedraw != null)
					{						
							ControlNeedsRedraw(this, null);
					}

					if (HighlightChanged != null)
					{
						HighlightChanged(this, null) ;	
					}
				}
			}

		}

		public virtual FormPage ParentPage
		{
			// Assumes the parent is a FormPage; any other parent type makes this cast throw.
			get { return (FormPage)this.Parent; }
		}

		internal virtual bool SupportsClipboard
		{ 
			get 
			{ 
				return false; 
			}
		} 

		public string XPath
		{
			get { return _strXPath; }
		}
		protected String _strXPath = "";

		public Boolean Required
		{
			get { return _Required; }
			internal set { _Required = value; }
		}
		protected bool						_Required				= false;

		public FormControl()
		{
		}
		/// <summary>
		/// Closes each owned Data and InkData, then nulls the lists, tab links and geometry. After
		/// this, members that read m_xData or m_xInkData, such as CurrentData, throw
		/// NullReferenceException.
		/// </summary>
		internal override void Close() 
		{
			base.Close();

			foreach (Data xdata in m_xData)
			{
				xdata.Close();
			}
			m_xData.Clear();
			m_xData = null;

			foreach (InkData xdata in m_xInkData)
			{
				xdata.Close();
			}
			m_xInkData.Clear();
			m_xInkData = null;

			m_xCurrentInkData = null;

			m_xNextTabStop = null;
			m_xPrevTabStop = null;

			_HighlightRectangle = null;

			this.Geometry = null;
		}

		/// <summary>
		/// Returns 0 when the control is not capable for this kind of test, 1 for a single-point
		/// tap inside it, and otherwise an intersection weight summed over the segments. Example:
		/// with bounds at (0,0) size 10x10 and points (2,2),(5,6),(20,20), the first segment starts
		/// inside and adds 1+3+4=8, and the second starts at (5,6), inside, and adds 1+15+14=30,
		/// giving 38. xSubControl is not touched here.
		/// </summary>
		internal virtual int HitTest(Stroke xStroke, System.Drawing.Rectangle xStrokeBoundingRect, bool eraseTest, bool touchTest, ref FormControl xSubControl)
		{	
			int nHits = 0;
			bool bAllowInk = false;

			if (eraseTest)
				bAllowInk = m_bEraseTestCapable;
			else if (touchTest)
				bAllowInk = m_bTouchTestCapable;
			else
				bAllowInk = m_bInkTestCapable;
		
			if (bAllowInk)
			{
				System.Drawing.Rectangle xrect;
				System.Drawing.Point xpt;
				xrect = new System.Drawing.Rectangle();


				xrect.Location = this.Position.DrawingPoint;
				xrect.Size = this.Size.DrawingSize;

				if (xStroke.Points.Count == 1)
				{
					xpt = ((Point)(xStroke.Points[0])).DrawingPoint;

					if (xrect.Contains(xpt))
					{
						nHits = 1;
					}
				}
				else
				{
					// The bounding-box test cheaply discards strokes that cannot touch the control
					// before the per-point walk.
					if (xStrokeBoundingRect.IntersectsWith(xrect))
					{
						System.Drawing.Point xpt2;

						//
						// Calculate the total length of intersection to the control
						//
						xpt = ((Point)(xStroke.Points[0])).DrawingPoint;
						for (int ni = 1;ni < xStroke.Points.Count; ni++)
						{
							xpt2 = ((Point)(xStroke.Points[ni])).DrawingPoint;

							// Only the segment's start point is tested, so a segment that enters
							// the control from outside adds nothing, while one leaving it adds its
							// full Manhattan length.
							if (xrect.Contains(xpt))
							{
								nHits++;
								nHits += System.Math.Abs(xpt2.X - xpt.X) + System.Math.Abs(xpt2.Y - xpt.Y);
							}
							xpt = xpt2;
						}
					}
				}
				
			}

			return nHits;
		}

		public virtual void SetCurrentData(Data xData)
		{
			// Compared against the current Value before the append, so it uses the trimmed value
			// unless NoTrim is set. An identical write still appends to the history and redraws
			// but raises no DataChanged.
			bool bChanged = (Value != xData.Value);

			if (this.KeepAuditTrail == false)
			{ 
				m_xData.Clear();
			}

			// A clone is stored, so later edits to the caller's object do not alter the history.
			// The DataChanged event, however, carries the caller's original instance.
			m_xData.Add(TalroVel.MiForms.Data.Clone(xData));

			if (_bSuppressRedraw)
			{
				_bSuppressRedraw = false;
			}
			else
			{
				if (ControlNeedsRedraw!= null)
				{					
					ControlNeedsRedraw(this, null);
				}
			}

			if (bChanged && DataChanged != null)
			{
				DataChangedEventArgs e = new DataChangedEventArgs();
				e.Data = xData;
				DataChanged(this, e);
			}
		}

		/// <summary>
		/// Records an empty value only when it would change something. It returns false for a
		/// non-empty argument, or when the current value is already empty. With no history at all,
		/// it appends the empty value and returns true.
		/// </summary>
		public virtual bool EraseCurrentData(Data xData)
		{
			if(!String.IsNullOrEmpty(xData.Value))
			{
				//It is not an erase value if xData has a value
				return false;
			}

			Data xCurrentData = this.CurrentData;
			if (xCurrentData != null && String.IsNullOrEmpty(xCurrentData.Value))
			{
				//It is already empty, no need to write multiple values of empty
				return false;
			}
			
			this.SetCurrentData(xData);
			return true;
		}

		public virtual void AddInk(Stroke xStroke)
		{
			// The first stroke after the cache is cleared reuses the last ink document when the
			// same username owns it, and otherwise starts a new document for the current user. For
			// example, strokes by A, then B, then A again yield three documents.
			if (m_xCurrentInkData == null)
			{
				bool bMatch = false;
				InkData xdoc;

				//
				// If the last document we spoke to was by the same user,
				// continue using that.
				//
				if (m_xInkData.Count > 0)
				{
					xdoc = m_xInkData[m_xInkData.Count - 1] as InkData;
					if (xdoc != null)
					{
						if (string.Compare(xdoc.User, this.ParentForm.CurrentCredentials.Username) == 0)
						{
							bMatch = true;
						}
					}
				}

				if (bMatch)
				{
					m_xCurrentInkData = (InkData)m_xInkData[m_xInkData.Count - 1];
				}
				else
				{
					m_xCurrentInkData = new InkData(ParentForm.CurrentCredentials.Username);
					m_xInkData.Add(m_xCurrentInkData);
				}
			}
			
			// The stroke is cloned and passed by ref, so AddStroke may replace the instance. The
			// caller's stroke never enters the list.
			Stroke newStroke = Stroke.Clone(xStroke);
			
			m_xCurrentInkData.AddStroke(
				ref newStroke);
								
			if (InkAdded != null)
			{
				InkAdded(this, null);
			}
		}

		/// <summary>
		/// Soft delete: the stroke stays in its document with a deleted flag, date and user, so the
		/// audit data keeps it. InkRemoved fires once for each document that contains it.
		/// </summary>
		public void DeleteStroke(Stroke xStroke)
		{
			foreach (InkData xdoc in m_xInkData)
			{
				if (xdoc.Strokes_RW.Contains(xStroke))
				{
					//
					// Mark the stroke as deleted.
					//
					xStroke.Deleted = true;
					xStroke.DeletedDate = System.DateTime.Now;
					xStroke.DeletingUser = ParentForm.CurrentCredentials.Username;

					if (InkRemoved != null)
					{
						InkRemoved(this, null);
					}
				}
			}
		}

		public virtual void ClearStrokes()
		{
			// Exact type checks: group controls forward to their child boxes, so the group's own
			// ink lists are not touched. A subclass of these types falls through to the plain
			// branch.
			if (this.GetType() == typeof(CheckboxGroup))
			{
				CheckboxGroup xgroup = (CheckboxGroup)this;
				foreach (Checkbox xcheckbox in xgroup.Boxes)
				{
					xcheckbox.ClearStrokes();
				}
			}
			else if (this.GetType() == typeof(CTextField))
			{
				CTextField xgroup = (CTextField)this;
				foreach (CTextBox xbox in xgroup.Boxes)
				{
					xbox.ClearStrokes();
				}
			}
			else
			{
				foreach (InkData xdoc in m_xInkData)
				{
					foreach (Stroke xStroke in xdoc.Strokes)
					{
						xStroke.Deleted = true;
						xStroke.DeletedDate = System.DateTime.Now;
						xStroke.DeletingUser = ParentForm.CurrentCredentials.Username;
					}
				}
			}

			// Both events fire even when there were no strokes to flag.
			if (InkRemoved != null)
			{
				InkRemoved(this, null);
			}

			if (ControlNeedsRedraw != null)
			{	
				ControlNeedsRedraw(this, null);
			}
		}

		public virtual bool HasInk()
		{
			// Deleted strokes are ignored here, so a control whose ink was all cleared reports
			// false.
			foreach (InkData xdoc in InkData)
			{
				foreach (Stroke xStroke in xdoc.Strokes)
				{
					if (xStroke.Deleted == false)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Collects every stroke from every ink document; the Deleted flag is not checked, so
		/// cleared strokes are included.
		/// </summary>
		public ArrayList AllInk()
		{
			ArrayList xUndeletedStrokes = new ArrayList();

			foreach (InkData xdoc in InkData)
			{
				foreach (Stroke xStroke in xdoc.Strokes)
				{
					xUndeletedStrokes.Add(xStroke);
				}
			}

			return xUndeletedStrokes;
		}

		internal virtual bool HandleControlKey(System.Windows.Forms.Keys xkey, ref FormControl xctl)
		{
			// Arrow keys are reported as handled, and all other keys are not. xctl is left
			// unchanged here.
			switch (xkey)
			{
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
					return true;
			}

			return false;
		}

		internal virtual void HandleKey(char ckey)
		{

		}

		public virtual bool IsUnderVisibleRegion()
		{
			// Matches this control by Name against the name lists of every visible Region on the
			// same page. A hidden region, or a name that differs, gives false.
			FormPage xfp = this.ParentPage;

			foreach (FormControl xo in xfp.Controls)
			{
				Region xr = xo as Region;

				if (xr != null && xr.Visible)
				{
					foreach (String str in xr.listFormControls)
					{
						if (this.Name == str)
							return true;
					}
				}			
			}
			return false;
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter ,
			bool bMergeableVersion) 
		{
			bool bOK;

			bOK = base.WriteXMLAttributes(
				ref xXMLWriter, 
				bMergeableVersion);
			
			xXMLWriter.WriteAttributeString("NAME", this.Name);

			xXMLWriter.WriteAttributeString("GUID", this.Guid);

			xXMLWriter.WriteAttributeString ("DATA_TYPE", this.DataType.ToString());

			xXMLWriter.WriteAttributeString ("SHOULD_EXPORT_DATA", XMLBuilder.BoolToYesNo(this.ShouldExportData));

			xXMLWriter.WriteAttributeString("SOURCE_FIELD", this.SourceField);

			// Optional binding attributes are written only when set, so reading them back leaves a
			// missing id as null.
			if (this.DataResourceBindingId != null)
			{
				xXMLWriter.WriteAttributeString("DATARESOURCEBINDINGID", this.DataResourceBindingId.ToString());
			}

			if(this.DataResourceBindingField != null)
			{
				xXMLWriter.WriteAttributeString("DATARESOURCEBINDINGFIELD", this.DataResourceBindingField);
			}

			// XPATH is written only when the base attributes succeeded, while the other attributes
			// above are written regardless.
			if (bOK)
			{
				xXMLWriter.WriteAttributeString ("XPATH", _strXPath);
			}

			return bOK;		
		}

		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter ,
			bool bMergeableVersion) 
		{
			bool bOK = true;

			// The mergeable form leaves out geometry; only values and ink are written, in that
			// order, and writing stops at the first BuildXML failure.
			if (!bMergeableVersion)
			{
				bOK = this.Geometry.BuildXML(
					ref xXMLWriter, 
					bMergeableVersion);
			}

			if (bOK)
			{
				for (int i = 0; i < m_xData.Count; i++)
				{
					if (bOK)
					{
						Data xdoc = m_xData[i] as Data;
						bOK = xdoc.BuildXML(
							ref xXMLWriter, 
							bMergeableVersion);
					}
				}
			}

			if (bOK)
			{
				for (int i = 0; i < m_xInkData.Count; i++)
				{
					if (bOK)
					{
						InkData xdoc = m_xInkData[i] as InkData;
						bOK = xdoc.BuildXML(
							ref xXMLWriter, 
							bMergeableVersion);
					}
				}
			}

			return bOK;
		}

		/// <summary>
		/// Copies design attributes from another control. Geometry is cloned and re-owned, but the
		/// highlight rectangle object is shared, so later POSITION or SIZE loads on either control
		/// move both rectangles.
		/// </summary>
		protected void CopyAttributesFromParentFormControl(FormControl xParent)
		{
			CopyAttributesFromParentFormObject(xParent);

			m_strName = xParent.m_strName;

			this.Geometry = TalroVel.MiForms.Geometry.Clone(xParent.Geometry);
			this.Geometry.Parent = this;
			this.Geometry.ParentForm = this.ParentForm;

			_HighlightRectangle = xParent._HighlightRectangle;

			m_strDesignValue = xParent.m_strDesignValue; 
			m_strCaption = xParent.m_strCaption;

			this._DataType = xParent.DataType;
			_ShouldExportData = xParent.ShouldExportData;

			this.WebLayout.WebGroup = xParent.WebLayout.WebGroup;
			this.WebLayout.WebDescription = xParent.WebLayout.WebDescription;
			this.WebLayout.CaptionDisplay = xParent.WebLayout.CaptionDisplay;
			this.WebLayout.DescriptionDisplay = xParent.WebLayout.DescriptionDisplay;

			_strXPath = xParent._strXPath;
		}

		internal override bool AddAttribute(ref String strName, String strValue)
		{
			// The base gets the first chance. True means this class or the base consumed the
			// attribute; false sends it on to the caller, such as a subclass.
			if (base.AddAttribute(ref strName, strValue) == false)
			{
				if (strName == "NAME")
				{
					m_strName = strValue;
				}
				else if (strName == "GUID")
				{
					_Guid = strValue;
				}
				else if(strName == "SOURCE_FIELD")
				{
					_SourceField = strValue;
				}
				else if (strName == "POSITION")
				{
					// Expects "x,y", for example "10,20" giving X=10 and Y=20. Any other part
					// count is silently ignored. The highlight rectangle is kept aligned with the
					// loaded position.
					String[] strParts = strValue.Split(
						',');

					if (strParts.Length == 2)
					{
						this.Geometry.X = Culture.ConvertToDouble(strParts[0]);
						this.Geometry.Y = Culture.ConvertToDouble(strParts[1]);

						_HighlightRectangle.Location.X	= this.Geometry.X;
						_HighlightRectangle.Location.Y	= this.Geometry.Y;
					}
				}
				else if (strName == "SIZE")
				{
					String[] strParts = strValue.Split(
						',');

					if (strParts.Length == 2)
					{
						this.Geometry.Width = Culture.ConvertToDouble(strParts[0]);
						this.Geometry.Height = Culture.ConvertToDouble(strParts[1]);

						_HighlightRectangle.Size.Width = this.Geometry.Width;
						_HighlightRectangle.Size.Height = this.Geometry.Height;
					}
				}
				else if (strName == "CAPTION")
				{
					m_strCaption = strValue;
				}

				else if (strName == "DATA_TYPE")
				{
					// Enum.Parse throws on a name that is not a DataType member, so an unknown
					// value aborts the load rather than being skipped.
					this._DataType = (DataType)Enum.Parse(typeof(DataType), strValue);
				}
				else if (strName == "SHOULD_EXPORT_DATA")
				{
					_ShouldExportData = XMLParser.YesNoToBool( strValue );
				}
				else if (strName == "WEBGROUP")
				{
					this.WebLayout.WebGroup = strValue;
					// The WEB* attributes are applied but still return false, so the caller sees
					// them as unconsumed.
					return false;
				}
				else if (strName == "WEBDESCRIPTION")
				{
					this.WebLayout.WebDescription = strValue;
					return false;
				}
				else if(strName == "WEBDESCRIPTION_DISPLAY")
				{
					// Values other than the listed words leave the current display setting
					// unchanged.
					if(strValue == "ABOVE")
					{
						this.WebLayout.DescriptionDisplay = WebLayout.DescriptionDisplayValue.Above;
					}
					else if(strValue == "BELOW")
					{
						this.WebLayout.DescriptionDisplay = WebLayout.DescriptionDisplayValue.Below;
					}
					return false;
				}
				else if (strName == "WEBCAPTION_DISPLAY")
				{
					if(strValue == "DISPLAY")
					{
						this.WebLayout.CaptionDisplay = WebLayout.CaptionDisplayValue.Display;
					}
					else if(strValue == "HIDE")
					{
						this.WebLayout.CaptionDisplay = WebLayout.CaptionDisplayValue.Hide;
					}
					return false;
				}
		
				else if (strName == "VALUE")
				{
					// The design value is trimmed on load, whereas NoTrim applies only to runtime
					// values.
					m_strDesignValue = strValue.Trim();
				}
				else if (strName == "TAB_ORDER")
				{
					// Negative or non-numeric text throws, because the tab order is unsigned.
					m_nTabOrder = Convert.ToUInt32(strValue);
				}
				else if (strName == "XPATH")
				{
					_strXPath = strValue;
				}
				else if (strName == "REQUIRED")
				{
					this.Required = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "DATARESOURCEBINDINGID")
				{
					this.DataResourceBindingId = Convert.ToInt32(strValue);
				}
				else if (strName == "DATARESOURCEBINDINGFIELD")
				{
					this.DataResourceBindingField = strValue;
				}
				else
				{
					return false;
				}
			}

			return true;
		}

		internal override FormObject CreateChild(String strObjectType)
		{
			// Child element names are matched case-insensitively. A BUSINESS_RULE child is created
			// here but is not stored by AddObject unless the base accepts it.
			if (String.Compare(strObjectType, "GEOMETRY", System.StringComparison.OrdinalIgnoreCase) == 0)
				return new Geometry();

			if (String.Compare(strObjectType, "DATA", System.StringComparison.OrdinalIgnoreCase) == 0)
				return new Data();

			if (String.Compare(strObjectType, "INK_DATA_XML", System.StringComparison.OrdinalIgnoreCase) == 0)
				return new InkData();

			if (String.Compare(strObjectType, "BUSINESS_RULE", System.StringComparison.OrdinalIgnoreCase) == 0)
				return new BusinessRule();

			return base.CreateChild(strObjectType);
		}

		internal override bool AddObject(FormObject xObj)
		{
			if (base.AddObject(xObj) == false)
			{
				// Exact type matches only, so a subclass of Data or InkData is rejected unless the
				// base takes it. Data and ink append in document order, so the last DATA element
				// read becomes the current value.
				Type xtype = xObj.GetType();

				if (xtype == typeof(Data))
				{
					m_xData.Add((Data)xObj);
				}
				else if (xtype == typeof(InkData))
				{
					m_xInkData.Add((InkData)xObj);
				}
				else if (xtype == typeof(Geometry))
				{
					this.Geometry = (Geometry)xObj;
				}
				else
				{
					return false;
				}
			}

			return true;
		}
	}
}
