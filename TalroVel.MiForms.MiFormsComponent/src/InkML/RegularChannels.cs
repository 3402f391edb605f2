/*
 * Lists the trace format's channels in the order their values appear within each trace point. It
 * is written as a regularChannels element, and when parsed it creates a Channel for each CHANNEL
 * child. InkData builds it as X, Y, Pressure and, on loading, finds each position by channel name.
 */
using System;
using System.Collections;

namespace TalroVel.MiForms.InkML
{
	internal class RegularChannels : FormObject
	{
		/// <summary>
		/// The index of each entry is the offset of that channel's value within every point.
		/// </summary>
		private ArrayList m_xChannels=new ArrayList();

		internal ArrayList Channels
		{
			get
			{
				return m_xChannels;
			}
		}

		public RegularChannels():base()
		{
		}

		internal override void Close()
		{
			foreach(Channel xChannel in m_xChannels)
			{
				xChannel.Close();
			}
			m_xChannels.Clear();

			// After Close the list is null, so this object must not be written again.
			m_xChannels = null;
		}

		internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bRval = true;

			//*****

			foreach(Channel xChannel in m_xChannels)
			{
				// After the first failure the remaining channels are skipped, and false is
				// returned.
				if(bRval)
					bRval = xChannel.BuildXML(ref xXMLWriter, bMergeableVersion);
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

			xXMLWriter.WriteStartElement("regularChannels");

			bRval = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
      
			xXMLWriter.WriteEndElement();
	
			return(bRval);
		}

		internal override FormObject CreateChild(string strObjectType)
		{
			// The match is case-insensitive; other names go to the base class.
			if(String.Compare(strObjectType,"CHANNEL",StringComparison.OrdinalIgnoreCase)==0)
				return(new Channel());
			else
				return(base.CreateChild(strObjectType));
		}

		internal override bool AddObject(FormObject xObj)
		{
			if(!base.AddObject(xObj))
			{
				System.Type xType = xObj.GetType();

				// Only Channel objects are appended; anything else returns false.
				if(xType == typeof(Channel))
				{
					m_xChannels.Add((Channel)xObj);
				}
				else
					return(false);
			}

			//*****

			return(true);
		}
	}
}
