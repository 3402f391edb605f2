using System;
using System.Collections;
using System.Windows.Forms;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Validation panel of the component: a tree of the form's validation errors, each with its
	/// relevant fields, and of its low-confidence text fields; above it, optionally, a tree of all
	/// fields by page that follows the focus. Choosing a field node moves the focus there.
	/// </summary>
	public class UCValidation : UserControl
	{
		internal TreeView tvAllFields;
		internal Splitter spltTrees;
		internal TreeView tvValidation;

		private TreeNode _ValidationRoot;
		private TreeNode _LowConfRoot;
		private MiFormsComponent _Component;
		private bool _bShowAllFieldTree = true;
		private bool _bAlwaysExpandRootValidation;
		private bool _bShowLowConf = true;
		private bool _bInSelect;

		public UCValidation()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.tvValidation = new TreeView();
			this.spltTrees = new Splitter();
			this.tvAllFields = new TreeView();
			this.SuspendLayout();
			//
			// tvValidation
			//
			this.tvValidation.Dock = DockStyle.Fill;
			this.tvValidation.HideSelection = false;
			this.tvValidation.Name = "tvValidation";
			this.tvValidation.AfterSelect += new TreeViewEventHandler(this.tv_AfterSelect);
			//
			// spltTrees
			//
			this.spltTrees.Dock = DockStyle.Top;
			this.spltTrees.Name = "spltTrees";
			this.spltTrees.Height = 4;
			//
			// tvAllFields
			//
			this.tvAllFields.Dock = DockStyle.Top;
			this.tvAllFields.HideSelection = false;
			this.tvAllFields.Name = "tvAllFields";
			this.tvAllFields.Height = 200;
			this.tvAllFields.AfterSelect += new TreeViewEventHandler(this.tv_AfterSelect);
			//
			// UCValidation; docked controls are added last to first.
			//
			this.Controls.Add(this.tvValidation);
			this.Controls.Add(this.spltTrees);
			this.Controls.Add(this.tvAllFields);
			this.Name = "UCValidation";
			this.ResumeLayout(false);
		}

		internal MiFormsComponent Component
		{
			get { return _Component; }
			set { _Component = value; }
		}

		internal bool ShowAllFieldTree
		{
			get { return _bShowAllFieldTree; }
			set
			{
				_bShowAllFieldTree = value;
				tvAllFields.Visible = value;
				spltTrees.Visible = value;
			}
		}

		/// <summary>
		/// Expands the validation-error root on every update instead of keeping the user's choice.
		/// </summary>
		internal bool AlwaysExpandRootValidation
		{
			get { return _bAlwaysExpandRootValidation; }
			set { _bAlwaysExpandRootValidation = value; }
		}

		internal bool ShowLowConf
		{
			get { return _bShowLowConf; }
			set
			{
				_bShowLowConf = value;
				if (!value && _LowConfRoot != null)
				{
					tvValidation.Nodes.Remove(_LowConfRoot);
					_LowConfRoot = null;
				}
			}
		}

		/// <summary>
		/// Rebuilds the tree of all fields, one node per page holding its fields.
		/// </summary>
		internal void ChangeAllFields(Form xForm)
		{
			tvAllFields.BeginUpdate();
			tvAllFields.Nodes.Clear();
			if (xForm != null)
			{
				foreach (FormPage xPage in xForm.Pages)
				{
					TreeNode xPageNode = tvAllFields.Nodes.Add(Globals.rm.GetString("Page") + " " + xPage.Number);
					foreach (FormControl xControl in xPage.Controls)
					{
						TreeNode xNode = xPageNode.Nodes.Add(FieldText(xControl));
						xNode.Tag = xControl;
					}
				}
				tvAllFields.ExpandAll();
			}
			tvAllFields.EndUpdate();
		}

		/// <summary>
		/// Rebuilds the validation-error root: one node per error, critical ones first, each holding
		/// the fields it names.
		/// </summary>
		internal void UpdateValidations(Form xForm)
		{
			bool bExpanded = _ValidationRoot != null && _ValidationRoot.IsExpanded;
			int nCritical = 0;
			int nNonCritical = 0;
			tvValidation.BeginUpdate();
			if (_ValidationRoot == null)
			{
				_ValidationRoot = new TreeNode();
				tvValidation.Nodes.Insert(0, _ValidationRoot);
			}
			_ValidationRoot.Nodes.Clear();
			if (xForm != null)
			{
				foreach (bool bCritical in new bool[] { true, false })
				{
					foreach (ValidationError xError in xForm.Validator.ValidationErrors)
					{
						if (xError.Critical != bCritical)
							continue;
						if (bCritical)
							nCritical++;
						else
							nNonCritical++;
						TreeNode xErrorNode = _ValidationRoot.Nodes.Add(string.IsNullOrEmpty(xError.DescriptionShort) ? xError.Description : xError.DescriptionShort);
						xErrorNode.ToolTipText = xError.Description;
						xErrorNode.ForeColor = bCritical ? System.Drawing.Color.Red : System.Drawing.Color.DarkOrange;
						foreach (string strField in xError.RelevantFields)
						{
							FormControl xControl = xForm.GetFormControlByName(strField.Trim());
							if (xControl != null)
							{
								TreeNode xFieldNode = xErrorNode.Nodes.Add(FieldText(xControl));
								xFieldNode.Tag = xControl;
							}
						}
					}
				}
			}
			_ValidationRoot.Text = Globals.rm.GetString((nCritical + nNonCritical) > 0 ? "Validation Errors" : "No Validation Errors");
			if (_bAlwaysExpandRootValidation || bExpanded)
				_ValidationRoot.Expand();
			tvValidation.EndUpdate();

			FrmFloatingValidation xFloating = this.ParentForm as FrmFloatingValidation;
			if (xFloating != null)
				xFloating.ShowValidationState(nCritical, nNonCritical, _ValidationRoot.Text);
		}

		/// <summary>
		/// Adds the field to the low-confidence root while any of its boxes holds ink recognized
		/// below the form's threshold, and removes it otherwise.
		/// </summary>
		internal void UpdateLowConf(CTextField xField)
		{
			if (!_bShowLowConf || xField == null)
				return;
			TreeNode xRoot = GetLowConfRoot();
			TreeNode xExisting = null;
			foreach (TreeNode xNode in xRoot.Nodes)
			{
				if (ReferenceEquals(xNode.Tag, xField))
					xExisting = xNode;
			}
			bool bLow = IsLowConfidence(xField);
			if (bLow && xExisting == null)
				xRoot.Nodes.Add(FieldText(xField)).Tag = xField;
			else if (!bLow && xExisting != null)
				xRoot.Nodes.Remove(xExisting);
			SetLowConfText();
		}

		internal void UpdateAllLowConf(LoadedForm xForm)
		{
			if (!_bShowLowConf)
				return;
			TreeNode xRoot = GetLowConfRoot();
			tvValidation.BeginUpdate();
			xRoot.Nodes.Clear();
			if (xForm != null && xForm.Form != null)
			{
				foreach (FormPage xPage in xForm.Form.Pages)
				{
					foreach (FormControl xControl in xPage.Controls)
					{
						CTextField xField = xControl as CTextField;
						if (xField != null && IsLowConfidence(xField))
							xRoot.Nodes.Add(FieldText(xField)).Tag = xField;
					}
				}
			}
			SetLowConfText();
			tvValidation.EndUpdate();
		}

		/// <summary>
		/// Selects the focused field in the all-fields tree; a box or a checkbox selects its field.
		/// </summary>
		internal void UpdateAllFieldsSelection(FormControl xControl)
		{
			if (xControl is CTextBox || xControl is Checkbox)
				xControl = xControl.Parent as FormControl;
			_bInSelect = true;
			try
			{
				tvAllFields.SelectedNode = null;
				foreach (TreeNode xPageNode in tvAllFields.Nodes)
				{
					foreach (TreeNode xNode in xPageNode.Nodes)
					{
						if (xControl != null && ReferenceEquals(xNode.Tag, xControl))
						{
							tvAllFields.SelectedNode = xNode;
							return;
						}
					}
				}
			}
			finally
			{
				_bInSelect = false;
			}
		}

		internal void ClearTrees()
		{
			tvAllFields.Nodes.Clear();
			tvValidation.Nodes.Clear();
			_ValidationRoot = null;
			_LowConfRoot = null;
		}

		private TreeNode GetLowConfRoot()
		{
			if (_LowConfRoot == null)
			{
				_LowConfRoot = tvValidation.Nodes.Add(Globals.rm.GetString("No Low Confidence Fields"));
			}
			return _LowConfRoot;
		}

		private void SetLowConfText()
		{
			_LowConfRoot.Text = Globals.rm.GetString(_LowConfRoot.Nodes.Count > 0 ? "Low Confidence Fields" : "No Low Confidence Fields");
		}

		private static bool IsLowConfidence(CTextField xField)
		{
			return UCVerification.LowConfidenceIndexes(xField).Count > 0;
		}

		private static string FieldText(FormControl xControl)
		{
			return string.IsNullOrEmpty(xControl.Caption) ? xControl.Name : xControl.Caption;
		}

		/// <summary>
		/// A field node moves the focus to its field, turning to the field's page first.
		/// </summary>
		private void tv_AfterSelect(object sender, TreeViewEventArgs e)
		{
			FormControl xControl = e.Node == null ? null : e.Node.Tag as FormControl;
			if (_bInSelect || xControl == null || _Component == null || _Component.ActiveForm == null)
				return;
			FormPage xPage = xControl.ParentPage;
			if (xPage != null && xPage.Number != _Component.ActiveForm.CurrentPage)
				_Component.GotoPage(_Component.ActiveForm, (int)xPage.Number);
			_Component.SetFocus(xControl, true);
		}
	}
}
