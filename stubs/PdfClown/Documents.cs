// Stand-in for the PDF Clown library (org.pdfclown.*) that 017 draws its PDFs with: the members 017 calls, handing on to iTextSharp.LGPLv2.Core. Drawing is kept per page and written on File.Save.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using iTextSharp.text.pdf;

namespace org.pdfclown.bytes
{
	public class Buffer : IDisposable
	{
		internal byte[] m_Bytes = new byte[0];

		public byte[] ToByteArray() { return m_Bytes; }

		public void Dispose() { }
	}

	public class Stream : IDisposable
	{
		internal byte[] m_Bytes;

		public Stream(System.IO.Stream stream)
		{
			MemoryStream xCopy = new MemoryStream();
			stream.CopyTo(xCopy);
			m_Bytes = xCopy.ToArray();
		}

		public void Dispose() { }
	}
}

namespace org.pdfclown.files
{
	using org.pdfclown.documents;

	public enum SerializationModeEnum
	{
		Standard
	}

	public class File : IDisposable
	{
		private Document m_Document;

		/// <summary>A new, empty document.</summary>
		public File() { m_Document = new Document(null); }

		/// <summary>An existing PDF; its pages keep their content and get what is drawn on them on top.</summary>
		public File(bytes.Stream stream) { m_Document = new Document(stream.m_Bytes); }

		public Document Document { get { return m_Document; } }

		public void Save(bytes.Buffer buffer, SerializationModeEnum mode)
		{
			buffer.m_Bytes = m_Document.Write();
		}

		public void Dispose() { }
	}
}

namespace org.pdfclown.documents
{
	using org.pdfclown.documents.contents;

	public class Document
	{
		internal byte[] m_Source;
		private Pages m_Pages = new Pages();

		internal Document(byte[] source)
		{
			m_Source = source;
			if (source == null)
				return;
			PdfReader xReader = new PdfReader(source);
			for (int i = 1; i <= xReader.NumberOfPages; i++)
			{
				iTextSharp.text.Rectangle xBox = xReader.GetPageSize(i);
				Page xPage = new Page(this, new SizeF(xBox.Width, xBox.Height));
				xPage.m_nSourcePage = i;
				xPage.m_Rotation = (RotationEnum)xReader.GetPageRotation(i);
				m_Pages.Add(xPage);
			}
			xReader.Close();
		}

		public Pages Pages { get { return m_Pages; } }

		/// <summary>Writes the pages in their order: what was drawn beneath a page, then the page of the opened PDF, then what was drawn on it on top.</summary>
		internal byte[] Write()
		{
			MemoryStream xOut = new MemoryStream();
			iTextSharp.text.Document xDoc = new iTextSharp.text.Document();
			PdfWriter xWriter = PdfWriter.GetInstance(xDoc, xOut);
			PdfReader xReader = m_Source != null ? new PdfReader(m_Source) : null;
			foreach (Page xPage in m_Pages)
			{
				xDoc.SetPageSize(new iTextSharp.text.Rectangle(xPage.Size.Width, xPage.Size.Height));
				if (!xDoc.IsOpen())
					xDoc.Open();
				else
					xDoc.NewPage();
				xWriter.PageEmpty = false;
				PdfContentByte xContent = xWriter.DirectContent;
				foreach (Action<PdfContentByte, float> xOp in xPage.m_Beneath)
					xOp(xContent, xPage.Size.Height);
				if (xPage.m_nSourcePage > 0)
					xContent.AddTemplate(xWriter.GetImportedPage(xReader, xPage.m_nSourcePage), 0, 0);
				foreach (Action<PdfContentByte, float> xOp in xPage.m_Operations)
					xOp(xContent, xPage.Size.Height);
			}
			xDoc.Close();
			return xOut.ToArray();
		}
	}

	public class Pages : IEnumerable<Page>
	{
		private List<Page> m_List = new List<Page>();

		public Page this[int index] { get { return m_List[index]; } }

		public void Add(Page page) { m_List.Add(page); }

		public bool Remove(Page page) { return m_List.Remove(page); }

		public IEnumerator<Page> GetEnumerator() { return m_List.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return m_List.GetEnumerator(); }
	}

	public class Page
	{
		/// <summary>Drawing operations, each given the content and the page height (the composers measure y downwards).</summary>
		internal List<Action<PdfContentByte, float>> m_Operations = new List<Action<PdfContentByte, float>>();
		/// <summary>Drawing operations beneath the page's content, the opened PDF's page included; the latest first.</summary>
		internal List<Action<PdfContentByte, float>> m_Beneath = new List<Action<PdfContentByte, float>>();
		internal int m_nSourcePage;
		internal RotationEnum m_Rotation = RotationEnum.Upward;
		private SizeF m_Size;

		/// <summary>A US Letter page.</summary>
		public Page(Document context) : this(context, new SizeF(612, 792)) { }

		public Page(Document context, SizeF size) { m_Size = size; }

		public SizeF Size { get { return m_Size; } }

		public RotationEnum Rotation { get { return m_Rotation; } }
	}
}

namespace org.pdfclown.documents.contents
{
	/// <summary>Page rotation in degrees clockwise.</summary>
	public enum RotationEnum
	{
		Upward = 0,
		Leftward = 90,
		Downward = 180,
		Rightward = 270
	}

	public enum LineCapEnum
	{
		Butt = 0,
		Round = 1,
		Square = 2
	}
}

namespace org.pdfclown.documents.contents.colorSpaces
{
	public class DeviceRGBColor
	{
		internal float m_R, m_G, m_B;

		/// <summary>Components from 0 to 1.</summary>
		public DeviceRGBColor(double r, double g, double b)
		{
			m_R = (float)r;
			m_G = (float)g;
			m_B = (float)b;
		}
	}
}

namespace org.pdfclown.documents.contents.fonts
{
	public class StandardType1Font
	{
		public enum FamilyEnum
		{
			Courier,
			Helvetica,
			Times
		}

		internal BaseFont m_BaseFont;

		public StandardType1Font(Document context, FamilyEnum family, bool bold, bool italic)
		{
			string strName;
			switch (family)
			{
				case FamilyEnum.Courier:
					strName = bold ? (italic ? BaseFont.COURIER_BOLDOBLIQUE : BaseFont.COURIER_BOLD) : (italic ? BaseFont.COURIER_OBLIQUE : BaseFont.COURIER);
					break;
				case FamilyEnum.Times:
					strName = bold ? (italic ? BaseFont.TIMES_BOLDITALIC : BaseFont.TIMES_BOLD) : (italic ? BaseFont.TIMES_ITALIC : BaseFont.TIMES_ROMAN);
					break;
				default:
					strName = bold ? (italic ? BaseFont.HELVETICA_BOLDOBLIQUE : BaseFont.HELVETICA_BOLD) : (italic ? BaseFont.HELVETICA_OBLIQUE : BaseFont.HELVETICA);
					break;
			}
			m_BaseFont = BaseFont.CreateFont(strName, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
		}
	}
}

namespace org.pdfclown.documents.contents.xObjects
{
	public class XObject
	{
		internal byte[] m_ImageBytes;
	}
}

namespace org.pdfclown.documents.contents.entities
{
	using org.pdfclown.documents.contents.xObjects;

	public class Image
	{
		private byte[] m_Bytes;

		/// <summary>Reads a JPEG (or another image format iTextSharp reads) from the stream's current position.</summary>
		public static Image Get(System.IO.Stream stream)
		{
			MemoryStream xCopy = new MemoryStream();
			stream.CopyTo(xCopy);
			Image xImage = new Image();
			xImage.m_Bytes = xCopy.ToArray();
			return xImage;
		}

		public XObject ToXObject(Document context)
		{
			XObject xObject = new XObject();
			xObject.m_ImageBytes = m_Bytes;
			return xObject;
		}
	}
}

namespace org.pdfclown.tools
{
	using org.pdfclown.documents;
	using org.pdfclown.documents.contents.composition;

	/// <summary>Draws over an existing page.</summary>
	public class PageStamper
	{
		private PrimitiveComposer m_Foreground;
		private PrimitiveComposer m_Background;

		public PageStamper(Page page)
		{
			m_Foreground = new PrimitiveComposer(page);
			m_Background = new PrimitiveComposer(page, true);
		}

		public PrimitiveComposer Foreground { get { return m_Foreground; } }

		/// <summary>Draws beneath the page's content.</summary>
		public PrimitiveComposer Background { get { return m_Background; } }

		public void Flush()
		{
			m_Background.Flush();
			m_Foreground.Flush();
		}
	}
}
