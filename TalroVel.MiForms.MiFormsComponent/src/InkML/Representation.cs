/*
 * Holds the type string of a channel definition and writes it as the single type attribute of a
 * representation element; a TYPE attribute sets it when parsed. ChannelDef leaves this element out
 * of mergeable output.
 */
using System;

namespace TalroVel.MiForms.InkML
{
	internal class Representation : FormObject
	{
		/// <summary>
		/// InkData sets this to "integer" for every channel it defines.
		/// </summary>
		private string m_strType="";

		internal string Type
		{
			get
			{
				return m_strType;
			}

			set
			{
				m_strType = value;
			}
		}

		public Representation():base()
		{
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			xXMLWriter.WriteAttributeString("type", m_strType);

			return(true);
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(!_IncludeInXML)
				return(true);

			//*****

			bool bRval;

			xXMLWriter.WriteStartElement("representation");

			bRval = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
      
			xXMLWriter.WriteEndElement();
	
			return(bRval);
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// The base class gets first chance, and an unknown name returns false.
			if(!base.AddAttribute(ref strName, strValue))
			{
				if(strName=="TYPE")
					m_strType = strValue;
				else
					return(false);
			}
			
			//*****

			return(true);
		}
	}
}
