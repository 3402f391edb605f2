// The Checkbox class is a member of the FormControl class family, and represents fields
// that can be filled with check marks and X's. A group of Checkbox objects are contained
// by a CheckboxGroup object.
//-----------------------------------------------------------------------------------------
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalroVel.MiForms
{
	[Serializable]
	public class Checkbox : FormControl
	{
		#region Delegates/Events
		internal override event EventHandler DataChanged;
		internal override event EventHandler ControlNeedsRedraw;
		internal override event EventHandler HighlightChanged;
		internal override event EventHandler InkAdded;
		#endregion Delegates/Events

		internal Checkbox() : base()
		{
			// Overridden variables
			m_bInkTestCapable = true;
			m_bEraseTestCapable = true;
			m_bTouchTestCapable = true;
		}

		#region Properties
		internal override Rect HighlightRectangle
		{
			get { return base.HighlightRectangle; }
			set
			{
				base.HighlightRectangle = value;

				// Events fire only while highlighted and when highlight changes are enabled;
				// otherwise the value is stored with no redraw.
				if (_bHighlight && _bHighlightChange)
				{
					if (ControlNeedsRedraw != null)
						ControlNeedsRedraw(this, null);

					if (HighlightChanged != null)
						HighlightChanged(this, null);
				}
			}
		}

		public override System.Drawing.Color HighlightColor
		{
			get { return base.HighlightColor; }
			set
			{
				base.HighlightColor = value;

				if (_bHighlight && _bHighlightChange)
				{
					if (ControlNeedsRedraw != null)
						ControlNeedsRedraw(this, null);

					if (HighlightChanged != null)
						HighlightChanged(this, null);
				}
			}
		}

		public override System.Drawing.Color HighlightRectangleColor
		{
			get { return base.HighlightRectangleColor; }
			set
			{
				base.HighlightRectangleColor = value;

				if (_bHighlight && _bHighlightChange)
				{
					if (ControlNeedsRedraw != null)
						ControlNeedsRedraw(this, null);

					if (HighlightChanged != null)
						HighlightChanged(this, null);
				}
			}
		}

		public override bool Highlight
		{
			get { return base.Highlight; }
			set
			{
				// Events fire only on a real change, so setting the same value again triggers no
				// redraw.
				if (base.Highlight != value)
				{
					base.Highlight = value;

					if (ControlNeedsRedraw != null)
						ControlNeedsRedraw(this, null);

					if (HighlightChanged != null)
						HighlightChanged(this, null);
				}
			}
		}
		#endregion Properties

		#region Overridden Methods

		public override FormPage ParentPage { get { return ((FormPage)this.Parent.Parent); } }
		#endregion Overridden Methods

		#region Public Methods
		public override void AddInk(Stroke xStroke)
		{
			//if active Ink data is null, create a new instance and attach the
			//ink capturing module to it.
			//Note that creating new ink data deletes the previously stored 
			//ink data for this control unless an audit trail is kept.
			if (m_xCurrentInkData == null)
			{
				// A new ink session starts on the first stroke after a blank. Unless both audit
				// flags are set, earlier ink is discarded.
				m_xCurrentInkData = new InkData(ParentForm.CurrentCredentials.Username);
				if (!KeepAuditTrail || !(((CheckboxGroup)Parent).KeepAuditTrail))
					m_xInkData.Clear();
				m_xInkData.Add(m_xCurrentInkData);
			}

			// The stroke is cloned so the caller's stroke stays separate from the one held in the
			// ink history.
			Stroke xStrokeClone = Stroke.Clone(xStroke);
			m_xCurrentInkData.AddStroke(ref xStrokeClone);

			// A scribble-out stores a Data whose Value is left unset, which SetCurrentData treats
			// as the blank state. It also ends the current ink session.
			if (xStroke.Gesture == Stroke.GestureType.ScribbleOut)
			{
				Data xData = m_xParentForm.CreateData();
				xData.EntryMode = DataEntryMode.Ink;
				SetCurrentData(xData);
			}
			else if ((CurrentData == null) || (CurrentData.Value != DesignValue))
			{
				Data xData = m_xParentForm.CreateData();
				xData.Value = DesignValue;
				xData.RecoConfidence = 100.0f;
				xData.RecoEngine = "N/A";
				xData.EntryMode = DataEntryMode.Ink;
				SetCurrentData(xData);
			}
			else if (ControlNeedsRedraw != null)
				ControlNeedsRedraw(this, null);

			if (InkAdded != null)
				InkAdded(this, null);
		}

		// this function can be called as a result of a mouse down event (Desktop) or as
		// a result of clicking on a checked checkbox (WPF) - in either case place a blank Data
		internal void MutexToggleOff(DataEntryMode xDataEntryMode)
		{
			Data xBlankData = m_xParentForm.CreateData();
			xBlankData.Value = "";
			xBlankData.RecoEngine = "N/A";
			xBlankData.RecoConfidence = 100.0f;
			xBlankData.EntryMode = xDataEntryMode;

			// Unlike SetCurrentData, this checks only the box's own audit flag and raises no
			// events; the caller handles notification.
			if (!KeepAuditTrail)
				m_xData.Clear();

			m_xData.Add(TalroVel.MiForms.Data.Clone(xBlankData));

			// Clearing the ink session means the next stroke starts a fresh InkData.
			CurrentInkData = null;
		}
		#endregion Public Methods

		#region Methods
		public override void SetCurrentData(Data xData)
		{
			// The Checkbox either has DesignValue (check) or an empty string (--- X's are empty strings)
			if ((xData.Value != DesignValue) && (!string.IsNullOrEmpty(xData.Value)))
				return;

			if (string.IsNullOrEmpty(xData.Value))
				m_xCurrentInkData = null;	// Checkbox will get no more ink

			bool bToggleOffMutexCheckbox = false;
			// Taken before the new entry is added, so it compares against the value the box held
			// until now.
			if (string.IsNullOrEmpty(xData.Value) && (Value == DesignValue))
				bToggleOffMutexCheckbox = true;

			// Also computed before the add; Value reflects the previous entry here.
			bool bTriggerChange = Value != xData.Value;

			// Without an audit trail on both this box and its group, history is cut to the single
			// newest entry.
			if (!KeepAuditTrail || !(((CheckboxGroup)Parent).KeepAuditTrail))
				m_xData.Clear();

			m_xData.Add(TalroVel.MiForms.Data.Clone(xData));

			CheckboxGroup xParentGroup = (CheckboxGroup)m_xParent;
			// In a mutually exclusive group, the group handles redraw and change notification
			// through ChildSetData, so this branch raises no events itself.
			if (xParentGroup.MutuallyExclusive)
			{
				// will only get here if a check (Data.Value=DesignValue) was placed on a string of X's 
				if (xData.Value == DesignValue)
					xParentGroup.ChildSetData(this, xData, true);

				// toggle checkbox off by adding an X
				// entry mode may be toggle from a group erase ---- 
				if (bToggleOffMutexCheckbox)
					xParentGroup.ChildSetData(this, xData, false);
			}
			else
			{
				if (ControlNeedsRedraw != null)
					ControlNeedsRedraw(this, null);

				if (bTriggerChange)
				{ // Changed notification up the tree (notify ParentGroup)
					if (this.DataChanged != null)
						this.DataChanged(this, null);

					if (!(((CheckboxGroup)m_xParent).MutuallyExclusive))
						xParentGroup.TriggerDataChange();
				}

			}
		}

		internal override void MergeFrom(FormObject xObj)
		{
			Checkbox xMFCtl = (xObj as Checkbox);

			if (xMFCtl != null)
			{
				Geometry = TalroVel.MiForms.Geometry.Clone(xMFCtl.Geometry);

				// The highlight rectangle is rebuilt from the merged geometry so it tracks the
				// incoming position and size.
				_HighlightRectangle.Location.X = Position.X;
				_HighlightRectangle.Location.Y = Position.Y;
				_HighlightRectangle.Size.Width = Size.Width;
				_HighlightRectangle.Size.Height = Size.Height;

				m_nTabOrder = xMFCtl.TabOrder;
				m_strDescription = xMFCtl.Description;
				m_strCaption = xMFCtl.Caption;
				m_strDesignValue = xMFCtl.DesignValue;
				WebLayout.CaptionDisplay = xMFCtl.WebLayout.CaptionDisplay;
				WebLayout.DescriptionDisplay = xMFCtl.WebLayout.DescriptionDisplay;
				WebLayout.WebDescription = xMFCtl.WebLayout.WebDescription;
				WebLayout.WebGroup = xMFCtl.WebLayout.WebGroup;

				// Entry and ink histories are combined rather than replaced, so no copy loses
				// entries.
				m_xData = ParentForm.MergeAndSortData(m_xData, xMFCtl.Data);
				m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData, xMFCtl.InkData);
			}
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
				return false;

			// The mergeable version leaves out layout and design attributes; MergeFrom takes those
			// from the other copy.
			if (!bMergeableVersion)
			{
				xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
				xXMLWriter.WriteAttributeString("POSITION", Geometry.Position);
				xXMLWriter.WriteAttributeString("SIZE", Geometry.Size);
				xXMLWriter.WriteAttributeString("TAB_ORDER", m_nTabOrder.ToString());
				xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
				xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);
				xXMLWriter.WriteAttributeString("VALUE", m_strDesignValue);
			}

			return true;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// An excluded control still counts as written, so the caller's build carries on.
			if (!_IncludeInXML)
				return true;

			xXMLWriter.WriteStartElement("CHECKBOX");

			bool bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

			if (bSuccess)
				bSuccess = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			// The element is always closed, even after a failed write, to keep the XML nesting
			// balanced.
			xXMLWriter.WriteEndElement();

			return bSuccess;
		}

		internal override bool HandleControlKey(Keys xkey, ref FormControl xctl)
		{
			switch (xkey)
			{
				case Keys.Right:
				case Keys.Down:
					// Go to next checkbox/group
					xctl = ((CheckboxGroup)Parent).GetNextBox(this, true);
					return true;
				case Keys.Left:
				case Keys.Up:
					// Go to prev checkbox/group
					xctl = ((CheckboxGroup)Parent).GetNextBox(this, false);
					return true;
				default:
					return false;
			}

		}

		// check, x, or erase the box 
		internal override void HandleKey(char ckey)
		{
			// Space, Enter or newline toggles the box: empty becomes DesignValue, anything else
			// becomes empty.
			if (ckey == ' ' || ckey == '\n' || ckey == '\r')
			{
				Data formData = ParentForm.CreateData();
				formData.EntryMode = DataEntryMode.Keyboard;
				formData.Value = ((string.IsNullOrEmpty(Value))
					? DesignValue
					: "");

				SetCurrentData(formData);
			}
		}
		#endregion Methods
	}
}
