/*
 * Turns a filled-in form into PDF bytes and hands them to SaveFile under a path built by
 * ExpandPath. ExportPDF picks the route from the data path's PDFType. The bitmap route renders
 * each page at 300 dpi, places it as one full-page image and adds an invisible text layer. The
 * vector route is taken only when the data path names an attachment present on the form; it draws
 * controls, hidden regions and ink strokes straight onto an iText content stream through
 * BuildVectorPDFPage and its Draw helpers, and PDFCreator is used otherwise. Form geometry is in
 * centimetres with Y growing downward, so drawing steps convert by /2.54*72 into points and flip Y
 * against the page height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Text;
using TalroVel.MiForms.DataPaths;
using TalroVel.MiForms;

using Microsoft.Win32;

using System.IO.Compression;
using System.Runtime.InteropServices;

using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;



namespace TalroVel.MiForms.DataPaths
{
	using Color = System.Drawing.Color;
	internal class PDFExporter : FileExporter
	{
		/// <summary>
		/// Created on first use by BuildVectorPDFPage and, being static, shared by every
		/// PDFExporter instance; no other member here reads it.
		/// </summary>
		static FontResolver _xFontResolver;
		System.Drawing.Bitmap _xBlankBitmap;

		internal PDFExporter()
		{
			// This 1x1 bitmap at 300 dpi serves only as a Graphics surface, so DrawBoxedText
			// measures and wraps text in 300-dpi pixels, the same scale its wrap width is computed
			// in.
			_xBlankBitmap = new Bitmap(1, 1, PixelFormat.Format24bppRgb);
			_xBlankBitmap.SetResolution(300, 300);

		}

		/// <summary>
		/// Converts a form point in centimetres with its origin at the top-left into PDF points
		/// with the origin at the bottom-left. Example: on a 27.94 cm tall page, (2.54, 2.54)
		/// becomes (72, 720).
		/// </summary>
		static PointF MFToPDF(TalroVel.MiForms.Point xpoint, FormPage xpage)
		{
			return new PointF((float)(xpoint.X / 2.54 * 72), (float)((xpage.Size.Height - xpoint.Y) / 2.54 * 72));
		}

		/// <summary>
		/// Strokes each non-deleted stroke of each InkData in list order, in page coordinates via
		/// MFToPDF. The graphics state is saved once before and restored once after, so per-stroke
		/// width, colour and opacity settings do not carry over to later drawing on cb.
		/// </summary>
		void DrawInkData(PdfContentByte cb, ArrayList xinkary, FormPage xpage)

		{

			cb.SaveState();

			foreach (InkData xid in xinkary)
			{
				foreach (Stroke xs in xid.Strokes)
				{
					if (!xs.Deleted)
					{
						// Width is divided by 2540 and multiplied by 72, which is 2540 width units
						// per inch; a width of 53 gives about 1.5 pt.
						cb.SetLineWidth((float)(xs.Width / 2540.0 * 72));
						cb.SetLineCap(PdfContentByte.LINE_CAP_ROUND);
						cb.SetLineJoin(PdfContentByte.LINE_JOIN_ROUND);
						PdfGState gs1 = new PdfGState();
						Color col = Color.FromArgb((Int32)xs.Color.Red, (Int32)xs.Color.Green, (Int32)xs.Color.Blue);
						cb.SetColorStroke(new BaseColor(col));
						// Transparency 0 maps to opacity 1.0 and 255 maps to 0.0; 128 gives about
						// 0.5.
						gs1.StrokeOpacity = (float)(255 - xs.Transparency) / 255;
						cb.SetGState(gs1);
						if (xs.Points.Count < 1)
						{
							break;
						}
						else if (xs.Points.Count == 1)
						{
							// A single-point stroke is drawn as a 1-point diagonal segment so
							// that, with round caps, it shows up as a dot rather than a
							// zero-length path.
							PointF pdfpoint = MFToPDF((Point)xs.Points[0], xpage);
							cb.MoveTo(pdfpoint.X, pdfpoint.Y);
							cb.LineTo(pdfpoint.X + 1, pdfpoint.Y + 1);
							cb.Stroke();
						}
						else
						{
							// The first point starts the path and each later point extends it, so
							// the whole stroke becomes one polyline stroked once.
							int i = 0;
							foreach (Point pt in xs.Points)
							{
								PointF pdfpoint = MFToPDF(pt, xpage);
								if (i == 0)
								{
									cb.MoveTo(pdfpoint.X, pdfpoint.Y);
								}
								else
								{
									cb.LineTo(pdfpoint.X, pdfpoint.Y);
								}
								i++;
							}
							cb.Stroke();
						}
					}
				}
			}
			cb.RestoreState();
		}

		/// <summary>
		/// Draw a region on the output bitmap (used to blank out part of a form).
		/// 
		/// </summary>
		/// <param name="xpage"></param> 
		/// <param name="xreg"></param>
		/// <param name="cb"></param>
		void DrawRegion(FormPage xpage, Region xreg, PdfContentByte cb)

		{

            // The region is drawn as a filled raster image rather than a vector rectangle, and
            // HideColor's alpha becomes the image's fill opacity.
            PointF pdfpoint = MFToPDF(xreg.Position, xpage);
            float x, y, width, height;
            height = 0;
            width = 0;
            height = (float)(xreg.Size.Height / 2.54 * 72);
            width = (float)(xreg.Size.Width / 2.54 * 72);

            x = pdfpoint.X;
            // iText positions an image by its lower-left corner, while pdfpoint is the region's
            // top-left corner, so the height is subtracted.
            y = pdfpoint.Y - height;

            // Bitmap pixels equal points here, so a 5.08 x 2.54 cm region becomes a 144 x 72 pixel
            // bitmap; fractional sizes are truncated by the int casts.
            Bitmap bm = new Bitmap((int)width, (int)height);
            SolidBrush b = new SolidBrush(xreg.HideColor);           

            Graphics ig = Graphics.FromImage(bm);
            ig.FillRectangle(b, 0, 0, width, height);
            System.IO.MemoryStream imgstream = new System.IO.MemoryStream();
            bm.Save(imgstream, ImageCodecInfo.GetImageEncoders()[0], null);
            imgstream.Close();
            byte[] imgbytes = imgstream.ToArray(); // convert Image to byte[]
            iTextSharp.text.Image regionimg = iTextSharp.text.Image.GetInstance(imgbytes);
            regionimg.SetAbsolutePosition(x, y);

            PdfGState gs1 = new PdfGState();
            gs1.FillOpacity = (float)xreg.HideColor.A / 256;
            // The opacity GState is set inside SaveState and RestoreState, so it applies only to
            // this image.
            cb.SaveState();
            cb.SetGState(gs1);
            cb.AddImage(regionimg);
            cb.RestoreState();
        }

		void DrawBoxedText(FormPage xpage, FormControl xctl, PdfContentByte cb)
		{
			// Box corners in PDF points.
			float x1 = (float)(xctl.Position.X / 2.54 * 72);
			// y1 is the box top flipped into PDF space and y2 is its bottom. y2 lies below y1
			// because PDF Y grows upward.
			float y1 = (float)((xpage.Size.Height - xctl.Position.Y) / 2.54 * 72);
			float x2 = (float)(x1 + xctl.Size.Width / 2.54 * 72);
			float y2 = (float)(y1 - xctl.Size.Height / 2.54 * 72);
			float fontsize = 12f;
			iTextSharp.text.Font pdffont;
			System.Drawing.Font renderfont;
			Color fontcolor;
			bool ownsfont = false;
			// Exact type comparisons choose the font and colour, so subclasses of these types fall
			// to the default branch. Each of the four known types supplies RenderFont and
			// RenderColor, and the iText font is looked up by the same family name with Cp1252
			// encoding and embedding requested.
			if (xctl.GetType() == typeof(InkEdit))
			{
				InkEdit xie = (InkEdit)xctl;
				fontsize = xie.RenderFont.SizeInPoints;
				fontcolor = xie.RenderColor;
				pdffont = FontFactory.GetFont(xie.RenderFont.Name, "Cp1252", true, fontsize, iTextSharp.text.Font.NORMAL, new BaseColor(fontcolor));
				renderfont = xie.RenderFont;
			}
			else if (xctl.GetType() == typeof(Picklist))
			{
				Picklist xpl = (Picklist)xctl;
				fontsize = xpl.RenderFont.SizeInPoints;
				fontcolor = xpl.RenderColor;
				pdffont = FontFactory.GetFont(xpl.RenderFont.Name, "Cp1252", true, fontsize, iTextSharp.text.Font.NORMAL, new BaseColor(fontcolor));
				renderfont = xpl.RenderFont;
			}
			else if (xctl.GetType() == typeof(Barcode))
			{
				Barcode xbc = (Barcode)xctl;
				fontsize = xbc.RenderFont.SizeInPoints;
				fontcolor = xbc.RenderColor;
				pdffont = FontFactory.GetFont(xbc.RenderFont.Name, "Cp1252", true, fontsize, iTextSharp.text.Font.NORMAL, new BaseColor(fontcolor));
				renderfont = xbc.RenderFont;
			}
			else if (xctl.GetType() == typeof(DynamicLabel))
			{
				DynamicLabel xdl = (DynamicLabel)xctl;
				// Labels holding static text are skipped and nothing is drawn for them.
				if (xdl.IsStaticText)
				{
					return;
				}
				fontsize = xdl.RenderFont.SizeInPoints;
				fontcolor = xdl.RenderColor;
				pdffont = FontFactory.GetFont(xdl.RenderFont.Name, "Cp1252", true, fontsize, iTextSharp.text.Font.NORMAL, new BaseColor(fontcolor));
				renderfont = xdl.RenderFont;
			}
			else
			{
				// Unknown control type, fall back to a default font.
				BaseFont bf = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
				// The fallback pairs Helvetica for the PDF with a 10 pt Arial for GDI measurement.
				// Only this locally created GDI font is marked for disposal, because the other
				// fonts belong to their controls.
				pdffont = new iTextSharp.text.Font(bf, 10f, iTextSharp.text.Font.NORMAL, new BaseColor(Color.Black));
				renderfont = new System.Drawing.Font("Arial", 10f, GraphicsUnit.Point);
				ownsfont = true;
			}
			// Line spacing comes from the GDI font height measured at 300 dpi and converted to
			// points; a font 50 pixels tall at 300 dpi gives 12 pt leading.
			float leading = renderfont.GetHeight(300f) / 300f * 72f;
			// Graphics over the shared blank bitmap, so all measurements below are in 300-dpi
			// pixels; it is disposed at the end of the method.
			Graphics ig = Graphics.FromImage(_xBlankBitmap);
			// Wrap the text the same way the form renderer does (at 300 dpi, minus a 4 point margin).
			string wrapped = RenderEngine.WrapString(ig, (int)(300 * (xctl.Size.Width / 2.54 - 4.0 / 72)), renderfont, xctl.Value);
			// The wrap width for a 5.08 cm wide control is 300 * (2 - 0.0556), about 583 pixels.
			// The regex captures the first wrapped line only when it has at least two characters,
			// which keeps the divisor line.Length - 1 at one or more.
			Match firstline = Regex.Match(wrapped, "^([^\r\n][^\r\n]+)", RegexOptions.Singleline);
			if (firstline.Success)
			{
				// Stretch the PDF character spacing so the first line is as wide as on screen.
				string line = firstline.Groups[1].Value;
				StringFormat sf = StringFormat.GenericTypographic;
				SizeF gdisize = ig.MeasureString(line, renderfont, new PointF(0f, 0f), sf);
				float gdiwidth = gdisize.Width / 300f * 72f;
				float pdfwidth = ColumnText.GetWidth(new Phrase(line, pdffont));
				// The width difference is spread over the gaps between characters. For a
				// 7-character line measured at 100 pt in GDI and 94 pt in iText, the spacing is 1
				// pt, and a negative value tightens the text.
				float spacing = (gdiwidth - pdfwidth) / (line.Length - 1);
				cb.SetCharacterSpacing(spacing);
			}
			// ColumnText lays out the whole wrapped string, with newlines from WrapString kept in
			// the phrase.
			ColumnText ct = new ColumnText(cb);
			Phrase ph = new Phrase(wrapped, pdffont);
			// The column starts 2 pt right of the box's left edge and is raised by a fifth of the
			// leading. Its right edge reaches 1.1 box widths past the box's right edge, about 2.1
			// box widths in all.
			ct.SetSimpleColumn(ph, x1 + 2f, y1 + leading * 0.2f, x2 + (x2 - x1) * 1.1f, y2 + leading * 0.2f, leading, iTextSharp.text.Element.ALIGN_LEFT);
			ct.Go();
			// Only the fallback font created above is disposed; the control fonts are left as they
			// are.
			if (ownsfont)
			{
				renderfont.Dispose();
			}
			ig.Dispose();
		}

		


		/// <summary>
		/// BuildVectorPDFPage -- Creates a page in the PDF document for a corresponding form page.
		/// </summary>
		/// <param name="xrs">Rendering settings.</param>
		/// <param name="xdoc">The PDF document.</param>
		/// <param name="nSourcePDFPage">The page number in the destination PDF.</param>
		/// <param name="nFormPage">The page number in the source form.</param>
		internal void BuildVectorPDFPage(PDFDoc xdoc, RenderSettings xrs, int nSourcePDFPage, int nFormPage)
		{
			// Lazily creates the shared static resolver the first time any instance builds a page.
			if(_xFontResolver==null)
            {
				_xFontResolver = new FontResolver();
            }					
			// The output page is created by its target index, while nFormPage is the 0-based index
			// into the form's pages, so the two differ when a page list reorders or skips pages.
			xdoc.CreatePage(nSourcePDFPage);
			FormPage xpage = (FormPage)(xdoc.Form.Pages[nFormPage]);
            
            // Comb-field text uses the monospace font registered under this name. If FontFactory
            // finds no such font, its BaseFont is null and Courier New is used instead.
            iTextSharp.text.Font mdfont = FontFactory.GetFont("Mi-Forms Monospace", "Cp1252", true);
            if (mdfont.BaseFont == null)
            {
                mdfont = FontFactory.GetFont("Courier New", "Cp1252", true);
            }
			// Controls are drawn in collection order, then visible regions are drawn over them,
			// and page-level ink comes last, so later layers cover earlier ones.
			PdfContentByte cb = xdoc.ContentByte;
            foreach (FormControl xctl in xpage.Controls)
            {

                // A box counts as checked when its Value is non-empty. Symbol modes draw an X on
                // checked boxes and clean-ink modes draw the last ink entry of checked boxes.
                // All-ink modes draw every ink entry whether or not the box is checked.
                if (typeof(TalroVel.MiForms.CheckboxGroup) == xctl.GetType())
				{

					foreach (Checkbox xchk in ((TalroVel.MiForms.CheckboxGroup)xctl).Boxes)
					{
						if (!string.IsNullOrEmpty(xchk.Value))
						{
							if (xrs.CheckboxRenderType == CheckboxRenderType.Symbol || xrs.CheckboxRenderType == CheckboxRenderType.SymbolAndCleanInk || xrs.CheckboxRenderType == CheckboxRenderType.SymbolAndAllInk)
							{
								// The X spans the middle 80% of the box, inset 10% from each side;
								// for a 0.5 cm box that is 0.4 cm, about 11.3 pt.
								float x1 = (float)(((xchk.Position.X + xchk.Size.Width * .1) / 2.54) * 72);
								float x2 = x1 + (float)(xchk.Size.Width * .80 / 2.54 * 72);
								float y1 = (float)(((xpage.Size.Height - xchk.Position.Y - xchk.Size.Height * .10) / 2.54) * 72);
								float y2 = y1 - (float)(xchk.Size.Height * .80 / 2.54 * 72);
								cb.SetLineWidth(1);
								cb.MoveTo(x1, y1);
								cb.LineTo(x2,  y2);
								cb.MoveTo(x2,  y1);
								cb.LineTo(x1,  y2);
								cb.Stroke();
							}
							if (xrs.CheckboxRenderType == CheckboxRenderType.SymbolAndCleanInk || xrs.CheckboxRenderType == CheckboxRenderType.CleanInk)
							{
								ArrayList inklist = new ArrayList();
								// Only the last InkData entry is treated as the clean ink, and an
								// empty ink list draws nothing.
								if (xchk.InkData.Count > 0) inklist.Add(xchk.InkData[xchk.InkData.Count - 1]);
								DrawInkData(cb, inklist, xpage);
							}
						}
						if (xrs.CheckboxRenderType == CheckboxRenderType.SymbolAndAllInk || xrs.CheckboxRenderType == CheckboxRenderType.AllInk)
						{
							DrawInkData(cb, xchk.InkData, xpage);
						}
					}
				}
				
				else if(typeof(CTextField) == xctl.GetType())
				{
					// Comb fields are drawn only when the field as a whole has a value, and then
					// box by box.
					if(!string.IsNullOrEmpty(xctl.Value))
					{
						foreach(CTextBox xb in ((CTextField)xctl).Boxes)
                        {

							if (xrs.CTextRenderType == CTextRenderType.FieldValues)
							{

								cb.BeginText();
								// The font size is 80% of the box height in points, the text is
								// centred horizontally, and the baseline sits 80% of the way down
								// the box. Example: a 0.635 cm box gives 14.4 pt text.
								cb.SetFontAndSize(mdfont.BaseFont, (float)(xb.Size.Height / 2.54 * 72 * .8));
                                cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER,
									xb.Value, (float)((xb.Position.X + xb.Size.Width * 0.5) / 2.54 * 72),
									(float)((xpage.Size.Height - xb.Position.Y - 0.8 * xb.Size.Height) / 2.54 * 72), 0);
                                cb.EndText();
                            }
							else if (xrs.CTextRenderType == CTextRenderType.AllInk)
							{
								DrawInkData(cb, xb.InkData, xpage);
							}
							else if (xrs.CTextRenderType == CTextRenderType.CleanInk)
							{
								DrawInkData(cb, xb.CleanInkData, xpage);
								
							}
							
						}
                    }
				}
				else if(typeof(Freeform) == xctl.GetType())
				{
					// FieldValues, or InkIfNoText with a non-empty value, renders text. Ink, or
					// InkIfNoText with an empty value, renders ink. Any other mode draws nothing.
					if (xrs.FreeformRenderType == FreeformRenderType.FieldValues || (xrs.FreeformRenderType == FreeformRenderType.InkIfNoText && !string.IsNullOrEmpty(xctl.Value)))
					{
						DrawBoxedText(xpage, xctl, cb);
					}
					else if (xrs.FreeformRenderType == FreeformRenderType.Ink || xrs.FreeformRenderType == FreeformRenderType.InkIfNoText && string.IsNullOrEmpty(xctl.Value))
					{
						DrawInkData(cb, xctl.InkData, xpage);
					}
				}
				else if(typeof(ImageAnnotation) == xctl.GetType())
				{
					ImageAnnotation xia = (ImageAnnotation)xctl;
					// Only images flagged Current are drawn. Embedded base64 content takes
					// precedence; otherwise the first form attachment with a matching ID supplies
					// the bytes, and nothing is drawn when none matches.
					foreach(ImageData xim in xia.ImageData)
                    {

						if(xim.Current)
                        {
							if (!string.IsNullOrEmpty(xim.AttachmentContent))
							{
								DrawImageAnnotation(xpage, xia, Convert.FromBase64String(xim.AttachmentContent), cb);
							}
							else
                            {
								foreach(AttachmentData xad in xdoc.Form.Attachments)
                                {
									if(xad.ID==xim.AttachmentID)
                                    {
										DrawImageAnnotation(xpage, xia, xad.BinaryData, cb);
										break;
									}
                                }
                            }
                        }
                    }
				}
				else if (typeof(Hidden) == xctl.GetType()) 
				{
				}
				else if (xctl.GetType().IsSubclassOf(typeof(Hotspot)))
				{
				}
				else if (typeof(Grid) == xctl.GetType())
				{
				}
				else
				{
					// Any control type without its own branch above goes through DrawBoxedText,
					// which falls back to its default font for types it does not recognise.
					DrawBoxedText(xpage, xctl, cb);

				}

			}
			// Regions are drawn in a second pass after all controls, so their fill covers whatever
			// lies beneath them.
			if (xrs.RegionRenderType == RegionRenderType.Render)
			{
				foreach (FormControl xctl in xpage.Controls)
				{
					if (typeof(Region) == xctl.GetType())
					{
						Region xreg = (Region)xctl;
						if (xreg.Visible)
                        {
							DrawRegion(xpage, xreg, cb);
						}
					}
				}
				
			}
			// Page-level ink is added last, on top of controls and regions.
			if(xrs.PageRenderType == PageRenderType.Ink)
            {
				DrawInkData(cb, xpage.InkData, xpage);
            }

		}

		/// <summary>
		/// Draws the ink of each Current image of an annotation. Each stroke point is a 0..1
		/// fraction of the annotation's full box, scaled by its size, offset by its position, then
		/// taken into page points with MFToPDF against the parent page. The state is saved and
		/// restored around the whole pass.
		/// </summary>
		void DrawInkDataForImageAnnotation(PdfContentByte cb, ImageAnnotation xia)
		{
			cb.SaveState();
			foreach (ImageData xid in xia.ImageData)
			{
				if (xid.Current)
				{
					foreach (InkData xid2 in xid.InkData)
					{
						foreach (Stroke xs in xid2.Strokes)
						{
							if (!xs.Deleted)
							{
								cb.SetLineWidth((float)(xs.Width / 2540.0 * 72));
								cb.SetLineCap(PdfContentByte.LINE_CAP_ROUND);
								cb.SetLineJoin(PdfContentByte.LINE_JOIN_ROUND);
								PdfGState gs1 = new PdfGState();
								Color col = Color.FromArgb((Int32)xs.Color.Red, (Int32)xs.Color.Green, (Int32)xs.Color.Blue);
								cb.SetColorStroke(new BaseColor(col));
								gs1.StrokeOpacity = (float)(255 - xs.Transparency) / 255;
								cb.SetGState(gs1);
								if (xs.Points.Count < 1)
								{
									break;
								}
								else if (xs.Points.Count == 1)
								{
									Point srcpoint = (Point)xs.Points[0];
									Point pt = new Point(srcpoint.X * xia.Size.Width + xia.Position.X,
														 srcpoint.Y * xia.Size.Height + xia.Position.Y);
									
									PointF pdfpoint = MFToPDF(pt, xia.ParentPage);
									cb.MoveTo(pdfpoint.X, pdfpoint.Y);
									cb.LineTo(pdfpoint.X + 1, pdfpoint.Y + 1);
									cb.Stroke();
								}
								else
								{
									int i = 0;
									foreach (TalroVel.MiForms.Point srcpoint in xs.Points)
									{
										Point pt = new Point(srcpoint.X * xia.Size.Width + xia.Position.X,
															 srcpoint.Y * xia.Size.Height + xia.Position.Y);

										PointF pdfpoint = MFToPDF(pt, xia.ParentPage);
										if (i == 0)
										{
											cb.MoveTo(pdfpoint.X, pdfpoint.Y);
										}
										else
										{
											cb.LineTo(pdfpoint.X, pdfpoint.Y);
										}
										i++;
									}
									cb.Stroke();
								}
							}
						}
					}
				}
			}			
			cb.RestoreState();
		}
		/// <summary>
		/// Places the image scaled to fit and centred in the annotation box, minus the button strip
		/// when buttons are shown. The current image's ink is then drawn over it within the same
		/// fitted rectangle.
		/// </summary>
		void DrawImageAnnotation(FormPage xpage, ImageAnnotation xia, byte[] imgContent,  PdfContentByte cb)
		{
			// Rotate the image itself if it has exif rotation information
			using (MemoryStream ms = new MemoryStream(imgContent, 0, imgContent.Length))
			{
				// The decoded bitmap is used only to read EXIF data and to re-encode the image
				// after rotating; otherwise imgContent keeps the original bytes.
				Bitmap image = (Bitmap)System.Drawing.Image.FromStream(ms);

				// Iterate through all image properties to see if we need or want to rotate
				// the image manually.
				foreach (var prop in image.PropertyItems)
				{
					// If tag is 0x0112 then the image has exif rotation info
					if (prop.Id == 0x0112)
					{
						// Reads the first byte of the orientation value. A value of 6 is rotated
						// 90 degrees and 8 is rotated 270 degrees, and the rotated bitmap is
						// re-encoded as JPEG into imgContent. Other values keep the original
						// bytes.
						int orientationValue = (int)prop.Value[0];
						// Only the 90 and 270 degree orientations are rotated here.
						switch (orientationValue)
						{
							case 6:
								{
									image.RotateFlip(RotateFlipType.Rotate90FlipNone);

									using (MemoryStream ms2 = new MemoryStream()) {	image.Save(ms2, ImageFormat.Jpeg);
										imgContent = ms2.ToArray();
									}
									break;
								}
							case 8:
								{
									image.RotateFlip(RotateFlipType.Rotate270FlipNone);
									using (MemoryStream ms2 = new MemoryStream()){
										image.Save(ms2, ImageFormat.Jpeg);
										imgContent = ms2.ToArray();
									}
									break;
								}
						}
					}
				}
			}

			iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(imgContent);
			float imgw = (float)(xia.Size.Width / 2.54 * 72);
			float imgh;
			// When buttons are shown, the button strip's height is taken off the space available
			// for the image.
			if (xia.ShowButtons)
				imgh = (float)((xia.Size.Height - xia.ButtonHeight) / 2.54 * 72);
			else
				imgh = (float)(xia.Size.Height / 2.54 * 72);


			float widthPoint = 0f;
			// widthPoint is later compared with this box aspect ratio to decide which side limits
			// the fit.
			float imgrat = imgw / imgh; // Ratio between image box width and height
			int currentRotation = 0;
			foreach (ImageData xim in xia.ImageData)
				if (xim.Current)
					currentRotation = xim.Rotation;

			// For 90 and 270 the box's width and height are swapped when fitting, and widthPoint
			// is the width-to-height ratio of the image as shown after turning. A rotation outside
			// 0, 90, 180 and 270 leaves widthPoint at 0.
			switch (currentRotation)
			{
				case 0:
					img.ScaleToFit(imgw, imgh);
					widthPoint = img.Width / img.Height;
					break;
				case 90:
					img.RotationDegrees = 270;
					img.ScaleToFit(imgh, imgw);
					widthPoint = img.Height / img.Width;
					break;
				case 180:
					img.RotationDegrees = 180;
					img.ScaleToFit(imgw, imgh);
					widthPoint = img.Width / img.Height;
					break;
				case 270:
					img.RotationDegrees = +90;
					img.ScaleToFit(imgh, imgw);
					widthPoint = img.Height / img.Width;
					break;
			}
			float imgresizedw, imgresizedh;
			// An image wider in ratio than the box fills the width; otherwise it fills the height.
			// Example: a 200 x 100 pt box (ratio 2) and an image ratio of 1.333 are
			// height-limited, giving 100 pt high by 133.3 pt wide.
			if (widthPoint > imgrat)
			{
				imgresizedw = imgw;
				imgresizedh = imgresizedw / widthPoint;
			}
			else 
			{
				imgresizedh = imgh;
				imgresizedw = imgresizedh * widthPoint;
			}   
			PointF pdfpoint = MFToPDF(xia.Position, xpage);
			// Centres the fitted image. In the example above, x moves right by (200 - 133.3) / 2 =
			// 33.3 pt, and y is the box bottom plus half the vertical slack.
			float x = pdfpoint.X + (imgw - imgresizedw) / 2f;
			float y = pdfpoint.Y - imgh + (imgh - imgresizedh) / 2f;
			img.SetAbsolutePosition(x, y);

			// The image is added before the ink, so the strokes appear on top of it.
			cb.AddImage(img);

			cb.SaveState();

			foreach (ImageData xim in xia.ImageData)
			{
				if (xim.Current)
				{
					foreach (InkData xid in xim.InkData)
					{

						foreach (Stroke xs in xid.Strokes)
						{
							if (!xs.Deleted)
							{
								cb.SetLineWidth((float)(xs.Width / 2540.0 * 72));
								cb.SetLineCap(PdfContentByte.LINE_CAP_ROUND);
								cb.SetLineJoin(PdfContentByte.LINE_JOIN_ROUND);
								PdfGState gs1 = new PdfGState();
								Color col = Color.FromArgb((Int32)xs.Color.Red, (Int32)xs.Color.Green, (Int32)xs.Color.Blue);
								cb.SetColorStroke(new BaseColor(col));
								gs1.StrokeOpacity = (float)(255 - xs.Transparency) / 255;
								cb.SetGState(gs1);
								if (xs.Points.Count < 1)
								{
									break;
								}
								else if (xs.Points.Count == 1)
								{
									Point srcpoint = (Point)xs.Points[0];
									// Single-point strokes are placed over the whole annotation
									// box via MFToPDF, while multi-point strokes below use the
									// fitted image rectangle.
									Point pt = new Point(srcpoint.X * xia.Size.Width + xia.Position.X,
														 srcpoint.Y * xia.Size.Height + xia.Position.Y);

									PointF pdfpoint2 = MFToPDF(pt, xia.ParentPage);
									cb.MoveTo(pdfpoint2.X, pdfpoint2.Y);
									cb.LineTo(pdfpoint2.X + 1, pdfpoint2.Y + 1);
									cb.Stroke();
								}
								else
								{
									int i = 0;
									foreach (Point srcpoint in xs.Points)
									{
										// Stroke points are 0..1 fractions of the displayed image
										// with Y measured down from its top, and this default
										// covers rotation 0. Example: (0.5, 0.25) on a 133.3 x 100
										// pt image at (x, y) lands at (x + 66.7, y + 75).
										PointF pdfpoint2
											= new PointF((float)(x + imgresizedw * (srcpoint.X)),
											  (float)(y + imgresizedh - (imgresizedh * (srcpoint.Y))));      
										// For 180 both fractions are flipped. For 90 the shown X
										// comes from 1 - Y and the shown Y from X; for 270 the
										// shown X comes from Y and the shown Y from 1 - X.
										switch (xim.Rotation)
										{
											case 180:
												pdfpoint2
													= new PointF((float)(x + imgresizedw * (1.0f - srcpoint.X)),
													  (float)(y + imgresizedh - (imgresizedh * (1.0f - srcpoint.Y))));
												break;
											case 90:
												pdfpoint2
													= new PointF((float)(x + imgresizedw * (1.0f - srcpoint.Y)),
													  (float)(y + imgresizedh - (imgresizedh * (srcpoint.X))));
												break;
											case 270:
												pdfpoint2
													= new PointF((float)(x + imgresizedw * (srcpoint.Y)),
													  (float)(y + imgresizedh - (imgresizedh * (1.0f - srcpoint.X))));
												break;

										}

										if (i == 0)
										{
											cb.MoveTo(pdfpoint2.X, pdfpoint2.Y);
										}
										else
										{
											cb.LineTo(pdfpoint2.X, pdfpoint2.Y);
										}
										i++;
									}
									cb.Stroke();
								}
							}
						}
					}
				}
			}

			cb.RestoreState();
		}

		/// <summary>
		/// Builds one PDF page per selected form page into an in-memory stream through PDFDoc,
		/// which is given the data path's PDF attachment ID, then writes the bytes with SaveFile.
		/// Success and the written message are preset and replaced on failure.
		/// </summary>
		TalroVel.MiForms.ExportResult ExportVectorPDF(Form xForm, TalroVel.MiForms.PDFDataPath xDataPath)
		{
			TalroVel.MiForms.ExportResult xpdfe = new TalroVel.MiForms.ExportResult();
			string filePath = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, xDataPath.FileName, ref xpdfe);



			xpdfe.Success = true;
			xpdfe.DataPathName = xDataPath.Name;
			xpdfe.ResultMessage = string.Format(DataPathExportModule.rm.GetString("PDF written"), filePath);
			PDFDoc xdoc = null;  // PDF object

			using (MemoryStream xms = new MemoryStream())  // Output stream object
			{
				try
				{
					// Create main PDF object.
					xdoc = new PDFDoc(xForm, xDataPath.PDFAttachmentID, xms);
				}
				catch (Exception e)
				{
					// When construction fails, nothing is saved and the result returns at once
					// with the exception message.
					if (xdoc != null)
						xdoc.Close();
					xpdfe.ResultMessage = e.Message;
					xpdfe.Success = false;
					xpdfe.Timestamp = new DateTime(DateTime.Now.Ticks);
					return xpdfe;
				}
				try
				{
					int nTargetPDFPage = 0;
					int[] pagelist = null;
					// PageList holds 1-based form page numbers and is copied into a local array
					// before use.
					if (xDataPath.PageList != null)
					{
						pagelist = new int[xDataPath.PageList.Length];
						xDataPath.PageList.CopyTo(pagelist, 0);
					}
					else
					{
						// With no page list every form page is exported; page numbers are 1-based,
						// hence i + 1 here and nPageNumber - 1 below.
						pagelist = new int[xDataPath.ParentForm.Pages.Count];
						for (int i = 0; i < xDataPath.ParentForm.Pages.Count; i++)
						{
							pagelist[i] = i + 1;
						}
					}

					foreach (int nPageNumber in pagelist)
					{
						// The output page index counts 0, 1, 2 regardless of which form pages are
						// chosen; a page list of {3, 1} puts form page index 2 first and index 0
						// second.
						BuildVectorPDFPage(xdoc, xDataPath.RenderSettings, nTargetPDFPage, nPageNumber - 1);
						nTargetPDFPage++;
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
					xpdfe.Success = false;
					xpdfe.ResultMessage = string.Format(DataPathExportModule.rm.GetString("Could not create PDF file."), e.Message);
				}
				finally
				{
					// The finally block closes the document and saves whatever was written, even
					// when page building failed. Success then stays false and the build error
					// message is kept, unless saving also fails and the write error replaces it.
					xdoc.Close();
					try
					{
						xpdfe.ExpandedFilePath = SaveFile(filePath, xForm, "pdf", "", xms.ToArray(), "");

					}
					catch (Exception e)
					{
						xpdfe.Success = false;
						xpdfe.ResultMessage = string.Format(DataPathExportModule.rm.GetString("Could not write to output file"), filePath, e.Message);
					}
				}
			}
			xpdfe.Timestamp = new DateTime(DateTime.Now.Ticks);
			return xpdfe;
		}

		/// <summary>
		/// Uses the caption, falling back to the name when the caption is null or empty.
		/// </summary>
		static string GetCaptionOrName(FormControl xctl)
		{
			if (string.IsNullOrEmpty(xctl.Caption))
			{
				return xctl.Name;
			}
			else
			{
				return xctl.Caption;
			}
		}


		/// <summary>
		/// Builds a plain-text listing with one control per line and a tab between caption and
		/// value; a null page selects every page. Non-exclusive checkbox groups list each checked
		/// box's value followed by a tab. Checkbox-group lines end in CR LF and all others in LF
		/// only.
		/// </summary>
		string GetPageText(Form xForm, FormPage xDesiredPage)
		{
			StringBuilder sb = new StringBuilder();
			foreach (FormPage desiredPage in xForm.Pages)
			{
				if (xDesiredPage == null || xDesiredPage == desiredPage)
				{
					foreach (FormControl xctl in desiredPage.Controls)
					{
						sb.Append(GetCaptionOrName(xctl));
						sb.Append("\t");
						if (xctl is CheckboxGroup)
						{
							CheckboxGroup boxGroup = xctl as CheckboxGroup;
							if (!boxGroup.MutuallyExclusive)
							{
								foreach (Checkbox cbx in boxGroup.Boxes)
								{
									if (!string.IsNullOrEmpty(cbx.Value))
									{
										sb.Append(cbx.Value);
										sb.Append("\t");
									}
								}
								sb.Append("\r\n");
							}
							else
							{
								sb.Append(xctl.Value);
								sb.Append("\r\n");
							}
						}
						else
						{
							sb.Append(xctl.Value);
							sb.Append("\n");
						}
					}
				}
			}
			return sb.ToString();
		}




		/// <summary>
		/// Writes "caption: value" at the bottom-left corner of each control, in points. The caller
		/// must have begun a text block and set a font on cb first. Non-exclusive checkbox groups
		/// get one entry per checked box, at that box's corner.
		/// </summary>
		void AddPageText(PdfContentByte cb, FormPage xPage)
		{
			foreach (FormControl xctl in xPage.Controls)
			{
				if (xctl is CheckboxGroup)
				{
					CheckboxGroup boxGroup = xctl as CheckboxGroup;
					if (!boxGroup.MutuallyExclusive)
					{
						foreach (Checkbox cbx in boxGroup.Boxes)
						{
							if (!string.IsNullOrEmpty(cbx.Value))
							{
								cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, GetCaptionOrName(xctl) + ": " + cbx.Value,
									(float)(cbx.Position.X / 2.54 * 72.0), (float)((xPage.Size.Height - cbx.Position.Y - cbx.Size.Height) / 2.54 * 72.0), 0);

							}
						}
					}
					else
					{
						cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, GetCaptionOrName(xctl) + ": " + xctl.Value,
							(float)(xctl.Position.X / 2.54 * 72.0), (float)((xPage.Size.Height - xctl.Position.Y - xctl.Size.Height) / 2.54 * 72.0), 0);

					}
				}
				else
				{
					cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, GetCaptionOrName(xctl) + ": " + xctl.Value,
						(float)(xctl.Position.X / 2.54 * 72.0), (float)((xPage.Size.Height - xctl.Position.Y - xctl.Size.Height) / 2.54 * 72.0), 0);
				}
			}
		}

		/// <summary>
		/// Rasterises each selected page, places it as a full-page image, and overlays an invisible
		/// text copy of the control values. Everything goes into a memory stream that SaveFile
		/// writes out.
		/// </summary>
		internal TalroVel.MiForms.ExportResult ExportBitmapPDF(Form xForm, TalroVel.MiForms.PDFDataPath xDataPath)
		{
			TalroVel.MiForms.ExportResult xpdfe = new TalroVel.MiForms.ExportResult();

			xpdfe.Success = true;
			xpdfe.DataPathName = xDataPath.Name;

			// Clean frame
			string filePath = ExpandPath(xForm, xDataPath.AdvancedPathName, xDataPath.AdvancedFileName, xDataPath.FileName, ref xpdfe);

			// Every page uses the largest width and the largest height found across all form
			// pages. For example, pages of 21.59 x 27.94 cm and 21 x 29.7 cm give a 612 x about
			// 842 pt page.
			Size maxPageSize = new Size(0, 0);
			foreach (TalroVel.MiForms.FormPage xpg in xForm.Pages)
			{
				if (xpg.Size.Width > maxPageSize.Width)
					maxPageSize.Width = xpg.Size.Width;
				if (xpg.Size.Height > maxPageSize.Height)
					maxPageSize.Height = xpg.Size.Height;
			}
			// Size all pages the same
			Document itsDoc = null;
			using (MemoryStream ms2 = new MemoryStream())
			{
				try
				{
					itsDoc = new Document(new iTextSharp.text.Rectangle((float)(maxPageSize.Width/2.54*72), (float)(maxPageSize.Height/2.54*72))
					{
						BackgroundColor = new BaseColor(System.Drawing.Color.White)
					});
					PdfWriter itsWriter = PdfWriter.GetInstance(itsDoc, ms2);
					itsDoc.AddTitle(xForm.Name);
					itsDoc.AddSubject(xForm.GetSessionDescriptor());
					itsDoc.AddCreationDate();

					itsDoc.Open();

					List<TalroVel.MiForms.FormPage> targetPages = new List<TalroVel.MiForms.FormPage>();
					if (xDataPath.PageList != null)
					{
						foreach (int numListPage in xDataPath.PageList)
						{
							// PageList entries are 1-based form page numbers, and targetPages
							// follows the list's order.
							targetPages.Add(xForm.Pages[numListPage - 1] as TalroVel.MiForms.FormPage);
						}
					}
					else
					{       // No page list was supplied so just use them all
						foreach (TalroVel.MiForms.FormPage xpag in xDataPath.ParentForm.Pages)
						{
							targetPages.Add(xpag);
						}
					}
					TalroVel.MiForms.RenderEngine re = new TalroVel.MiForms.RenderEngine();
					// Cover every page of the PDF Document
					re.RenderSettings = xDataPath.RenderSettings;
					// The opened document already has its first page, so NewPage is called only
					// before the second and later form pages.
					bool first = true;
					foreach (TalroVel.MiForms.FormPage xpag in targetPages)
					{
						if (!first)
						{
							itsDoc.NewPage();
						}
						else
						{
							first = false;
						}
						// Render at 300 dpi, expressed in dots per centimetre
						using (Bitmap xb = re.RenderPage(xpag, 118.11023622047244, null))
						using (Bitmap bm = new Bitmap(xb.Width, xb.Height, PixelFormat.Format24bppRgb))
						using (Graphics g = Graphics.FromImage(bm))
						{
							// The rendered page is redrawn onto a 24-bit RGB bitmap, which has no
							// alpha channel, before it is encoded as PNG.
							g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
							g.DrawImage(xb, 0, 0, xb.Width, xb.Height);

							MemoryStream pngStream = new MemoryStream();
							bm.Save(pngStream, ImageFormat.Png);
							iTextSharp.text.Image itsImage = iTextSharp.text.Image.GetInstance(pngStream.ToArray());
							// 300 dpi down to 72 points per inch
							itsImage.ScalePercent(24f, 24f);
							// The image is pinned at the page's bottom-left corner, so a form page
							// smaller than the largest one leaves blank space at the top and
							// right.
							itsImage.SetAbsolutePosition(0f, 0f);
							itsDoc.Add(itsImage);

							BaseFont baseFont = BaseFont.CreateFont(BaseFont.COURIER, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
							// Invisible text layer so the page content is searchable.
							PdfContentByte cb = itsWriter.DirectContent;
							// Invisible rendering mode is set before the text block opens;
							// AddPageText then places each control's text at its own position.
							cb.SetTextRenderingMode(PdfContentByte.TEXT_RENDER_MODE_INVISIBLE);
							cb.BeginText();
							cb.SetFontAndSize(baseFont, 10f);
							AddPageText(cb, xpag);
							cb.EndText();
						}
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
					xpdfe.Success = false;
					xpdfe.ResultMessage = string.Format(DataPathExportModule.rm.GetString("Could not create PDF file."), e.Message);
				}
				finally
				{
					try
					{
						// Closing the Document finishes the PDF in ms2 before its bytes are read.
						// If the Document was never created, nothing is saved and no path is set.
						if (itsDoc != null)
						{
							itsDoc.Close();
							xpdfe.ExpandedFilePath = SaveFile(filePath, xForm, "pdf", "", ms2.ToArray(), "");
						}
					}
					catch (Exception e)
					{
						Console.WriteLine(e.Message);
						xpdfe.Success = false;
						xpdfe.ResultMessage = string.Format(DataPathExportModule.rm.GetString("Could not create PDF file."), e.Message);
					}
				}
			}

            xpdfe.Timestamp = new DateTime(DateTime.Now.Ticks);
			return xpdfe;

		}

		/// <summary>
		/// Vector output uses ExportVectorPDF only when PDFAttachmentID names an attachment on the
		/// form; without such an attachment, PDFCreator builds the PDF. For any other PDFType
		/// value, the preset successful result is returned as it stands.
		/// </summary>
		internal TalroVel.MiForms.ExportResult ExportPDF(Form xForm, TalroVel.MiForms.PDFDataPath xDataPath)
		{
			TalroVel.MiForms.ExportResult xpdfe = new TalroVel.MiForms.ExportResult();
			xpdfe.Success = true;
			xpdfe.DataPathName = xDataPath.Name;

			switch (xDataPath.PDFType)
			{
				case PDFType.Bitmap:
					xpdfe = ExportBitmapPDF(xForm, xDataPath);
					break;
				case PDFType.Vector:
					AttachmentData xad = null;
					if (!string.IsNullOrEmpty(xDataPath.PDFAttachmentID))
                    {
						foreach(AttachmentData xa in xForm.Attachments)
                        {
							if(xa.ID==xDataPath.PDFAttachmentID)
                            {
								xad = xa;
                            }
                        }                     
                    }
					if(xad != null)
                    {
						// Optional PDF file has been specified, so use it
						xpdfe = ExportVectorPDF(xForm, xDataPath);
					}
					else
                    {
						PDFCreator xpc = new PDFCreator();
						xpdfe = xpc.CreatePDF(xForm, xDataPath);
					}
					
					break;
			}
			return xpdfe;
		}
	}
}
