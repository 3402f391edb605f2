/*
 * One channel inside the trace format's regularChannels: a name, a type and a mapping. The
 * channel's position in that list decides where its value sits within each trace point. It is
 * written as a channel element and filled from NAME, TYPE and MAPPING attributes.
 */
using System;

namespace TalroVel.MiForms.InkML
{
	internal class Channel : FormObject
	{
		/// <summary>
		/// InkData finds the X, Y and Pressure positions by comparing this name exactly, so case
		/// matters.
		/// </summary>
		private string m_strName="";
		private string m_strType="";
		private string m_strMapping="";

		internal string Name
		{
			get
			{
				return m_strName;
			}

			set
			{
				m_strName = value;
			}
		}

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

		internal string Mapping
		{
			get
			{
				return m_strMapping;
			}

			set
			{
				m_strMapping = value;
			}
		}

		public Channel():base()
		{
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			xXMLWriter.WriteAttributeString("name", m_strName);

			// Mergeable output keeps only the name and leaves out type and mapping.
			if(!bMergeableVersion)
			{
				xXMLWriter.WriteAttributeString("type", m_strType);
				xXMLWriter.WriteAttributeString("mapping", m_strMapping);
			}

			return(true);
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(!_IncludeInXML)
				return(true);

			//*****

			bool bRval;

			xXMLWriter.WriteStartElement("channel");

			bRval = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
      
			xXMLWriter.WriteEndElement();
	
			return(bRval);
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// The base class gets first chance, and an unknown name returns false.
			if(!base.AddAttribute(ref strName, strValue))
			{
				if(strName=="NAME")
					m_strName = strValue;
				else if(strName=="TYPE")
					m_strType = strValue;
				else if(strName=="MAPPING")
					m_strMapping = strValue;
				else
					return(false);
			}
			
			//*****

			return(true);
		}
	}
}
