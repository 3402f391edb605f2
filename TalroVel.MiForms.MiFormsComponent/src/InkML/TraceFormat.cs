using System;

using TalroVel.MiForms;

namespace TalroVel.MiForms.InkML
{
	/// <summary>
	/// TraceFormat
	/// 
	/// This class holds the information stored in a trace format.
	/// This class is equivilent to the InkML traceFormat element.
	/// </summary>
	internal class TraceFormat : TalroVel.MiForms.FormObject
	{

	#region Accessors
		
		internal string ID{
			get{ return m_strID;}
			set{m_strID = value;}
		}

		internal string Version{
			get{return m_strVersion;}
			set{m_strVersion = value;}
		}


		internal RegularChannels RegularChannels
		{
			get {return m_xRegularChannels;}
			set {m_xRegularChannels = value;}
		}


	#endregion

	#region Member variables
		/// <summary>
		/// The id and version are written only in the non-mergeable form; the mergeable form writes
		/// just the channel children.
		/// </summary>
		private string  m_strID = "";
		private string m_strVersion = "";

		private RegularChannels  m_xRegularChannels = new RegularChannels();
	#endregion

	#region Methods
		/// <summary>
		/// Constructor
		/// </summary>
		public TraceFormat()
		{
		}	// end constructor

		/// <summary>
		/// Close sets the channels to null, and WriteXMLChildren checks for that null before
		/// writing.
		/// </summary>
		internal override void Close()
		{
			m_xRegularChannels.Close();
			m_xRegularChannels = null;
		}	// end Close()


		/// <summary>
		/// WriteXMLAttributes
		///  
		/// Prepares the trace format attributes for the XML by writing these attributes and their values
		/// to XMLWriter using the XMLWriter.WriteAttributeString()  method.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns>true - success, false - failure</returns>
		internal override bool WriteXMLAttributes( ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( false == bMergeableVersion )
			{
				xXMLWriter.WriteAttributeString("id", this.ID);
				xXMLWriter.WriteAttributeString("version", this.Version);
			}

			return true;
		}
		
		/// <summary>
		/// WriteXMLChildren
		/// 
		/// Prepares the Regular Channels element  for the XML by calling their Build XML() methods.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns>true - success, false - failure</returns>
		internal override bool WriteXMLChildren( ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			bool bSuccess = true;

			// A closed or missing RegularChannels counts as success, so nothing is written for it.
			bSuccess = ( null == m_xRegularChannels ? true : m_xRegularChannels.BuildXML( ref xXMLWriter, bMergeableVersion ) );

			return bSuccess;
		}
		
		/// <summary>
		/// Build XML
		/// 
		/// Prepares the child elements and builds a flattened XML file representing the
		/// TraceFormat and it's child elements by calling the passed XmlTextWriter.WriteAttributeString()
		/// method.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns>true - success, false - failure</returns>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if( false == _IncludeInXML )
				return true;

			bool bSuccess = true;
			xXMLWriter.WriteStartElement("traceFormat");
			bSuccess = WriteXMLAttributes( ref xXMLWriter, bMergeableVersion );
			// Children are skipped if writing the attributes failed, but the element is always
			// closed so the writer stays balanced.
			if (bSuccess)
				bSuccess = WriteXMLChildren( ref xXMLWriter, bMergeableVersion );
			xXMLWriter.WriteEndElement();
			return bSuccess;
		}
		
		/// <summary>
		/// AddAttribute
		/// 
		/// Parses attributes parsed from input XML and stores them in this TraceFormat instance.
		/// </summary>
		/// <param name="strName">String name that is associated with the string variables below</param>
		/// <param name="strValue">String value that is associated with the string variables above</param>
		/// <returns>true - success, false - failure</returns>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				if ( strName == "ID" )
				{
					m_strID = strValue;
				}
				else if ( strName == "VERSION" )
				{
					m_strVersion = strValue;
				}			
				else
				{
					return false;
				}
			}
			return true;
		}	// end AddAttribute()
		
		/// <summary>
		/// CreateChild
		///  
		///	Creates Regular Channels as a child of this Trace Format.
		/// </summary>
		/// <param name="strObjectType"></param>
		/// <returns>FormObject, an object derived from FormObject</returns>
		internal override TalroVel.MiForms.FormObject CreateChild(string strObjectType)
		{
			// Matching is case-insensitive here, unlike RegularChannels, which requires "CHANNEL"
			// exactly.
			if ( string.Compare( strObjectType, "REGULARCHANNELS", StringComparison.OrdinalIgnoreCase ) == 0 )
			{
				return new RegularChannels();
			}
			return base.CreateChild(strObjectType);
		}	// end CreateChild()

		/// <summary>
		/// AddObject
		///  
		/// Parses and creates Regular Channels as a child of this Trace Format.
		/// </summary>
		/// <param name="xObj">Addobject object</param>
		/// <returns>true - success, false - failure</returns>
		internal override bool AddObject(TalroVel.MiForms.FormObject xObj)
		{
			if (!base.AddObject(xObj))
			{
				// The exact type is compared, so a subclass of RegularChannels is rejected.
				Type type = xObj.GetType();

				if (type == typeof(RegularChannels))
				{
					// A second regularChannels element replaces the first without closing it.
					m_xRegularChannels =(RegularChannels)xObj;
				}
				else
				{
					return false;
				}
			}
			return true;
		}	// end AddObject()			

		#endregion

	}	// end class TraceFormat
}
