namespace TalroVel.MiForms.Scripting
{
	/// <summary>
	/// The names the component fires script events under. They are not a second numbering: each
	/// value is the number of the same event in ScriptEventType.cs, which [MiCode] handlers are
	/// bound to. Form, page and control numbers do not overlap, so one list can hold all three.
	/// </summary>
	public enum ScriptEvent
	{
		AfterOpen = FormScriptEventType.AfterOpen,
		// Fired just before AfterOpen, for the automatic handlers.
		OnOpenForm = FormScriptEventType.AutoAfterOpen,
		OnValidate = FormScriptEventType.OnValidate,
		Validate = FormScriptEventType.OnValidate,
		OnAutoValidate = FormScriptEventType.OnAutoValidate,
		AutoValidate = FormScriptEventType.OnAutoValidate,
		BeforeDiscard = FormScriptEventType.BeforeDiscard,
		BeforeFinish = FormScriptEventType.BeforeFinish,
		BeforeSave = FormScriptEventType.BeforeSave,
		BeforePrint = FormScriptEventType.BeforePrint,
		BeforePageChange = FormScriptEventType.BeforePageChange,
		AfterPageChange = FormScriptEventType.AfterPageChange,
		AfterInkAdded = FormScriptEventType.AfterInkAdded,
		AfterInkRemoved = FormScriptEventType.AfterInkRemoved,
		AfterSetData = FormScriptEventType.AfterSetData,
		AfterDateTimeEval = FormScriptEventType.AfterDateTimeEval,
		BeforeClose = FormScriptEventType.BeforeClose,
		// Fired right after BeforeClose and not cancellable, for the automatic handlers.
		OnClose = FormScriptEventType.AutoBeforeClose,
		AfterDataPathsRun = FormScriptEventType.AfterDataPathsRun,
		BeforeDataPathRun = FormScriptEventType.BeforeDataPathRun,
		AfterDataPathRun = FormScriptEventType.AfterDataPathRun,
		BeforeImportTemplate = FormScriptEventType.BeforeTemplateImport,
		InvalidationDetected = FormScriptEventType.ValidationRuleViolated,
		ValidationDetected = FormScriptEventType.ValidationRuleSatisfied,
		AfterSubformLoaded = FormScriptEventType.AfterSubformLoaded,
		AfterSubformRemoved = FormScriptEventType.AfterSubformRemoved,
		FocusChanged = FormScriptEventType.FocusChanged,

		AfterEnter = PageScriptEventType.AfterEnter,
		AfterLeave = PageScriptEventType.AfterLeave,
		OnPagePrinting = PageScriptEventType.BeforePrint,

		LostFocus = ControlScriptEventType.AfterLostFocus
	}

	/// <summary>
	/// Control events under the names the component fires them; values as ControlScriptEventType.
	/// </summary>
	public enum ControlScriptEvent
	{
		AfterGotFocus = ControlScriptEventType.AfterGotFocus,
		AfterLostFocus = ControlScriptEventType.AfterLostFocus,
		AfterInkAdded = ControlScriptEventType.AfterInkAdded,
		AfterInkRemoved = ControlScriptEventType.AfterInkRemoved,
		AfterSetData = ControlScriptEventType.AfterSetData
	}

	/// <summary>
	/// Page events under the names the component fires them; values as PageScriptEventType.
	/// </summary>
	public enum PageScriptEvent
	{
		AfterInkAdded = PageScriptEventType.AfterInkAdded
	}

	public sealed class FormScript
	{
		/// <summary>
		/// Form events under the names the component fires them; values as FormScriptEventType.
		/// </summary>
		public enum Events
		{
			AfterActivate = FormScriptEventType.AfterActivate,
			BeforePenChange = FormScriptEventType.BeforePenChange
		}

		private FormScript()
		{
		}
	}
}
