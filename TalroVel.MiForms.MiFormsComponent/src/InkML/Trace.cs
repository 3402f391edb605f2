using System;
using System.Xml;

using TalroVel.MiForms;

namespace TalroVel.MiForms.InkML
{
	/// <summary>
	/// Trace
	///
	/// Class stores a single trace.
	/// This class is equivilent to the InkML trace element
	/// </summary>
	internal class Trace:  TalroVel.MiForms.FormObject
	{	

		internal string ID{
			get{ return m_strID;}
			set{ m_strID = value;}
		}

		internal DateTime StartTime {
			get{ return m_xStartTime;}
			set{ m_xStartTime = value;}
		}

		internal string BrushRef {
			get{ return m_strBrushRef;}
			set{ m_strBrushRef = value;}
		}


		internal TalroVel.MiForms.Stroke Stroke{
			get {return m_xStroke;}
			set {m_xStroke = value;}
		}

		private string m_strID = "";
		private DateTime m_xStartTime = new DateTime();
		private string m_strBrushRef = "";
		
		private TalroVel.MiForms.Stroke m_xStroke = null;

		internal bool Deleted { get; set; } = false;
		internal DateTime DeletedDate { get; set; }
		internal string DeletingUser { get; set; }

		public Trace() 
		{
		}

		internal override void Close() 
		{
			if (m_xStroke != null) 
			{
				m_xStroke.Close();
				m_xStroke = null;
			}
		}

		/// <summary>
		/// WriteXMLAttributes
		/// 
		/// Prepares the trace attributes for the XML by writing these attributes and their values
		/// to XMLWriter using the XMLWriter.WriteAttributeString()  method.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns>true - success, false - failure</returns>
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion )
		{
			// Attributes are written lower case here, while AddAttribute matches upper-case names,
			// so the reader is expected to upper-case attribute names before dispatching.
			xXMLWriter.WriteAttributeString( "id",this.ID);
	
			// The start time is stored as a Unix timestamp string and read back through
			// UnixTimestampToDateTime in AddAttribute.
			xXMLWriter.WriteAttributeString("startTime", DateTimeUtils.DateTimeToUnixTimestamp(this.StartTime).ToString());
			xXMLWriter.WriteAttributeString("brushRef",this.BrushRef);

			// The deletion attributes are written only for deleted traces, so an undeleted trace
			// carries no deletedDate or deletingUser.
			if(Deleted) {
				xXMLWriter.WriteAttributeString("deleted","true");
				xXMLWriter.WriteAttributeString("deletedDate", DateTimeUtils.DateTimeToUnixTimestamp(DeletedDate).ToString());
				xXMLWriter.WriteAttributeString("deletingUser",DeletingUser);
			}

			return true;
		}
		
		/// <summary>
		/// BuildXML
		/// 
		/// Prepares the child elements and builds a flattened XML file representing the Trace and it's 
		/// child elements by calling the passed XmlTextWriter.WriteAttributeString() method.
		/// </summary>
		/// <param name="xXMLWriter">ref XmlTextWriter</param>
		/// <param name="bMergeableVersion"></param>
		/// <returns></returns>
		internal override bool BuildXML( ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Objects flagged out of the XML still report success, so the parent keeps writing its
			// other children.
			if( false == _IncludeInXML )
				return true;

			bool bSuccess = true;

			xXMLWriter.WriteStartElement("trace");

			bSuccess = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

			if (bSuccess == true)
			{
				string strValue = "";

				if (m_xStroke != null)
				{
					// Coordinates are scaled by 1000 and written as unsigned integers; for example
					// X = 12.3456 becomes 12345, because the cast truncates.
					UInt32 xCoord = 0;
					UInt32 yCoord = 0;
					foreach(Point curPoint in m_xStroke.Points)
					{
						// Negative coordinates are clamped to 0, since a negative value cannot go
						// into a UInt32.
						if(curPoint.X < 0)
							xCoord = 0;
						else
							xCoord = (UInt32)(curPoint.X*1000);

						if(curPoint.Y < 0)
							yCoord = 0;
						else
							yCoord = (UInt32)(curPoint.Y*1000);

						// Each point adds "x y pressure " to the text with a trailing space; two
						// points give "1000 2000 5 3000 4000 6 ".
						strValue += xCoord + " " + yCoord + " " + curPoint.Pressure + " ";
					}
				}
				
				// This runs even with no stroke, which produces an empty trace element.
				xXMLWriter.WriteString(strValue);
			}

			xXMLWriter.WriteEndElement();

			return bSuccess;
		}
		
		/// <summary>
		/// AddAttribute
		/// 
		/// Parses attributes parsed from input XML and stores them in this Trace instance.
		/// </summary>
		/// <param name="strName">String name that is associated with the string variables below</param>
		/// <param name="strValue">String value that is associated with the string variables above</param>
		/// <returns></returns>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				// Attribute names must match exactly in upper case; anything unmatched returns
				// false to the caller.
				if (strName == "ID")
				{
					m_strID = strValue;
				}
				else if(strName == "STARTTIME")
				{
					m_xStartTime = TalroVel.MiForms.DateTimeUtils.UnixTimestampToDateTime(strValue);
				}
				else if (strName == "BRUSHREF")
				{
					m_strBrushRef = strValue;
				}
				else if (strName == "DELETED") {
					// Only the exact lower-case "true" sets Deleted, and any other value leaves
					// the current flag as it is.
					if(strValue == "true") {
						Deleted = true;
					}
				}
				else if(strName == "DELETEDDATE") {
					DeletedDate = TalroVel.MiForms.DateTimeUtils.UnixTimestampToDateTime(strValue);
				}
				else if(strName == "DELETINGUSER") {
					DeletingUser = strValue;
				}
				else
				{
					return false;
				}
			}
			
			return true;
		}	
		
	} // end class Trace

}
