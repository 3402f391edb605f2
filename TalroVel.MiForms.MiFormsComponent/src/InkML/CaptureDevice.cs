/*
 * Describes the capture device in InkML: an optional id plus one channelList child holding the
 * channel definitions. It writes a captureDevice element with the id left out of mergeable output,
 * and it accepts a CHANNELLIST child when parsed. InkData reads the list's X and Y resolutions to
 * scale loaded coordinates.
 */
using System;

namespace TalroVel.MiForms.InkML
{
	internal class CaptureDevice : FormObject
	{
		private string m_strID="";
		/// <summary>
		/// Stays null until a channel list is assigned or parsed; the writer and Close both check
		/// for that.
		/// </summary>
		private ChannelList m_xChannelList=null;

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

		internal ChannelList ChannelList
		{
			get
			{
				return m_xChannelList;
			}

			set
			{
				m_xChannelList = value;
			}
		}

		public CaptureDevice():base()
		{
		}

		internal override void Close()
		{
			// Closes the owned channel list and releases it, which in turn closes every channel
			// definition.
			if(m_xChannelList!=null)
			{
				m_xChannelList.Close();
				m_xChannelList = null;
			}
		}
	
		//*****

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Mergeable output leaves out the id, so the element carries no attributes.
			if(!bMergeableVersion)
				xXMLWriter.WriteAttributeString("id", m_strID);

			return(true);
		}

		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bRval = true;

			//*****

			if(m_xChannelList!=null)
			{
				// With no channel list the element is written empty and the call still succeeds.
				bRval = m_xChannelList.BuildXML(ref xXMLWriter, bMergeableVersion);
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

			xXMLWriter.WriteStartElement("captureDevice");

			bRval = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
      
			// Children are only written when the attributes succeed, but the end element is always
			// written.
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
				if(strName=="ID")
					m_strID = strValue;
				else
					return(false);
			}
			
			//*****

			return(true);
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			// The match is case-insensitive; other names go to the base class.
			if(String.Compare(strObjectType,"CHANNELLIST",StringComparison.OrdinalIgnoreCase)==0)
				return(new ChannelList());
			else
				return(base.CreateChild(strObjectType));
		}

		internal override bool AddObject(FormObject xObj)
		{
			if(!base.AddObject(xObj))
			{
				System.Type xType = xObj.GetType();

				// A second channel list replaces the first without closing it; any other type
				// returns false.
				if(xType == typeof(ChannelList))
				{
					m_xChannelList = (ChannelList)xObj;
				}
				else
					return(false);
			}

			//*****

			return(true);
		}
	}
}
