using System;
using System.Collections;

using TalroVel.MiForms;

namespace TalroVel.MiForms.InkML
{
	/// <summary>
	/// RegularChannels
	/// 
	/// This class represents the regularChannels element of InkML traceFormat.
	/// </summary>
	internal class RegularChannels : TalroVel.MiForms.FormObject
	{

	#region Manifest Constants

	#endregion

	#region Accessors


	#endregion

	#region Member Variables

		private ArrayList m_channels = new ArrayList();		// This will be ArrayList of channels
	#endregion

	#region Methods
		/// <summary>
		/// Constructor
		/// </summary>
		public RegularChannels()
		{
		}	// end constructor

		/// <summary>
		/// CreateChild
		/// 
		/// This function creates child objects in this object.
		/// </summary>
		/// <param name="strObjectType">String representing the object type</param>
		/// <returns>FormObject, the appropriate object type passed in</returns>
		internal override FormObject CreateChild(string strObjectType)
		{
			// The match is exact and case-sensitive, so "channel" falls through to the base class.
			if(strObjectType == "CHANNEL")
			{
				return new Channel();
			}
			return base.CreateChild(strObjectType);
		}	// end CreateChild()

		/// <summary>
		/// AddObject
		/// 
		/// This object adds the appropriate child objects.
		/// </summary>
		/// <param name="xObj">FormObject, An object derived from FormObject</param>
		/// <returns>True - success, False - failure</returns>
		internal override bool AddObject(FormObject xObj)
		{
			if (!base.AddObject(xObj))
			{
				Type type = xObj.GetType();
				// The exact type is compared, so Channel subclasses are rejected.
				if (type == typeof(Channel))
				{
					m_channels.Add((Channel)xObj);
				}
				else
				{	// invalid
					return false;
				}
			}
			return true;
		}	// end AddObject()

		/// <summary>
		/// BuildXML
		/// 
		/// Builds XML from the passed oebjct.
		/// </summary>
		/// <param name="xXMLWriter">XmlTextWriter</param>
		/// <param name="bMergeableVersion">Bool</param>
		/// <returns>Bool, true - success, false - failure</returns>
		internal override bool BuildXML( ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( false == _IncludeInXML )
				return true;

			bool bSuccess = true;

			// Both branches write the regularChannels element, so an empty list still produces an
			// empty element.
			if ( 0 == m_channels.Count )
			{
				xXMLWriter.WriteStartElement("regularChannels");
				xXMLWriter.WriteEndElement();
			} // no channels
			else
			{
				xXMLWriter.WriteStartElement("regularChannels");
				for(int i = 0; i < m_channels.Count; i++)
				{
					// Each channel overwrites bSuccess, so only the last channel's result is
					// returned, and the writing goes on after a failure.
					bSuccess = ((Channel)m_channels[i]).BuildXML(ref xXMLWriter, bMergeableVersion);					
				}
				xXMLWriter.WriteEndElement();
			} // channels exist

			return bSuccess;
		}

		internal override void Close()
		{
			foreach(Channel channel in m_channels)
				channel.Close();
			// After Close the list is null, so this object must not be written or added to again.
			m_channels.Clear();
			m_channels = null;
		}
	#endregion
	
	}	// end class RegularChannels
}
