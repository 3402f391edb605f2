using System;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using Microsoft.Ink;

namespace TalroVel.MiForms
{
	/// <summary>
	/// CTextField is an object on a MiForms that represents a constrained text field. You can declare CTextField objects
	/// either programmatically (for ink-only data collection) or in the XML definition of the layout document.
	///
	/// </summary>
	[Serializable]
	public class CTextField : FormControl
	{
		private ArrayList _RecoGuesses = new ArrayList();
		private string _strCustomLexiconName = "";
		protected ConstrainedTextFieldWebLayout _WebLayout = new ConstrainedTextFieldWebLayout();

		#region events

		internal override event System.EventHandler DataChanged;
		internal override event System.EventHandler LockChanged;
		internal override event System.EventHandler HighlightChanged;
		internal override event System.EventHandler ControlNeedsRedraw;
		internal override event System.EventHandler InkAdded;
		internal event DateTimeValidationEventHandler DateTimeValidationResults;

		#endregion

		#region properties

		/// <summary>
		/// Gets or sets the <see cref="CalendarType">CalendarType</see> for use with the CTextField.
		/// </summary>
		public CalendarType CalenderType
		{
			get { return _CalendarType; }
			set { _CalendarType = value; }
		}

		/// <summary>
		/// Gets or sets to locked state of the CTextField. If value is true, then the CST field can not accept changes.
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

					foreach (CTextBox xBox in m_xBoxes)
					{
						xBox.Locked = value;
					}

					if (LockChanged != null)
					{
						LockChanged(this, null);
					}
				}
			}
		}

		internal override bool InkVisibleOnScreen
		{
			get
			{
				// When recognized values are not shown, ink is always visible, whatever was last
				// set.
				if (!m_xParentForm.DisplayCTextRecoValues)
				{
					return true;
				}
				else
				{
					return _bInkVisibleOnScreen;
				}
			}
			set
			{
				_bInkVisibleOnScreen = value;
			}
		}

		/// <summary>
		/// Gets a list of the suggested (recognition) guesses for the CTextField. Each
		/// guess is a <see cref="Data">Data</see> object. This data could be merged with the
		/// "current" data using <see cref="FormControl.Merge">FormControl.Merge</see>, or
		/// displayed to the user using <see cref="FormControl.GetBitmap">FormControl.GetBitmap</see>.
		/// </summary>
		public ArrayList RecoGuesses
		{
			get { return ArrayList.ReadOnly(_RecoGuesses); }
		}

		internal ArrayList RecoGuesses_RW
		{
			get { return _RecoGuesses; }
		}

		/// <summary>
		/// Gets and Sets the coercion threashold (0 to 1) that determines whether the field
		/// should attempt to validate handwritten ink to come up with a coerced CST value. If
		/// (in recognition processing) the confidence that a field value is the result of
		/// coercing the handwritten ink data is greater than this threshold, then the coerced
		/// version of the ink data will be entered as the "current" data for the field. If
		/// confidence is less than the CoercionThreshold, then no coerced data will be immediately
		/// entered for the field (though "coerced" data might be available as recognition results,
		/// and could be considered as an option if there are errors in validation). CoercionThreshold
		/// is zero by default; it should not be set above zero unless there is protection in place
		/// for the situation in which the coerced ink can not pass validation.
		/// </summary>
		public double CoercionThreshold
		{
			get { return _dCoercionThreshold; }
			set { _dCoercionThreshold = value; }
		}

		/// <summary>
		/// Returns a DateTime object based upon the input data, as analyzed by the DateTime template.
		/// </summary>
		public override System.DateTime DateTimeValue
		{
			get
			{
				if (_bIsValidDateTime)
				{
					return _xDateTime;
				}
				else
				{
					return System.DateTime.MinValue;
				}
			}
			set
			{
				Value = value.ToString(m_strDateTimeFormat);
			}
		}

		/// <summary>
		/// Gets and Sets value property of the CTextField. Value property returns a string representative of
		/// the CTextField data. Data is concatenation of data from the constituent boxes.
		/// </summary>
		public override string Value
		{
			get
			{
				string strValue = "";

				// Use the first data object because that's how value is derived. Note that the template always returns its
				// value in the user's preferred way (based upon the datetime template)

				if (FormatType == CTextFieldFormat.Template)
				{
					if (CurrentData != null)
					{
						if (CurrentData.Value != null)
						{
							strValue = CurrentData.Value;
						}
					}
				}
				else
				{
					strValue = base.Value;
				}

				// A template value that is only its literals with blank slots reads as "".
				if (strValue == _strEmptyValue)
				{
					return "";
				}
				else if (string.IsNullOrEmpty(strValue) == true)
				{
					return "";
				}
				else if (string.IsNullOrEmpty(DateTimeFormat) == false)
				{
					// A valid date is written out again in DateTimeFormat; an invalid one returns
					// the raw text unchanged.
					if (_bIsValidDateTime == true)
					{
						return _xDateTime.ToString(DateTimeFormat);
					}
					else
					{
						return strValue;
					}
				}
				else
				{
					return strValue;
				}
			}
			set
			{
				base.Value = value;
			}
		}

		/// <summary>
		/// Indicates whether the <see cref="CTextField.Value">Value</see>, which can be represented as a DateTime, is a valid date and/or time using the DateTime template.
		/// </summary>
		public bool IsValidDateTime
		{
			get { return _bIsValidDateTime; }
		}

		/// <summary>
		/// Gets the constrained set (<see cref="Lexicon">Lexicon</see>) of values that are valid for this field. Lexicon will always be <see cref="Lexicon.Custom">Lexicon.Custom</see> if a custom lexicon has been desinated.
		/// </summary>
		public Lexicon Lexicon
		{
			get { return _xLexicon; }
		}

		/// <summary>
		/// Gets the string name of the custom lexicon that is for use with the field. Custom lexicon
		/// names correspond to the Name property of <see cref="CustomLexicon.Name">CustomLexicon.Name</see>
		/// objects associated with the form.
		/// </summary>
		public string CustomLexiconName
		{
			get { return _strCustomLexiconName; }
		}

		/// <summary>
		/// Gets and sets the <see cref="CustomLexicon">CustomLexicon</see> to use with this field. Only
		/// has meaning if <see cref="FormatType">FormatType</see> is <see cref="CTextFieldFormat.Custom">CTextFieldFormat.Custom</see>.
		/// </summary>
		public CustomLexicon CustomLexicon
		{
			get
			{
				return _xCustomLexicon;
			}
			set
			{
				_xCustomLexicon = value;
				_xLexicon = Lexicon.Custom;
				// Setting this also switches the lexicon to Custom and records the name so it is
				// written to XML. A null value throws here.
				_strCustomLexiconName = value.Name;
			}
		}

		/// <summary>
		/// Gets and sets Web-form specific layout parameters for the <see cref="CTextField">CTextField</see>. 
		/// </summary>
		public ConstrainedTextFieldWebLayout WebLayout
		{
			get { return _WebLayout; }
			internal set { _WebLayout = value; }
		}

		internal void ResolveCustomLexicon(ArrayList xary)
		{
			if (_xLexicon == Lexicon.Custom)
			{
				// If more than one lexicon has the same name, the last match wins. Without a
				// match, the previous lexicon stays.
				foreach (CustomLexicon xLex in xary)
				{
					if (xLex.Name == _strCustomLexiconName)
					{
						_xCustomLexicon = xLex;
					}
				}
			}
		}

		/// <summary>
		/// Gets the field type (<see cref="CTextFieldFormat">CTextFieldFormat</see>).
		/// </summary>
		public CTextFieldFormat FormatType
		{
			get { return m_xFormatType; }
			internal set { m_xFormatType = value; }
		}

		/// <summary>
		/// Gets the template for the field. The template is a string made up of encoded <see cref="CharSpec">CharSpec</see>
		/// definitions. Template is only valid if <see cref="FormatType">FormatType</see> is <see cref="CTextFieldFormat.Template">CTextFieldFormat.Template</see>.
		/// </summary>
		public string Template
		{
			get { return m_strTemplate; }
			internal set { m_strTemplate = value; }
		}

		/// <summary>
		/// Gets the length of the list of <see cref="CharSpec">CharSpec</see> objects built from the field's template.
		/// </summary>
		public int CharSpecLength
		{
			get
			{
				if (m_xCharSpecs != null)
				{
					return m_xCharSpecs.Count;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gets the empty string value, as derived from the field's template, of the field. The empty string value always has the same length
		/// as the field's <see cref="CharSpecLength">CharSpecLength</see>. If there is no template, the EmptyValue
		/// is a string of the same length as the number os boxes on the field, comprised entirely of space characters.
		/// </summary>
		public string EmptyValue
		{
			get { return _strEmptyValue; }
		}

		/// <summary>
		/// Gets and sets the currency symbol for the currency in use on the field.
		/// </summary>
		internal string CurrencySymbol
		{
			get { return m_strCurrencySymbol; }
			set { m_strCurrencySymbol = value; }
		}

		/// <summary>
		/// Gets and sets the flag indicating whether or not to append the currency symbol to the end
		/// of the field's value.
		/// </summary>
		internal bool AppendCurrencySymbol
		{
			get { return m_bAppendCurrencySymbol; }
			set { m_bAppendCurrencySymbol = value; }
		}

		/// <summary>
		/// Gets and sets the string containing the decimal symbol. This may be dependent upon the
		/// current currency symbol.
		/// </summary>
		internal string DecimalSymbol
		{
			get { return m_strDecimalSymbol; }
			set { m_strDecimalSymbol = value; }
		}

		/// <summary>
		/// Gets and sets the number of decimal places that should be represented by the field
		/// (eg US dollar currency should have two decimal places).
		/// </summary>
		public uint DecimalPlaces
		{
			get { return m_nDecimalPlaces; }
			internal set { m_nDecimalPlaces = value; }
		}

		/// <summary>
		/// Gets and sets the string containing the digit separator, if applicable.
		/// </summary>
		internal string DigitSeparator
		{
			get { return m_strDigitSeparator; }
			set { m_strDigitSeparator = value; }
		}

		/// <summary>
		/// Gets and sets the DateTime format string. The format string contains a pattern that a DateTime template follows.
		/// The format is as specified by .Net 3.0 Framework.
		/// </summary>
		public string DateTimeFormat
		{
			get { return m_strDateTimeFormat; }
			set { m_strDateTimeFormat = value; }
		}

		/// <summary>
		/// Gets the boxes that comprise this CTextField.
		/// </summary>
		public ArrayList Boxes
		{
			get { return ArrayList.ReadOnly(m_xBoxes); }
		}

		internal void AddBox(CTextBox box)
		{
			m_xBoxes.Add(box);
		}

		internal override Rect HighlightRectangle
		{
			get
			{
				return base.HighlightRectangle;
			}
			set
			{
				base.HighlightRectangle = value;

				if (_bHighlight)
				{
					if (_bHighlightChange == true)
					{
						if (ControlNeedsRedraw != null)
						{
							ControlNeedsRedraw(this, null);
						}
						if (HighlightChanged != null)
						{
							HighlightChanged(this, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets and sets the <see cref="System.Drawing.Color">System.Drawing.Color</see> to use when drawing this field as highlighted.
		/// </summary>
		public override System.Drawing.Color HighlightColor
		{
			get
			{
				return base.HighlightColor;
			}
			set
			{
				base.HighlightColor = value;
				if (_bHighlight)
				{
					if (_bHighlightChange == true)
					{
						if (ControlNeedsRedraw != null)
						{
							ControlNeedsRedraw(this, null);
						}
						if (HighlightChanged != null)
						{
							HighlightChanged(this, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets and sets the <see cref="System.Drawing.Color">System.Drawing.Color</see> to use when the highlight rectangle is being drawn.
		/// </summary>
		public override System.Drawing.Color HighlightRectangleColor
		{
			get
			{
				return base.HighlightRectangleColor;
			}
			set
			{
				base.HighlightRectangleColor = value;

				if (_bHighlight)
				{
					if (_bHighlightChange == true)
					{
						if (ControlNeedsRedraw != null)
						{
							ControlNeedsRedraw(this, null);
						}
						if (HighlightChanged != null)
						{
							HighlightChanged(this, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets and Sets whether the field, when drawn, should be highlighted.
		/// </summary>
		public override bool Highlight
		{
			get
			{
				return base.Highlight;
			}
			set
			{
				if (base.Highlight != value)
				{
					base.Highlight = value;
					if (ControlNeedsRedraw != null)
					{
						ControlNeedsRedraw(this, null);
					}
					if (HighlightChanged != null)
					{
						HighlightChanged(this, null);
					}
				}
			}
		}

		internal override bool SupportsClipboard
		{
			get { return true; }
		}

		#endregion

		#region fields

		private bool _bIsValidDateTime;
		private System.DateTime _xDateTime;
		private CalendarType _CalendarType;
		private double _dCoercionThreshold;
		private Lexicon _xLexicon;
		private CustomLexicon _xCustomLexicon;
		private CTextFieldFormat m_xFormatType;
		private System.Collections.ArrayList m_xCharSpecs;
		private bool m_bAppendCurrencySymbol;
		private uint m_nDecimalPlaces;
		private System.EventHandler _BoxInkAdded;

		private string m_strTemplate = "";
		private string _strEmptyValue = ""; // this derived from template, but if no template, then the number of boxes
		private System.Collections.ArrayList m_xBoxSpecs = new System.Collections.ArrayList();
		private string m_strCurrencySymbol = "";
		private string m_strDecimalSymbol = "";
		private string m_strDigitSeparator = "";
		private string m_strDateTimeFormat = "";
		private System.Collections.ArrayList m_xBoxes = new System.Collections.ArrayList();
		private int _CursorBox = -1;

		#endregion

		#region constructors

		internal CTextField()
			: base()
		{
			// This blank construtor is for serialization and for object merging
		}

		#endregion

		#region methods

		/// <summary>
		/// After Close, the box and guess lists are null, so this field must not be used again.
		/// </summary>
		internal override void Close()
		{
			base.Close();

			foreach (CTextBox xBox in m_xBoxes)
			{
				xBox.Close();
			}
			m_xBoxes.Clear();
			m_xBoxes = null;

			if (m_xCharSpecs != null)
			{
				m_xCharSpecs.Clear();
				m_xCharSpecs = null;
			}

			if (m_xBoxSpecs != null)
			{
				m_xBoxSpecs.Clear();
				m_xBoxSpecs = null;
			}

			_BoxInkAdded = null;
			_RecoGuesses.Clear();
			_RecoGuesses = null;
		}

		/// <summary>
		/// The box that reports the highest hit code is chosen. Ties keep the earlier box, and the
		/// result is 0 with a null sub-control when no box is hit.
		/// </summary>
		internal override int HitTest(Stroke xStroke, System.Drawing.Rectangle xStrokeBoundingRect, bool eraseTest, bool touchTest, ref FormControl xSubControl)
		{
			int nHitWeight = 0;
			int nBoxHit = 0;
			CTextBox xBestHit = null;

			foreach (CTextBox xBox in m_xBoxes)
			{
				nBoxHit = xBox.HitTest(xStroke, xStrokeBoundingRect, eraseTest, touchTest, ref xSubControl);
				if (nBoxHit > nHitWeight)
				{
					xBestHit = xBox;
					nHitWeight = nBoxHit;
				}
			}
			xSubControl = xBestHit;
			return nHitWeight;
		}

		internal bool ValidateDateTime(bool bFireEvents)
		{
			if (m_xFormatType != CTextFieldFormat.Template)
			{
				_bIsValidDateTime = false;
				return false;
			}

			if (string.IsNullOrEmpty(m_strDateTimeFormat))
			{
				_bIsValidDateTime = false;
				return false;
			}

			if (CurrentData == null)
			{
				_bIsValidDateTime = false;
				return false;
			}

			DateTimeChecker xChecker;
			// An untouched template value made only of its literals is checked as empty, not as a
			// partial date.
			if (CurrentData.Value == _strEmptyValue)
			{
				xChecker = new DateTimeChecker("", m_strDateTimeFormat);
			}
			else
			{
				xChecker = new DateTimeChecker(CurrentData.Value, m_strDateTimeFormat);
			}

			_xDateTime = xChecker.DateTimeValue;
			_bIsValidDateTime = xChecker.Valid;

			if (bFireEvents == true)
			{
				if (DateTimeValidationResults != null)
				{
					DateTimeValidationEventArgs e = new DateTimeValidationEventArgs();
					e.ValidDateTime = xChecker.Valid;
					e.IncompleteInput = xChecker.IsIncomplete;
					e.FieldExpectsDate = xChecker.DateTokens;
					e.FieldExpectsTime = xChecker.TimeTokens;

					DateTimeValidationResults(this, e);
				}
			}



			return _bIsValidDateTime;
		}

		/// <summary>
		/// This method synchronizes <see cref="FormControl.CurrentData">CurrentData</see>
		/// for the CTextField with the data from its boxes.
		/// </summary>
		public void SetCurrentDataFromBoxes()
		{
			bool bIsChange = false;
			string strVal = "";
			System.DateTime xLatestBoxDate = new System.DateTime(1970, 1, 1, 0, 0, 0);
			DataEntryMode xDataEntryMode = DataEntryMode.Ink;


			foreach (CTextBox xBox in m_xBoxes)
			{
				// Pending box data is committed before reading Value, so the concatenation sees
				// what the user has just entered.
				xBox.AcceptPendingData();

				if (!string.IsNullOrEmpty(xBox.Value))
				{
					if (xBox.CurrentData != null)
					{
						// The entry mode recorded for the field comes from the box edited most
						// recently. Boxes with no data, or with timestamps before the 1970
						// starting value, leave it as Ink.
						if (xBox.CurrentData.Timestamp > xLatestBoxDate)
						{
							xDataEntryMode = xBox.CurrentData.EntryMode;
							xLatestBoxDate = xBox.CurrentData.Timestamp;
						}
					}

					strVal += xBox.Value;
				}
				else
				{
					// A blank box still adds one space, so each character position matches its box
					// index in the numeric and template branches below.
					strVal += " ";
				}
			}

			Data xNewData = null;

			switch (m_xFormatType)
			{
				case CTextFieldFormat.Text:

					xNewData = m_xParentForm.CreateData();
					xNewData.Value = strVal;
					xNewData.EntryMode = xDataEntryMode;

					if (strVal.Trim() != Value)
					{
						bIsChange = true;
					}

					if (KeepAuditTrail == false)
						m_xData.Clear();
					m_xData.Add(xNewData);
					break;
				case CTextFieldFormat.Numeric:
					string val = "";
					bool bFirstTwoAreSpaces = true;

					// This loop assumes one character per box, so strVal.Length matches
					// m_xBoxes.Count; each box adds either its value or one space.
					for (int i = 0; i < strVal.Length; i++)
					{
						if (m_nDecimalPlaces > 0)
						{
							// In a numeric field, the last DecimalPlaces boxes are always filled,
							// so a blank one there becomes "0" and the box itself is rewritten to
							// show it. Blank boxes before the first digit stay as padding spaces.
							if (i >= m_xBoxes.Count - m_nDecimalPlaces)
							{
								bFirstTwoAreSpaces = false;
							}
						}

						if (strVal[i] == ' ')
						{
							if (bFirstTwoAreSpaces == false)
							{
								xNewData = m_xParentForm.CreateData();
								xNewData.Value = "0";
								xNewData.EntryMode = xDataEntryMode;
								xNewData.RecoConfidence = 100.0;
								((CTextBox)m_xBoxes[i]).SetCurrentData(xNewData);
								val = val + "0";
							}
							else
							{
								val = val + " ";
							}
						}
						else
						{
							val = val + strVal[i];
							bFirstTwoAreSpaces = false;
						}
					}
					if (m_nDecimalPlaces > 0)
					{
						// With 6 boxes and 2 decimal places, "  1234" becomes "  12.34"; the
						// symbol goes before the last DecimalPlaces characters.
						val = val.Insert((int)(strVal.Length - m_nDecimalPlaces), m_strDecimalSymbol);
					}

					xNewData = m_xParentForm.CreateData();

					xNewData.Value = val;
					xNewData.EntryMode = xDataEntryMode;

					if (Value != val.Trim())
					{
						bIsChange = true;
					}

					if (KeepAuditTrail == false)
						m_xData.Clear();
					m_xData.Add(xNewData);
					break;
				case CTextFieldFormat.Template:
					// 1) Assign the literal values into the full string
					// 2) Then assign the non-literal values into the string
					//    If there are too few characters (trailing spaces are truncated), then
					//    add spaces to get the length right.

					string strFull = "";

					// nFullIndex only moves forward for non-literal specs, so literals such as
					// separators are placed from the template and are never read from the boxes.
					// If there are fewer box characters than slots, the extra slots are dropped
					// rather than padded.
					int nFullIndex = 0;
					foreach (CharSpec xSpec in m_xCharSpecs)
					{
						if (xSpec.CharFmt == CharSpec.CharFormat.Literal)
						{
							strFull += xSpec.Literal;
						}
						else if (nFullIndex < strVal.Length)
						{
							strFull += strVal[nFullIndex];
							nFullIndex++;
						}
					}

					if (string.IsNullOrEmpty(m_strDateTimeFormat) == false)
					{
						DateTimeChecker xChecker = new DateTimeChecker(strFull, m_strDateTimeFormat);
						strFull = xChecker.DateTimeString;
					}

					xNewData = m_xParentForm.CreateData();
					xNewData.Value = strFull;
					xNewData.EntryMode = xDataEntryMode;

					if (Value != strFull)
					{
						bIsChange = true;
					}

					// A template value made only of its literals with blank slots means the same
					// as an empty field, so moving from "" to that value is not reported as a
					// change.
					if ((xNewData.Value == _strEmptyValue) && (string.IsNullOrEmpty(Value) == true))
					{
						bIsChange = false;
					}

					if (KeepAuditTrail == false)
						m_xData.Clear();
					m_xData.Add(xNewData);
					break;
			}

			if (ControlNeedsRedraw != null)
			{
				ControlNeedsRedraw(this, null);
			}

			// Date validation and DataChanged only run on a real change, but a redraw is requested
			// every time.
			if (bIsChange == true)
			{
				ValidateDateTime(true);

				if (DataChanged != null)
				{
					DataChanged(this, null);
				}
			}
		}

		/// <summary>
		/// This method synchronizes the data stored in the child boxes with the data passed as a parameter.
		/// <see cref="FormControl.CurrentData">CurrentData</see> is updated based upon the data passed as a parameter.
		/// </summary>
		/// <param name="xData">Data</param>
		public override void SetCurrentData(Data xData)
		{
			string strVal = "";
			strVal = xData.Value;

			bool bIsDifferent = false;
			if (Value != xData.Value)
			{
				bIsDifferent = true;
			}

			// A null or empty value clears every box but keeps the incoming metadata (entry mode,
			// confidence, engine, timestamp, user) on each box's data.
			if (string.IsNullOrEmpty(xData.Value))
			{
				foreach (CTextBox xBox in m_xBoxes)
				{
					Data xNew = new Data();
					xNew.EntryMode = xData.EntryMode;
					xNew.RecoConfidence = xData.RecoConfidence;
					xNew.RecoEngine = xData.RecoEngine;
					xNew.Timestamp = new System.DateTime(xData.Timestamp.Ticks);
					xNew.User = xData.User;
					xBox.SetBoxData(xNew);
				}

				if (KeepAuditTrail == false)
					m_xData.Clear();
				m_xData.Add(TalroVel.MiForms.Data.Clone(xData));
			}
			else
			{
				switch (FormatType)
				{
					case CTextFieldFormat.Text:
						// Text longer than the box count is cut to fit, and xData.Value is
						// overwritten with the cut text, so the caller's object changes too.
						if (strVal.Length > m_xBoxes.Count)
						{
							strVal = strVal.Substring(0, m_xBoxes.Count);
						}

						xData.Value = strVal;
						if (KeepAuditTrail == false)
							m_xData.Clear();
						m_xData.Add(TalroVel.MiForms.Data.Clone(xData));

						for (int i = 0; i < strVal.Length; i++)
						{
							Data val = new Data();
							val.EntryMode = xData.EntryMode;
							val.RecoConfidence = xData.RecoConfidence;
							val.RecoEngine = xData.RecoEngine;
							val.Timestamp = new System.DateTime(xData.Timestamp.Ticks);
							val.User = xData.User;
							val.Value = strVal.Substring(i, 1);
							((CTextBox)m_xBoxes[i]).SetBoxData(val);
						}

						for (int i = strVal.Length; i < m_xBoxes.Count; i++)
						{
							Data val = new Data();
							val.EntryMode = xData.EntryMode;
							val.RecoConfidence = xData.RecoConfidence;
							val.RecoEngine = xData.RecoEngine;
							val.Timestamp = new System.DateTime(xData.Timestamp.Ticks);
							val.User = xData.User;
							val.Value = "";
							((CTextBox)m_xBoxes[i]).SetBoxData(val);
						}

						break;
					case CTextFieldFormat.Numeric:
						bool bDecimalFound = false;
						// Only digits, whitespace and at most one decimal symbol are allowed. Any
						// other character returns before the stored data or boxes change, and no
						// events fire.
						for (int i = 0; i < strVal.Length; i++)
						{
							if (!(System.Char.IsDigit(strVal[i]) || System.Char.IsWhiteSpace(strVal[i])))
							{
								if (strVal.Substring(i, 1) != m_strDecimalSymbol)
									return;	// not a num (ignore data as only display data will suffice)
								else if (bDecimalFound == false)
									bDecimalFound = true;
								else
									return;	// more than one decimal (ignore data as only display data will suffice)
							}
						}

						// This removes leading zeros one at a time, keeping the leading spaces: "
						// 007" becomes "  07" and then "   7". A value that is just "0" (with any
						// spaces) is kept, so zero still shows.
						while (true)
						{
							if (strVal.Length <= 1)
								break;

							System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(strVal, "^ *0");
							if (!match.Success)
								break;

							if (strVal.Trim() == "0")
								break;

							strVal = System.Text.RegularExpressions.Regex.Replace(strVal, "^( *)0", "$1 ");

						}

						if (m_nDecimalPlaces > 0)
						{
							int iPoint = strVal.IndexOf(m_strDecimalSymbol, System.StringComparison.OrdinalIgnoreCase);
							int iDecLength = 0;

							if (iPoint < 0)
								iDecLength = 0;
							else
								iDecLength = strVal.Length - iPoint - 1;

							// This fixes the fraction to DecimalPlaces digits. With 2 places,
							// "1.234" is cut to "1.23", and "5" becomes "5.00". A single box
							// cannot hold a padded fraction, so there the symbol is put in front
							// instead.
							if (iDecLength > m_nDecimalPlaces)
								strVal = strVal.Substring(0, (int)(strVal.Length - (iDecLength - m_nDecimalPlaces)));
							else if (iDecLength < m_nDecimalPlaces)
							{
								if (m_xBoxes.Count == 1)
								{
									strVal = m_strDecimalSymbol + strVal;
								}
								else
								{
									if (iDecLength == 0)
										strVal = strVal + m_strDecimalSymbol;
									for (int i = iDecLength; i < m_nDecimalPlaces; i++)
										strVal = strVal + "0";
								}
							}

							// A space just before the symbol becomes "0", so " .5" reads "0.5".
							strVal = strVal.Replace(" " + m_strDecimalSymbol, "0" + m_strDecimalSymbol);

							strVal = strVal.TrimStart();
							if (strVal.StartsWith(m_strDecimalSymbol))
							{
								// A leading "0" is added before the symbol only when there is a
								// box left over for it; when every box is a decimal place, the
								// value starts with the symbol.
								if (m_xBoxes.Count > m_nDecimalPlaces)
								{
									strVal = 0 + strVal;
								}
							}

							int decPos = strVal.IndexOf(m_strDecimalSymbol);
							string strHead = "";
							// Spaces inside the fraction become zeros, so every decimal box holds
							// a digit.
							if (decPos > -1)
							{
								strHead = strVal.Substring(0, decPos + m_strDecimalSymbol.Length);
								for (int i = decPos + m_strDecimalSymbol.Length; i < strVal.Length; i++)
								{
									if (strVal[i] == ' ')
									{
										strHead = strHead + "0";
									}
									else
									{
										strHead = strHead + strVal[i];
									}
								}

								strVal = strHead;
							}
						}
						else
						{
							// With no decimal places, any fraction is dropped: "12.7" is stored as
							// "12".
							int decPos = strVal.IndexOf(m_strDecimalSymbol);
							if (decPos > -1)
							{
								strVal = strVal.Substring(0, decPos);
							}
						}

						xData.Value = strVal;
						if (KeepAuditTrail == false)
							m_xData.Clear();
						m_xData.Add(TalroVel.MiForms.Data.Clone(xData));


						// The boxes hold digits only. The decimal symbol is taken out and the
						// digits are right-aligned, with blanks padding the left boxes: 4 boxes
						// and "1.5" gives " ", " ", "1", "5".
						strVal = strVal.Replace(m_strDecimalSymbol, "");
						int i2;
						for (i2 = 0; i2 < m_xBoxes.Count - strVal.Length; i2++)
						{
							Data val = new Data();
							val.EntryMode = xData.EntryMode;
							val.RecoConfidence = xData.RecoConfidence;
							val.RecoEngine = xData.RecoEngine;
							val.Timestamp = new System.DateTime(xData.Timestamp.Ticks);
							val.User = xData.User;
							val.Value = " ";
							((CTextBox)m_xBoxes[i2]).SetBoxData(val);
						}

						for (i2 = 0; i2 < strVal.Length; i2++)
						{
							// Digits that do not fit are dropped from the left, because their
							// target index would be below zero.
							if (m_xBoxes.Count - strVal.Length + i2 >= 0)
							{
								Data val = new Data();
								val.EntryMode = xData.EntryMode;
								val.RecoConfidence = xData.RecoConfidence;
								val.RecoEngine = xData.RecoEngine;
								val.Timestamp = new System.DateTime(xData.Timestamp.Ticks);
								val.User = xData.User;
								val.Value = strVal.Substring(i2, 1);
								((CTextBox)m_xBoxes[m_xBoxes.Count - strVal.Length + i2]).SetBoxData(val);
							}
						}
						break;
					case CTextFieldFormat.Template:
						// Template input must match the template length exactly and have every
						// literal in place. Otherwise the data is ignored and nothing is stored.
						if (m_xCharSpecs.Count != strVal.Length)
						{
							return;
						}

						int index = 0;
						foreach (CharSpec xSpec in m_xCharSpecs)
						{
							switch (xSpec.CharFmt)
							{
								case CharSpec.CharFormat.Literal:
									if (strVal[index] != xSpec.Literal)
									{
										return;
									}
									break;
								default:
									string strCS = xSpec.ExpandedCustomCharSet;
									// A space counts as an unfilled slot and is accepted in any
									// non-literal position.
									if (strVal[index] != ' ')
									{
										if (strCS.IndexOf(strVal[index]) == -1)
										{
											return;
										}
									}
									break;
							}
							index++;
						}
						if (KeepAuditTrail == false)
							m_xData.Clear();
						m_xData.Add(TalroVel.MiForms.Data.Clone(xData));
						// Boxes exist only for non-literal positions, so the box index moves
						// separately from the template index.
						int nIndexToBox = 0;
						index = 0;
						foreach (CharSpec xSpec in m_xCharSpecs)
						{
							if (xSpec.CharFmt != CharSpec.CharFormat.Literal)
							{
								Data val = new Data();
								val.EntryMode = xData.EntryMode;
								val.RecoConfidence = xData.RecoConfidence;
								val.RecoEngine = xData.RecoEngine;
								val.Timestamp = new System.DateTime(xData.Timestamp.Ticks);
								val.User = xData.User;
								val.Value = strVal.Substring(index, 1);
								((CTextBox)m_xBoxes[nIndexToBox]).SetBoxData(val);
								nIndexToBox++;
							}
							index++;
						}
						break;
					default:
						if (KeepAuditTrail == false)
							m_xData.Clear();
						m_xData.Add(TalroVel.MiForms.Data.Clone(xData));
						break;
				}
			}

			// Value was compared before the update, so events fire only if the stored value
			// changed. A rejected update returns early and fires nothing.
			if (bIsDifferent == true)
			{
				ValidateDateTime(true);

				if (DataChanged != null)
				{
					DataChanged(this, null);
				}
			}

			if (ControlNeedsRedraw != null)
			{
				ControlNeedsRedraw(this, null);
			}
		}

		internal void HandleBoxInkAdded(object sender, System.EventArgs e)
		{
			if (InkAdded != null)
			{
				InkAdded(this, null);
			}
		}


		/// <summary>
		/// n is a box index and is checked against the per-box specs. ValidateChar(char,int)
		/// instead uses the template specs when they exist.
		/// </summary>
		internal bool ValidateKeyChar(char c, int n)
		{
			if (n > (m_xBoxes.Count - 1))
			{
				return false;
			}
			if (n > (m_xBoxSpecs.Count - 1))
				return false;
			CharSpec xspec = (CharSpec)m_xBoxSpecs[n];

			return ValidateChar(c, xspec);
		}

		internal bool ValidateChar(char c, int n)
		{
			CharSpec xspec = null;

			if (m_xCharSpecs == null)
			{
				if (n > (m_xBoxSpecs.Count - 1))
				{
					return false;
				}
				xspec = (CharSpec)m_xBoxSpecs[n];
				return ValidateChar(c, xspec);
			}
			else
			{
				if (n > (m_xCharSpecs.Count - 1))
				{
					return false;
				}
				xspec = (CharSpec)m_xCharSpecs[n];
				return ValidateChar(c, xspec);
			}
		}

		/// <summary>
		/// A literal spec accepts only its own literal, and every other spec accepts a space. A
		/// non-custom spec also accepts a lower-case character whose upper-case form is in the set;
		/// custom sets are matched exactly.
		/// </summary>
		internal static bool ValidateChar(char c, CharSpec xspec)
		{
			if (xspec == null)
			{
				return false;
			}

			if (xspec.CharFmt == CharSpec.CharFormat.Literal)
			{
				if (c == xspec.Literal)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			if (c == ' ')
			{
				return true;
			}

			string strCS = xspec.ExpandedCustomCharSet;

			if (strCS.IndexOf(c) >= 0)
			{
				return true;
			}

			if (xspec.CharFmt != CharSpec.CharFormat.Custom)
			{
				char ucc = System.Char.ToUpper(c);
				// If the character has no lower-case-to-upper-case change, the same lookup has
				// already failed above.
				if (ucc == c)
				{
					return false;
				}

				if (strCS.IndexOf(System.Char.ToUpper(c)) >= 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Typing into the last box of a numeric field shifts every digit one box left and appends
		/// the key, like an adding machine. Shifting right drops the last digit. A left shift is
		/// refused with a beep when the first box already holds a nonzero digit, since that digit
		/// would be lost; a right shift is refused when the last box is blank.
		/// </summary>
		internal void ShiftNumericField(char ckey, bool bLeft)
		{
			string strVal = "";
			Data xData;

			if (bLeft)
			{
				xData = ((CTextBox)m_xBoxes[0]).CurrentData;
				if ((xData != null) && (xData.Value != " ") && (xData.Value != "") && (xData.Value != "0"))
				{
					Globals.MessageBeep(Globals.BeepType.IconAsterisk);
					return;
				}
			}
			else
			{
				xData = ((CTextBox)m_xBoxes[m_xBoxes.Count - 1]).CurrentData;
				if ((xData == null) || (xData.Value == " "))
				{
					Globals.MessageBeep(Globals.BeepType.IconAsterisk);
					return;
				}
			}

			if (m_xBoxes.Count > 1)
			{
				foreach (CTextBox xBox in m_xBoxes)
				{
					string value = xBox.Value;
					if (string.IsNullOrEmpty(value))
					{
						strVal = strVal + " ";
					}
					else
					{
						strVal = strVal + value;
					}
				}

				if (bLeft)
				{
					strVal = strVal.Substring(1, strVal.Length - 1) + ckey;
				}
				else
				{
					strVal = strVal.Substring(0, strVal.Length - 1);
				}

				// The rebuilt box string gets the decimal symbol back before SetCurrentData parses
				// it. With 5 boxes and 2 places, "01234" becomes "012.34".
				if (m_nDecimalPlaces > 0)
				{
					if (m_nDecimalPlaces == m_xBoxes.Count)
					{
						strVal = m_strDecimalSymbol + strVal;
					}
					else
					{
						strVal = strVal.Substring(0, (strVal.Length - (int)m_nDecimalPlaces))
						+ m_strDecimalSymbol + strVal.Substring((strVal.Length - (int)m_nDecimalPlaces), (int)m_nDecimalPlaces);
					}
				}
			}
			else
			{
				if (bLeft)
				{
					strVal = ckey.ToString();
				}
				else
				{
					strVal = "";
				}
			}

			// Building a new Data object here gives keyboard shifts none of the box metadata; it
			// only runs SetCurrentData when the value actually changes.
			if (strVal != Value)
			{
				Data xTmpData = new Data();
				xTmpData.Value = strVal;
				SetCurrentData(xTmpData);
			}
		}

		internal override void HandleKey(char ckey)
		{
			if (Boxes.Count == 0)
				return;

			if (char.GetUnicodeCategory(ckey) == System.Globalization.UnicodeCategory.Control)
				return;


			if (_CursorBox == -1)
			{
				return;
			}

			// In a numeric field, the last box is the entry point; typing there shifts digits in
			// rather than writing one box.
			if ((m_xFormatType == CTextFieldFormat.Numeric) && (_CursorBox == (m_xBoxes.Count - 1)))
			{
				if (char.IsWhiteSpace(ckey))
				{
					Globals.MessageBeep(Globals.BeepType.IconAsterisk);
					return;
				}
				else
				{
					ShiftNumericField(ckey, true);
					return;
				}
			}
			else
			{
				if (ValidateKeyChar(ckey, _CursorBox) == false)
				{
					Globals.MessageBeep(Globals.BeepType.IconAsterisk);
					return;
				}
				else
				{
					Data xData = ParentForm.CreateData();
					xData.EntryMode = DataEntryMode.Keyboard;
					xData.Value = ckey.ToString();
					((CTextBox)m_xBoxes[_CursorBox]).SetCurrentData(xData);

					// The cursor moves to the next box but stays on the last one when the field is
					// full.
					if (_CursorBox < (m_xBoxes.Count - 1))
					{
						_CursorBox++;
					}
				}
			}
		}

		/// <summary>
		/// Indicates whether the field or any of its child boxes have "ink settled" <see cref="Data">Data</see> stored in the <see cref="FormObject.Data">Data</see> collection. 
		/// </summary>
		/// <returns>True if there is ink.</returns>
		public override bool HasInk()
		{
			if (base.HasInk() == true)
			{
				return true;
			}
			else
			{
				foreach (CTextBox xBox in m_xBoxes)
				{
					if (xBox.HasInk() == true)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// A numeric field's cursor sits on the last box. Other formats put it just after the last
		/// filled box, limited to the last index, or on box 0 when every box is empty.
		/// </summary>
		internal void ResetCursor()
		{
			if (m_xFormatType == CTextFieldFormat.Numeric)
			{
				_CursorBox = m_xBoxes.Count - 1;
			}
			else
			{
				for (int i = m_xBoxes.Count - 1; i >= 0; i--)
				{
					CTextBox xBox = (CTextBox)m_xBoxes[i];
					if (xBox.Value != "")
					{
						// i is always less than Count here, so this branch always runs, and the
						// limit check below handles the last box.
						if (i != m_xBoxes.Count)
						{
							_CursorBox = i + 1;
						}
						else
						{
							_CursorBox = i;
						}

						if (_CursorBox >= m_xBoxes.Count)
						{
							_CursorBox = m_xBoxes.Count - 1;
						}
						return;
					}
				}
			}

			_CursorBox = 0;
		}

		internal CTextBox CursorBox
		{
			get
			{
				if (_CursorBox != -1)
				{
					return (CTextBox)m_xBoxes[_CursorBox];
				}
				else
				{
					ResetCursor();
					// ResetCursor sets _CursorBox to the last box of a numeric field even when it
					// has no boxes (-1), so this index assumes at least one box.
					return (CTextBox)m_xBoxes[_CursorBox];
				}
			}
		}

		internal void SetCursorBox(CTextBox cursorBox)
		{
			for (int i = 0; i < m_xBoxes.Count; i++)
			{
				if ((CTextBox)m_xBoxes[i] == cursorBox)
				{
					_CursorBox = i;
				}
			}
		}

		internal void HandleCursorMove(System.Windows.Input.Key arrowKey)
		{
			switch (arrowKey)
			{
				case System.Windows.Input.Key.Left:
					if (_CursorBox >= 1)
					{
						_CursorBox--;
					}
					break;
				case System.Windows.Input.Key.Right:
					if (_CursorBox < (m_xBoxes.Count - 1))
					{
						_CursorBox++;
					}
					break;
			}
		}

		internal void HandleDelete()
		{
			if (_CursorBox > -1)
			{
				// In numeric mode, Delete on the last box acts like Backspace and shifts the
				// digits right.
				if ((m_xFormatType == CTextFieldFormat.Numeric) && (_CursorBox == (m_xBoxes.Count - 1)))
				{
					this.HandleBackspace();
					return;
				}

				CTextBox xBox = (CTextBox)m_xBoxes[_CursorBox];
				if (xBox.Value != "")
				{
					xBox.Value = "";
				}
			}
		}

		internal void HandleBackspace()
		{
			if (_CursorBox > 0)
			{
				CTextBox xBox;

				if ((m_xFormatType == CTextFieldFormat.Numeric) && (_CursorBox == (m_xBoxes.Count - 1)))
				{
					if (this.Value != "")
					{
						// The digits move one box right and the first box is cleared, which undoes
						// the left shift made while typing.
						for (int i = m_xBoxes.Count - 1; i > 0; i--)
						{
							xBox = (CTextBox)m_xBoxes[i];
							CTextBox xBoxSrc = (CTextBox)m_xBoxes[i - 1];
							xBox.Value = xBoxSrc.Value;
						}
						xBox = (CTextBox)m_xBoxes[0];
						xBox.Value = "";
					}
					return;
				}

				bool bMoveToHomePosition = true;

				// On the last box, Backspace clears that box if it holds something and keeps the
				// cursor there. If it is empty, it clears the previous box and moves back.
				if (_CursorBox == (m_xBoxes.Count - 1))
				{
					xBox = (CTextBox)m_xBoxes[_CursorBox];
					if (xBox.Value == "")
					{
						xBox = (CTextBox)m_xBoxes[_CursorBox - 1];
					}
					else
					{
						bMoveToHomePosition = false;
					}
				}
				else
				{
					xBox = (CTextBox)m_xBoxes[_CursorBox - 1];
				}

				if (xBox.Value != "")
				{
					xBox.Value = "";
				}

				if (bMoveToHomePosition == true)
				{
					_CursorBox--;
				}
			}
		}

		internal override void MergeFrom(FormObject xObj)
		{
			CTextField xSrc = xObj as CTextField;

			if (xSrc != null)
			{
				// The highlight rectangle is rebuilt from the merged geometry so it follows the
				// source position and size.
				this.Geometry = Geometry.Clone(xSrc.Geometry);
				_HighlightRectangle.Location.X = this.Position.X;
				_HighlightRectangle.Location.Y = this.Position.Y;
				_HighlightRectangle.Size.Width = this.Size.Width;
				_HighlightRectangle.Size.Height = this.Size.Height;
				m_nTabOrder = xSrc.TabOrder;
				m_strDescription = xSrc.Description;
				m_strCaption = xSrc.Caption;
				WebLayout.AutoCapitalization = xSrc.WebLayout.AutoCapitalization;
				WebLayout.AutoCorrect = xSrc.WebLayout.AutoCorrect;
				WebLayout.CalendarMode = xSrc.WebLayout.CalendarMode;
				WebLayout.CaptionDisplay = xSrc.WebLayout.CaptionDisplay;
				WebLayout.DescriptionDisplay = xSrc.WebLayout.DescriptionDisplay;
				WebLayout.WebDescription = xSrc.WebLayout.WebDescription;
				WebLayout.WebGroup = xSrc.WebLayout.WebGroup;
				m_xFormatType = xSrc.FormatType;
				m_strTemplate = xSrc.Template;
				// The template must be parsed again after it is copied so the char specs and empty
				// value match it.
				ParseTemplateToCharspecs();
				m_bAppendCurrencySymbol = xSrc.AppendCurrencySymbol;
				m_strDecimalSymbol = xSrc.DecimalSymbol;
				m_nDecimalPlaces = xSrc.DecimalPlaces;
				m_strDigitSeparator = xSrc.DigitSeparator;
				m_strDateTimeFormat = xSrc.DateTimeFormat;
				_xLexicon = xSrc.Lexicon;
				_strCustomLexiconName = xSrc.CustomLexiconName;
				if (string.IsNullOrEmpty(_strCustomLexiconName) == false)
				{
					foreach (CustomLexicon xLex in ParentForm.CustomLexica)
					{
						if (xLex.Name == _strCustomLexiconName)
						{
							_xCustomLexicon = xLex;
							break;
						}
					}
				}

				// Box specs are rebuilt after each box merges so validation uses the merged box
				// settings.
				m_xBoxSpecs.Clear();
				foreach (CTextBox xBox in m_xBoxes)
				{
					FormObject xFindObj = xObj.ParentForm.GetFormControlByName(xBox.Name);
					if (xFindObj != null)
					{
						xBox.MergeFrom(xFindObj);
					}

					CharSpec xSpec = new CharSpec(xBox);
					m_xBoxSpecs.Add(xSpec);
				}
				// Data and ink histories are combined from both copies instead of one replacing
				// the other.
				m_xData = ParentForm.MergeAndSortData(m_xData, xSrc.Data);
				m_xInkData = ParentForm.MergeAndSortInkData(m_xInkData, xSrc.InkData);
			}
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion) == false)
			{
				return false;
			}
			if (bMergeableVersion == false)
			{
				string strLex;
				string strVal;

				xXMLWriter.WriteAttributeString("REQUIRED", XMLBuilder.BoolToYesNo(Required));
				xXMLWriter.WriteAttributeString("POSITION", Geometry.Position);
				xXMLWriter.WriteAttributeString("SIZE", Geometry.Size);
				xXMLWriter.WriteAttributeString("TAB_ORDER", m_nTabOrder.ToString());
				xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
				xXMLWriter.WriteAttributeString("CAPTION", m_strCaption);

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
				xXMLWriter.WriteAttributeString("WEBAUTOCORRECT", XMLBuilder.BoolToYesNo(this.WebLayout.AutoCorrect));
				xXMLWriter.WriteAttributeString("WEBAUTOCAPS", XMLBuilder.BoolToYesNo(this.WebLayout.AutoCapitalization));
				switch (this.WebLayout.CalendarMode)
				{
					case CalendarModeValue.Display:
						xXMLWriter.WriteAttributeString("WEBCALENDARMODE", "DISPLAY");
						break;
					case CalendarModeValue.Hide:
						xXMLWriter.WriteAttributeString("WEBCALENDARMODE", "HIDE");
						break;
				}

				strVal = "";
				switch (m_xFormatType)
				{
					case CTextFieldFormat.Numeric:
						strVal = "NUMERIC";
						break;
					case CTextFieldFormat.Template:
						strVal = "TEMPLATE";
						break;
					case CTextFieldFormat.Text:
						strVal = "TEXT";
						break;
				}
				xXMLWriter.WriteAttributeString("FORMATTYPE", strVal);
				xXMLWriter.WriteAttributeString("TEMPLATE", m_strTemplate);
				xXMLWriter.WriteAttributeString("APPENDCUR", XMLBuilder.BoolToYesNo(m_bAppendCurrencySymbol));
				xXMLWriter.WriteAttributeString("DECSYMBOL", m_strDecimalSymbol);
				xXMLWriter.WriteAttributeString("DECPLACES", m_nDecimalPlaces.ToString());
				xXMLWriter.WriteAttributeString("DIGITSEP", m_strDigitSeparator);
				xXMLWriter.WriteAttributeString("DATETIME_FORMAT", m_strDateTimeFormat);

				switch (CalenderType)
				{
					case CalendarType.Drumroll:
						xXMLWriter.WriteAttributeString("CALENDAR_TYPE", "DRUMROLL");
						break;
					case CalendarType.Picker:
						xXMLWriter.WriteAttributeString("CALENDAR_TYPE", "PICKER");
						break;
				}

				// strLex starts as the format name, which is what gets written if the lexicon
				// value is not matched below.
				strLex = strVal;
				switch (_xLexicon)
				{
					case Lexicon.None:
						strLex = "NONE";
						break;
					case Lexicon.City:
						strLex = "CITY";
						break;
					case Lexicon.Country:
						strLex = "COUNTRY";
						break;
					case Lexicon.Custom:
						strLex = "CUSTOM";
						break;
					case Lexicon.Date:
						strLex = "DATE";
						break;
					case Lexicon.Email:
						strLex = "EMAIL";
						break;
					case Lexicon.FirstName:
						strLex = "FIRSTNAME";
						break;
					case Lexicon.Free:
						strLex = "FREE";
						break;
					case Lexicon.LastName:
						strLex = "LASTNAME";
						break;
					case Lexicon.Math:
						strLex = "MATH";
						break;
					case Lexicon.Nationality:
						strLex = "NATIONALITY";
						break;
					case Lexicon.Number:
						strLex = "NUMBER";
						break;
					case Lexicon.PhoneNumber:
						strLex = "PHONENUMBER";
						break;
					case Lexicon.Price:
						strLex = "PRICE";
						break;
					case Lexicon.Text:
						strLex = "TEXT";
						break;
					case Lexicon.Time:
						strLex = "TIME";
						break;
					case Lexicon.URL:
						strLex = "URL";
						break;
					case Lexicon.USState:
						strLex = "USSTATE";
						break;
					case Lexicon.USStateAbbreviation:
						strLex = "USSTATEABBREVIATION";
						break;
					case Lexicon.Zipcode:
						strLex = "ZIPCODE";
						break;
				}
				xXMLWriter.WriteAttributeString("LEXICON", strLex);

				if (_xLexicon == Lexicon.Custom)
				{
					xXMLWriter.WriteAttributeString("CUSTOM_LEXICON", _strCustomLexiconName);
				}
			}
			return true;
		}

		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bResult = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			if (bResult == true)
			{
				// Writing stops at the first child that fails, but the loop keeps going without
				// writing, and the failure is returned.
				foreach (RecoGuess xGuess in _RecoGuesses)
				{
					if (bResult == true)
					{
						bResult = xGuess.BuildXML(ref xXMLWriter, bMergeableVersion);
					}
				}

				foreach (CTextBox xBox in m_xBoxes)
				{
					if (bResult == true)
					{
						bResult = xBox.BuildXML(ref xXMLWriter, bMergeableVersion);
					}
				}
			}
			return bResult;
		}


		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (_IncludeInXML == false)
			{
				return true;
			}

			xXMLWriter.WriteStartElement("CTEXT_GROUP");

			bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (bResult == true)
			{
				bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			}

			xXMLWriter.WriteEndElement();

			return bResult;
		}

		/// <summary>
		/// The empty value keeps every literal and puts a space in each input slot, so it always
		/// has the same length as the char spec list.
		/// </summary>
		internal void ParseTemplateToCharspecs()
		{
			if (string.IsNullOrEmpty(m_strTemplate) == false)
			{
				m_xCharSpecs = CharSpec.GetCharSpecs(m_strTemplate);

				System.Text.StringBuilder xEntryBuilder = new System.Text.StringBuilder();
				foreach (CharSpec xSpec in m_xCharSpecs)
				{
					if (xSpec.CharFmt == CharSpec.CharFormat.Literal)
					{
						xEntryBuilder.Append(xSpec.Literal);
					}
					else
					{
						xEntryBuilder.Append(" ");
					}
				}
				_strEmptyValue = xEntryBuilder.ToString();
			}
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (base.AddAttribute(ref strName, strValue) == false)
			{
				if (strName == "FORMATTYPE")
				{
					string uval = strValue.ToUpper();
					if (uval == "NUMERIC")
					{
						m_xFormatType = CTextFieldFormat.Numeric;
					}
					else if (uval == "TEMPLATE")
					{
						m_xFormatType = CTextFieldFormat.Template;
					}
					else if (uval == "TEXT")
					{
						m_xFormatType = CTextFieldFormat.Text;
					}
				}
				else if (strName == "TEMPLATE")
				{
					m_strTemplate = strValue;
					ParseTemplateToCharspecs();
				}
				else if (strName == "CURSYMBOL")
				{
					m_strCurrencySymbol = strValue;
				}
				else if (strName == "APPENDCUR")
				{
					m_bAppendCurrencySymbol = ((strValue.ToUpper() == "YES") ? true : false);
				}
				else if (strName == "DECSYMBOL")
				{
					m_strDecimalSymbol = strValue;
				}
				else if (strName == "DECPLACES")
				{
					// Convert.ToUInt32 throws on a non-numeric or negative DECPLACES value.
					m_nDecimalPlaces = System.Convert.ToUInt32(strValue);
				}
				else if (strName == "DIGITSEP")
				{
					m_strDigitSeparator = strValue;
				}
				else if (strName == "DATETIME_FORMAT")
				{
					m_strDateTimeFormat = strValue;
				}
				else if (strName == "CALENDAR_TYPE")
				{
					if (strValue == "DRUMROLL")
					{
						CalenderType = CalendarType.Drumroll;
					}
					else if (strValue == "PICKER")
					{
						CalenderType = CalendarType.Picker;
					}
				}
				else if (strName == "LEXICON")
				{
					string Val = strValue.ToUpper();
					if (Val == "NONE")
					{
						_xLexicon = Lexicon.None;
					}
					else if (Val == "CITY")
					{
						_xLexicon = Lexicon.City;
					}
					else if (Val == "COUNTRY")
					{
						_xLexicon = Lexicon.Country;
					}
					else if (Val == "CUSTOM")
					{
						_xLexicon = Lexicon.Custom;
					}
					else if (Val == "DATE")
					{
						_xLexicon = Lexicon.Date;
					}
					else if (Val == "EMAIL")
					{
						_xLexicon = Lexicon.Email;
					}
					else if (Val == "FIRSTNAME")
					{
						_xLexicon = Lexicon.FirstName;
					}
					else if (Val == "FREE")
					{
						_xLexicon = Lexicon.Free;
					}
					else if (Val == "LASTNAME")
					{
						_xLexicon = Lexicon.LastName;
					}
					else if (Val == "MATH")
					{
						_xLexicon = Lexicon.Math;
					}
					else if (Val == "NATIONALITY")
					{
						_xLexicon = Lexicon.Nationality;
					}
					else if (Val == "NUMBER")
					{
						_xLexicon = Lexicon.Number;
					}
					else if (Val == "PHONENUMBER")
					{
						_xLexicon = Lexicon.PhoneNumber;
					}
					else if (Val == "PRICE")
					{
						_xLexicon = Lexicon.Price;
					}
					else if (Val == "TEXT")
					{
						_xLexicon = Lexicon.Text;
					}
					else if (Val == "TIME")
					{
						_xLexicon = Lexicon.Time;
					}
					else if (Val == "URL")
					{
						_xLexicon = Lexicon.URL;
					}
					else if (Val == "USSTATE")
					{
						_xLexicon = Lexicon.USState;
					}
					else if (Val == "USSTATEABBREVIATION")
					{
						_xLexicon = Lexicon.USStateAbbreviation;
					}
					else if (Val == "ZIPCODE")
					{
						_xLexicon = Lexicon.Zipcode;
					}
				}
				else if (strName == "CUSTOM_LEXICON")
				{
					_strCustomLexiconName = strValue;
				}
				else if (strName == "WEBAUTOCORRECT")
				{
					WebLayout.AutoCorrect = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "WEBAUTOCAPS")
				{
					WebLayout.AutoCapitalization = XMLParser.YesNoToBool(strValue);
				}
				else if (strName == "WEBGROUP")
				{
					WebLayout.WebGroup = strValue;
				}
				else if (strName == "WEBDESCRIPTION")
				{
					WebLayout.WebDescription = strValue;
				}
				else if (strName == "WEBDESCRIPTION_DISPLAY")
				{
					if (strValue == "ABOVE")
					{
						WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Above;
					}
					else if (strValue == "BELOW")
					{
						WebLayout.DescriptionDisplay = TalroVel.MiForms.WebLayout.DescriptionDisplayValue.Below;
					}
				}
				else if (strName == "WEBCAPTION_DISPLAY")
				{
					if (strValue == "DISPLAY")
					{
						WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Display;
					}
					else if (strValue == "HIDE")
					{
						WebLayout.CaptionDisplay = TalroVel.MiForms.WebLayout.CaptionDisplayValue.Hide;
					}
				}
				else if (strName == "WEBCALENDARMODE")
				{
					if (strValue == "DISPLAY")
					{
						WebLayout.CalendarMode = CalendarModeValue.Display;
					}
					else if (strValue == "HIDE")
					{
						WebLayout.CalendarMode = CalendarModeValue.Hide;
					}
				}
				else
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// For numeric fields the char specs are the box specs, with a decimal-symbol literal put
		/// before the first decimal box: 5 boxes and 2 places give d d d . d d. The decimal symbol
		/// must not be empty here.
		/// </summary>
		internal void CreateCharSpecs()
		{
			int index = 0;

			if (m_xFormatType == CTextFieldFormat.Numeric)
			{
				m_xCharSpecs = new ArrayList();
				foreach (CharSpec val in m_xBoxSpecs)
				{
					if (m_nDecimalPlaces > 0)
					{
						if (index == (m_xBoxSpecs.Count - m_nDecimalPlaces))
						{
							CharSpec dc = new CharSpec(m_strDecimalSymbol.ToCharArray()[0]);
							m_xCharSpecs.Add(dc);
						}
					}
					m_xCharSpecs.Add(val);
					index++;
				}
			}
			else
			{
				if (m_xFormatType == CTextFieldFormat.Template)
				{
					if (string.IsNullOrEmpty(m_strDateTimeFormat) == false)
					{
						// Loading a template date field sets the parsed date state without firing
						// validation events during load.
						ValidateDateTime(false);	// Assign _bIsValidDateTime & _xDateTime, but do not fire any events
					}
				}
			}
		}

		internal override FormObject FinishObject()
		{
			CreateCharSpecs();

			return this;
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			if (string.Compare(strObjectType, "CTEXT", System.StringComparison.OrdinalIgnoreCase) == 0)
			{
				return new CTextBox();
			}
			else if (string.Compare(strObjectType, "RECO_GUESS", System.StringComparison.OrdinalIgnoreCase) == 0)
			{
				return new RecoGuess();
			}
			else
			{
				return base.CreateChild(strObjectType);
			}
		}

		internal void ResetBoxSpecs()
		{
			m_xBoxSpecs.Clear();
			foreach (CTextBox box in m_xBoxes)
			{
				CharSpec spec = new CharSpec(box);
				m_xBoxSpecs.Add(spec);
			}
		}

		internal override bool AddObject(FormObject xObj)
		{
			if (base.AddObject(xObj) == false)
			{
				if (xObj.GetType() == typeof(CTextBox))
				{
					CTextBox xBox = (CTextBox)xObj;
					m_xBoxes.Add(xBox);
					if (_BoxInkAdded == null)
					{
						_BoxInkAdded = new EventHandler(HandleBoxInkAdded);
					}
					// One shared handler passes ink from every box on as the field's InkAdded
					// event.
					xBox.InkAdded += _BoxInkAdded;

					// calculate width and height of enclosing rect
					if ((Position.X == 0.0) || (xBox.Position.X < Position.X))
					{
						Size.Width += Position.X - xBox.Position.X;
						Position.X = xBox.Position.X;
					}
					if ((Position.Y == 0.0) || (xBox.Position.Y < Position.Y))
					{
						Size.Height += Position.Y - xBox.Position.Y;
						Position.Y = xBox.Position.Y;
					}
					if ((xBox.Position.X + xBox.Size.Width) > (Position.X + Size.Width))
					{
						Size.Width = xBox.Position.X + xBox.Size.Width - Position.X;
					}
					if ((xBox.Position.Y + xBox.Size.Height) > (Position.Y + Size.Height))
					{
						Size.Height = xBox.Position.Y + xBox.Size.Height - Position.Y;
					}
					CharSpec xSpec = new CharSpec(xBox);
					m_xBoxSpecs.Add(xSpec);
				}
				else if (xObj.GetType() == typeof(RecoGuess))
				{
					_RecoGuesses.Add(xObj);
				}
				else
				{
					return false;
				}
			}

			return true;
		}

		#endregion
	}
}
