/*
 * A PDF overlay binding that differs from its base only in the element name it writes,
 * PDF_OVERLAY_REPORT_FREEFORM_BINDING; its attributes and children come from the inherited code.
 */
namespace TalroVel.MiForms
{
    public class PDFOverlayReportFreeformBinding : PDFOverlayReportBinding
    {
        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!this._IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("PDF_OVERLAY_REPORT_FREEFORM_BINDING");

            bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bResult)
                bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            xXMLWriter.WriteEndElement();

            return bResult;
        }
    }
}
