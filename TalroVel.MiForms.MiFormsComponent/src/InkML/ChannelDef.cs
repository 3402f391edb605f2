/*
 * Defines one channel of the capture device, with a name and optional representation and
 * resolution children. When written, representation comes before resolution and is left out of
 * mergeable output. When parsed, CreateChild and AddObject attach those children. InkData reads
 * the resolution of the X and Y definitions to scale coordinates.
 */
using System;

namespace TalroVel.MiForms.InkML
{
	internal class ChannelDef : FormObject
	{
		private string m_strName="";
		/// <summary>
		/// Optional; it may stay null, and the writer then skips it.
		/// </summary>
		private Representation m_xRepresentation=null;
		/// <summary>
		/// Optional; InkData only uses it for scaling when its units are cm.
		/// </summary>
		private Resolution m_xResolution=null;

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

		internal Representation Representation
		{
			get
			{
				return m_xRepresentation;
			}

			set
			{
				m_xRepresentation = value;
			}
		}

		internal Resolution Resolution
		{
			get
			{
				return m_xResolution;
			}

			set
			{
				m_xResolution = value;
			}
		}

		public ChannelDef():base()
		{
		}

		internal override void Close()
		{
			// Closes and releases each child that is present, so after Close the definition has
			// neither.
			if(m_xRepresentation!=null)
			{
				m_xRepresentation.Close();
				m_xRepresentation = null;
			}

			if(m_xResolution!=null)
			{
				m_xResolution.Close();
				m_xResolution = null;
			}
		}
	
		//*****

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			xXMLWriter.WriteAttributeString("name", m_strName);

			return(true);
		}

		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bRval = true;

			//*****

			if(!bMergeableVersion && m_xRepresentation!=null)
			{
				bRval = m_xRepresentation.BuildXML(ref xXMLWriter, bMergeableVersion);
			}

			//*****

			if(bRval && (m_xResolution!=null))
			{
				bRval = m_xResolution.BuildXML(ref xXMLWriter, bMergeableVersion);
			}

			//*****

			return(bRval);
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if(!_IncludeInXML)
				return(true);

			//*****

			bool bRval;

			xXMLWriter.WriteStartElement("channelDef");

			bRval = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
      
			// Children are only written after the name succeeds, and the end element always closes
			// the element.
			if(bRval)
				bRval = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

			xXMLWriter.WriteEndElement();
	
			return(bRval);
		}
	
		//*****

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if(!base.AddAttribute(ref strName, strValue))
			{
				if(strName=="NAME")
					m_strName = strValue;
				else
					return(false);
			}
			
			//*****

			return(true);
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			// Both names are matched case-insensitively; other names go to the base class.
			if(String.Compare(strObjectType,"REPRESENTATION",StringComparison.OrdinalIgnoreCase)==0)
				return(new Representation());
			else if(String.Compare(strObjectType,"RESOLUTION",StringComparison.OrdinalIgnoreCase)==0)
				return(new Resolution());
			else
				return(base.CreateChild(strObjectType));
		}

		internal override bool AddObject(FormObject xObj)
		{
			if(!base.AddObject(xObj))
			{
				System.Type xType = xObj.GetType();

				// A repeated child replaces the earlier one without closing it; other types return
				// false.
				if(xType == typeof(Representation))
				{
					m_xRepresentation = (Representation)xObj;
				}
				else if(xType == typeof(Resolution))
				{
					m_xResolution = (Resolution)xObj;
				}
				else
					return(false);
			}

			//*****

			return(true);
		}
	}
}
