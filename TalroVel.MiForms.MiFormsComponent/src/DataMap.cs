/*
 * Maps one form field to a customer field, with a type, size, designer value, group and uniqueness
 * flag. The parser creates it empty and feeds each XML attribute through AddAttribute, which tries
 * the base class first and handles the rest here. BuildXML wraps WriteXMLAttributes in a DATAMAP
 * element and writes the same attribute names that are read, so a map survives a write and
 * re-read. MergeFrom copies settings from another DataMap.
 */
using System;

namespace TalroVel.MiForms
{
	[Serializable()]

	public class DataMap : FormObject
	{
		/// <summary>
		/// Written as SEQ_NUM in both XML versions; MergeFrom does not copy it.
		/// </summary>
		private uint	  m_nSeqNumber		= 0;
		private String	  m_strMiField		= "";
		private String	  m_strCustField	= "";
		private uint	  m_nSize			= 0;
		private DataMapFieldType m_xType	= DataMapFieldType.Text;
		private String	  m_strValue		= "";
		private string	  m_strGroupID		= "";
		private bool	  m_bUnique			= false;	

		//=======================================================
		// public interface
		//=======================================================

		public UInt32 SeqNumber
		{
			get {return m_nSeqNumber;}
			internal set {m_nSeqNumber=value;}
		}

		public String MiField
		{
			get {return m_strMiField;}
			internal set {m_strMiField=value;}
		}

		public String CustField
		{
			get {return m_strCustField;}
			internal set {m_strCustField=value;}
		}

		public DataMapFieldType FieldType
		{
			get {return m_xType;}
			internal set {m_xType=value;}
		}
		
		public uint FieldSize
		{
			get {return m_nSize;}
			internal set {m_nSize=value;}
		}

		/// <summary>
		/// used only by designer to reconfigure data maps
		/// </summary>

		public String DesignerValue
		{
			get {return m_strValue;}
			internal set {m_strValue=value;}
		}

		/// <summary>
		/// used by Designer
		/// </summary>
		public string GroupID
		{
			get 
			{
				return m_strGroupID;
			}
			set 
			{
				m_strGroupID = value;
			}
		}

		public bool Unique
		{
			get {return m_bUnique;}
			internal set {m_bUnique=value;}
		}

		//=======================================================
		// internal interface
		//=======================================================

		//---- Constructors

		internal DataMap()
		{
		}

		/// <summary>
		/// Maps built in code start as Text, with size 0, an empty value and group, and not unique.
		/// </summary>
		public DataMap(String strMiFormsField, String strCustField)
		{
			m_strMiField 	= strMiFormsField;
			m_strCustField  = strCustField;
		}

		internal override void MergeFrom(FormObject xObj)
		{
			// Copies every setting except the sequence number and does not call the base
			// MergeFrom; a null or non-DataMap source changes nothing.
			DataMap c			= xObj as DataMap;
			if (c != null)
			{
				m_strMiField	= c.MiField;
				m_strCustField	= c.CustField;
				m_xType			= c.FieldType;
				m_nSize			= c.FieldSize;
				m_strValue		= c.DesignerValue;
				m_bUnique		= c.Unique;
				m_strGroupID	= c.m_strGroupID;
			}
		}

		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// SEQ_NUM is written even for the mergeable version, which writes nothing else here.
			xXMLWriter.WriteAttributeString("SEQ_NUM", m_nSeqNumber.ToString());

			if (!bMergeableVersion)
			{
				String		strType	= "";
			
				xXMLWriter.WriteAttributeString("MI_FIELD", m_strMiField);
				xXMLWriter.WriteAttributeString("CUST_FIELD", m_strCustField);
				xXMLWriter.WriteAttributeString("GROUP_ID", m_strGroupID);
			
				// A type outside these three cases leaves strType empty, so TYPE is written as an
				// empty string. Reading that back matches no case in AddAttribute and keeps
				// whatever type the object already had.
				switch(m_xType)
				{
					case DataMapFieldType.Bit:
						strType = "BIT";
						break;

					case DataMapFieldType.Integer:
						strType = "INTEGER";
						break;

					case DataMapFieldType.Text:
						strType = "TEXT";
						break;
				}

				xXMLWriter.WriteAttributeString("TYPE", strType);
				xXMLWriter.WriteAttributeString("SIZE", m_nSize.ToString());
				xXMLWriter.WriteAttributeString("VALUE", m_strValue);
				xXMLWriter.WriteAttributeString("UNIQUE", XMLBuilder.BoolToYesNo(m_bUnique));
			}

			return true;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			// Excluded maps write no element at all yet report success, so the caller's write
			// carries on.
			if (!_IncludeInXML)
				return true;

			xXMLWriter.WriteStartElement("DATAMAP");
			// The attributes must be written after WriteStartElement and before WriteEndElement so
			// that they land on this DATAMAP element.
			bool ok = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			xXMLWriter.WriteEndElement();
			return ok;
		}

		internal override bool AddAttribute(ref String strName, String strValue)
		{
			// Names the base class accepts never reach the checks below. Returning false tells the
			// parser that neither the base class nor this one knows the name.
			if( ! base.AddAttribute(ref strName, strValue) )
			{
				// base didn't like this thing
				if (strName == "SEQ_NUM")
				{
					// Convert.ToUInt32 returns 0 for null and throws for text that is not a whole
					// number in the uint range, such as "-1".
					m_nSeqNumber = Convert.ToUInt32(strValue);
				}
				else if (strName == "MI_FIELD")
				{
					m_strMiField = strValue;
				}
				else if (strName == "CUST_FIELD")
				{
					m_strCustField = strValue;
				}
				else if (strName == "TYPE")
				{
					// Matching ignores case, so "integer" gives Integer. An unrecognised value
					// leaves the type unchanged but still returns true.
					String strTemp = strValue.ToUpper();

					if (strTemp == "INTEGER" ) 
					{
						m_xType = DataMapFieldType.Integer;
					} 
					else if (strTemp == "BIT") 
					{
						m_xType = DataMapFieldType.Bit;
					}
					else if (strTemp == "TEXT") 
					{
						m_xType = DataMapFieldType.Text;
					}
				}
				else if (strName == "GROUP_ID")
				{
					m_strGroupID = strValue;
				}
				else if (strName == "SIZE")
				{
					m_nSize = Convert.ToUInt32(strValue);
				}
				else if (strName == "VALUE")
				{
					m_strValue = strValue;
				}
				else if (strName == "UNIQUE")
				{
					m_bUnique = XMLParser.YesNoToBool(strValue);
				}
				else
				{
					return false;
				}
			}
			return true;
		}
	}
}
