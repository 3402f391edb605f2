/*
 * Base for report types. It carries a name, a GUID and saved generated content, all written as XML
 * attributes and read back through AddAttribute. CreateSubtype maps an element name to a concrete
 * report class.
 */
using System;

namespace TalroVel.MiForms
{
    public class Report : FormObject
    {
        private string _Name = "";
        /// <summary>
        /// Each new report gets a fresh GUID until a GUID attribute replaces it.
        /// </summary>
        private string _Guid = System.Guid.NewGuid().ToString();
        private string _GeneratedReportContent = "";
        public static string ATTACHMENT_ID_PREFIX = "SYSUSE--Report--";

        public string Name { get { return _Name; } internal set { _Name = value; } }
        public string Guid { get { return _Guid; } internal set { _Guid = value; } }
        public string GeneratedReportContent { get { return _GeneratedReportContent; } set { _GeneratedReportContent = value; } }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Inherited attributes go first; if they fail, the report's own attributes are
            // skipped.
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
                return false;

            xXMLWriter.WriteAttributeString("NAME", Name);
            xXMLWriter.WriteAttributeString("GUID", Guid);
            // This attribute name must match the one AddAttribute checks, or the content is not
            // restored on reload.
            xXMLWriter.WriteAttributeString("GENERATED_REPORT_CONENT", GeneratedReportContent);

            return true;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                //Look for attributes specific to this node.
                if (strName == "NAME")
                    Name = strValue;
                else if (strName == "GUID")
                    Guid = strValue;
                else if (strName == "GENERATED_REPORT_CONENT")          // A generated report's results are saved in the overlay (incase that makes the xml attribute obvious).
                    GeneratedReportContent = strValue;
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a PDFOverlayReport for "PDF_OVERLAY_REPORT" in any letter case and null for
        /// every other name, so callers must check for null.
        /// </summary>
        public static Report CreateSubtype(string strObjectType)
        {
            if (String.Compare(strObjectType, "PDF_OVERLAY_REPORT", StringComparison.OrdinalIgnoreCase) == 0)
                return new PDFOverlayReport();

            return null;
        }
    }
}
