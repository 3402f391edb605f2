/*
 * Shows one form field at a time in a verification panel: its ink is drawn scaled in a picture
 * box, and beside it sits an editor picked by field type (text box, drop-down list, or one check
 * or radio control per box). ShowField is the entry point. It picks and fills the editor, and the
 * _bUpdating flag keeps those fills from firing the change handlers that write user edits back to
 * the field. Move walks the field tab-stop chain, skips fields the tab behavior does not want,
 * turns the page and focuses the new editor. The clipboard and checkbox helpers act only on
 * whichever editor currently sits inside pnlEdit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Verification panel of the component: the focused field's ink beside an editor for its value
	/// (text, list or checkboxes). Tab and Shift+Tab move between fields as TabBehavior and
	/// TabCTextBehavior say; the arrows move between checkboxes. Edits are stored as keyboard data.
	/// </summary>
	public class UCVerification : UserControl
	{
		private Label lblField;
		private Label lblImage;
		private Label lblText;
		private PictureBox pbInk;
		private Panel pnlEdit;
		private TabLockedInkEdit txtValue;
		private TabLockedFlatCombo cbValue;
		private TabLockedButton btnRecognize;

		/// <summary>
		/// Index i here matches Boxes[i] of the shown checkbox group. The value refresh and check
		/// navigation rely on that order. These controls are created per group and disposed in
		/// ClearEditors.
		/// </summary>
		private readonly List<Control> _CheckControls = new List<Control>();
		private MiFormsComponent _Component;
		private FormControl _CurrentControl;
		private VerificationTabBehavior _TabBehavior = VerificationTabBehavior.NextField;
		private VerificationTabCTextBehavior _TabCTextBehavior = VerificationTabCTextBehavior.AdvanceToLowConfidence;
		/// <summary>
		/// Set while values are put into the editors, so that is not taken as the user's edit.
		/// </summary>
		private bool _bUpdating;

		public UCVerification()
		{
			InitializeComponent();
		}

		/// <summary>
		/// txtValue and cbValue are built once and moved in and out of pnlEdit. The rest of the
		/// class tells which editor is shown by checking whether its Parent is pnlEdit. The final
		/// ShowField(null, true) starts the panel empty, with the recognize button disabled.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblField = new Label();
			this.lblImage = new Label();
			this.lblText = new Label();
			this.pbInk = new PictureBox();
			this.pnlEdit = new Panel();
			this.txtValue = new TabLockedInkEdit();
			this.cbValue = new TabLockedFlatCombo();
			this.btnRecognize = new TabLockedButton();
			this.SuspendLayout();

			this.lblField.Dock = DockStyle.Top;
			this.lblField.Height = 18;
			this.lblField.Name = "lblField";

			this.lblImage.Location = new System.Drawing.Point(4, 22);
			this.lblImage.Size = new System.Drawing.Size(240, 16);
			this.lblImage.Text = Globals.rm.GetString("Image Description");
			this.pbInk.Location = new System.Drawing.Point(4, 40);
			this.pbInk.Size = new System.Drawing.Size(240, 60);
			this.pbInk.BackColor = System.Drawing.Color.White;
			this.pbInk.BorderStyle = BorderStyle.FixedSingle;
			this.pbInk.Name = "pbInk";
			this.pbInk.Paint += new PaintEventHandler(this.pbInk_Paint);

			this.lblText.Location = new System.Drawing.Point(252, 22);
			this.lblText.Size = new System.Drawing.Size(240, 16);
			this.lblText.Text = Globals.rm.GetString("Transcribed Text");
			this.pnlEdit.Location = new System.Drawing.Point(252, 40);
			this.pnlEdit.Size = new System.Drawing.Size(240, 60);
			this.pnlEdit.AutoScroll = true;
			this.pnlEdit.Name = "pnlEdit";

			this.txtValue.Dock = DockStyle.Fill;
			this.txtValue.InkMode = Microsoft.Ink.InkMode.Disabled;
			this.txtValue.VerificationParent = this;
			this.txtValue.TextChanged += new EventHandler(this.txtValue_TextChanged);

			this.cbValue.Dock = DockStyle.Top;
			this.cbValue.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbValue.VerificationParent = this;
			this.cbValue.SelectedIndexChanged += new EventHandler(this.cbValue_SelectedIndexChanged);

			this.btnRecognize.Location = new System.Drawing.Point(500, 40);
			this.btnRecognize.Size = new System.Drawing.Size(100, 23);
			this.btnRecognize.Text = Globals.rm.GetString("Recognize Ink");
			this.btnRecognize.VerificationParent = this;
			this.btnRecognize.Click += new EventHandler(this.btnRecognize_Click);

			this.Controls.Add(this.btnRecognize);
			this.Controls.Add(this.pnlEdit);
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.pbInk);
			this.Controls.Add(this.lblImage);
			this.Controls.Add(this.lblField);
			this.Name = "UCVerification";
			this.ResumeLayout(false);
			ShowField(null, true);
		}

		internal MiFormsComponent Component
		{
			get { return _Component; }
			set { _Component = value; }
		}

		/// <summary>
		/// The field shown: a field, never one of its boxes or checkboxes.
		/// </summary>
		internal FormControl CurrentControl
		{
			get { return _CurrentControl; }
		}

		internal VerificationTabBehavior TabBehavior
		{
			get { return _TabBehavior; }
			set { _TabBehavior = value; }
		}

		internal VerificationTabCTextBehavior TabCTextBehavior
		{
			get { return _TabCTextBehavior; }
			set { _TabCTextBehavior = value; }
		}

		/// <summary>
		/// Shows xControl (a box or checkbox shows its field). With bFormClose, or no control, the
		/// panel is emptied.
		/// </summary>
		internal void ShowField(FormControl xControl, bool bFormClose)
		{
			// If a box's parent is not a FormControl, xControl becomes null, and the panel is
			// emptied below.
			if (xControl is CTextBox || xControl is Checkbox)
				xControl = xControl.Parent as FormControl;
			if (bFormClose || xControl == null)
			{
				_CurrentControl = null;
				lblField.Text = "";
				ClearEditors();
				btnRecognize.Enabled = false;
				pbInk.Invalidate();
				return;
			}

			// A new field rebuilds the editor. Refreshing the same field only updates values,
			// which keeps the caret and focus where they are.
			bool bNewField = !ReferenceEquals(xControl, _CurrentControl);
			_CurrentControl = xControl;
			lblField.Text = string.IsNullOrEmpty(xControl.Caption) ? xControl.Name : xControl.Caption;
			// These are the same two field types that btnRecognize_Click can act on.
			btnRecognize.Enabled = (xControl is CTextField || xControl is Freeform) && !xControl.Locked;
			pbInk.Invalidate();

			// Setting Text, SelectedIndex or Checked below raises the change events. The flag
			// makes those handlers return at once, and finally clears it even if a Show method
			// throws.
			_bUpdating = true;
			try
			{
				if (xControl is CheckboxGroup)
					ShowCheckboxes((CheckboxGroup)xControl, bNewField);
				else if (xControl is Picklist)
					ShowPicklist((Picklist)xControl, bNewField);
				else
					ShowText(xControl, bNewField);
			}
			finally
			{
				_bUpdating = false;
			}
		}

		private void ClearEditors()
		{
			// Controls.Clear removes txtValue and cbValue without disposing them, so they can be
			// reused. Only the generated check controls are disposed.
			pnlEdit.Controls.Clear();
			foreach (Control xCheck in _CheckControls)
				xCheck.Dispose();
			_CheckControls.Clear();
		}

		private void ShowText(FormControl xControl, bool bNewField)
		{
			// The text editor is put back when the field changes, or when another editor type
			// occupies the panel.
			if (bNewField || txtValue.Parent != pnlEdit)
			{
				ClearEditors();
				pnlEdit.Controls.Add(txtValue);
			}
			txtValue.ReadOnly = xControl.Locked;
			// Only a different value is written, so the caret stays where the user types.
			if (txtValue.Text != xControl.Value)
			{
				txtValue.Text = xControl.Value;
				txtValue.SelectionStart = txtValue.Text.Length;
			}
		}

		private void ShowPicklist(Picklist xPicklist, bool bNewField)
		{
			if (bNewField || cbValue.Parent != pnlEdit)
			{
				ClearEditors();
				pnlEdit.Controls.Add(cbValue);
			}
			cbValue.Items.Clear();
			// Each tuple shows the item at nOffset, or item 0 when the picklist has no data paths.
			// A tuple too short for the offset adds an empty entry, so combo indexes stay equal to
			// ValueTuples indexes, which SetValueByIndex relies on.
			int nOffset = xPicklist.DataPaths.Count > 0 ? xPicklist.GetTupleOffset() : 0;
			foreach (PicklistValueTuple xTuple in xPicklist.ValueTuples)
			{
				PicklistValueTupleItem xItem = nOffset < xTuple.Tuple.Count ? xTuple.Tuple[nOffset] as PicklistValueTupleItem : null;
				cbValue.Items.Add(xItem != null ? xItem.Value : "");
			}
			// A ValueIndex of -1, or one past the list, leaves nothing selected.
			cbValue.SelectedIndex = (xPicklist.ValueIndex >= 0 && xPicklist.ValueIndex < cbValue.Items.Count) ? xPicklist.ValueIndex : -1;
			cbValue.Enabled = !xPicklist.Locked;
		}

		/// <summary>
		/// One check control per box, radio buttons where the group allows only one choice.
		/// </summary>
		private void ShowCheckboxes(CheckboxGroup xGroup, bool bNewField)
		{
			// The controls are rebuilt only on a new field or a changed box count. Otherwise the
			// existing ones are reused and only their check state is refreshed.
			if (bNewField || _CheckControls.Count != xGroup.Boxes.Count)
			{
				ClearEditors();
				int nTop = 0;
				foreach (Checkbox xBox in xGroup.Boxes)
				{
					ButtonBase xCheck;
					if (xGroup.MutuallyExclusive)
					{
						TabLockedRadioButton xRadio = new TabLockedRadioButton();
						xRadio.VerificationParent = this;
						xRadio.FormControl = xBox;
						// Radio buttons of the panel are not grouped by WinForms, so each change
						// goes through the group's own exclusivity.
						xRadio.AutoCheck = false;
						xRadio.Click += new EventHandler(this.check_Click);
						xCheck = xRadio;
					}
					else
					{
						TabLockedCheckbox xCheckbox = new TabLockedCheckbox();
						xCheckbox.VerificationParent = this;
						xCheckbox.FormControl = xBox;
						xCheckbox.AutoCheck = false;
						xCheckbox.Click += new EventHandler(this.check_Click);
						xCheck = xCheckbox;
					}
					xCheck.Text = string.IsNullOrEmpty(xBox.Caption) ? xBox.DesignValue : xBox.Caption;
					xCheck.Location = new System.Drawing.Point(2, nTop);
					xCheck.Width = pnlEdit.Width - 24;
					// Each control is placed below the previous one, in box order. The panel's
					// AutoScroll lets a long group scroll.
					nTop += xCheck.Height;
					pnlEdit.Controls.Add(xCheck);
					_CheckControls.Add(xCheck);
				}
			}
			for (int i = 0; i < _CheckControls.Count; i++)
			{
				Checkbox xBox = (Checkbox)xGroup.Boxes[i];
				// A box counts as checked only when its value equals a non-empty design value.
				// With DesignValue "Y" and Value "Y" it is checked. With an empty DesignValue it
				// never is, even when Value is also empty.
				bool bChecked = xBox.Value == xBox.DesignValue && !string.IsNullOrEmpty(xBox.DesignValue);
				if (_CheckControls[i] is RadioButton)
					((RadioButton)_CheckControls[i]).Checked = bChecked;
				else
					((CheckBox)_CheckControls[i]).Checked = bChecked;
				_CheckControls[i].Enabled = !xGroup.Locked;
			}
		}

		private void txtValue_TextChanged(object sender, EventArgs e)
		{
			// An edit that leaves the text equal to the field's value creates no new data entry.
			if (_bUpdating || _CurrentControl == null || _CurrentControl.Locked || txtValue.Text == _CurrentControl.Value)
				return;
			Data xData = _CurrentControl.ParentForm.CreateData();
			xData.Value = txtValue.Text;
			xData.EntryMode = DataEntryMode.Keyboard;
			_CurrentControl.SetCurrentData(xData);
		}

		private void cbValue_SelectedIndexChanged(object sender, EventArgs e)
		{
			Picklist xPicklist = _CurrentControl as Picklist;
			// An unchanged index, such as one set by ShowPicklist's own refresh, is not written
			// back.
			if (_bUpdating || xPicklist == null || cbValue.SelectedIndex == xPicklist.ValueIndex)
				return;
			xPicklist.SetValueByIndex(cbValue.SelectedIndex);
		}

		/// <summary>
		/// A click turns the box's check on or off: checked stores the box's design value, unchecked
		/// an empty value.
		/// </summary>
		private void check_Click(object sender, EventArgs e)
		{
			// The sender's FormControl is the Checkbox attached in ShowCheckboxes. With AutoCheck
			// off, the click itself does not change Checked; the visible state comes from
			// ShowCheckboxes reading the box value.
			Checkbox xBox = (sender is TabLockedCheckbox) ? (Checkbox)((TabLockedCheckbox)sender).FormControl : (Checkbox)((TabLockedRadioButton)sender).FormControl;
			if (_bUpdating || xBox.Locked)
				return;
			Data xData = xBox.ParentForm.CreateData();
			// This is a toggle. With DesignValue "X", a value of "X" becomes "" and a value of ""
			// becomes "X". Clicking an already checked radio button therefore clears it as well.
			xData.Value = (xBox.Value == xBox.DesignValue) ? "" : xBox.DesignValue;
			xData.EntryMode = DataEntryMode.Keyboard;
			xBox.SetCurrentData(xData);
		}

		private void btnRecognize_Click(object sender, EventArgs e)
		{
			if (_Component == null)
				return;
			if (_CurrentControl is CTextField)
				_Component.RecognizeCTextField((CTextField)_CurrentControl);
			else if (_CurrentControl is Freeform)
				_Component.RecognizeFreeform((Freeform)_CurrentControl);
		}

		/// <summary>
		/// Draws the field's ink scaled into the picture, keeping its shape.
		/// </summary>
		private void pbInk_Paint(object sender, PaintEventArgs e)
		{
			// A zero or negative field size would make the scale below divide by zero, so nothing
			// is drawn.
			if (_CurrentControl == null || _CurrentControl.Size.Width <= 0 || _CurrentControl.Size.Height <= 0)
				return;
			// Taking the smaller ratio fits both the width and the height of the field into the
			// picture, keeping its aspect ratio.
			double nScale = Math.Min(pbInk.ClientSize.Width / _CurrentControl.Size.Width, pbInk.ClientSize.Height / _CurrentControl.Size.Height);
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			foreach (Stroke xStroke in AllInkOf(_CurrentControl))
			{
				if (xStroke.Deleted || xStroke.Points.Count == 0)
					continue;
				System.Drawing.PointF[] axPoints = new System.Drawing.PointF[xStroke.Points.Count];
				for (int i = 0; i < axPoints.Length; i++)
				{
					Point xPoint = (Point)xStroke.Points[i];
					// Points are shifted so that the field's position becomes the origin, then
					// scaled.
					axPoints[i] = new System.Drawing.PointF((float)((xPoint.X - _CurrentControl.Position.X) * nScale), (float)((xPoint.Y - _CurrentControl.Position.Y) * nScale));
				}
				// Transparency is capped at 255 and inverted into alpha: 0 draws fully opaque and
				// 255 fully transparent.
				System.Drawing.Color xColor = System.Drawing.Color.FromArgb(255 - (int)Math.Min(xStroke.Transparency, 255), xStroke.Color.ToSystemColor());
				// The pen width comes from the stroke width divided by this constant and is never
				// thinner than 1 pixel.
				using (System.Drawing.Pen xPen = new System.Drawing.Pen(xColor, (float)Math.Max(1.0, xStroke.Width / 26.45833333333334)))
				{
					// DrawLines needs at least two points, so a single-point stroke is drawn as a
					// tiny ellipse.
					if (axPoints.Length == 1)
						e.Graphics.DrawEllipse(xPen, axPoints[0].X, axPoints[0].Y, 1, 1);
					else
						e.Graphics.DrawLines(xPen, axPoints);
				}
			}
		}

		private static ArrayList AllInkOf(FormControl xControl)
		{
			// The field's own ink comes first, followed by the ink of each of its boxes.
			ArrayList xStrokes = xControl.AllInk();
			if (xControl is CTextField)
			{
				foreach (CTextBox xBox in ((CTextField)xControl).Boxes)
					xStrokes.AddRange(xBox.AllInk());
			}
			else if (xControl is CheckboxGroup)
			{
				foreach (Checkbox xBox in ((CheckboxGroup)xControl).Boxes)
					xStrokes.AddRange(xBox.AllInk());
			}
			return xStrokes;
		}

		#region Clipboard
		internal bool CopyValueToClipBoard()
		{
			// Null means no text-bearing editor is shown. Empty text still reports success but
			// leaves the clipboard untouched.
			string strText = EditText(true);
			if (strText == null)
				return false;
			if (strText.Length > 0)
				Clipboard.SetText(strText);
			return true;
		}

		internal bool CutValueToClipBoard()
		{
			// Only an editable text editor can be cut from. Combo text can be copied but not cut.
			if (!txtValue.Visible || txtValue.Parent != pnlEdit || txtValue.ReadOnly)
				return false;
			if (!CopyValueToClipBoard())
				return false;
			// Only the selection is removed if there is one, otherwise the whole text.
			// txtValue_TextChanged then stores the result as the field's value.
			if (txtValue.SelectionLength > 0)
				txtValue.SelectedText = "";
			else
				txtValue.Text = "";
			return true;
		}

		internal bool PasteValueFromClipBoard()
		{
			if (txtValue.Parent != pnlEdit || txtValue.ReadOnly || !Clipboard.ContainsText())
				return false;
			// This replaces the selection, or inserts at the caret, and TextChanged stores the new
			// text.
			txtValue.SelectedText = Clipboard.GetText();
			return true;
		}

		/// <summary>
		/// The selected text of the editor shown, or all of it; null when no text editor is shown.
		/// </summary>
		private string EditText(bool bSelection)
		{
			if (txtValue.Parent == pnlEdit)
				return (bSelection && txtValue.SelectionLength > 0) ? txtValue.SelectedText : txtValue.Text;
			if (cbValue.Parent == pnlEdit)
				return cbValue.Text;
			return null;
		}
		#endregion Clipboard

		#region Navigation
		/// <summary>
		/// Moves to the next field. Inside a constrained text field, unless bLeaveField is set,
		/// Tab first steps through its low-confidence characters when TabCTextBehavior asks for it.
		/// </summary>
		internal void NextField(bool bLeaveField)
		{
			Move(true, bLeaveField);
		}

		internal void PreviousField(bool bLeaveField)
		{
			Move(false, bLeaveField);
		}

		private void Move(bool bForward, bool bLeaveField)
		{
			if (_Component == null || _CurrentControl == null)
				return;
			CTextField xField = _CurrentControl as CTextField;
			// Inside a constrained text field, Tab first visits the low-confidence characters. It
			// leaves the field only once none remain in that direction.
			if (!bLeaveField && xField != null && _TabCTextBehavior == VerificationTabCTextBehavior.AdvanceToLowConfidence && SelectLowConfidenceChar(xField, bForward))
				return;

			FormControl xStart = _CurrentControl;
			FormControl xNext = bForward ? xStart.NextTabStop : xStart.PrevTabStop;
			// The walk stops at a wanted field, at the end of the chain, or back at the start.
			// Coming back to the start means a full circle found no wanted field, so a circular
			// chain cannot loop forever.
			while (xNext != null && !ReferenceEquals(xNext, xStart) && !Wanted(xNext))
			{
				xNext = bForward ? xNext.NextTabStop : xNext.PrevTabStop;
			}
			if (xNext == null || ReferenceEquals(xNext, xStart))
				return;
			// The page must be turned before the field is focused.
			if (xNext.ParentPage != null && _Component.ActiveForm != null && xNext.ParentPage.Number != _Component.ActiveForm.CurrentPage)
				_Component.GotoPage(_Component.ActiveForm, (int)xNext.ParentPage.Number);
			_Component.SetFocus(xNext, true);
			// Moving backward puts the caret at the end of the text, so Shift+Tab continues from
			// the field's last character.
			FocusEditor(bForward);
		}

		/// <summary>
		/// Whether Tab stops at the field under the current TabBehavior.
		/// </summary>
		private bool Wanted(FormControl xControl)
		{
			switch (_TabBehavior)
			{
				case VerificationTabBehavior.NextLowConfidenceField:
					return xControl is CTextField && LowConfidenceIndexes((CTextField)xControl).Count > 0;
				case VerificationTabBehavior.NextInkField:
					return AllInkOf(xControl).Count > 0;
				default:
					return true;
			}
		}

		/// <summary>
		/// Indexes of the field's characters recognized below the form's threshold.
		/// </summary>
		internal static List<int> LowConfidenceIndexes(CTextField xField)
		{
			List<int> xIndexes = new List<int>();
			for (int i = 0; i < xField.Boxes.Count; i++)
			{
				Data xData = ((CTextBox)xField.Boxes[i]).CurrentData;
				// A box counts only if its data was ink-entered, is non-empty and is below the
				// threshold. With a threshold of 80, ink "5" at 60 is included; once retyped, its
				// entry mode is Keyboard and it drops out.
				if (xData != null && xData.EntryMode == DataEntryMode.Ink && !string.IsNullOrEmpty(xData.Value) && xData.RecoConfidence < xField.ParentForm.RecognitionThreshold)
					xIndexes.Add(i);
			}
			return xIndexes;
		}

		private bool SelectLowConfidenceChar(CTextField xField, bool bForward)
		{
			// Only the text editor has characters to select.
			if (txtValue.Parent != pnlEdit)
				return false;
			int nCaret = txtValue.SelectionStart;
			List<int> xIndexes = LowConfidenceIndexes(xField);
			if (!bForward)
				xIndexes.Reverse();
			foreach (int i in xIndexes)
			{
				// A box index doubles as a text position, so boxes past the end of the text are
				// skipped.
				if (i >= txtValue.TextLength)
					continue;
				// With low indexes {1, 4}, an empty selection at caret 0 picks 1. Forward from
				// character 1 selected picks 4, because a selection makes i == caret not count.
				// Backward uses the reversed list: with character 4 selected, it picks 1.
				if ((bForward && i > nCaret) || (bForward && i == nCaret && txtValue.SelectionLength == 0) || (!bForward && i < nCaret))
				{
					txtValue.Select(i, 1);
					return true;
				}
			}
			return false;
		}

		private void FocusEditor(bool bForward)
		{
			if (txtValue.Parent == pnlEdit)
			{
				txtValue.Focus();
				if (!bForward)
					txtValue.SelectionStart = txtValue.TextLength;
			}
			else if (cbValue.Parent == pnlEdit)
				cbValue.Focus();
			else if (_CheckControls.Count > 0)
				_CheckControls[bForward ? 0 : _CheckControls.Count - 1].Focus();
		}

		internal void FirstCheckbox(Control xFrom)
		{
			if (_CheckControls.Count > 0)
				_CheckControls[0].Focus();
		}

		internal void LastCheckbox(Control xFrom)
		{
			if (_CheckControls.Count > 0)
				_CheckControls[_CheckControls.Count - 1].Focus();
		}

		/// <summary>
		/// Past the last checkbox the focus goes to the recognize button, and from there back to
		/// the first.
		/// </summary>
		internal void NextCheckbox(Control xFrom)
		{
			// IndexOf gives -1 for a control not in the list. Then, like the last checkbox, it
			// moves to the recognize button, or wraps to the first checkbox when the button is
			// disabled.
			int i = _CheckControls.IndexOf(xFrom);
			if (i >= 0 && i < _CheckControls.Count - 1)
				_CheckControls[i + 1].Focus();
			else if (btnRecognize.Enabled)
				btnRecognize.Focus();
			else if (_CheckControls.Count > 0)
				_CheckControls[0].Focus();
		}

		internal void PreviousCheckbox(Control xFrom)
		{
			int i = _CheckControls.IndexOf(xFrom);
			// From the first checkbox, or from an unknown control, the focus goes to the recognize
			// button, or wraps to the last checkbox.
			if (i > 0)
				_CheckControls[i - 1].Focus();
			else if (btnRecognize.Enabled)
				btnRecognize.Focus();
			else if (_CheckControls.Count > 0)
				_CheckControls[_CheckControls.Count - 1].Focus();
		}
		#endregion Navigation
	}
}
