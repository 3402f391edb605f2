/*
 * Represents a bubble field on a form with a type (start, end or data), a sequence number and a
 * design value, and converts it to and from a BUBBLE XML element. BuildXML opens the element and
 * writes attributes through WriteXMLAttributes, and AddAttribute parses the same names back on
 * reading.
 */
using System;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Timers;



namespace TalroVel.MiForms
{
	internal class Bubble : FormControl
	{
		private BubbleType _Type;
		internal BubbleType Type
		{
			get
			{
				return(_Type);
			}
			set
			{
				_Type = value;
			}
		}

		private int _nSeqNum;
		internal int SeqNum
		{
			get
			{
				return(_nSeqNum);
			}
			set
			{
				_nSeqNum = value;
			}
		}

    internal Bubble()
		{
		}

		/// <summary>
		/// Unlike Barcode, layout attributes are written whether or not the mergeable version is
		/// requested. A type outside the three listed writes no TYPE attribute.
		/// </summary>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
				return false;
			xXMLWriter.WriteAttributeString("REQUIRED",XMLBuilder.BoolToYesNo(Required));
			xXMLWriter.WriteAttributeString("POSITION",this.Geometry.Position);
			xXMLWriter.WriteAttributeString("SIZE",this.Geometry.Size);

			switch(_Type)
			{
				case BubbleType.Start:
					xXMLWriter.WriteAttributeString("TYPE","START");
					break;
				case BubbleType.End:
					xXMLWriter.WriteAttributeString("TYPE","END");
					break;
				case BubbleType.Data:
					xXMLWriter.WriteAttributeString("TYPE","DATA");
					break;
			}
			xXMLWriter.WriteAttributeString("SEQ_NUM",this._nSeqNum.ToString());
			xXMLWriter.WriteAttributeString("VALUE",this.m_strDesignValue);

			return true;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(!this._IncludeInXML)
				return true;
			xXMLWriter.WriteStartElement("BUBBLE");

			bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if(bResult == true)
				bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			xXMLWriter.WriteEndElement();

			return bResult;
		}

		internal override bool AddAttribute( ref string strName, string strValue)
		{
			if(!base.AddAttribute(ref strName, strValue))
			{
				if(strName == "TYPE")
				{
					// TYPE is read case-insensitively. An unknown value leaves the current type
					// unchanged and still returns true.
					string strVal = strValue.ToUpper();
					if(strVal == "START")
						_Type = BubbleType.Start;
					else if(strVal == "END")
						_Type = BubbleType.End;
					else if(strVal == "DATA")
						_Type = BubbleType.Data;
				}
				else if(strName == "SEQ_NUM")
				{
					// Convert.ToInt32 throws FormatException for non-numeric text and
					// OverflowException for values outside the int range.
					_nSeqNum = System.Convert.ToInt32(strValue);
				}
				else if(strName == "VALUE")
				{
					m_strDesignValue = strValue;
				}
				else
					return(false);
			}
			return(true);
		}
  }
}
