namespace TalroVel.MiForms.Scripting
{
   /// <summary>
   /// Enumeration for declaring the script event types for a particular form.
   /// </summary>
   public enum FormScriptEventType
   {
      /// <summary>
      /// Form events use 1 to 34, page events start at 1001 and control events at 2001, so an event
      /// number alone shows which level it belongs to.
      /// </summary>
      AfterOpen = 1,
      OnValidate = 2,
      BeforeDiscard = 3,
      BeforeFinish = 4,
      BeforeSave = 5,
      BeforePrint = 6,
      BeforePageChange = 7,
      AfterPageChange = 8,
      AfterInkAdded = 9,
      AfterInkRemoved = 10,
      AfterSetData = 11,
      AfterDateTimeEval = 12,
      BeforeClose = 13,
      OnAutoValidate = 14,
      AfterActivate = 15,
      BeforePenChange = 16,
      AfterDataPathsRun = 17,
      BeforeSerialize = 18,
      BeforeDigitalPenInkProcessed = 19,
      AfterDigitalPenInkProcessed = 20,
      BeforeDataPathRun = 21,
      AfterDataPathRun = 22,
      BeforeTemplateImport = 23, 
      ServerQueuing = 24,
      AutoAfterOpen = 25,
      ValidationRuleViolated = 26,
      ValidationRuleSatisfied = 27,
      AfterSubformLoaded = 28,
      AfterSubformRemoved = 29,
      /// <summary>
      /// Do not reuse or renumber values; script bindings keyed by these numbers would point at the
      /// wrong event.
      /// </summary>
      AutoBeforeClose = 30,       // Called when -Auto methods are handled, BeforeClose, BeforeFinish, BeforeDiscard
		ServerError = 31,				// Called when on client when the result is an error, providing the info detail
		FocusChanged = 32,			// Called whenever focus changes.
		ServerContacted = 33,				// Called when the client connects to the server
      ServerProcessingCost = 34
   }

   /// <summary>
   /// Enumeration for declaring the script event types for a particular page.
   /// </summary>
   public enum PageScriptEventType
   {
      /// <summary>
      /// Page events sit in the 1000 range to stay apart from form and control events.
      /// </summary>
      AfterEnter = 1001,
      AfterLeave = 1002,
      BeforePrint = 1003,
      AfterInkAdded = 1004,
      AfterInkRemoved = 1005
   }

   /// <summary>
   /// Enumeration for declaring the script event types for a particular control.
   /// </summary>
   public enum ControlScriptEventType
   {
      /// <summary>
      /// Control events sit in the 2000 range; 2003 is skipped, so numbering is not contiguous.
      /// </summary>
      AfterGotFocus = 2001,
      AfterLostFocus = 2002,
      AfterInkAdded = 2004,
      AfterInkRemoved = 2005,
      AfterSetData = 2006,
      AfterRowSelected = 2007	/* A row selection to a DataGrid changes field values */
	}
}
