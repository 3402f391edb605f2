using System;
using System.Xml;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Class to describe the success or failure of a CalreTo publish.
	/// </summary>
	[Serializable]
	public class ExportResult : FormObject
	{
		private string m_strID = "";
		/// <summary>
		/// String identifier used to locate this object.
		/// </summary>
		public string ID
		{
			get { return m_strID; }
			set { m_strID = value; }
		}

		private bool m_bSuccess;
		/// <summary>
		/// The success or failure of this data publishing attempt
		/// </summary>
		public bool Success
		{
			get { return m_bSuccess; }
			set { m_bSuccess = value; }
		}

		private string _strDataPathName = "";
		/// <summary>
		/// The path needed to access an item within the form that is relative to ExpandedFilePath
		/// May be different for complex search types and therefore must be preserved as provided by the program
		/// </summary>
		public string DataPathName
		{
			get { return _strDataPathName; }
			set { _strDataPathName = value; }
		}

		private string _strExpandedFilePath = "";
		/// <summary>
		/// The actual absolute directory path of where this data was exported
		/// For complex search types, this may need to differ from the data path name
		/// For example, certain tags described currently only at the root level of the report,
		/// such as Validation Error Counts, their true data path is as indicated here.
		/// </summary>
		public string ExpandedFilePath
		{
			get { return _strExpandedFilePath; }
			set { _strExpandedFilePath = value; }
		}

		private string m_strDescriptionShort = "";
		/// <summary>
		/// Short description.
		/// </summary>
		public string DescriptionShort
		{
			get { return m_strDescriptionShort; }
			set { m_strDescriptionShort = value; }
		}

		/// <summary>
		/// Long description override.
		/// </summary>
		public override string Description
		{
			get { return m_strDescription; }
			set { m_strDescription = value; }
		}

		private DateTime m_xTimestamp;
		/// <summary>
		/// Timestamp for the result.
		/// </summary>
		public DateTime Timestamp
		{
			get { return m_xTimestamp; }
			set { m_xTimestamp = value; }
		}

		private string m_strResultMessage;
		/// <summary>
		/// Result message for the export, typically contains the path of the export.
		/// </summary>
		public string ResultMessage
		{
			get { return m_strResultMessage; }
			set { m_strResultMessage = value; }
		}

		/// <summary>
		/// Contstructor for the ExportResult object.
		/// </summary>
		public ExportResult()
		{
		}

		/// <summary>
		/// Constructor taking attribute values
		/// </summary>
		/// <param name="strID">ID</param>
		/// <param name="strShortDesc">Short description</param>
		/// <param name="strLongDesc">Long description</param>
		/// <param name="bSuccess">Success flag</param>
		/// <param name="xTimestamp">Timestamp</param>
		/// <param name="strResultMessage">Result message</param>
		public ExportResult(string strID, string strShortDesc, string strLongDesc, bool bSuccess, 
			DateTime xTimestamp, string strResultMessage)
		{
			m_strID = strID;
			m_strDescriptionShort = strShortDesc;
			m_strDescription = strLongDesc;
			m_bSuccess = bSuccess;
			m_xTimestamp = xTimestamp;
			m_strResultMessage = strResultMessage;
		}

		internal override bool AddAttribute(ref string strName, string strValue)
		{
			// Check base class first
			if (!base.AddAttribute(ref strName, strValue))
			{
				strName = strName.ToUpper();
				if (strName == "ID")
					m_strID = strValue;

				else if (strName == "SUCCESS")
					m_bSuccess = (strValue.ToUpper() == "YES" ? true : false);

				else if (strName == "DESCRIPTION_SHORT")
					m_strDescriptionShort = strValue;

				else if (strName == "DATAPATH_NAME")
					_strDataPathName = strValue;

				else if (strName == "TIMESTAMP")
					m_xTimestamp = DateTimeUtils.UnixTimestampToDateTime(strValue);

				else if (strName == "RESULT_MESSAGE")
					m_strResultMessage = strValue;
				else if (strName == "EXPANDED_PATH")
					_strExpandedFilePath = strValue;

				else
					return false;
			}

			return true;
		}
	
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			xXMLWriter.WriteAttributeString("ID", m_strID);
			xXMLWriter.WriteAttributeString("SUCCESS", XMLBuilder.BoolToYesNo(m_bSuccess));
			xXMLWriter.WriteAttributeString("DESCRIPTION_SHORT", m_strDescriptionShort);
			xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
			xXMLWriter.WriteAttributeString("DATAPATH_NAME", _strDataPathName);
			xXMLWriter.WriteAttributeString("EXPANDED_PATH", _strExpandedFilePath);
			xXMLWriter.WriteAttributeString("RESULT_MESSAGE", m_strResultMessage);
			xXMLWriter.WriteAttributeString("TIMESTAMP", DateTimeUtils.DateTimeToUnixTimestamp(m_xTimestamp).ToString());

			return true;
		}

		/// <summary>
		/// BuildXML override
		/// </summary>
		/// <param name="xXMLWriter">XmlTextWriter</param>
		/// <returns>success or failure as bool</returns>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// CDB:3330 - Only log if flagged
			if (!_IncludeInXML)
				return true;

			xXMLWriter.WriteStartElement("EXPORT_RESULT");

			// Add Attributes
			bool bRtn = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

			xXMLWriter.WriteEndElement();

			return bRtn;
		}


	}
}
