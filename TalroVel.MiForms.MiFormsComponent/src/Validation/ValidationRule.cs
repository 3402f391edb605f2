/*
 * A validation rule stored as a FormObject. It carries identity and description texts, highlight
 * settings, a rule type and up to three expressions (if, then, else). Derived members report the
 * fields a rule reads and whether it assigns or compares, looking only at the expressions its rule
 * type uses. FinishObject reads a rule back from its JSON Contents, and BuildXML writes the rule
 * as JSON text inside a VR element; both use the same serializer setup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Data;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections;

namespace TalroVel.MiForms.Validation
{
	/// <summary>
	/// Summary description for ValidationRule.
	/// </summary>
	[DataContract]
	[Serializable]
	public class ValidationRule : FormObject
	{
		/// <summary>
		/// Simple uses only the then expression, IfThen adds the if expression, and IfThenElse also
		/// uses the else expression.
		/// </summary>
		public enum RuleTypeEnum
		{
			Simple = 0,
			IfThen = 1,
			IfThenElse=2
		}

		private string _strID = "";

		[DataMember]
		public string ID
		{
			get
			{
				return _strID;
			}
			set
			{
				_strID = value;
			}
		}

		private string _strShortDescription = "";

		[DataMember]
		public string ShortDescription
		{
			get
			{
				return _strShortDescription;
			}
			set
			{
				_strShortDescription = value;
			}
		}

		private string _strLongDescription  = "";

		[DataMember]
		public string LongDescription
		{
			get
			{
				return _strLongDescription;
			}
			set
			{
				_strLongDescription = value;
			}
		}

		private bool _bCritical = true;

		[DataMember]
		public bool Critical
		{
			get
			{
				return _bCritical;
			}
			set
			{
				_bCritical = value;
			}
		}

        private bool _bHighlightFields = true;

        [DataMember]
        public bool HighlightFields
        {
            get
            {
                return _bHighlightFields;
            }
            set
            {
                _bHighlightFields = value;
            }
        }

        private System.Drawing.Color _xHighlightColor = System.Drawing.Color.Yellow;

        // for deserializing old files
        public int HighlightColorInt
        {
            // ARGB round trip; the default Yellow is -256 (0xFFFFFF00). This property has no
            // DataMember, so the JSON form carries only HighlightColor.
            get
            {
                return _xHighlightColor.ToArgb();
            }
            set
            {
                _xHighlightColor = System.Drawing.Color.FromArgb(value);
            }
        }
		
		/// <summary>
		/// The color's JSON form is hex text produced and parsed by JSON.Utils.
		/// </summary>
		[DataMember]
		public string HighlightColor
		{
			get
			{
                return JSON.Utils.ColorToHex(_xHighlightColor);
			}
			set
			{
                _xHighlightColor = JSON.Utils.SystemColorFromHex(value);
			}
		}

		private RuleTypeEnum _xRuleType;
		[DataMember]
		public RuleTypeEnum RuleType
		{
			get
			{
				return _xRuleType;
			}
			set
			{
				_xRuleType = value;
			}
		}

		/// <summary>
		/// Alias for ThenExp with no data member, so a Simple rule's expression is stored and
		/// serialized as ThenExp.
		/// </summary>
		public Expression Exp
		{
			get
			{
				return _xThenExp;
			}
			set
			{
				_xThenExp = value;
			}
		}

		private Expression _xIfExp;

		[DataMember]
		public Expression IfExp
		{
			get
			{
				return _xIfExp;
			}
			set
			{
				_xIfExp = value;
			}
		}

		private Expression _xThenExp;

		[DataMember]
		public Expression ThenExp
		{
			get
			{
				return _xThenExp;
			}
			set
			{
				_xThenExp = value;
			}
		}

		private Expression _xElseExp;

		[DataMember]
		public Expression ElseExp
		{
			get
			{
				return _xElseExp;
			}
			set
			{
				_xElseExp = value;
			}
		}

		/// <summary>
		/// Union of the field names from the expressions in use. The then names are added without a
		/// Contains check because Expression.RelevantFields already lists each name once. Example:
		/// IfThenElse with then {A, B}, if {B, C} and else {D} yields A, B, C and D in hashtable
		/// order.
		/// </summary>
		[DataMember]
		public string[] RelevantFields
		{
			get
			{
				Hashtable hash = new Hashtable();
				if (Exp != null && Exp.RelevantFields != null)
				{
					foreach (string strField in Exp.RelevantFields)
					{
						hash.Add(strField, 1);
					}
				}

				if ((_xRuleType == RuleTypeEnum.IfThen || RuleType == RuleTypeEnum.IfThenElse) && _xIfExp != null && _xIfExp.RelevantFields != null)
				{
					foreach (string strField in _xIfExp.RelevantFields)
					{
						if (!hash.Contains(strField))
						{
							hash.Add(strField, 1);
						}
					}
				}

				if (RuleType == RuleTypeEnum.IfThenElse && _xElseExp != null && _xElseExp.RelevantFields != null)
				{
					foreach (string strField in _xElseExp.RelevantFields)
					{
						if (!hash.Contains(strField))
						{
							hash.Add(strField, 1);
						}
					}
				}

				string[] fields = new string[hash.Keys.Count];
				int iIndex = 0;
				foreach (string strField in hash.Keys)
				{
					fields[iIndex] = strField;
					iIndex++;
				}
				return fields;
			}
			set
			{
				
			}
		}

		/// <summary>
		/// True when the then expression assigns, or when an IfThenElse rule's else expression
		/// assigns. A null then expression gives false even if the else expression assigns.
		/// </summary>
		[DataMember]
		public bool ContainsAssignment
		{
			get
			{
				if (_xThenExp != null)
				{
					// For IfThenElse with a null ElseExp, only ThenExp is considered.
					if (_xThenExp.IsAssignment || (_xRuleType == RuleTypeEnum.IfThenElse && _xElseExp != null && _xElseExp.IsAssignment))
					{
						return true;
					}
				}
				return false;
			}
			
			set
			{
				
			}
		}

		/// <summary>
		/// True when either branch in use compares instead of assigning, so a rule can report both
		/// kinds. For example, an IfThenElse rule whose then part assigns and whose else part
		/// compares does.
		/// </summary>
		[DataMember]
		public bool ContainsComparison
		{
			get
			{
				if (_xThenExp == null)
				{
					return false;
				}
				if (!_xThenExp.IsAssignment)
				{
					return true;
				}
				if (_xElseExp != null && _xRuleType == RuleTypeEnum.IfThenElse && !_xElseExp.IsAssignment)
				{
					return true;
				}
				return false;
			}
			
			set
			{
				
			}
		}

		private bool _bEnabled = true;

		[DataMember]
		public bool Enabled
		{
			get
			{
				return _bEnabled;
			}
			set
			{
				_bEnabled = value;
			}
		}

		public override string ToString()
		{
			return _strShortDescription;
		}

		/// <summary>
		/// Copies the scalar settings. The three expressions are assigned by reference and stay
		/// shared with the source. Enabled is not copied, so the clone starts enabled.
		/// </summary>
		public static ValidationRule Clone(ValidationRule xrule)
		{
			return new ValidationRule
			{
				_strID = xrule._strID,
				_strShortDescription = xrule._strShortDescription,
				_strLongDescription = xrule._strLongDescription,
				_bCritical = xrule._bCritical,
                _bHighlightFields = xrule._bHighlightFields,
                _xHighlightColor = xrule._xHighlightColor,
				_xRuleType = xrule._xRuleType,
				_xIfExp = xrule._xIfExp,
				_xThenExp = xrule._xThenExp,
				_xElseExp = xrule._xElseExp
			};
		}

		/// <summary>
		/// Known types passed to both serializer calls. Expressions keep their parts in ArrayLists
		/// typed as object, so each element type must be listed here to be written and read back.
		/// </summary>
		public static List<Type> GetExtraTypes()
		{
            return new List<Type>(new Type[] {
				typeof(ComparisonOperator),
				typeof(DateOpTuple),
				typeof(DateRHSExpression),
				typeof(Expression),
				typeof(Field),
				typeof(NumericOpTuple),
				typeof(NumericRHSExpression),
				typeof(OpTuple),
				typeof(StringOpTuple),
				typeof(StringRHSExpression),
				typeof(SubExp)});    
		}

		/// <summary>
		/// Parses Contents as UTF-8 JSON and returns a new rule object instead of filling this one.
		/// </summary>
		internal override FormObject FinishObject()
		{
			DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ValidationRule), GetExtraTypes().ToArray());
			using(MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(Contents)))
			{
				ValidationRule xrule = (ValidationRule)ser.ReadObject(stream);
				// The serializer runs no initializers, so the flag is set here or the rule is
				// never written back.
				xrule._IncludeInXML = true;
				return xrule;
			}
		}
		
		/// <summary>
		/// Skips rules not flagged for output and still reports success. Otherwise it writes this
		/// rule's JSON, built with the same known types, as the escaped text content of a VR
		/// element.
		/// </summary>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!_IncludeInXML) 
				return true;

			xXMLWriter.WriteStartElement("VR");
			
			using (MemoryStream stream = new MemoryStream())
			{
				DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ValidationRule), GetExtraTypes().ToArray());
				ser.WriteObject(stream, this);
				xXMLWriter.WriteString(Encoding.UTF8.GetString(stream.ToArray()));
			}
			
			xXMLWriter.WriteEndElement();
			return true;	
		}
	}
}
