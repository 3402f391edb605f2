/*
 * Holds a channel's resolution as a number plus a units string, written as a resolution element
 * and read from VALUE and UNITS attributes. InkData writes 0.001 for X and Y and, when loading,
 * multiplies coordinates by the value only when the units are exactly "cm".
 */
namespace TalroVel.MiForms.InkML
{
	internal class Resolution : FormObject
	{
		/// <summary>
		/// Defaults to 0 until set or parsed.
		/// </summary>
		private double  m_dValue=0;
		/// <summary>
		/// InkData compares this exactly with "cm", so "CM" would leave coordinates unscaled.
		/// </summary>
		private string m_strUnits="";

		internal double  Value
		{
			get
			{
				return m_dValue;
			}

			set
			{
				m_dValue = value;
			}
		}

		internal string Units
		{
			get
			{
				return m_strUnits;
			}

			set
			{
				m_strUnits = value;
			}
		}

		public Resolution():base()
		{
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// The Culture helpers format the number here and parse it in AddAttribute, so the two
			// directions match.
			xXMLWriter.WriteAttributeString("value", Culture.DoubleToString(m_dValue));
			xXMLWriter.WriteAttributeString("units", m_strUnits);

			return(true);
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(!_IncludeInXML)
				return(true);

			//*****

			bool bRval;

			xXMLWriter.WriteStartElement("resolution");

			bRval = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
      
			xXMLWriter.WriteEndElement();
	
			return(bRval);
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// The base class gets first chance, and an unknown name returns false.
			if(!base.AddAttribute(ref strName, strValue))
			{
				if(strName=="VALUE")
					m_dValue = Culture.ConvertToDouble(strValue);
				else if(strName=="UNITS")
					m_strUnits = strValue;
				else
					return(false);
			}
			
			//*****

			return(true);
		}
	}
}
