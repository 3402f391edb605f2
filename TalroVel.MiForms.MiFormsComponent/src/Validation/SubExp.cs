/*
 * Models one condition in an expression: a left-hand field, a comparison operator, a boolean
 * operator joining it to its neighbours, a case flag, and up to three right-hand expressions. The
 * operator's ComparisonContext selects which right-hand expression is in use. ReplaceField and
 * GetRelevantFields both check the operator's HasRHS and then scan only the right-hand list for
 * that context, so the other two lists are never read and may be null.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Collections;
using System.Xml.Serialization;

namespace TalroVel.MiForms.Validation
{
	/// <summary>
	/// Summary description for SubExp.
	/// </summary>
	[DataContract]
	[Serializable]
	public class SubExp
	{
		protected BooleanOpEnum _xBooleanOp;

		[DataMember]
		public BooleanOpEnum BooleanOp
		{
			get
			{
				return _xBooleanOp;
			}
			set
			{
				_xBooleanOp = value;
			}
		}

		protected bool _bCaseInsensitive = false;

		[DataMember]
		public bool CaseInsensitive
		{
			get
			{
				return _bCaseInsensitive;
			}
			set
			{
				_bCaseInsensitive = value;
			}
		}

		protected Field _xField;

		[DataMember]
		public Field Field
		{
			get
			{
				return _xField;
			}
			set
			{
				_xField = value;
			}
		}

		protected ComparisonOperator _xCompOp;

		[DataMember]
		public ComparisonOperator CompOp
		{
			get
			{
				return _xCompOp;
			}
			set
			{
				_xCompOp = value;
			}
		}

		/// <summary>
		/// Clones the left-hand field and each non-null right-hand expression; the comparison
		/// operator is assigned directly rather than cloned. The source must have a left-hand
		/// field, since Field.Clone reads members of the field it is given.
		/// </summary>
		public static SubExp Clone(SubExp xse)
		{
			SubExp xc = new SubExp();
			xc._xBooleanOp = xse._xBooleanOp;
			xc._bCaseInsensitive = xse._bCaseInsensitive;
			xc._xField = Field.Clone(xse._xField);
			xc._xCompOp = xse._xCompOp;

			if (xse._xStringRHSExpression != null)
			{
				xc._xStringRHSExpression = StringRHSExpression.Clone(xse._xStringRHSExpression);
			}

			if (xse._xNumericRHSExpression != null)
			{
				xc._xNumericRHSExpression = NumericRHSExpression.Clone(xse._xNumericRHSExpression);
			}

			if (xse._xDateRHSExpression != null)
			{
				xc._xDateRHSExpression = DateRHSExpression.Clone(xse._xDateRHSExpression);
			}
			return xc;
		}

		private StringRHSExpression _xStringRHSExpression;

		[DataMember]
		public StringRHSExpression StringRHSExpression
		{
			get
			{
				return _xStringRHSExpression;
			}
			set
			{
				_xStringRHSExpression = value;
			}
		}

		private NumericRHSExpression _xNumericRHSExpression;

		[DataMember]
		public NumericRHSExpression NumericRHSExpression
		{
			get
			{
				return _xNumericRHSExpression;
			}
			set
			{
				_xNumericRHSExpression = value;
			}
		}

		private DateRHSExpression _xDateRHSExpression;

		[DataMember]
		public DateRHSExpression DateRHSExpression
		{
			get
			{
				return _xDateRHSExpression;
			}
			set
			{
				_xDateRHSExpression = value;
			}
		}

		/// <summary>
		/// Renames fields by name. The left-hand field is replaced whatever its internal flag;
		/// right-hand operands are replaced only when they are field operands that are not
		/// internal. Each match gets its own clone of xField, so no two operands share one
		/// instance. Example: with strOldField "Qty" and a numeric comparison whose operands are
		/// field Qty and literal 5, only the Qty operand is swapped.
		/// </summary>
		public void ReplaceField(string strOldField, Field xField)
		{
			if (_xField.Name == strOldField)
			{
				_xField = Field.Clone(xField);
			}
			if (_xCompOp.HasRHS)
			{
                // A context other than Date, Numeric or String matches no case, so the right-hand
                // side is left unchanged.
                switch (_xCompOp.ComparisonContext)
				{
                    case ComparisonContextEnum.Date:
						foreach (DateOpTuple xot in _xDateRHSExpression.Operands)
						{
							if (xot.IsField && !xot.Field.IsInternalField && xot.Field.Name == strOldField)
							{
								xot.Field = Field.Clone(xField);
							}
						}
						break;
                    case ComparisonContextEnum.Numeric:
						foreach (NumericOpTuple xot in _xNumericRHSExpression.Operands)
						{
							if (xot.IsField && !xot.Field.IsInternalField && xot.Field.Name == strOldField)
							{
								xot.Field = Field.Clone(xField);
							}
						}
						break;
                    case ComparisonContextEnum.String:
						foreach (StringOpTuple xot in _xStringRHSExpression.Operands)
						{
							if (xot.IsField && !xot.Field.IsInternalField && xot.Field.Name == strOldField)
							{
								xot.Field = Field.Clone(xField);
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Add all relevant fields to hash, and ignore internal fields
		/// </summary>
		/// <param name="xhash"></param>
		public void GetRelevantFields(Hashtable xhash)
		{
			// The hashtable is a set of names and its values are unused. Contains is checked
			// before each Add because Hashtable.Add throws on a duplicate key; this lets many
			// sub-expressions fill one shared table.
			if (!xhash.Contains(_xField.Name))
			{
				xhash.Add(_xField.Name, 1);
			}
			
			if (_xCompOp.HasRHS)
			{						
                switch (_xCompOp.ComparisonContext)
				{
                    case ComparisonContextEnum.Date:
						foreach (DateOpTuple xot in _xDateRHSExpression.Operands)
						{
							// Right-hand field names are added only for operands that are fields
							// and not internal, while the left-hand name above is added
							// unconditionally.
							if (xot.IsField && !xot.Field.IsInternalField && !xhash.Contains(xot.Field.Name))
							{
								xhash.Add(xot.Field.Name, 1);
							}
						}
						break;
                    case ComparisonContextEnum.Numeric:
						foreach (NumericOpTuple xot in _xNumericRHSExpression.Operands)
						{
							if (xot.IsField && !xot.Field.IsInternalField && !xhash.Contains(xot.Field.Name))
							{
								xhash.Add(xot.Field.Name, 1);
							}
						}
						break;
                    case ComparisonContextEnum.String:
						foreach (StringOpTuple xot in _xStringRHSExpression.Operands)
						{
							if (xot.IsField && !xot.Field.IsInternalField && !xhash.Contains(xot.Field.Name))
							{
								xhash.Add(xot.Field.Name, 1);
							}
						}
						break;
				}
			}
		}
	}
}
