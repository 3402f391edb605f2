/*
 * Holds the right-hand sides of comparisons: numeric, string and date expressions each keep an
 * ArrayList of operand tuples of the matching kind. An OpTuple names either a Field or a literal
 * text, and the derived IsLiteral and IsField flags tell which one it is; each typed tuple adds an
 * operator. Each Clone here builds new containers and new tuples, cloning the Field of any tuple
 * that has one.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;

namespace TalroVel.MiForms.Validation
{
	/// <summary>
	/// Summary description for NumericOperand.
	/// </summary>
	[DataContract]
	[Serializable]
	public class NumericRHSExpression
	{
		private ArrayList _xOperands = new ArrayList();

		[DataMember]
		public ArrayList Operands
		{
			get
			{
				return _xOperands;
			}
			set
			{
				_xOperands = value;
			}
		}

		/// <summary>
		/// Deep copy. Every element of Operands must be a NumericOpTuple, because the foreach cast
		/// fails on any other element type.
		/// </summary>
		public static NumericRHSExpression Clone(NumericRHSExpression xre)
		{
			NumericRHSExpression xc = new NumericRHSExpression();
			foreach (NumericOpTuple xot in xre._xOperands)
			{
				xc._xOperands.Add(NumericOpTuple.Clone(xot));
			}
			return xc;
		}
	}

	[DataContract]
	[Serializable]
	public class StringRHSExpression
	{
		private ArrayList _xOperands = new ArrayList();

		[DataMember]
		public ArrayList Operands
		{
			get
			{
				return _xOperands;
			}
			set
			{
				_xOperands = value;
			}
		}

		public static StringRHSExpression Clone(StringRHSExpression xre)
		{
			StringRHSExpression xc = new StringRHSExpression();
			foreach (StringOpTuple xot in xre._xOperands)
			{
				xc._xOperands.Add(StringOpTuple.Clone(xot));
			}
			return xc;
		}
	}

	[DataContract]
	[Serializable]
	public class DateRHSExpression
	{
		private ArrayList _xOperands = new ArrayList();

		[DataMember]
		public ArrayList Operands
		{
			get
			{
				return _xOperands;
			}
			set
			{
				_xOperands = value;
			}
		}

		public static DateRHSExpression Clone(DateRHSExpression xre)
		{
			DateRHSExpression xc = new DateRHSExpression();
			foreach (DateOpTuple xot in xre._xOperands)
			{
				xc._xOperands.Add(DateOpTuple.Clone(xot));
			}
			return xc;
		}
	}

	[DataContract]
	[Serializable]
	public class OpTuple
	{
		protected Field _xField = null;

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

		protected string _strLiteral = null;

		/// <summary>
		/// In the current format the literal is an XML attribute and a JSON data member.
		/// </summary>
		[DataMember]
		[XmlAttribute]
		public string Literal
		{
			get
			{
				return _strLiteral;
			}
			set
			{
				_strLiteral = value;
			}
		}

		// for deserializing older versions
		[XmlElement("Literal")]
		public string ObsoleteLiteral
		{
			// Returning null keeps XmlSerializer from writing the old element, so only the
			// attribute form is produced.
			get
			{
				return null;
			}
			// Old files held the literal as an element wrapped with a marker. The marker is
			// stripped, and an empty element leaves the current literal untouched.
			set
			{
				if (value != "")
					this._strLiteral = value.Replace("#EXPBUILDER_LITERAL#", "");
			}
		}

		/// <summary>
		/// Derived from the literal: any non-empty text makes the operand a literal, and IsField is
		/// the exact opposite. A tuple that has both a Field and a literal therefore counts as a
		/// literal. The empty setters make deserialized values be ignored.
		/// </summary>
		[DataMember]
		public bool IsLiteral
		{
			get
			{
				if (_strLiteral == null || _strLiteral == "")
				{
					return false;
				}
				return true;
			}
			set
			{
				
			}
			
		}

		[DataMember]
		public bool IsField
		{
			get
			{
				if (_strLiteral == null || _strLiteral == "")
				{
					return true;
				}
				return false;
			}
			set
			{
				
			}
			
		}
	}

	[DataContract]
	[Serializable]
	public class NumericOpTuple : OpTuple
	{
		private NumericOpEnum _nOp;

		[DataMember]
		public NumericOpEnum Op
		{
			get
			{
				return _nOp;
			}
			set
			{
				_nOp = value;
			}
		}

		public static NumericOpTuple Clone(NumericOpTuple xot)
		{
			// Field.Clone is called only when a Field is present, so literal operands keep a null Field.
			return new NumericOpTuple { _nOp = xot._nOp, _xField = xot._xField == null ? null : Field.Clone(xot._xField), _strLiteral = xot._strLiteral };
		}
	}

	[DataContract]
	[Serializable]
	public class DateOpTuple : OpTuple
	{
		private DateOpEnum _nOp;

		[DataMember]
		public DateOpEnum Op
		{
			get
			{
				return _nOp;
			}
			set
			{
				_nOp = value;
			}
		}

		public static DateOpTuple Clone(DateOpTuple xot)
		{
			return new DateOpTuple { _nOp = xot._nOp, _xField = xot._xField == null ? null : Field.Clone(xot._xField), _strLiteral = xot._strLiteral };
		}
	}

	[DataContract]
	[Serializable]
	public class StringOpTuple : OpTuple
	{
		private StringOpEnum _nOp;

		[DataMember]
		public StringOpEnum Op
		{
			get
			{
				return _nOp;
			}
			set
			{
				_nOp = value;
			}
		}

		public static StringOpTuple Clone(StringOpTuple xot)
		{
			return new StringOpTuple{ _nOp = xot._nOp, _xField = xot._xField == null ? null : Field.Clone(xot._xField), _strLiteral = xot._strLiteral };
		}
	}
}
