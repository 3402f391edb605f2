// Stand-in for NReco.PdfGenerator, the commercial HTML-to-PDF converter that 017's PDFOverlayReport calls. A renderer is not rebuilt: GeneratePdf fails with a message, which the report turns into a failed result.
using System;

namespace NReco.PdfGenerator
{
	public class PageMargins
	{
		public float? Top { get; set; }
		public float? Right { get; set; }
		public float? Bottom { get; set; }
		public float? Left { get; set; }
	}

	public class LicenseInfo
	{
		public void SetLicenseKey(string owner, string key) { }
	}

	public class HtmlToPdfConverter
	{
		public HtmlToPdfConverter()
		{
			Margins = new PageMargins();
			License = new LicenseInfo();
		}

		public string PdfToolPath { get; set; }
		public string CustomWkHtmlArgs { get; set; }
		public PageMargins Margins { get; private set; }
		public LicenseInfo License { get; private set; }
		public float PageHeight { get; set; }
		public float PageWidth { get; set; }

		public byte[] GeneratePdf(string htmlContent)
		{
			throw new NotSupportedException("HTML to PDF conversion is not available (NReco.PdfGenerator stand-in).");
		}
	}
}
