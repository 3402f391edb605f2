using System;
using System.Collections;
using System.Xml;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Class to implement validation error.
	/// </summary>
	/// <remarks>
	/// This class represents a single validation error.
	/// <seealso cref="Validation"/>
	/// </remarks>
	[Serializable]
	public class ValidationError : FormObject
	{
		internal ValidationError() {}

		/// <summary>
		/// Constructor, parameterized
		/// </summary>
		/// <param name="strID">The unique string identifier for the error.</param>
		/// <param name="strShortDesc">The short text description of the error.	</param>
		/// <param name="strLongDesc">The text description of the error.</param>
		/// <param name="strRelevantFields">All the fields relevant to this validation error.</param>
		/// <param name="bCritical">Whether or not this validation error is considered critical.</param>
		public ValidationError(string strID, string strShortDesc, string strLongDesc, 
			string strRelevantFields, bool bCritical)
		{
			m_strID = strID;
			m_strDescriptionShort = strShortDesc;
			m_strDescription = strLongDesc;
			AddRelevantFields(strRelevantFields);
			m_bCritical = bCritical;
		}

		private string m_strID = "";
		/// <summary>
		/// Unique text identifier.
		/// </summary>
		public string ID
		{
			get { return m_strID; }
			set { m_strID = value; }
		}

		private bool m_bCritical = true;
		/// <summary>
		/// Whether or not this validation error is considered critical.
		/// </summary>
		public bool Critical
		{
			get { return m_bCritical; }
			set { m_bCritical = value; }
		}


		private string m_strDescriptionShort = "";
		/// <summary>
		/// Short text description.
		/// </summary>
		public string DescriptionShort
		{
			get { return m_strDescriptionShort; }
			set { m_strDescriptionShort = value; }
		}

		/// <summary>
		/// Long text description.
		/// </summary>
		public override string Description
		{
			get { return base.Description; }
			set { m_strDescription = value; }
		}

		private ArrayList m_xRelevantFields = new ArrayList();
		/// <summary>
		/// RelevantFields
		/// </summary>
		public ArrayList RelevantFields
		{
			get { return m_xRelevantFields; }
		}

		/// <summary>
		/// Add the given relevant fields to the error.
		/// </summary>
		/// <param name="strRelevantFields">The string file paths (comma separated values).</param>
		public void AddRelevantFields(string strRelevantFields)
		{
			string[] argparts = strRelevantFields.Split(new Char [] {','});
			foreach (string argpart in argparts)
				m_xRelevantFields.Add(argpart);
		}

		/// <summary>
		/// Performs clean up on this object.
		/// </summary>
		internal override void Close()
		{
			base.Close();

			m_xRelevantFields.Clear();
			m_xRelevantFields = null;
		}

		// Set Properties
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName, strValue))
			{
				strName = strName.ToUpper();
				if (strName == "ID")
					m_strID = strValue;
					
				else if (strName == "CRITICAL")
					m_bCritical = (strValue.ToUpper() == "YES" ? true : false);

				else if (strName == "DESCRIPTION_SHORT")
					m_strDescriptionShort = strValue;

				else if (strName == "RELEVANT_FIELDS")
					AddRelevantFields(strValue);

				else
					return false;
			}

			return true;
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Add Attributes
			xXMLWriter.WriteAttributeString("ID", m_strID);
			xXMLWriter.WriteAttributeString("CRITICAL", XMLBuilder.BoolToYesNo(m_bCritical));
			xXMLWriter.WriteAttributeString("DESCRIPTION_SHORT", m_strDescriptionShort);
			xXMLWriter.WriteAttributeString("DESCRIPTION", m_strDescription);
			string strFields = "";
			foreach (string field in m_xRelevantFields)
				strFields += field + ",";
			if (strFields.Length > 0)
				strFields = strFields.Substring(0,strFields.Length-1);
			xXMLWriter.WriteAttributeString("RELEVANT_FIELDS", strFields);

			return true;
		}

		/// <summary>
		/// BuildXML override
		/// </summary>
		/// <param name="xXMLWriter">XmlTextWriter</param>
		/// <returns>success or failure as bool</returns>
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Only log if flagged
			if (!_IncludeInXML)
				return true;

			xXMLWriter.WriteStartElement("VALIDATION_ERROR");

			// Add Attributes
			bool bRtn = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);

			xXMLWriter.WriteEndElement();

			return bRtn;
		}

	}
}
