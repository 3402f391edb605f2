// Stand-in for NReco.PdfRenderer, the commercial PDF rasterizer that 017's PDFOverlayReport calls for rotated templates. A renderer is not rebuilt: GenerateImage fails with a message, which the report turns into a failed result.
using System;

namespace NReco.PdfRenderer
{
	public static class License
	{
		public static void SetLicenseKey(string owner, string key) { }
	}

	public class PdfToImageConverter
	{
		public int Dpi { get; set; }

		public System.Drawing.Image GenerateImage(string pdfFile, int pageNumber)
		{
			throw new NotSupportedException("PDF rendering is not available (NReco.PdfRenderer stand-in).");
		}
	}
}
