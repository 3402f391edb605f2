/*
 * Describes a PDF overlay report binding that refers to an image by number. It writes that number
 * as an IMAGE_NUMBER attribute alongside the base binding attributes and reads it back on load.
 */
using System;

namespace TalroVel.MiForms
{
	public class PDFOverlayReportImageAnnotationBinding : PDFOverlayReportBinding
	{

		public int ImageNumber
		{
			get;
			internal set;
		}

		internal override bool BuildXML(ref XmlTextWriterMF xXMLWriter, bool bMergeableVersion)
		{
			if (!_IncludeInXML)
			{
				return true;
			}
			xXMLWriter.WriteStartElement("PDF_OVERLAY_REPORT_IMAGE_ANNOTATION_BINDING");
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
			xXMLWriter.WriteAttributeString("IMAGE_NUMBER", ImageNumber.ToString());
			return true;
		}
		/// <summary>
		/// IMAGE_NUMBER is checked only when the base class does not claim the name. Unknown names
		/// return false, and a non-integer value makes Convert.ToInt32 throw.
		/// </summary>
		internal override bool AddAttribute(ref string strName, string strValue)
		{
			if (!base.AddAttribute(ref strName,strValue))
			{
				if (strName == "IMAGE_NUMBER")
				{
					ImageNumber = Convert.ToInt32(strValue);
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
