/*
 * Represents an expression as an ArrayList of SubExp items. Cloning, assignment detection,
 * relevant-field collection and field renaming each walk that list.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Collections;

namespace TalroVel.MiForms.Validation
{
	/// <summary>
	/// Summary description for Expression.
	/// </summary>
	[DataContract]
	[Serializable]
	public class Expression
	{
		private ArrayList _xSubExps = new ArrayList();

		[DataMember]
		public ArrayList SubExps
		{
			get
			{
				return _xSubExps;
			}
			set
			{
				_xSubExps = value;
			}
		}

		/// <summary>
		/// Deep copy: each SubExp is cloned, so edits to the copy do not reach the source's
		/// sub-expressions.
		/// </summary>
		public static Expression Clone(Expression xexp)
		{
			Expression xc = new Expression();
			foreach (SubExp xse in xexp._xSubExps)
			{
				xc.SubExps.Add(SubExp.Clone(xse));
			}
			return xc;
		}

		/// <summary>
		/// Derived value that is true as soon as any sub-expression uses the SetTo comparison. The
		/// empty setter lets deserialization accept the member while the getter recomputes it.
		/// </summary>
		[DataMember]
		public bool IsAssignment 
		{
			get
			{
				if (_xSubExps != null)
				{
					foreach (SubExp xse in _xSubExps)
					{
						if (xse.CompOp.Comparison == ComparisonEnum.SetTo)
						{
							return true;
						}
					}
				}
				return false;
			}
			
			set
			{
				
			}
		}

		/// <summary>
		/// Collects names into a Hashtable used as a set, so each name appears once. The array
		/// follows hashtable order, not the order of the sub-expressions.
		/// </summary>
		[DataMember]
		public string[] RelevantFields
		{
			get
			{
				Hashtable hash = new Hashtable();
				if (_xSubExps != null)
				{
					foreach (SubExp xse in _xSubExps)
					{
						xse.GetRelevantFields(hash);	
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

		public void ReplaceField(string strOldField, Field xField)
		{
			foreach (SubExp xse in _xSubExps)
			{
				xse.ReplaceField(strOldField, xField);
			}
		}
	}
}
