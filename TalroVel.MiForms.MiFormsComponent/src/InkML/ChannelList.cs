/*
 * Keeps the capture device's channel definitions in order and writes them inside a channelList
 * element with no attributes. When parsed, it creates a ChannelDef for each CHANNELDEF child and
 * appends it. Close closes each definition and leaves the list null.
 */
using System;
using System.Collections;

namespace TalroVel.MiForms.InkML
{
	internal class ChannelList : FormObject
	{
		/// <summary>
		/// Insertion order is kept, and the definitions are written in that order.
		/// </summary>
		private ArrayList m_xChannelDefs=new ArrayList();

		internal ArrayList ChannelDefs
		{
			get
			{
				return m_xChannelDefs;
			}
		}

		public ChannelList():base()
		{
		}

		internal override void Close()
		{
			foreach(ChannelDef xChannelDef in m_xChannelDefs)
			{
				xChannelDef.Close();
			}
			m_xChannelDefs.Clear();

			// After Close the list is null, so the list must not be written or added to again.
			m_xChannelDefs = null;
		}
	
		//***

		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bRval = true;

			//*****

			foreach(ChannelDef xChannelDef in m_xChannelDefs)
			{
				// After the first failure the remaining definitions are skipped, and false is
				// returned.
				if(bRval)
					bRval = xChannelDef.BuildXML(ref xXMLWriter, bMergeableVersion);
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

			xXMLWriter.WriteStartElement("channelList");

			bRval = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
      
			xXMLWriter.WriteEndElement();
	
			return(bRval);
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			// The match is case-insensitive; other names go to the base class.
			if(String.Compare(strObjectType,"CHANNELDEF",StringComparison.OrdinalIgnoreCase)==0)
				return(new ChannelDef());
			else
				return(base.CreateChild(strObjectType));
		}

		internal override bool AddObject(FormObject xObj)
		{
			if(!base.AddObject(xObj))
			{
				System.Type xType = xObj.GetType();

				// Only ChannelDef objects are accepted; anything else returns false.
				if(xType == typeof(ChannelDef))
				{
					m_xChannelDefs.Add((ChannelDef)xObj);
				}
				else
					return(false);
			}

			//*****

			return(true);
		}
	}
}
