/*
 * Describes a text PDF overlay report binding that adds no fields. It writes only the base
 * attributes and children under its own element name.
 */
namespace TalroVel.MiForms
{
	public class PDFOverlayReportTextBinding : PDFOverlayReportBinding
	{

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!_IncludeInXML)
			{
				return true;
			}
			xXMLWriter.WriteStartElement("PDF_OVERLAY_REPORT_TEXT_BINDING");
			bool Ok = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
			if (Ok)
			{
				Ok = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);
			}
			xXMLWriter.WriteEndElement();
			return Ok;
		}
	}
}
