using System;

namespace TalroVel.MiForms
{
	/// <summary>
	/// The component's public events, on the handler fields the component raises them through,
	/// and the tab-order and barcode-timeout helpers.
	/// </summary>
	public partial class MiFormsComponent
	{
		#region Public Events
		/// <summary>
		/// Raised when a form has been opened and its script events have run.
		/// </summary>
		public event FormOpenEventHandler FormOpen
		{
			add { _Open += value; }
			remove { _Open -= value; }
		}

		public event FormCloseEventHandler FormClose
		{
			add { _Close += value; }
			remove { _Close -= value; }
		}

		/// <summary>
		/// Raised by FormAction_Save; the handler writes the form and reports Success.
		/// </summary>
		public event FormSaveEventHandler FormSave
		{
			add { _Save += value; }
			remove { _Save -= value; }
		}

		public event FormFinishEventHandler FormFinish
		{
			add { _Finish += value; }
			remove { _Finish -= value; }
		}

		public event FormDiscardEventHandler FormDiscard
		{
			add { _Discard += value; }
			remove { _Discard -= value; }
		}

		public event FormLoadRequestedEventHandler FormLoadRequested
		{
			add { _LoadRequested += value; }
			remove { _LoadRequested -= value; }
		}

		public event PrintRequestedEventHandler PrintRequested
		{
			add { _PrintRequested += value; }
			remove { _PrintRequested -= value; }
		}

		public event SaveRequestedEventHandler SaveRequested
		{
			add { _SaveRequested += value; }
			remove { _SaveRequested -= value; }
		}

		public event FormInkAddedEventHandler FormInkAdded
		{
			add { _InkAdded += value; }
			remove { _InkAdded -= value; }
		}

		public event FormInkRemovedEventHandler FormInkRemoved
		{
			add { _InkRemoved += value; }
			remove { _InkRemoved -= value; }
		}

		public event FormValidatedEventHandler FormValidated
		{
			add { _Validated += value; }
			remove { _Validated -= value; }
		}

		public event ValidationRuleViolatedEventHandler ValidationRuleViolated
		{
			add { _ValidationRuleViolated += value; }
			remove { _ValidationRuleViolated -= value; }
		}

		public event ValidationRuleSatisfiedEventHandler ValidationRuleSatisfied
		{
			add { _ValidationRuleSatisfied += value; }
			remove { _ValidationRuleSatisfied -= value; }
		}

		public event FormDataChangedEventHandler FormDataChanged
		{
			add { _DataChanged += value; }
			remove { _DataChanged -= value; }
		}

		public event FormHighlightChangedEventHandler FormHighlightChanged
		{
			add { _HighlightChanged += value; }
			remove { _HighlightChanged -= value; }
		}

		public event FormLockChangedEventHandler FormLockChanged
		{
			add { _LockChanged += value; }
			remove { _LockChanged -= value; }
		}

		public event GridRowSelectionChangedEventHandler GridRowSelectionChanged
		{
			add { _GridRowSelectionChanged += value; }
			remove { _GridRowSelectionChanged -= value; }
		}

		public event GridPropertiesChangedEventHandler GridPropertiesChanged
		{
			add { _GridPropertiesChanged += value; }
			remove { _GridPropertiesChanged -= value; }
		}

		public event PicklistItemsChangedEventHandler PicklistItemsChanged
		{
			add { _PicklistItemsChanged += value; }
			remove { _PicklistItemsChanged -= value; }
		}

		public event PicklistFontChangedEventHandler PicklistFontChanged
		{
			add { _PicklistFontChanged += value; }
			remove { _PicklistFontChanged -= value; }
		}

		public event InkEditFontChangedEventHandler InkEditFontChanged
		{
			add { _InkEditFontChanged += value; }
			remove { _InkEditFontChanged -= value; }
		}

		public event ActiveFormChangedEventHandler ActiveFormChanged
		{
			add { _ActiveFormChanged += value; }
			remove { _ActiveFormChanged -= value; }
		}

		public event AfterPageChangeEventHandler AfterPageChange
		{
			add { _AfterPageChange += value; }
			remove { _AfterPageChange -= value; }
		}

		/// <summary>
		/// Raised when the pen or the erase mode changes.
		/// </summary>
		public event ModeChangeEventHandler ModeChange
		{
			add { _ModeChange += value; }
			remove { _ModeChange -= value; }
		}

		/// <summary>
		/// Raised when the user moves the validation panel's splitter.
		/// </summary>
		public event ValidationWindowSizeChangedHandler ValidationWindowSizeChanged
		{
			add { _ValidationWindowSizeChanged += value; }
			remove { _ValidationWindowSizeChanged -= value; }
		}

		/// <summary>
		/// Raised when the user moves the verification panel's splitter.
		/// </summary>
		public event VerificationWindowSizeChangedHandler VerificationWindowSizeChanged
		{
			add { _VerificationWindowSizeChanged += value; }
			remove { _VerificationWindowSizeChanged -= value; }
		}

		public event FloatingValidationWindowClosedHandler FloatingValidationWindowClosed
		{
			add { _FloatingValidationWindowClosed += value; }
			remove { _FloatingValidationWindowClosed -= value; }
		}
		#endregion Public Events

		/// <summary>
		/// The control Tab (bForward) or Shift+Tab moves to from the focused control along the
		/// form's tab stops: the first or last tab stop when nothing has focus, null past either
		/// end. Controls that cannot take focus (under a visible region, on a hidden page) are
		/// passed over, and a checkbox group is entered at its first box. When the control is on
		/// another page than the current one, nIndex gets that page's zero-based index.
		/// </summary>
		internal FormControl GetNextFocusControl(bool bForward, ref int nIndex)
		{
			if (ActiveForm == null)
				return null;

			Form xForm = ActiveForm.Form;
			FormControl xControl = ActiveForm.FocusControl;
			if (xControl == null)
				xControl = bForward ? xForm.m_xFirstTabStop : xForm.m_xLastTabStop;
			else
				xControl = bForward ? xControl.NextTabStop : xControl.PrevTabStop;

			while (xControl != null)
			{
				CheckboxGroup xGroup = xControl as CheckboxGroup;
				if (xGroup != null && xGroup.Boxes.Count > 0)
					xControl = (FormControl)xGroup.Boxes[0];

				if (!xControl.ParentPage.Hidden && !xControl.IsUnderVisibleRegion())
					break;

				xControl = bForward ? xControl.NextTabStop : xControl.PrevTabStop;
			}

			if (xControl != null)
			{
				int nPage = xForm.Pages.IndexOf(xControl.ParentPage);
				if (nPage != ActiveForm.CurrentPage - 1)
					nIndex = nPage;
			}
			return xControl;
		}

		/// <summary>
		/// Runs when no character of a barcode scan came within the timeout: the scan is dropped
		/// (its characters are cleared when the next scan starts) and keys reach the fields again.
		/// </summary>
		protected void HandleBarcodeTimer(object state)
		{
			_bAcceptingBarcode = false;
		}
	}
}
