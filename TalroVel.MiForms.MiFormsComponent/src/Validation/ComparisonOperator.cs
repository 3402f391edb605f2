/*
 * Defines the comparison operators offered by validation rules. Each pairs a comparison kind, an
 * optional negation and a value context with a localized display label. Two shared catalogues are
 * built lazily on first read from StringTable labels: AllOperators for IF conditions and
 * AllThenOperators for THEN branches. The catalogues hold the same 33 combinations in the same
 * order and differ only in label keys. As a result, Equals treats matching entries from either
 * list as the same operator. ToString returns the label, so the objects display as their text.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;


namespace TalroVel.MiForms.Validation
{
    /// <summary>
    /// A comparison used in validation rule conditions and actions.
    /// </summary>
	[Serializable]
	[DataContract]
    public class ComparisonOperator
    {
		#region Class Attributes
		[DataMember]
		public ComparisonEnum Comparison;
		/// <summary>
		/// Negates Comparison, so Equal with Not set in the String context means "not same". Only
		/// Equal, Contains, StartsWith, EndsWith, Empty and the Has kinds have negated entries in
		/// the catalogues. Numeric and date ordering use the opposite operator instead.
		/// </summary>
		[DataMember]
		public bool Not;
		/// <summary>
		/// Value type the operator applies to. The same Comparison, such as Equal, appears once per
		/// context with a different label.
		/// </summary>
		[DataMember]
		public ComparisonContextEnum ComparisonContext;
		/// <summary>
		/// Label shown to the user and returned by ToString. It plays no part in Equals.
		/// </summary>
		[DataMember]
		public String DisplayText = "";
		[DataMember]
		public String ThenDisplayText = "";
		/// <summary>
		/// False for operators that test only presence and need no right-hand value, such as HasInk
		/// or Empty. It defaults to true, and only the five-argument constructor changes it.
		/// DataContractSerializer does not run field initializers, so a deserialized instance gets
		/// this value only from the serialized data.
		/// </summary>
		[DataMember]
		public bool HasRHS =  true;
		#endregion

		#region Class Constructor
		
        /// <summary>
        /// Leaves Comparison and ComparisonContext at their zero enum values and both labels empty.
        /// </summary>
        public ComparisonOperator()
		{
		}
		/// <summary>
		/// Builds an operator that expects a right-hand value, since HasRHS keeps its default of
		/// true.
		/// </summary>
		public ComparisonOperator(ComparisonEnum comp,bool not,ComparisonContextEnum context,String disptext)
        {
			Comparison = comp;
			Not = not;
			ComparisonContext = context;
			DisplayText = disptext;
		}
		/// <summary>
		/// Same as the four-argument form but also sets HasRHS. The catalogues pass false here for
		/// the presence checks.
		/// </summary>
		public ComparisonOperator(ComparisonEnum comp, bool not, ComparisonContextEnum context, String disptext, bool hasrhs)
		{
			Comparison = comp;
			Not = not;
			ComparisonContext = context;
			DisplayText = disptext;
			HasRHS = hasrhs;
		}

		#endregion

		/// <summary>
		/// Compares the four identifying fields and ignores both labels. For example, the IF and
		/// THEN Contains entries in the String context count as equal. This overloads rather than
		/// overrides Object.Equals, so ArrayList.Contains and IndexOf still compare by reference. A
		/// null argument throws NullReferenceException.
		/// </summary>
		public bool Equals(ComparisonOperator xop)
		{
			if (
				(Comparison == xop.Comparison)
				&& (ComparisonContext == xop.ComparisonContext)
				&& (Not == xop.Not)
				&& (HasRHS == xop.HasRHS)
				)
			{
				return true;
			}
			return false;
		}

		#region ToString
        /// <summary>
        /// ResourceManager.GetString returns null for a missing key, so this can return null when a
        /// label is absent.
        /// </summary>
        public override string ToString ()
        {
			return DisplayText;
        }
		#endregion

		#region Collection Initializers
		/// <summary>
		/// Shared IF catalogue, which stays empty until AllOperators is first read.
		/// </summary>
		private static ArrayList _xAllOperators = new ArrayList();
		/// <summary>
		/// Returns the shared list itself, so a change made by any caller is seen by all. If the
		/// list is ever emptied, the next read refills it with all 33 entries.
		/// </summary>
		public static ArrayList AllOperators
		{
			get
			{	// Populate .AllOperators on first use
				if (_xAllOperators.Count == 0)
				{
					InitializeAllOperators();
				}
				return _xAllOperators;
			}
		}
		/// <summary>
		/// Shared THEN catalogue, filled lazily in the same way as the IF one.
		/// </summary>
		private static ArrayList _xAllThenOperators = new ArrayList();
		public static ArrayList AllThenOperators
		{
			get
			{	// Populate .AllThenOperators on first use
				if (_xAllThenOperators.Count == 0)
				{
					InitializeAllThenOperators();
				}
				return _xAllThenOperators;
			}
		}
		#endregion
		
		#region IF branch Comparison operators

		/// <summary>
		/// Adds 33 operators in display order: three SetTo, two ink, two emptiness, eight string,
		/// six numeric and six date, then two each for image, file attachment and recording. Labels
		/// are resolved at this moment, so they follow the UI culture current at the first read.
		/// </summary>
		private static void InitializeAllOperators()
        {
          
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.SetTo,false,ComparisonContextEnum.String,StringTable.Get("CompOp_SetToString")));
 			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.SetTo,false,ComparisonContextEnum.Numeric,StringTable.Get("CompOp_SetToNumber")));
 			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.SetTo,false,ComparisonContextEnum.Date,StringTable.Get("CompOp_SetToDate")));

            // Ink operators
            _xAllOperators.Add(new ComparisonOperator(ComparisonEnum.HasInk, false, ComparisonContextEnum.Ink, StringTable.Get("CompOp_HasInk"), false));
            _xAllOperators.Add(new ComparisonOperator(ComparisonEnum.HasInk, true, ComparisonContextEnum.Ink, StringTable.Get("CompOp_NotHasInk"), false)); 

			// Any operators from here
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.Empty,false,ComparisonContextEnum.String,StringTable.Get("CompOp_IsEmpty"),false));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.Empty,true,ComparisonContextEnum.String,StringTable.Get("CompOp_NotIsEmpty"),false));

			
			// String Operators
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.Equal	,false	,ComparisonContextEnum.String	,StringTable.Get("CompOp_IsSame")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.Equal	,true	,ComparisonContextEnum.String	,StringTable.Get("CompOp_NotIsSame")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.Contains	,false	,ComparisonContextEnum.String	,StringTable.Get("CompOp_Contains")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.Contains	,true	,ComparisonContextEnum.String	,StringTable.Get("CompOp_NotContains")));
            _xAllOperators.Add(new ComparisonOperator(ComparisonEnum.StartsWith, false, ComparisonContextEnum.String, StringTable.Get("CompOp_StartsWith")));
            _xAllOperators.Add(new ComparisonOperator(ComparisonEnum.StartsWith, true, ComparisonContextEnum.String, StringTable.Get("CompOp_NotStartsWith")));
            _xAllOperators.Add(new ComparisonOperator(ComparisonEnum.EndsWith, false, ComparisonContextEnum.String, StringTable.Get("CompOp_EndsWith")));
            _xAllOperators.Add(new ComparisonOperator(ComparisonEnum.EndsWith, true, ComparisonContextEnum.String, StringTable.Get("CompOp_NotEndsWith")));
			
			// Numeric Operators
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.Equal				,false,ComparisonContextEnum.Numeric	,StringTable.Get("CompOp_EqualTo")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.Equal				,true,ComparisonContextEnum.Numeric		,StringTable.Get("CompOp_NotEqualTo")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.LessThan			,false,ComparisonContextEnum.Numeric	,StringTable.Get("CompOp_LessThan")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.GreaterThan		,false,ComparisonContextEnum.Numeric	,StringTable.Get("CompOp_GreaterThan")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.LessThanOrEqual	,false,ComparisonContextEnum.Numeric	,StringTable.Get("CompOp_LessThanOrEqual")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.GreaterThanOrEqual	,false,ComparisonContextEnum.Numeric	,StringTable.Get("CompOp_GreaterThanOrEqual")));

			// Date Operators
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.Equal				,false,ComparisonContextEnum.Date		,StringTable.Get("CompOp_IsSameDate")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.Equal				,true,ComparisonContextEnum.Date		,StringTable.Get("CompOp_NotIsSameDate")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.LessThan			,false,ComparisonContextEnum.Date		,StringTable.Get("CompOp_Before")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.GreaterThan		,false,ComparisonContextEnum.Date		,StringTable.Get("CompOp_After")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.LessThanOrEqual	,false,ComparisonContextEnum.Date		,StringTable.Get("CompOp_OnOrBefore")));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.GreaterThanOrEqual	,false,ComparisonContextEnum.Date		,StringTable.Get("CompOp_OnOrAfter")));

			// Image Operators
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.HasImage			,false,ComparisonContextEnum.Image		,StringTable.Get("CompOp_HasImage"),false));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.HasImage			,true,ComparisonContextEnum.Image		,StringTable.Get("CompOp_NotHasImage"),false));

			// File Attachment Operators
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.HasFileAttachment	,false,ComparisonContextEnum.FileAttachment	,StringTable.Get("CompOp_HasFileAttachment"),false));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.HasFileAttachment	,true,ComparisonContextEnum.FileAttachment	,StringTable.Get("CompOp_NotHasFileAttachment"),false));

			// Recording Operators
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.HasRecording	,false,ComparisonContextEnum.Recording	,StringTable.Get("CompOp_HasRecording"),false));
			_xAllOperators.Add(new ComparisonOperator(ComparisonEnum.HasRecording	,true,ComparisonContextEnum.Recording	,StringTable.Get("CompOp_NotHasRecording"),false));
        }
		#endregion
     
		#region THEN branch Comparison operators

		/// <summary>
		/// Builds the same 33 combinations in the same order as InitializeAllOperators, so index n
		/// refers to the same operator in both lists. Only the labels differ.
		/// </summary>
		private static void InitializeAllThenOperators()
		{
          
			// The three SetTo entries reuse the IF-branch CompOp_ label keys, while all later
			// entries use ThenCompOp_ keys.
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.SetTo,false,ComparisonContextEnum.String,StringTable.Get("CompOp_SetToString")));
 			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.SetTo,false,ComparisonContextEnum.Numeric,StringTable.Get("CompOp_SetToNumber")));
 			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.SetTo,false,ComparisonContextEnum.Date,StringTable.Get("CompOp_SetToDate")));

            // Ink Operators
            _xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.HasInk, false, ComparisonContextEnum.Ink, StringTable.Get("ThenCompOp_HasInk"), false));
            _xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.HasInk, true, ComparisonContextEnum.Ink, StringTable.Get("ThenCompOp_NotHasInk"), false)); 

			// Any operators from here
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.Empty,false,ComparisonContextEnum.String,StringTable.Get("ThenCompOp_IsEmpty"),false));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.Empty,true,ComparisonContextEnum.String,StringTable.Get("ThenCompOp_NotIsEmpty"),false));


            // String Operators
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.Equal	,false	,ComparisonContextEnum.String	,StringTable.Get("ThenCompOp_IsSame")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.Equal	,true	,ComparisonContextEnum.String	,StringTable.Get("ThenCompOp_NotIsSame")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.Contains	,false	,ComparisonContextEnum.String	,StringTable.Get("ThenCompOp_Contains")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.Contains	,true	,ComparisonContextEnum.String	,StringTable.Get("ThenCompOp_NotContains")));
            _xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.StartsWith, false, ComparisonContextEnum.String, StringTable.Get("ThenCompOp_StartsWith")));
            _xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.StartsWith, true, ComparisonContextEnum.String, StringTable.Get("ThenCompOp_NotStartsWith")));
            _xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.EndsWith, false, ComparisonContextEnum.String, StringTable.Get("ThenCompOp_EndsWith")));
            _xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.EndsWith, true, ComparisonContextEnum.String, StringTable.Get("ThenCompOp_NotEndsWith")));
			
			// Numeric Operators
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.Equal				,false,ComparisonContextEnum.Numeric	,StringTable.Get("ThenCompOp_EqualTo")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.Equal				,true,ComparisonContextEnum.Numeric		,StringTable.Get("ThenCompOp_NotEqualTo")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.LessThan			,false,ComparisonContextEnum.Numeric	,StringTable.Get("ThenCompOp_LessThan")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.GreaterThan		,false,ComparisonContextEnum.Numeric	,StringTable.Get("ThenCompOp_GreaterThan")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.LessThanOrEqual	,false,ComparisonContextEnum.Numeric	,StringTable.Get("ThenCompOp_LessThanOrEqual")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.GreaterThanOrEqual	,false,ComparisonContextEnum.Numeric	,StringTable.Get("ThenCompOp_GreaterThanOrEqual")));

			// Date Operators
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.Equal				,false,ComparisonContextEnum.Date		,StringTable.Get("ThenCompOp_IsSameDate")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.Equal				,true,ComparisonContextEnum.Date		,StringTable.Get("ThenCompOp_NotIsSameDate")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.LessThan			,false,ComparisonContextEnum.Date		,StringTable.Get("ThenCompOp_Before")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.GreaterThan		,false,ComparisonContextEnum.Date		,StringTable.Get("ThenCompOp_After")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.LessThanOrEqual	,false,ComparisonContextEnum.Date		,StringTable.Get("ThenCompOp_OnOrBefore")));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.GreaterThanOrEqual	,false,ComparisonContextEnum.Date		,StringTable.Get("ThenCompOp_OnOrAfter")));

			// Image Operators
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.HasImage			,false,ComparisonContextEnum.Image		,StringTable.Get("ThenCompOp_HasImage"),false));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.HasImage			,true,ComparisonContextEnum.Image		,StringTable.Get("ThenCompOp_NotHasImage"),false));

			// File Attachment Operators
           _xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.HasFileAttachment	,false,ComparisonContextEnum.FileAttachment	,StringTable.Get("ThenCompOp_HasFileAttachment"),false));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.HasFileAttachment	,true,ComparisonContextEnum.FileAttachment	,StringTable.Get("ThenCompOp_NotHasFileAttachment"),false));

			// Recording Operators
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.HasRecording	,false,ComparisonContextEnum.Recording	,StringTable.Get("ThenCompOp_HasRecording"),false));
			_xAllThenOperators.Add(new ComparisonOperator(ComparisonEnum.HasRecording	,true,ComparisonContextEnum.Recording	,StringTable.Get("ThenCompOp_NotHasRecording"),false));
        }
		#endregion
	}
}
