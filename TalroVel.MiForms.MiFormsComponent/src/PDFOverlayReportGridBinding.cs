/*
 * Describes a PDF overlay report binding tied to a grid cell. It adds integer ROW and COLUMN
 * attributes on top of the base binding's XML output and attribute parsing. BuildXML writes them,
 * and AddAttribute reads them back during loading.
 */
using System;

namespace TalroVel.MiForms
{
	public class PDFOverlayReportGridBinding : PDFOverlayReportBinding
	{
		public int Row
		{
			get;
			internal set;
		}
		public int Column
		{
			get;
			internal set;
		}
		/// <summary>
		/// When _IncludeInXML is false, nothing is written and true is returned, so skipping does
		/// not count as a failure.
		/// </summary>
		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!_IncludeInXML)
			{
				return true;
			}
			xXMLWriter.WriteStartElement("PDF_OVERLAY_REPORT_GRID_BINDING");
			bool Ok = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (Ok)
			{
				Ok = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			}
			xXMLWriter.WriteEndElement();
			return Ok;
		}
		internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
			{
				return false;
			}
			xXMLWriter.WriteAttributeString("ROW", Row.ToString());
			xXMLWriter.WriteAttributeString("COLUMN", Column.ToString());
			return true;
		}
		/// <summary>
		/// Base attributes are tried first, so only names the base rejects reach ROW and COLUMN.
		/// Returning false marks the name as unrecognised, and Convert.ToInt32 throws on
		/// non-numeric text such as "2a".
		/// </summary>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName,strValue))
			{
				if (strName == "ROW")
				{
					Row = Convert.ToInt32(strValue);
				}
				else if (strName == "COLUMN")
				{
					Column = Convert.ToInt32(strValue);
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
