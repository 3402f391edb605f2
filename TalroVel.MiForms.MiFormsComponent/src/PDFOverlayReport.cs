/*
 * A report that overlays data onto PDF pages; it owns an ordered list of pages and one font
 * setting. It serializes as PDF_OVERLAY_REPORT with its attributes, then the inherited children,
 * each page in list order, the font, and finally the Contents text. When parsed, CreateChild
 * builds page and font objects and AddObject attaches them.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace TalroVel.MiForms
{
    public class PDFOverlayReport : Report
    {
        private List<PDFOverlayReportPage> _Pages = new List<PDFOverlayReportPage>();
        private PDFOverlayReportFontProperties _Font = new PDFOverlayReportFontProperties();


        public List<PDFOverlayReportPage> Pages { get { return _Pages; } }
        public PDFOverlayReportFontProperties Font { get { return _Font; } internal set { _Font = value; } }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!this._IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("PDF_OVERLAY_REPORT");

            bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bResult)
                bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            // Contents is written as the element's text after all the child elements.
            xXMLWriter.WriteString(Contents);

            xXMLWriter.WriteEndElement();

            return bResult;
        }

        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // Inherited children go first; if they fail, no page or font is written.
            bool bResult = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            if (Pages != null)
            {
                foreach (var xPage in Pages)
                {
                    if (!bResult)
                        break;

                    bResult = xPage.BuildXML(ref xXMLWriter, bMergeableVersion);
                }
            }

            // The font is written after every page, and only if all the pages succeeded.
            if (bResult && Font != null)
                bResult = Font.BuildXML(ref xXMLWriter, bMergeableVersion);


            return bResult;
        }

        internal override FormObject CreateChild(string strObjectType)
        {
            if (String.Compare(strObjectType, "PDF_OVERLAY_REPORT_PAGE", StringComparison.OrdinalIgnoreCase) == 0)
                return new PDFOverlayReportPage();

            if (String.Compare(strObjectType, "PDF_OVERLAY_REPORT_FONT_PROPERTIES", StringComparison.OrdinalIgnoreCase) == 0)
                return new PDFOverlayReportFontProperties();

            return base.CreateChild(strObjectType);
        }

        internal override bool AddObject(FormObject xObj)
        {
            if (!base.AddObject(xObj))
            {
                Type type = xObj.GetType();
                // The runtime type must match exactly, so a subclass of either type falls through
                // to false; a second font element replaces the first.
                if (type == typeof(PDFOverlayReportPage))
                    Pages.Add((PDFOverlayReportPage)xObj);
                else if (type == typeof(PDFOverlayReportFontProperties))
                    Font = (PDFOverlayReportFontProperties)xObj;
                else
                    return false;
            }

            return true;
        }


    }
}
