/*
 * Maps one overlay-report page to and from XML: page number, image size, DPI and attachment name
 * as attributes, the image as element text, and bindings as child elements. While reading,
 * attributes the base does not claim are parsed in AddAttribute, CreateChild builds bindings
 * through the binding factory, and AddObject appends them to the page's list. While writing,
 * BuildXML opens the element, then writes attributes, bindings and finally the image text.
 */
using System;
using System.Collections.Generic;

namespace TalroVel.MiForms
{
    /// <summary>
    /// One page of an overlay report: the page image and the field bindings drawn over it. The
    /// image is the element text; the bindings are child elements.
    /// </summary>
    public class PDFOverlayReportPage : FormObject
    {
        private string _Image = "";
        private string _ImageAttachment = "";
        private List<PDFOverlayReportBinding> _Bindings = new List<PDFOverlayReportBinding>();

        public int PageNumber { get; internal set; }
        public string Image { get { return _Image; } internal set { _Image = value; } }
        public int ImageWidth { get; internal set; }
        public int ImageHeight { get; internal set; }
        public int Dpi { get; internal set; }
        public string ImageAttachment { get { return _ImageAttachment; } internal set { _ImageAttachment = value; } }
        public List<PDFOverlayReportBinding> Bindings { get { return _Bindings; } }

        internal override string ContentsRW
        {
            // Shares _Image with Image, so setting either one changes what BuildXML writes as
            // element text.
            get { return _Image; }
            set { _Image = value; }
        }

        internal override bool WriteXMLAttributes(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            if (!base.WriteXMLAttributes(ref xXMLWriter, bMergeableVersion))
                return false;

            xXMLWriter.WriteAttributeString("PAGE_NUMBER", PageNumber.ToString());
            xXMLWriter.WriteAttributeString("IMAGE_WIDTH", ImageWidth.ToString());
            xXMLWriter.WriteAttributeString("IMAGE_HEIGHT", ImageHeight.ToString());
            xXMLWriter.WriteAttributeString("DPI", Dpi.ToString());
            // An empty attachment name is still written, as an empty attribute.
            xXMLWriter.WriteAttributeString("IMAGE_ATTACHMENT", ImageAttachment);

            return true;
        }

        internal override bool WriteXMLChildren(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            bool bResult = base.WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            foreach (PDFOverlayReportBinding xBinding in _Bindings)
            {
                // After the first binding that fails, the later bindings are skipped and false is
                // returned.
                if (!bResult)
                    break;

                bResult = xBinding.BuildXML(ref xXMLWriter, bMergeableVersion);
            }

            return bResult;
        }

        internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
        {
            // An excluded page writes nothing and still reports success.
            if (!this._IncludeInXML)
                return true;

            xXMLWriter.WriteStartElement("PDF_OVERLAY_REPORT_PAGE");

            bool bResult = WriteXMLAttributes(ref xXMLWriter, bMergeableVersion);
            if (bResult)
                bResult = WriteXMLChildren(ref xXMLWriter, bMergeableVersion);

            // The image text comes after the child elements and is written even when attributes or
            // children failed, so the element is always closed.
            xXMLWriter.WriteString(_Image);

            xXMLWriter.WriteEndElement();

            return bResult;
        }

        internal override bool AddAttribute(ref string strName, string strValue)
        {
            if (!base.AddAttribute(ref strName, strValue))
            {
                // A value that is not a whole number makes Convert.ToInt32 throw; an unknown name
                // returns false so the caller can treat it as unrecognised.
                if (strName == "PAGE_NUMBER")
                    PageNumber = Convert.ToInt32(strValue);
                else if (strName == "IMAGE_WIDTH")
                    ImageWidth = Convert.ToInt32(strValue);
                else if (strName == "IMAGE_HEIGHT")
                    ImageHeight = Convert.ToInt32(strValue);
                else if (strName == "DPI")
                    Dpi = Convert.ToInt32(strValue);
                else if (strName == "IMAGE_ATTACHMENT")
                    ImageAttachment = strValue;
                else
                    return false;
            }

            return true;
        }

        internal override FormObject CreateChild(string strObjectType)
        {
            // The binding factory is asked first, so a type name it accepts never reaches the
            // base.
            PDFOverlayReportBinding xBinding = PDFOverlayReportBinding.CreateSubtype(strObjectType);
            if (xBinding != null)
                return xBinding;

            return base.CreateChild(strObjectType);
        }

        internal override bool AddObject(FormObject xObj)
        {
            if (!base.AddObject(xObj))
            {
                // The is test also accepts subclasses of PDFOverlayReportBinding; any other object
                // the base declines returns false.
                if (xObj is PDFOverlayReportBinding)
                    _Bindings.Add((PDFOverlayReportBinding)xObj);
                else
                    return false;
            }

            return true;
        }
    }
}
