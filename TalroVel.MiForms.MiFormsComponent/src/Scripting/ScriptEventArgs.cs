/*
 * Declares the argument objects handed to form, page and control script handlers, one class per
 * event. Each is a small holder: the raiser supplies read-only values through a constructor or
 * internal members, and the handler answers through public setters, most often a Cancel flag.
 * Every such flag sits in a bool field that starts false, so a handler that leaves it alone
 * cancels nothing. Answer values such as CustomExportDetails and WaitToProcessUntil start as an
 * empty string and DateTime.MinValue rather than null.
 */
using System;

namespace TalroVel.MiForms.Scripting
{
	// The arguments of script events. The script runs in an AppDomain of its own, so they are
	// passed by reference (MarshalByRefObject): what a handler sets, such as Cancel, is what the
	// component reads back.

	#region Form events
	public class AfterOpenEventArgs : MarshalByRefObject
	{
	}

	/// <summary>
	/// Like AfterOpenEventArgs it holds no data, so a handler learns only that the event took
	/// place.
	/// </summary>
	public class AfterActivateEventArgs : MarshalByRefObject
	{
	}

	/// <summary>
	/// This is the first of several classes whose only member is Cancel; the field starts false, so
	/// the action stays uncancelled unless a handler sets it true.
	/// </summary>
	public class BeforeCloseEventArgs : MarshalByRefObject
	{
		private bool _bCancel;
		public bool Cancel { get { return _bCancel; } set { _bCancel = value; } }
	}

	public class BeforeSaveEventArgs : MarshalByRefObject
	{
		private bool _bCancel;
		public bool Cancel { get { return _bCancel; } set { _bCancel = value; } }
	}

	public class BeforeFinishEventArgs : MarshalByRefObject
	{
		private bool _bCancel;
		public bool Cancel { get { return _bCancel; } set { _bCancel = value; } }
	}

	public class BeforeDiscardEventArgs : MarshalByRefObject
	{
		private bool _bCancel;
		public bool Cancel { get { return _bCancel; } set { _bCancel = value; } }
	}

	public class BeforePenChangeEventArgs : MarshalByRefObject
	{
		private bool _bCancel;
		public bool Cancel { get { return _bCancel; } set { _bCancel = value; } }
	}

	/// <summary>
	/// There is no constructor, so the print values arrive through internal fields that only code
	/// in this assembly can write; a handler sees them read-only, and until they are filled,
	/// FromPage and ToPage read 0 and RenderSettings reads null.
	/// </summary>
	public class BeforePrintEventArgs : MarshalByRefObject
	{
		private bool _bCancel;
		internal int _nFromPage;
		internal int _nToPage;
		internal RenderType _RenderType;
		internal RenderSettings _RenderSettings;

		public bool Cancel { get { return _bCancel; } set { _bCancel = value; } }
		public int FromPage { get { return _nFromPage; } }
		public int ToPage { get { return _nToPage; } }
		/// <summary>Set when printing by render type; RenderSettings is null then.</summary>
		public RenderType RenderType { get { return _RenderType; } }
		/// <summary>Set when printing by render settings.</summary>
		public RenderSettings RenderSettings { get { return _RenderSettings; } }
	}

	/// <summary>
	/// Both flags start false and are independent, so a handler may change the template without
	/// cancelling the import, or cancel without setting TemplateModified.
	/// </summary>
	public class BeforeTemplateImportEventArgs : MarshalByRefObject
	{
		private bool _bCancel;
		private bool _bTemplateModified;

		public bool Cancel { get { return _bCancel; } set { _bCancel = value; } }
		/// <summary>A handler that changed the template sets this, so the template is written again.</summary>
		public bool TemplateModified { get { return _bTemplateModified; } set { _bTemplateModified = value; } }
	}

	public class AfterDataPathsRunEventArgs : MarshalByRefObject
	{
		/// <summary>
		/// Stays Undefined when the parameterless constructor is used; Scope has no setter, so the
		/// value chosen at construction is final.
		/// </summary>
		private DataPathScope _Scope = DataPathScope.Undefined;
		private bool _bCustomExportFailure;
		/// <summary>
		/// The public setters accept any value, null included, so the empty-string start only holds
		/// while no handler writes a null.
		/// </summary>
		private string _strCustomExportDetails = "";
		/// <summary>
		/// A handler that leaves this alone passes DateTime.MinValue back.
		/// </summary>
		private DateTime _WaitToProcessUntil = DateTime.MinValue;

		public AfterDataPathsRunEventArgs()
		{
		}

		public AfterDataPathsRunEventArgs(DataPathScope scope)
		{
			_Scope = scope;
		}

		public DataPathScope Scope { get { return _Scope; } }
		/// <summary>A handler whose own export failed sets this; the data paths then count as not run.</summary>
		public bool CustomExportFailure { get { return _bCustomExportFailure; } set { _bCustomExportFailure = value; } }
		public string CustomExportDetails { get { return _strCustomExportDetails; } set { _strCustomExportDetails = value; } }
		public DateTime WaitToProcessUntil { get { return _WaitToProcessUntil; } set { _WaitToProcessUntil = value; } }
	}

	/// <summary>
	/// The data path is fixed by the constructor and has no setter; Cancel is the only value a
	/// handler can write here.
	/// </summary>
	public class BeforeDataPathRunEventArgs : MarshalByRefObject
	{
		private bool _bCancel;
		private DataPath _DataPath;

		public BeforeDataPathRunEventArgs(DataPath xDataPath)
		{
			_DataPath = xDataPath;
		}

		public bool Cancel { get { return _bCancel; } set { _bCancel = value; } }
		public DataPath DataPath { get { return _DataPath; } }
	}

	/// <summary>
	/// Both values are fixed at construction with no setters, so this class reports an outcome and
	/// takes no answer back.
	/// </summary>
	public class AfterDataPathRunEventArgs : MarshalByRefObject
	{
		private DataPath _DataPath;
		private ExportResult _ExportResult;

		public AfterDataPathRunEventArgs(DataPath xDataPath, ExportResult xResult)
		{
			_DataPath = xDataPath;
			_ExportResult = xResult;
		}

		public DataPath DataPath { get { return _DataPath; } }
		public ExportResult Result { get { return _ExportResult; } }
	}

	public class OnAutoValidateEventArgs : MarshalByRefObject
	{
		private FormControl _Control;
		private bool _bTriggerAllAutoValidation;

		/// <summary>
		/// TriggerAllAutoValidation is set once here and is read-only afterwards, while Control can
		/// still be re-pointed, but only by code in this assembly through its internal setter.
		/// </summary>
		public OnAutoValidateEventArgs(FormControl xControl, bool bTriggerAllAutoValidation)
		{
			_Control = xControl;
			_bTriggerAllAutoValidation = bTriggerAllAutoValidation;
		}

		/// <summary>The control whose change caused the validation; null when the whole form is validated.</summary>
		public FormControl Control { get { return _Control; } internal set { _Control = value; } }
		public bool TriggerAllAutoValidation { get { return _bTriggerAllAutoValidation; } }
	}

	/// <summary>
	/// This has the same shape as OnAutoValidateEventArgs without the trigger-all flag.
	/// </summary>
	public class OnValidateEventArgs : MarshalByRefObject
	{
		private FormControl _Control;

		public OnValidateEventArgs(FormControl xControl)
		{
			_Control = xControl;
		}

		/// <summary>The control whose change caused the validation; null when the whole form is validated.</summary>
		public FormControl Control { get { return _Control; } internal set { _Control = value; } }
	}

	public class ValidationRuleViolatedEventArgs : MarshalByRefObject
	{
		private string _strValidationRuleID;

		/// <summary>
		/// The rule is named only by the ID string passed in, stored as given with no check for
		/// null or empty.
		/// </summary>
		public ValidationRuleViolatedEventArgs(string strValidationRuleID)
		{
			_strValidationRuleID = strValidationRuleID;
		}

		public string ValidationRuleID { get { return _strValidationRuleID; } }
	}

	/// <summary>
	/// This mirrors ValidationRuleViolatedEventArgs with the same single ID; only the type tells
	/// the two outcomes apart.
	/// </summary>
	public class ValidationRuleSatisfiedEventArgs : MarshalByRefObject
	{
		private string _strValidationRuleID;

		public ValidationRuleSatisfiedEventArgs(string strValidationRuleID)
		{
			_strValidationRuleID = strValidationRuleID;
		}

		public string ValidationRuleID { get { return _strValidationRuleID; } }
	}

	/// <summary>
	/// This holds the session passed in, with no setter; AfterSubformRemovedEventArgs below has the
	/// same shape.
	/// </summary>
	public class AfterSubformLoadedEventArgs : MarshalByRefObject
	{
		private SubformSession _SubformSession;

		public AfterSubformLoadedEventArgs(SubformSession xSession)
		{
			_SubformSession = xSession;
		}

		public SubformSession SubformSession { get { return _SubformSession; } }
	}

	public class AfterSubformRemovedEventArgs : MarshalByRefObject
	{
		private SubformSession _SubformSession;

		public AfterSubformRemovedEventArgs(SubformSession xSession)
		{
			_SubformSession = xSession;
		}

		public SubformSession SubformSession { get { return _SubformSession; } }
	}

	public class AfterDateTimeEvalEventArgs : MarshalByRefObject
	{
		private FormControl _Control;
		private bool _bValidDateTime;
		private bool _bIncompleteInput;
		private bool _bFieldExpectsDate;
		private bool _bFieldExpectsTime;

		/// <summary>
		/// All five values are fixed here. Only Control has a setter, and it is internal. The four
		/// flags are independent, so a field can expect both a date and a time, and an input can be
		/// flagged incomplete whatever ValidDateTime says.
		/// </summary>
		public AfterDateTimeEvalEventArgs(FormControl xControl, bool bValidDateTime, bool bIncompleteInput, bool bFieldExpectsDate, bool bFieldExpectsTime)
		{
			_Control = xControl;
			_bValidDateTime = bValidDateTime;
			_bIncompleteInput = bIncompleteInput;
			_bFieldExpectsDate = bFieldExpectsDate;
			_bFieldExpectsTime = bFieldExpectsTime;
		}

		public FormControl Control { get { return _Control; } internal set { _Control = value; } }
		public bool ValidDateTime { get { return _bValidDateTime; } }
		public bool IncompleteInput { get { return _bIncompleteInput; } }
		public bool FieldExpectsDate { get { return _bFieldExpectsDate; } }
		public bool FieldExpectsTime { get { return _bFieldExpectsTime; } }
	}

	/// <summary>
	/// Carries no data.
	/// </summary>
	public class BeforeDigitalPenInkProcessedEventArgs : MarshalByRefObject
	{
	}

	public class AfterDigitalPenInkProcessedEventArgs : MarshalByRefObject
	{
		private bool _bLast;

		/// <summary>
		/// Fixed at construction; a handler cannot change it.
		/// </summary>
		public AfterDigitalPenInkProcessedEventArgs(bool bLast)
		{
			_bLast = bLast;
		}

		/// <summary>True for the last batch of pen ink of the session.</summary>
		public bool Last { get { return _bLast; } }
	}
	#endregion

	#region Page changes
	public class BeforePageChangeEventArgs : MarshalByRefObject
	{
		private bool _bCancel;
		private int _nPageFrom;
		private int _nPageTo;

		/// <summary>
		/// The page pair is fixed here and read-only; Cancel starts false.
		/// </summary>
		public BeforePageChangeEventArgs(int nPageFrom, int nPageTo)
		{
			_nPageFrom = nPageFrom;
			_nPageTo = nPageTo;
		}

		public bool Cancel { get { return _bCancel; } set { _bCancel = value; } }
		/// <summary>One-based page numbers.</summary>
		public int PageFrom { get { return _nPageFrom; } }
		public int PageTo { get { return _nPageTo; } }
	}

	/// <summary>
	/// This is the same page pair as BeforePageChangeEventArgs but with no Cancel member, so a
	/// handler of this event has nothing to write back.
	/// </summary>
	public class AfterPageChangeEventArgs : MarshalByRefObject
	{
		private int _nPageFrom;
		private int _nPageTo;

		public AfterPageChangeEventArgs(int nPageFrom, int nPageTo)
		{
			_nPageFrom = nPageFrom;
			_nPageTo = nPageTo;
		}

		public int PageFrom { get { return _nPageFrom; } }
		public int PageTo { get { return _nPageTo; } }
	}

	/// <summary>
	/// This is the same from/to pair as the page-change arguments, fixed at construction.
	/// </summary>
	public class AfterLeaveEventArgs : MarshalByRefObject
	{
		private int _nPageFrom;
		private int _nPageTo;

		public AfterLeaveEventArgs(int nPageFrom, int nPageTo)
		{
			_nPageFrom = nPageFrom;
			_nPageTo = nPageTo;
		}

		public int PageFrom { get { return _nPageFrom; } }
		public int PageTo { get { return _nPageTo; } }
	}

	/// <summary>
	/// This is identical in shape to AfterLeaveEventArgs.
	/// </summary>
	public class AfterEnterEventArgs : MarshalByRefObject
	{
		private int _nPageFrom;
		private int _nPageTo;

		public AfterEnterEventArgs(int nPageFrom, int nPageTo)
		{
			_nPageFrom = nPageFrom;
			_nPageTo = nPageTo;
		}

		public int PageFrom { get { return _nPageFrom; } }
		public int PageTo { get { return _nPageTo; } }
	}
	#endregion

	#region Control events
	public class AfterInkAddedEventArgs : MarshalByRefObject
	{
		private FormControl _Control;
		private FormPage _Page;

		/// <summary>Ink on a control gives the control, ink on a page outside controls the page.</summary>
		public AfterInkAddedEventArgs(FormControl xControl, FormPage xPage)
		{
			_Control = xControl;
			_Page = xPage;
		}

		/// <summary>
		/// Both setters are internal, so only code in this assembly can re-point the control or
		/// page after construction.
		/// </summary>
		public FormControl Control { get { return _Control; } internal set { _Control = value; } }
		public FormPage Page { get { return _Page; } internal set { _Page = value; } }
	}

	/// <summary>
	/// This holds the same two references as AfterInkAddedEventArgs, set the same way.
	/// </summary>
	public class AfterInkRemovedEventArgs : MarshalByRefObject
	{
		private FormControl _Control;
		private FormPage _Page;

		public AfterInkRemovedEventArgs(FormControl xControl, FormPage xPage)
		{
			_Control = xControl;
			_Page = xPage;
		}

		public FormControl Control { get { return _Control; } internal set { _Control = value; } }
		public FormPage Page { get { return _Page; } internal set { _Page = value; } }
	}

	public class AfterSetDataEventArgs : MarshalByRefObject
	{
		private FormControl _Control;

		public AfterSetDataEventArgs(FormControl xControl)
		{
			_Control = xControl;
		}

		/// <summary>
		/// A handler reads the control but cannot replace it, since the setter is internal.
		/// </summary>
		public FormControl Control { get { return _Control; } internal set { _Control = value; } }
	}

	public class FocusChangedEventArgs : MarshalByRefObject
	{
		private FormControl _ControlFrom;
		private FormControl _ControlTo;

		/// <summary>Either control may be null: no focus before, or none after.</summary>
		public FocusChangedEventArgs(FormControl xFrom, FormControl xTo)
		{
			_ControlFrom = xFrom;
			_ControlTo = xTo;
		}

		/// <summary>
		/// Both setters are internal, so a handler can read the pair but cannot change which
		/// controls it names.
		/// </summary>
		public FormControl ControlFrom { get { return _ControlFrom; } internal set { _ControlFrom = value; } }
		public FormControl ControlTo { get { return _ControlTo; } internal set { _ControlTo = value; } }
	}

	/// <summary>
	/// This adds nothing to FocusChangedEventArgs; only the type differs, and code that takes the
	/// base type accepts either.
	/// </summary>
	public class AfterGotFocusEventArgs : FocusChangedEventArgs
	{
		public AfterGotFocusEventArgs(FormControl xFrom, FormControl xTo) : base(xFrom, xTo)
		{
		}
	}

	/// <summary>
	/// Like AfterGotFocusEventArgs, it passes both controls straight to the base constructor.
	/// </summary>
	public class AfterLostFocusEventArgs : FocusChangedEventArgs
	{
		public AfterLostFocusEventArgs(FormControl xFrom, FormControl xTo) : base(xFrom, xTo)
		{
		}
	}
	#endregion
}
