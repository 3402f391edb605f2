// Stand-in for the PDF Clown library (org.pdfclown.*): its composers, which 017 draws text, lines and images with, handing on to iTextSharp.LGPLv2.Core.
using System;
using System.Collections.Generic;
using System.Drawing;
using iTextSharp.text.pdf;
using org.pdfclown.documents;
using org.pdfclown.documents.contents;
using org.pdfclown.documents.contents.colorSpaces;
using org.pdfclown.documents.contents.fonts;
using org.pdfclown.documents.contents.xObjects;

namespace org.pdfclown.documents.contents.composition
{
	public enum XAlignmentEnum
	{
		Left,
		Center,
		Right
	}

	public enum YAlignmentEnum
	{
		Top,
		Middle,
		Bottom
	}

	/// <summary>Draws on a page in points, from the page's top left corner with y downwards. What is drawn reaches the page on Flush.</summary>
	public class PrimitiveComposer
	{
		private Page m_Page;
		private List<Action<PdfContentByte, float>> m_Pending = new List<Action<PdfContentByte, float>>();
		internal StandardType1Font m_Font;
		internal float m_fFontSize = 10;
		private bool m_bBeneath;

		public PrimitiveComposer(Page page) { m_Page = page; }

		/// <summary>A composer whose drawing goes beneath what the page holds already.</summary>
		internal PrimitiveComposer(Page page, bool bBeneath) : this(page) { m_bBeneath = bBeneath; }

		internal void Add(Action<PdfContentByte, float> xOp) { m_Pending.Add(xOp); }

		public void SetFillColor(DeviceRGBColor color) { Add((cb, h) => cb.SetRgbColorFillF(color.m_R, color.m_G, color.m_B)); }

		public void SetStrokeColor(DeviceRGBColor color) { Add((cb, h) => cb.SetRgbColorStrokeF(color.m_R, color.m_G, color.m_B)); }

		public void SetLineWidth(double width) { Add((cb, h) => cb.SetLineWidth((float)width)); }

		public void SetLineCap(LineCapEnum cap) { Add((cb, h) => cb.SetLineCap((int)cap)); }

		public void SetFont(StandardType1Font font, double size)
		{
			m_Font = font;
			m_fFontSize = (float)size;
		}

		public void DrawLine(PointF from, PointF to)
		{
			Add((cb, h) => { cb.MoveTo(from.X, h - from.Y); cb.LineTo(to.X, h - to.Y); });
		}

		public void DrawPolyline(PointF[] points)
		{
			Add((cb, h) =>
			{
				cb.MoveTo(points[0].X, h - points[0].Y);
				for (int i = 1; i < points.Length; i++)
					cb.LineTo(points[i].X, h - points[i].Y);
			});
		}

		public void DrawRectangle(RectangleF rect) { Add((cb, h) => cb.Rectangle(rect.X, h - rect.Y - rect.Height, rect.Width, rect.Height)); }

		public void DrawEllipse(RectangleF rect) { Add((cb, h) => cb.Ellipse(rect.X, h - rect.Y - rect.Height, rect.Right, h - rect.Y)); }

		public void Stroke() { Add((cb, h) => cb.Stroke()); }

		/// <summary>Shows an image with its top left corner at location, stretched to size.</summary>
		public void ShowXObject(XObject xObject, PointF location, SizeF size)
		{
			Add((cb, h) =>
			{
				iTextSharp.text.Image xImage = iTextSharp.text.Image.GetInstance(xObject.m_ImageBytes);
				xImage.ScaleAbsolute(size.Width, size.Height);
				xImage.SetAbsolutePosition(location.X, h - location.Y - size.Height);
				cb.AddImage(xImage);
			});
		}

		public void Flush()
		{
			if (m_bBeneath)
				m_Page.m_Beneath.InsertRange(0, m_Pending);
			else
				m_Page.m_Operations.AddRange(m_Pending);
			m_Pending.Clear();
		}
	}

	/// <summary>Lays text out in a frame, wrapping at spaces, with the base composer's font and fill colour.</summary>
	public class BlockComposer
	{
		private PrimitiveComposer m_Base;
		private RectangleF m_Frame;
		private XAlignmentEnum m_XAlign;
		private YAlignmentEnum m_YAlign;
		private List<string> m_Lines = new List<string>();
		private RectangleF m_BoundBox;

		public BlockComposer(PrimitiveComposer baseComposer) { m_Base = baseComposer; }

		public PrimitiveComposer BaseComposer { get { return m_Base; } }

		/// <summary>The area the text of the last block took.</summary>
		public RectangleF BoundBox { get { return m_BoundBox; } }

		public void Begin(RectangleF frame, XAlignmentEnum xAlignment, YAlignmentEnum yAlignment)
		{
			m_Frame = frame;
			m_XAlign = xAlignment;
			m_YAlign = yAlignment;
			m_Lines.Clear();
		}

		/// <summary>
		/// Lays out every line and returns nothing, unlike PDF Clown, whose ShowText stops at the
		/// frame's bottom and returns how many characters it showed; here lines past the frame's
		/// height are still queued and drawn below it, and BoundBox grows to hold them all.
		/// </summary>
		public void ShowText(string text)
		{
			BaseFont xFont = m_Base.m_Font.m_BaseFont;
			float fSize = m_Base.m_fFontSize;
			foreach (string strParagraph in (text ?? "").Replace("\r", "").Split('\n'))
			{
				string strLine = "";
				foreach (string strWord in strParagraph.Split(' '))
				{
					string strTry = strLine.Length == 0 ? strWord : strLine + " " + strWord;
					if (strLine.Length > 0 && xFont.GetWidthPoint(strTry, fSize) > m_Frame.Width)
					{
						m_Lines.Add(strLine);
						strLine = strWord;
					}
					else
						strLine = strTry;
				}
				m_Lines.Add(strLine);
			}
		}

		public void End()
		{
			BaseFont xFont = m_Base.m_Font.m_BaseFont;
			float fSize = m_Base.m_fFontSize;
			float fLeading = fSize * 1.2f;
			float fHeight = m_Lines.Count * fLeading;
			float fWidth = 0;
			foreach (string strLine in m_Lines)
				fWidth = Math.Max(fWidth, xFont.GetWidthPoint(strLine, fSize));
			float fTop = m_Frame.Y;
			if (m_YAlign == YAlignmentEnum.Middle)
				fTop += (m_Frame.Height - fHeight) / 2;
			else if (m_YAlign == YAlignmentEnum.Bottom)
				fTop += m_Frame.Height - fHeight;
			float fLeft = m_Frame.X;
			int nAlign = PdfContentByte.ALIGN_LEFT;
			if (m_XAlign == XAlignmentEnum.Center)
			{
				fLeft += m_Frame.Width / 2;
				nAlign = PdfContentByte.ALIGN_CENTER;
			}
			else if (m_XAlign == XAlignmentEnum.Right)
			{
				fLeft += m_Frame.Width;
				nAlign = PdfContentByte.ALIGN_RIGHT;
			}
			float fAscent = xFont.GetFontDescriptor(BaseFont.ASCENT, fSize);
			string[] aLines = m_Lines.ToArray();
			m_Base.Add((cb, h) =>
			{
				cb.BeginText();
				cb.SetFontAndSize(xFont, fSize);
				for (int i = 0; i < aLines.Length; i++)
					cb.ShowTextAligned(nAlign, aLines[i], fLeft, h - (fTop + fAscent + i * fLeading), 0);
				cb.EndText();
			});
			float fBoxLeft = m_XAlign == XAlignmentEnum.Left ? m_Frame.X : (m_XAlign == XAlignmentEnum.Center ? fLeft - fWidth / 2 : fLeft - fWidth);
			m_BoundBox = new RectangleF(fBoxLeft, fTop, fWidth, fHeight);
		}
	}
}
