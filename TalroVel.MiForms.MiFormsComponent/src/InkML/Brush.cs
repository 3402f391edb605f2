/*
 * Holds one InkML brush: an ID, a color, a width and a transparency. It is written as a brush
 * element with four attributes and filled from attributes when parsed. Ink stores brushes in a
 * table under their ID, and traces point to them by that ID.
 */
using System;

namespace TalroVel.MiForms.InkML
{
	internal class Brush : FormObject
	{
		/// <summary>
		/// Used as the key in Ink's brush table, so two parsed brushes with the same ID collide
		/// there.
		/// </summary>
		private string m_strID="";
		private Color m_xColor = new Color();
		private double m_dWidth=0;
		private uint m_nTransparency=0;

		internal string ID
		{
			get
			{
				return m_strID;
			}

			set
			{
				m_strID = value;
			}
		}

		internal Color Color
		{
			get
			{
				return m_xColor;
			}

			set
			{
				m_xColor = value;
			}
		}

		internal double Width
		{
			get
			{
				return m_dWidth;
			}

			set
			{
				m_dWidth = value;
			}
		}

		internal uint Transparency
		{
			get
			{
				return m_nTransparency;
			}

			set
			{
				m_nTransparency = value;
			}
		}

		public Brush():base()
		{
		}

		internal override void Close()
		{
			// Drops the color reference, so the brush can no longer be written or compared after
			// Close.
			m_xColor=null;
		}
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			xXMLWriter.WriteAttributeString("id", m_strID);
			// The color is written as the unsigned integer from GetUInt; AddAttribute reads it
			// back with SetFromUInt.
			xXMLWriter.WriteAttributeString("color", m_xColor.GetUInt().ToString());
			// Width goes through the Culture helpers in both directions, so writing and parsing
			// use the same number format.
			xXMLWriter.WriteAttributeString("width", Culture.DoubleToString(m_dWidth));
			xXMLWriter.WriteAttributeString("transparency", m_nTransparency.ToString());
			
			return(true);
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(!_IncludeInXML)
				return(true);

			//*****

			bool bRval;

			xXMLWriter.WriteStartElement("brush");

			bRval = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
      
			xXMLWriter.WriteEndElement();
	
			return(bRval);
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// The base class gets first chance. The names are matched as exact upper-case strings,
			// and an unknown name returns false.
			if(!base.AddAttribute(ref strName, strValue))
			{
				if(strName=="ID")
					m_strID = strValue;
				else if(strName=="COLOR")
					m_xColor.SetFromUInt(Convert.ToUInt32(strValue));
				else if(strName=="WIDTH")
					m_dWidth = Culture.ConvertToDouble(strValue);
				else if(strName=="TRANSPARENCY")
					m_nTransparency = Convert.ToUInt32(strValue);
				else
					return(false);
			}
			
			//*****

			return(true);
		}
	}
}
