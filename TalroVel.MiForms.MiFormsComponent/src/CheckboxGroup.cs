/*
 * Groups Checkbox children into one form control that hit-tests, serializes, merges and reports
 * data for them. While a form is parsed, boxes come in through CreateChild and AddObject, which
 * also stretch the group's bounds around them and hook their ink events; the group's own settings
 * come in through AddAttribute. When a box records data it calls ChildSetData, which stores a copy
 * in the group's data history, can uncheck the other boxes, and raises the redraw and data-changed
 * events. In mutually exclusive mode the group's Value is its own stored value; otherwise it is
 * built from the boxes' values. Lock and tab-stop settings made on the group are pushed down to
 * each box.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace TalroVel.MiForms
{
	[Serializable]
	public class CheckboxGroup : FormControl
	{
		public enum FillDirectionValue
		{
			LeftToRight=0,
			TopToBottom=1
		};

		#region Events

		internal override event EventHandler DataChanged;
		internal override event EventHandler LockChanged;
		internal override event EventHandler ControlNeedsRedraw;
		internal override event EventHandler HighlightChanged;
		internal override event EventHandler InkAdded;

		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// Flags the group as able to take part in ink, erase and touch hit tests; the actual
		/// testing is handed to the boxes in HitTest.
		/// </summary>
		internal CheckboxGroup() : base()
		{
			//singletons
			this.m_bInkTestCapable = true;
			this.m_bEraseTestCapable = true;
			this.m_bTouchTestCapable = true;
		}

		#endregion

		#region Public Methods



		#endregion

		#region Internal Methods

		/// <summary>
		/// The base is closed first, then each box. The box list is set to null afterwards, so no
		/// member that walks the boxes may be used after Close.
		/// </summary>
		internal override void Close()
		{
			base.Close ();

			foreach (Checkbox cb in m_xBoxes)
				cb.Close ();
			m_xBoxes.Clear();
			m_xBoxes = null;
			this._BoxInkAddedEH = null;
		}

		/// <summary>
		/// Asks each box for a hit weight and keeps the box with the highest one. The comparison is
		/// strictly greater, so on a tie the earlier box wins, and if every box scores 0 the
		/// sub-control comes back null with a weight of 0. The ref sub-control is passed to each
		/// box but is always overwritten with the best box at the end.
		/// </summary>
		internal override int HitTest(Stroke xStroke, Rectangle xStrokeBoundingRect, bool eraseTest, bool touchTest, ref FormControl xSubControl)
		{
			int nHitWeight = 0;
			Checkbox xBestHit = null;

			foreach (Checkbox xBox in m_xBoxes)
			{
				int nBoxHit = xBox.HitTest (xStroke, xStrokeBoundingRect, eraseTest, touchTest, ref xSubControl);
				if (nBoxHit > nHitWeight)
				{
					xBestHit = xBox;
					nHitWeight = nBoxHit;
				}
			}
			xSubControl = xBestHit;
			return nHitWeight;
		}




		/// <summary>
		/// Only acts when the group is mutually exclusive; in other modes the call does nothing. An
		/// empty value is passed to every box that currently has a value. A non-empty value goes
		/// only to the first box whose DesignValue equals it exactly (case-sensitive); if no box
		/// matches, nothing changes.
		/// </summary>
		public override void SetCurrentData(Data xData)
		{
			if (this.MutuallyExclusive)
			{
				if (string.IsNullOrEmpty(xData.Value))
				{
					//if the data clears us, clear all our boxes
					foreach (Checkbox xBox in m_xBoxes)
					{
						//only mess with filled-in boxes
						if (!string.IsNullOrEmpty(xBox.Value))
						{
							Data xNewData = m_xParentForm.CreateData();
							xNewData.Value = xData.Value;
							xNewData.RecoEngine = xData.RecoEngine;
							xNewData.RecoConfidence = xData.RecoConfidence;
							xNewData.EntryMode = xData.EntryMode;
							xBox.SetCurrentData(xData );
						}
					}
				}
				else
				{
					//set the value by data and let the child handle it
					foreach (Checkbox xBox in m_xBoxes)
					{
						if (xBox.DesignValue == xData.Value)
						{
							Data xNewData = m_xParentForm.CreateData();
							xNewData.Value = xData.Value;
							xNewData.RecoEngine = xData.RecoEngine;
							xNewData.RecoConfidence = xData.RecoConfidence;
							xNewData.EntryMode = xData.EntryMode;
							xBox.SetCurrentData(xData);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Called by a box when it records data. bChanged is taken before the new entry is stored,
		/// because storing it changes this.Value. When KeepAuditTrail is off, the history is
		/// cleared first, so only the latest entry remains.
		/// </summary>
		internal void ChildSetData(Checkbox xChildBox, Data xData, bool bSetSiblings)
		{
			//determine if the value has been changed
			bool bChanged = (this.Value != xData.Value);

			//store the new data
			Data xNewData = m_xParentForm.CreateData();
			xNewData.Value = xData.Value;
			xNewData.RecoEngine = xData.RecoEngine;
			xNewData.RecoConfidence = xData.RecoConfidence;
			xNewData.EntryMode = xData.EntryMode;
			if (!this.KeepAuditTrail)
				m_xData.Clear ();
			m_xData.Add(TalroVel.MiForms.Data.Clone(xNewData));

			//mark all other boxes as unchecked if we're mutually exclusive
			if (bSetSiblings)
			{
				// A sibling is only toggled off if its current value equals its DesignValue,
				// meaning it is checked; the box that made the call is never touched.
				foreach (Checkbox xBox in m_xBoxes)
				{
					if (xBox != xChildBox)
					{
						if ((xBox.CurrentData != null) && (xBox.CurrentData.Value == xBox.DesignValue))
						{
							xBox.MutexToggleOff(xData.EntryMode);
							//doesn't trigger a data change, but does trigger a render
						}
					}
				}
			}
			// The redraw event is always raised, but DataChanged is raised only when the group's
			// value actually changed. Re-checking an already chosen box causes a redraw and no
			// data event.
			if (this.ControlNeedsRedraw != null)
			{
				this.ControlNeedsRedraw(this, null);
			}
			if (bChanged)
			{
				if (this.DataChanged != null)
				{
					this.DataChanged(this, null);
				}
			}

		}

		/// <summary>
		/// Raises DataChanged without storing anything, for callers that have already updated the
		/// data themselves.
		/// </summary>
		internal void TriggerDataChange()
		{
			//only bubbles the event
			if (this.DataChanged != null)
			{
				this.DataChanged(this, null);
			}
		}

		/// <summary>
		/// One delegate shared by every box, created the first time AddObject accepts a box.
		/// Keeping it allows the same handler instance to be attached to each box.
		/// </summary>
		EventHandler _BoxInkAddedEH = null;
		/// <summary>
		/// Raises the group's InkAdded twice: first with the box as sender, then with the group as
		/// sender.
		/// </summary>
		internal void HandleBoxInkAdded(object sender, EventArgs e)
		{
			//render yourself
			if (this.InkAdded != null)
			{
				this.InkAdded(sender, null);
			}

			//but then bubble up the event (so the parent can squiggle)
			if (this.InkAdded != null)
			{
				this.InkAdded(this, null);
			}
		}

		/// <summary>
		/// Down moves focus to the first box and Up to the last one; any other key is left for the
		/// caller. This assumes the group holds at least one box.
		/// </summary>
		internal override bool HandleControlKey(Keys xkey, ref FormControl xctl)
		{
			switch (xkey)
			{
				case Keys.Down:
					xctl = (FormControl) m_xBoxes[0];
					return true;
				case Keys.Up:
					xctl = (FormControl) m_xBoxes[m_xBoxes.Count - 1];
					return true;
			}
			return false;
		}

		/// <summary>
		/// Moves through the boxes in a circle. With 3 boxes, forward from index 2 gives (2+1)%3 =
		/// 0, and backward from index 0 gives (0-1+3)%3 = 2. A box not in the list has index -1, so
		/// forward returns the first box. An empty list makes the modulo divide by zero.
		/// </summary>
		internal Checkbox GetNextBox(Checkbox xbox, bool bForward)
		{
			//get the next checkbox in the box list
			//circular if you go forwards and off the end or backwards
			//and off the beginning
			int nDex;
			if (bForward)
			{
				nDex = (m_xBoxes.IndexOf(xbox) + 1) % m_xBoxes.Count;
			}
			else
			{
				nDex = (m_xBoxes.IndexOf(xbox) - 1 + m_xBoxes.Count) % m_xBoxes.Count;
			}
			return (Checkbox) m_xBoxes[nDex];
		}


		/// <summary>
		/// Ink counts whether it is on the group itself or on any one of its boxes.
		/// </summary>
		public override bool HasInk()
		{
			//check if we've got it ourselves
			if (base.HasInk())
				return true;
			//check if one of our boxes has it
			foreach(Checkbox xBox in m_xBoxes)
			{
				if (xBox.HasInk())
					return true;
			}
			return false;
		}


		/// <summary>
		/// Only acts when the source is also a CheckboxGroup. The old value is saved first so that,
		/// once the data has been merged, the code can tell whether the group's value moved.
		/// </summary>
		internal override void MergeFrom(FormObject xObj)
		{
			CheckboxGroup xCheckboxGroup = xObj as CheckboxGroup;
			if (xCheckboxGroup != null)
			{
				string sOldValue = this.Value;

				//geometry
				this.Geometry = Geometry.Clone(xCheckboxGroup.Geometry);
				// The highlight rectangle is reset to the geometry just copied, so it matches the
				// group's new position and size.
				this._HighlightRectangle.Location.X = this.Position.X;
				this._HighlightRectangle.Location.Y = this.Position.Y;
				this._HighlightRectangle.Size.Width = this.Size.Width;
				this._HighlightRectangle.Size.Height = this.Size.Height;
				//attributes
				this.m_nTabOrder = xCheckboxGroup.TabOrder;
				this.m_strDescription = xCheckboxGroup.Description;
				this.m_strCaption = xCheckboxGroup.Caption;
				this.m_bMutex = xCheckboxGroup.MutuallyExclusive;
				this.m_nColumnCount = xCheckboxGroup.ColumnCount;
				this._FillDirection = xCheckboxGroup.FillDirection;
				foreach (Checkbox cb in this.m_xBoxes)
				{
					// Each box is matched by name in the source's parent form. A box with no
					// counterpart keeps its current state.
					FormObject xCheckbox = xObj.ParentForm.GetFormControlByName(cb.Name);
					if (xCheckbox != null)
						cb.MergeFrom(xCheckbox);
				}
				this.WebLayout.CaptionDisplay = xCheckboxGroup.WebLayout.CaptionDisplay;
				this.WebLayout.CollapseOnEntry = xCheckboxGroup.WebLayout.CollapseOnEntry;
				this.WebLayout.DescriptionDisplay = xCheckboxGroup.WebLayout.DescriptionDisplay;
				this.WebLayout.InitialState = xCheckboxGroup.WebLayout.InitialState;
				this.WebLayout.WebDescription = xCheckboxGroup.WebLayout.WebDescription;
				this.WebLayout.WebGroup = xCheckboxGroup.WebLayout.WebGroup;

				//data goes last
				this.m_xData = this.ParentForm.MergeAndSortData(this.m_xData, xCheckboxGroup.Data);
				this.m_xInkData = this.ParentForm.MergeAndSortInkData(this.m_xInkData, xCheckboxGroup.InkData);

				if ((this.m_bMutex) && (this.Value != sOldValue))
				{
					//erase bad ink
					foreach (Checkbox xBox in Boxes)
					{
						// With mutual exclusion on, any box whose value differs from the new group
						// value (ignoring case) is unchecked as an external entry, so only the
						// winning choice stays checked.
						if (!string.IsNullOrEmpty(xBox.Value) 
							&& (string.Compare(xBox.Value, this.Value, StringComparison.OrdinalIgnoreCase) != 0))
						{
							xBox.MutexToggleOff(DataEntryMode.External);
						}
					}
				}
			}
		}

		#endregion

		#region Internal XML Methods

		/// <summary>
		/// The base attributes go first, and a failure there stops the write. A mergeable write
		/// skips the layout and design attributes and adds only the web initial state and
		/// collapse-on-entry. An enum value with no matching case writes no attribute.
		/// </summary>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
				return false;

			if (!bMergeableVersion)
			{
				xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(this.Required));
				xXMLWriter.WriteAttributeString("POSITION", this.Geometry.Position);
				xXMLWriter.WriteAttributeString("SIZE", this.Geometry.Size);
				xXMLWriter.WriteAttributeString("TAB_ORDER", this.m_nTabOrder.ToString());
				xXMLWriter.WriteAttributeString("DESCRIPTION", this.m_strDescription);
				xXMLWriter.WriteAttributeString("CAPTION", this.m_strCaption);
				xXMLWriter.WriteAttributeString("WEBGROUP", this.WebLayout.WebGroup);
				xXMLWriter.WriteAttributeString("WEBDESCRIPTION", this.WebLayout.WebDescription);
				switch (this.WebLayout.DescriptionDisplay)
				{
					case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above:
						xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "ABOVE");
						break;
					case TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below:
						xXMLWriter.WriteAttributeString("WEBDESCRIPTION_DISPLAY", "BELOW");
						break;
				}
				switch (this.WebLayout.CaptionDisplay)
				{
					case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "DISPLAY");
						break;
					case TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide:
						xXMLWriter.WriteAttributeString("WEBCAPTION_DISPLAY", "HIDE");
						break;
				}
				xXMLWriter.WriteAttributeString("MUTEX", XMLBuilder.BoolToYesNo(this.m_bMutex));
				xXMLWriter.WriteAttributeString("COLUMNCOUNT", ColumnCount.ToString());
				switch (this.FillDirection)
				{
					case FillDirectionValue.LeftToRight:
						xXMLWriter.WriteAttributeString("FILLDIRECTION", "LEFT_TO_RIGHT");
						break;
					case FillDirectionValue.TopToBottom:
						xXMLWriter.WriteAttributeString("FILLDIRECTION", "TOP_TO_BOTTOM");
						break;
				}
			}
			switch (this.WebLayout.InitialState)
			{
				case CheckboxWebLayout.InitialStateValue.AlwaysExpanded:
					xXMLWriter.WriteAttributeString("WEB_INITIAL_STATE", "ALWAYS_EXPANDED");
					break;
				case CheckboxWebLayout.InitialStateValue.ExpandedWhenNoDataPresent:
					xXMLWriter.WriteAttributeString("WEB_INITIAL_STATE", "EXPANDED_WHEN_NO_DATA");
					break;
				case CheckboxWebLayout.InitialStateValue.NeverExpanded:
					xXMLWriter.WriteAttributeString("WEB_INITIAL_STATE", "NEVER_EXPANDED");
					break;
			}
			xXMLWriter.WriteAttributeString("WEB_COLLAPSE_ON_ENTRY", XMLBuilder.BoolToYesNo(WebLayout.CollapseOnEntry));
			return true;
		}


		/// <summary>
		/// Boxes are written as child elements in list order. After the first failure the remaining
		/// boxes are skipped and false is returned.
		/// </summary>
		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bOK = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			if (bOK)
			{
				foreach (Checkbox cb in this.m_xBoxes)
				{
					if (bOK)
						bOK = cb.BuildXML (ref xXMLWriter, bMergeableVersion);
				}
			}
			return bOK;
		}


		/// <summary>
		/// A group excluded from XML writes nothing and still reports success. The end element is
		/// written even when writing the attributes or children fails, so the writer's nesting
		/// stays balanced.
		/// </summary>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!this._IncludeInXML)
				return true;

			xXMLWriter.WriteStartElement("CHECKBOX_GROUP");

			bool bOK = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

			if (bOK)
			{
				bOK = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			}

			xXMLWriter.WriteEndElement(); //CHECKBOX_GROUP

			return bOK;
		}



		/// <summary>
		/// The base gets the first chance at each attribute; only names it rejects are handled
		/// here. A known name with an unknown value, such as FILLDIRECTION="DIAGONAL", is ignored
		/// but still returns true. An unknown name returns false.
		/// </summary>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				if (strName == "MUTEX")
				{
					m_bMutex = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "WEB_INITIAL_STATE")
				{
					if (strValue=="ALWAYS_EXPANDED")
						this.WebLayout.InitialState = CheckboxWebLayout.InitialStateValue.AlwaysExpanded;
					else if (strValue=="EXPANDED_WHEN_NO_DATA")
						this.WebLayout.InitialState = CheckboxWebLayout.InitialStateValue.ExpandedWhenNoDataPresent;
					else if (strValue=="NEVER_EXPANDED")
						this.WebLayout.InitialState = CheckboxWebLayout.InitialStateValue.NeverExpanded;
				}
				else if (strName == "WEB_COLLAPSE_ON_ENTRY")
				{
					WebLayout.CollapseOnEntry = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "WEBGROUP")
				{
					this.WebLayout.WebGroup = strValue;
				}
				else if (strName == "WEBDESCRIPTION")
				{
					this.WebLayout.WebDescription = strValue;
				}
				else if (strName == "WEBDESCRIPTION_DISPLAY")
				{
					if (strValue=="ABOVE")
						this.WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above;
					else if (strValue=="BELOW")
						this.WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below;
				}
				else if (strName == "WEBCAPTION_DISPLAY")
				{
					if (strValue == "DISPLAY")
						this.WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display;
					else if (strValue == "HIDE")
						this.WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide;
				}
				else if (strName == "COLUMNCOUNT")
				{
					// Convert.ToInt32 throws for text that is not numeric; there is no range
					// check.
					ColumnCount = Convert.ToInt32(strValue);
				}
				else if (strName == "FILLDIRECTION")
				{
					if (strValue == "LEFT_TO_RIGHT")
						this.FillDirection = FillDirectionValue.LeftToRight;
					else if (strValue == "TOP_TO_BOTTOM")
						this.FillDirection = FillDirectionValue.TopToBottom;
				}
				else
					return false;
			}
			return true; //OK
		}


		#endregion


		#region Internal Children

		/// <summary>
		/// The name match ignores case, so "checkbox" also creates a Checkbox. Other types are left
		/// to the base.
		/// </summary>
		internal override FormObject CreateChild(string strObjectType)
		{
			if (string.Compare(strObjectType, "CHECKBOX", StringComparison.OrdinalIgnoreCase) == 0)
				return new Checkbox();
			else
				return base.CreateChild (strObjectType);
		}

		internal override bool AddObject(FormObject xObj)
		{
			if (!base.AddObject (xObj))
			{
				// Only objects whose exact type is Checkbox are accepted; subclasses fall through
				// to return false.
				if (xObj.GetType() == typeof(Checkbox))
				{
					Checkbox xBox = (Checkbox) xObj;
					m_xBoxes.Add (xBox);
					if (_BoxInkAddedEH == null)
						_BoxInkAddedEH = new EventHandler (HandleBoxInkAdded);
					xBox.InkAdded += _BoxInkAddedEH;

					// A position of 0 is treated as not set yet. For example, a group at (0,0)
					// with size 0x0, given a box at (10,20) sized 30x15, first gets width -10 and
					// X 10. The right-edge check then sets the width to 40-10 = 30, so the group
					// matches the box exactly.
					if ((this.Position.X == 0) || (xBox.Position.X < this.Position.X))
					{
						this.Size.Width += this.Position.X - xBox.Position.X;
						this.Position.X = xBox.Position.X;
					}
					if ((this.Position.Y == 0) || (xBox.Position.Y < this.Position.Y))
					{
						this.Size.Height += this.Position.Y - xBox.Position.Y;
						this.Position.Y = xBox.Position.Y;
					}
					// A second box at (5,20) sized 30x15 moves X to 5 and grows the width by 5 to
					// 35, so the group spans 5 to 40. The right-edge check then finds nothing to
					// extend.
					if ((xBox.Position.X + xBox.Size.Width) > (this.Position.X + this.Size.Width))
					{
						this.Size.Width = (xBox.Position.X + xBox.Size.Width) - this.Position.X;
					}
					if ((xBox.Position.Y + xBox.Size.Height) > (this.Position.Y + this.Size.Height))
					{
						this.Size.Height = (xBox.Position.Y + xBox.Size.Height) - this.Position.Y;
					}

				}
				else
					return false;
			}
			return true;
		}




		#endregion

		//IMPLEMENTATION
		private ArrayList			m_xBoxes = new ArrayList();
		/// <summary>
		/// Stores how many columns the boxes are laid out in; it is read and written through
		/// ColumnCount and set from COLUMNCOUNT.
		/// </summary>
		private int					m_nColumnCount = 1; //private member to be left alone.
		/// <summary>
		/// Holds whether the boxes are mutually exclusive. It decides how Value is computed and
		/// whether siblings are unchecked.
		/// </summary>
		private bool				m_bMutex;
		//webui properties
        protected CheckboxWebLayout _WebLayout = new CheckboxWebLayout();


		#region Public Properties

		/// <summary>
		/// When the boxes are not exclusive, the value is built from the boxes in list order. For
		/// boxes valued "A", "" and "C", the buffer becomes "A,C," and the trailing comma is cut to
		/// give "A,C". If every box is empty, the result is "".
		/// </summary>
		public override string Value
		{
			get
			{
				if (this.m_bMutex)
					return base.Value;
				StringBuilder xBuffer = new StringBuilder();
				foreach(Checkbox xBox in m_xBoxes)
				{
					//value is comma sepped box values if box value is non-empty
					//otherwise, it's blank.
					if (!string.IsNullOrEmpty(xBox.Value))
					{
						xBuffer.Append(xBox.Value);
						xBuffer.Append(",");
					}
				}
				if (xBuffer.Length > 1)
					return xBuffer.ToString(0, xBuffer.Length-1);
				return "";
			}
			set
			{
				// The setter always writes the base value, even when the getter builds the value
				// from the boxes.
				base.Value = value; //allow setting for single mutex
			}
		}

		/// <summary>
		/// Nothing happens unless the lock state actually changes. In that case each box receives
		/// the same state before LockChanged is raised.
		/// </summary>
		public override bool Locked
		{
			get
			{
				return base.Locked;
			}
			set
			{
				if (base.Locked != value)
				{
					base.Locked = value;
					foreach(Checkbox xBox in m_xBoxes)
						xBox.Locked = value;
					if (this.LockChanged != null)
					{
						this.LockChanged(this, null);
					}
				}
			}
		}

		public override System.Drawing.Color HighlightColor
		{
			get
			{
				return base.HighlightColor;
			}
			set 
			{
				base.HighlightColor = value;
				// The redraw and highlight events are raised only when both highlight flags are
				// set; otherwise the color is stored without any notification.
				if (_bHighlight && _bHighlightChange)
				{
					if (this.ControlNeedsRedraw != null)
					{
						this.ControlNeedsRedraw(this, null);
					}
					if (this.HighlightChanged != null)
					{
						this.HighlightChanged(this, null);
					}
				}
			}

		}

		public override System.Drawing.Color HighlightRectangleColor
		{
			get
			{
				return base.HighlightRectangleColor;
			}
			set 
			{
				base.HighlightRectangleColor = value;
				if (_bHighlight && _bHighlightChange)
				{
					if (this.ControlNeedsRedraw != null)
					{
						this.ControlNeedsRedraw(this, null);
					}
					if (this.HighlightChanged != null)
					{
						this.HighlightChanged(this, null);
					}
				}
			}

		}

		internal override Rect HighlightRectangle
		{
			get
			{
				return base.HighlightRectangle;
			}
			set
			{
				base.HighlightRectangle = value; //guaranteed to be the top rect
				if (_bHighlight && _bHighlightChange)
				{
					if (this.ControlNeedsRedraw != null)
					{
						this.ControlNeedsRedraw(this, null);
					}
					if (this.HighlightChanged != null)
					{
						this.HighlightChanged(this, null);
					}
				}
			}
		}

		public override bool Highlight
		{
			get
			{
				return base.Highlight;
			}
			set
			{
				// Events are raised only on a real change, so setting the same value again causes
				// no redraw.
				if (base.Highlight != value)
				{
					base.Highlight = value;
					if (this.ControlNeedsRedraw != null)
					{
						this.ControlNeedsRedraw(this, null);
					}
					if (this.HighlightChanged != null)
					{
						this.HighlightChanged(this, null);
					}
				}
			}
		}


		internal override FormControl NextTabStop
		{
			get
			{
				return base.NextTabStop;
			}
			// The group's own field and each box get the same target, so tabbing out of any box
			// goes to the same control.
			set
			{
				m_xNextTabStop = value;
				foreach(Checkbox xBox in m_xBoxes)
				{
					xBox.NextTabStop = value;
				}
			}
		}

		internal override FormControl PrevTabStop
		{
			get
			{
				return base.PrevTabStop;
			}
			set
			{
				m_xPrevTabStop = value;
				foreach(Checkbox xBox in m_xBoxes)
				{
					xBox.PrevTabStop = value;
				}
			}
		}

		public bool MutuallyExclusive
		{
			get {return m_bMutex;}
			internal set {m_bMutex = value;}
		}

		/// <summary>
		/// Returns a read-only wrapper, so callers cannot add or remove boxes through it.
		/// </summary>
		public ArrayList Boxes
		{
			get
			{
				return ArrayList.ReadOnly(m_xBoxes);
			}
		}

		/// <summary>
		/// Unlike AddObject, this only appends the box: it does not hook the box's ink event and
		/// does not grow the group's bounds.
		/// </summary>
		internal void AddBox(Checkbox cb)
		{
			m_xBoxes.Add(cb);
		}
	
		public int ColumnCount
		{
			get { return m_nColumnCount; }
			// No validation is done; the value is stored as given.
			internal set
			{
				m_nColumnCount = value;
			}
		}

		private FillDirectionValue _FillDirection = FillDirectionValue.LeftToRight;
		public FillDirectionValue FillDirection
		{
			get
			{
				return _FillDirection;
			}
			internal set
			{
				_FillDirection = value;
			}
		}

		public CheckboxWebLayout WebLayout
		{
			get
			{
				return _WebLayout;
			}
			internal set
			{
				_WebLayout = value;
			}
		}


		#endregion
	}
}
