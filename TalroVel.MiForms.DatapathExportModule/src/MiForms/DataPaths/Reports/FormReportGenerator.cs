/*
 * Stamps form data onto PDF templates, or renders report HTML to PDF, and returns an export result
 * for the saved file. GenerateReport picks the path. With no generated HTML, it decodes the base64
 * template and rebuilds it with blank pages if any page is rotated. It then calls GeneratePage for
 * each report page. GeneratePage walks that page's bindings and sends image annotations to
 * AddImage and RenderInk, freeform ink to RenderInk, and text, grid and checkbox values through
 * the text getters, HandleFont and the block composer or RenderCheckmark. Binding positions and
 * sizes are percentages of the page size, converted to points where each item is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using org.pdfclown.documents.contents.composition;
using org.pdfclown.documents;
using System.IO;
using org.pdfclown.documents.contents.xObjects;
using org.pdfclown.files;
using org.pdfclown.tools;
using System.Drawing.Imaging;
using org.pdfclown.documents.contents.colorSpaces;
using org.pdfclown.documents.contents.fonts;
using System.Collections.Specialized;
using org.pdfclown.documents.contents.entities;
using System.Drawing;
using NReco.PdfGenerator;

namespace TalroVel.MiForms.DataPaths.Reports
{
   /// <summary>
   /// Base for report generators; subclasses override GenerateReport and use the inherited SaveFile
   /// to store their output.
   /// </summary>
   class FormReportGenerator : FileExporter
   {
      /// <summary>
      /// Prefix put before the report name to form the ExportResult ID, so "Sales" becomes "Report
      /// - Sales".
      /// </summary>
      protected string ReportResultPrefix
      {
         get
         {
            return "Report - ";
         }
      }

      /// <summary>
      /// Default implementation produces no result; callers get null unless a subclass overrides
      /// it.
      /// </summary>
      internal virtual ExportResult GenerateReport(Report report)
      {
         return null;
      }
   }

   class PDFOverlayReport : FormReportGenerator
   {
      /// <summary>
      /// Field not referenced by any method here; colours are built per binding from the report and
      /// binding fonts instead.
      /// </summary>
      private readonly DeviceRGBColor _BlackColor = new DeviceRGBColor(0, 0, 0);
      /// <summary>
      /// Maps characters that are replaced in every stamped string to their substitutes; it is
      /// filled once by the constructor, and each key holds a single value.
      /// </summary>
      private NameValueCollection INVALID_STRING_SUBSTITUTIONS = new NameValueCollection();

      public PDFOverlayReport()
      {
         // The substitution table must be filled before any text is produced, because
         // ReplaceInvalidChars reads it on every call.
         InitInvalidStringSubstitution();
      }


      private void InitInvalidStringSubstitution()
      {
         INVALID_STRING_SUBSTITUTIONS.Add("\t", " ");
         // Character 160 is the non-breaking space; it and the tab both become a plain space.
         INVALID_STRING_SUBSTITUTIONS.Add(Convert.ToChar(160).ToString(), " ");
         INVALID_STRING_SUBSTITUTIONS.Add("�", "?");
      }

      /// <summary>
      /// Applies each substitution in turn with String.Replace, so "a\tb" becomes "a b"; a string
      /// without any listed character comes back unchanged.
      /// </summary>
      private string ReplaceInvalidChars(string s)
      {
         string s2 = s;
         foreach (string key in INVALID_STRING_SUBSTITUTIONS.Keys)
         {
            s2 = s2.Replace(key, INVALID_STRING_SUBSTITUTIONS[key]);
         }

         return s2;
      }

      /// <summary>
      /// Returns the text of one grid cell for a grid binding. It may instead draw the cell's image
      /// directly and return an empty string, so the caller stamps nothing further.
      /// </summary>
      private string GetGridTextForField(Document pdfDoc, Page pdfPage, PrimitiveComposer composer, FormControl field, PDFOverlayReportGridBinding binding)
      {
         Grid grid = field as Grid;
         if (grid != null)
         {
            System.Data.DataTable dtGrid = grid.Value as System.Data.DataTable;
            // Binding Row and Column are 1-based; a 3-row table accepts Row 1 to 3, and the bounds
            // check rejects anything larger, giving an empty result.
            if (dtGrid != null && dtGrid.Rows.Count >= binding.Row && dtGrid.Columns.Count >= binding.Column)
            {
               // The column's declared type, looked up by column name, decides how the raw cell
               // text is treated below.
               GridColumnProperty colProp = grid.Properties.GetColumnProperty(dtGrid.Columns[binding.Column - 1].ColumnName);
               string text = dtGrid.Rows[binding.Row - 1][binding.Column - 1].ToString();
               switch (colProp.Type)
               {
                  case GridColumnType.Checkbox:
                     // A checkbox cell stamps the check character only when its text is "true" in
                     // any case; any other value falls through to an empty string.
                     if (text.ToLower() == "true")
                     {
                        //Checkmark character.
                        return "√";
                     }
                     break;
                  case GridColumnType.Image:
                     if (!string.IsNullOrEmpty(text))
                     {
                        // Image cells hold base64 image bytes; they are drawn unrotated at the
                        // binding's box and nothing is returned as text.
                        AddImage(pdfDoc, pdfPage, composer, binding, Convert.FromBase64String(text), 0);
                     }
                     break;
                  default:
                     // With no CompareValue every value is stamped; with one, only an exact match
                     // is, and then OutputValue, if set, replaces the cell text.
                     if (string.IsNullOrEmpty(binding.CompareValue) || binding.CompareValue == text)
                     {
                        if (!string.IsNullOrEmpty(binding.OutputValue))
                        {
                           return ReplaceInvalidChars(binding.OutputValue);
                        }
                        else
                        {
                           return ReplaceInvalidChars(text);
                        }
                     }
                     break;
               }
            }
         }
         return "";
      }

      /// <summary>
      /// Gives the text for a plain field binding: empty when a CompareValue is set and the field
      /// value differs from it, otherwise OutputValue if given, else the field value, each after
      /// character substitution.
      /// </summary>
      private string GetTextForField(FormControl field, PDFOverlayReportBinding binding)
      {
         if (!string.IsNullOrEmpty(binding.CompareValue) && field.Value != binding.CompareValue)
         {
            return "";
         }

         if (!string.IsNullOrEmpty(binding.OutputValue))
         {
            return ReplaceInvalidChars(binding.OutputValue);
         }

         return ReplaceInvalidChars(field.Value);
      }

      /// <summary>
      /// Sets the fill and stroke colour and font on the block composer's base composer before text
      /// is shown. Report-level font settings are the defaults, and any non-empty or non-null
      /// binding font setting overrides them one by one.
      /// </summary>
      private void HandleFont(Document pdfDoc, BlockComposer blockComposer, TalroVel.MiForms.PDFOverlayReport pdfReport, PDFOverlayReportBinding binding)
      {
         System.Drawing.Color color = !string.IsNullOrEmpty(pdfReport.Font.Color) ? TalroVel.MiForms.JSON.Utils.SystemColorFromHex(pdfReport.Font.Color) : System.Drawing.Color.Black;
         // A zero or negative report size falls back to 10 points.
         double fontSize = pdfReport.Font.Size > 0 ? pdfReport.Font.Size : 10;
         StandardType1Font.FamilyEnum family = StandardType1Font.FamilyEnum.Helvetica;
         // Unknown or missing family names leave Helvetica selected; matching is case-insensitive,
         // so "Times" and "times" both pick Times.
         switch ((pdfReport.Font.Family ?? "").ToLower())
         {
            case "helvetica":
               family = StandardType1Font.FamilyEnum.Helvetica;
               break;
            case "times":
               family = StandardType1Font.FamilyEnum.Times;
               break;
            case "courier":
               family = StandardType1Font.FamilyEnum.Courier;
               break;
            default:
               break;
         }
         bool bold = pdfReport.Font.Bold;
         bool italic = pdfReport.Font.Italic;

         if (binding.Font != null)
         {
            if (!string.IsNullOrEmpty(binding.Font.Color))
            {
               color = TalroVel.MiForms.JSON.Utils.SystemColorFromHex(binding.Font.Color);
            }
            // Binding size is nullable; only a positive value overrides, so a binding size of 0
            // keeps the report size.
            if (binding.Font.Size != null && binding.Font.Size > 0)
            {
               fontSize = (double)binding.Font.Size;
            }
            if (!string.IsNullOrEmpty(binding.Font.Family))
            {
               switch (binding.Font.Family.ToLower())
               {
                  case "helvetica":
                     family = StandardType1Font.FamilyEnum.Helvetica;
                     break;
                  case "times":
                     family = StandardType1Font.FamilyEnum.Times;
                     break;
                  case "courier":
                     family = StandardType1Font.FamilyEnum.Courier;
                     break;
                  default:
                     break;
               }
            }
            if (binding.Font.Bold != null)
            {
               bold = (bool)binding.Font.Bold;
            }
            if (binding.Font.Italic != null)
            {
               italic = (bool)binding.Font.Italic;
            }
         }

         // System.Drawing channels are 0 to 255 while DeviceRGBColor takes 0 to 1, so red 255
         // becomes 1.0 and 128 becomes about 0.502.
         DeviceRGBColor colorRGB = new DeviceRGBColor((color.R / 255d), (color.G / 255d), (color.B / 255d));
         blockComposer.BaseComposer.SetFillColor(colorRGB);
         blockComposer.BaseComposer.SetStrokeColor(colorRGB);

         StandardType1Font text_font = new StandardType1Font(pdfDoc, family, bold, italic);
         blockComposer.BaseComposer.SetFont(text_font, fontSize);
      }

      /// <summary>
      /// Resolves an annotation image's bytes, then draws them. Inline base64 content is used when
      /// present; otherwise the bytes come from the parent form attachment whose ID matches. When
      /// no attachment matches, the bytes stay null and nothing is drawn.
      /// </summary>
      private RectangleF? AddImage(Document pdfDoc, Page pdfPage, PrimitiveComposer composer, PDFOverlayReportImageAnnotationBinding binding, ImageData imgData)
      {
         byte[] imgBytes = null;
         if (string.IsNullOrEmpty(imgData.AttachmentContent))
         {
            foreach (AttachmentData attData in binding.ParentForm.Attachments)
            {
               if (attData.ID == imgData.AttachmentID)
               {
                  imgBytes = attData.BinaryData;
               }
            }
         }
         else
         {
            imgBytes = Convert.FromBase64String(imgData.AttachmentContent);
         }
         return AddImage(pdfDoc, pdfPage, composer, binding, imgBytes, imgData.Rotation);
      }

      /// <summary>
      /// Draws an image scaled to fit inside the binding box while keeping its aspect ratio,
      /// aligned within the box. It returns the rectangle actually used, or null when there are no
      /// bytes or the image cannot be loaded; RenderInk places annotation ink against that
      /// rectangle.
      /// </summary>
      private RectangleF? AddImage(Document pdfDoc, Page pdfPage, PrimitiveComposer composer, PDFOverlayReportBinding binding, byte[] imgBytes, int rotation)
      {
         if (imgBytes != null)
         {
            using (MemoryStream imgStrm = new MemoryStream(imgBytes))
            {
               using (System.Drawing.Bitmap imgBitmap = new System.Drawing.Bitmap(imgStrm))
               {
                  using (MemoryStream jpgStrm = new MemoryStream())
                  {
                     // The bitmap is rotated before its width and height are read, so the
                     // aspect-ratio fit below uses the rotated size; other rotation values draw it
                     // as stored.
                     switch (rotation)
                     {
                        case 90:
                           imgBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                           break;
                        case 180:
                           imgBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
                           break;
                        case 270:
                           imgBitmap.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                           break;
                     }
                     // Re-encoding as JPEG gives Image.Get a stream format it can load regardless
                     // of the source format; the stream is rewound first because Save leaves it at
                     // the end.
                     imgBitmap.Save(jpgStrm, System.Drawing.Imaging.ImageFormat.Jpeg);
                     jpgStrm.Seek(0, System.IO.SeekOrigin.Begin);
                     org.pdfclown.documents.contents.entities.Image image = org.pdfclown.documents.contents.entities.Image.Get(jpgStrm);
                     // Binding values are percentages of the page, so Width 25 on a page 612
                     // points wide gives a box 153 points wide.
                     float pdfBoxWidth = pdfPage.Size.Width * (float)binding.Width / 100f;
                     float pdfBoxHeight = pdfPage.Size.Height * (float)binding.Height / 100f;

                     float pdfImgBoxX = pdfPage.Size.Width * (float)binding.X / 100f;
                     float pdfImgBoxY = pdfPage.Size.Height * (float)binding.Y / 100f;

                     float maxImgBoxHeight = pdfBoxHeight;
                     float maxImgBoxWidth = pdfBoxWidth;

                     // Landscape or square images fill the box width and derive the height;
                     // portrait images fill the height and derive the width, shrinking both if the
                     // derived side overflows. For example, a 400x200 bitmap in a 100x20 box gets
                     // height 50, which is over 20, so the width becomes 40 and the height 20.
                     if (imgBitmap.Width >= imgBitmap.Height)
                     {
                        pdfBoxHeight = pdfBoxWidth * ((float)imgBitmap.Height / (float)imgBitmap.Width);
                        if (pdfBoxHeight > maxImgBoxHeight)
                        {
                           pdfBoxWidth = pdfBoxWidth * (maxImgBoxHeight / pdfBoxHeight);
                           pdfBoxHeight = maxImgBoxHeight;
                        }
                     }
                     else
                     {
                        pdfBoxWidth = pdfBoxHeight * ((float)imgBitmap.Width / (float)imgBitmap.Height);
                        if (pdfBoxWidth > maxImgBoxWidth)
                        {
                           pdfBoxHeight = pdfBoxHeight * (maxImgBoxWidth / pdfBoxWidth);
                           pdfBoxWidth = maxImgBoxWidth;
                        }
                     }


                     // Leftover space in the box is split by alignment: in the 100x20 example,
                     // Center adds 30 to X, and Bottom adds the unused height to Y, so Y grows
                     // downward here.
                     switch (binding.VAlign)
                     {
                        case PDFOverlayVAlign.Middle:
                           pdfImgBoxY += (maxImgBoxHeight - pdfBoxHeight) / 2F;
                           break;
                        case PDFOverlayVAlign.Bottom:
                           pdfImgBoxY += maxImgBoxHeight - pdfBoxHeight;
                           break;
                        case PDFOverlayVAlign.Top:
                        default:
                           break;
                     }
                     switch (binding.Align)
                     {
                        case PDFOverlayAlign.Center:
                           pdfImgBoxX += (maxImgBoxWidth - pdfBoxWidth) / 2F;
                           break;
                        case PDFOverlayAlign.Right:
                           pdfImgBoxX += maxImgBoxWidth - pdfBoxWidth;
                           break;
                        case PDFOverlayAlign.Left:
                        default:
                           break;
                     }

                     if (image != null)
                     {
                        composer.ShowXObject(image.ToXObject(pdfDoc), new PointF(pdfImgBoxX, pdfImgBoxY), new SizeF(pdfBoxWidth, pdfBoxHeight));
                        return new RectangleF(pdfImgBoxX, pdfImgBoxY, pdfBoxWidth, pdfBoxHeight);
                     }
                  }
               }
            }
         }
         return null;
      }

      /// <summary>
      /// Draws a checkmark as three stroked line segments instead of a font glyph, sized to the
      /// binding box and coloured and weighted from the font settings.
      /// </summary>
      private void RenderCheckmark(TalroVel.MiForms.PDFOverlayReport pdfReport, Document pdfDoc, Page pdfPage, PrimitiveComposer composer, PDFOverlayReportBinding binding)
      {
         float pdfBoxWidth = pdfPage.Size.Width * (float)binding.Width / 100f;
         float pdfBoxHeight = pdfPage.Size.Height * (float)binding.Height / 100f;

         float pdfCheckmarkX = pdfPage.Size.Width * (float)binding.X / 100f;
         float pdfCheckmarkY = pdfPage.Size.Height * (float)binding.Y / 100f;


         // The mark's width is its height divided by 1.376; if that is wider than the box, both
         // are scaled down to fit the width. For example, a box 30 wide and 20 high gives width
         // about 14.53, which fits, and Center then adds about 7.73 to X.
         float maxHeight = pdfBoxHeight;
         float maxWidth = maxHeight / 1.376f;
         //First determine the maximum width based on height.
         if (maxWidth > pdfBoxWidth)
         {
            maxHeight = maxHeight / (maxWidth / pdfBoxWidth);
            maxWidth = maxHeight / 1.376f;
         }
         //If we aren't using the full width, align.
         else if (binding.Align == PDFOverlayAlign.Center)
         {
            pdfCheckmarkX += ((pdfBoxWidth - maxWidth) / 2f);
         }
         else if (binding.Align == PDFOverlayAlign.Right)
         {
            pdfCheckmarkX += (pdfBoxWidth - maxWidth);
         }

         // Vertical alignment matters only when the height was reduced to fit the width; otherwise
         // the mark already fills the box height.
         if (maxHeight < pdfBoxHeight)
         {
            if (binding.VAlign == PDFOverlayVAlign.Middle)
            {
               pdfCheckmarkY += ((pdfBoxHeight - maxHeight) / 2f);
            }
            else if (binding.VAlign == PDFOverlayVAlign.Bottom)
            {
               pdfCheckmarkY += (pdfBoxHeight - maxHeight);
            }
         }

         System.Drawing.Color txtCheckColor = !string.IsNullOrEmpty(pdfReport.Font.Color) ? TalroVel.MiForms.JSON.Utils.SystemColorFromHex(pdfReport.Font.Color) : System.Drawing.Color.Black;
         if (binding.Font != null && !string.IsNullOrEmpty(binding.Font.Color))
         {
            txtCheckColor = TalroVel.MiForms.JSON.Utils.SystemColorFromHex(binding.Font.Color);
         }
         DeviceRGBColor txtColor = new DeviceRGBColor((txtCheckColor.R / 255d), (txtCheckColor.G / 255d), (txtCheckColor.B / 255d));
         composer.SetFillColor(txtColor);
         composer.SetStrokeColor(txtColor);
         bool boldCheckmark = pdfReport.Font.Bold;
         if (binding.Font != null && binding.Font.Bold != null)
         {
            boldCheckmark = (bool)binding.Font.Bold;
         }
         // Bold is drawn as a line width of 2; the width is reset to 1 after stroking, so later
         // drawing on this composer is not left thick.
         if (boldCheckmark)
         {
            composer.SetLineWidth(2);
         }
         composer.SetLineCap(org.pdfclown.documents.contents.LineCapEnum.Round);

         // The path runs from a short stub at 30% of the height, down to the bottom at half the
         // width, then up to the top-right corner, with round caps on the ends.
         PointF fp = new PointF(pdfCheckmarkX, pdfCheckmarkY + (.3f * maxHeight));
         PointF sp = new PointF(pdfCheckmarkX + (maxWidth * .3f), pdfCheckmarkY + (.3f * maxHeight));
         composer.DrawLine(fp, sp);

         fp = new PointF(sp.X, sp.Y);
         sp = new PointF(pdfCheckmarkX + (maxWidth * .5f), pdfCheckmarkY + maxHeight);
         composer.DrawLine(fp, sp);

         fp = new PointF(sp.X, sp.Y);
         sp = new PointF(pdfCheckmarkX + maxWidth, pdfCheckmarkY);
         composer.DrawLine(fp, sp);

         composer.Stroke();
         if (boldCheckmark)
         {
            composer.SetLineWidth(1);
         }
      }

      /// <summary>
      /// Strokes every non-deleted ink stroke as a polyline in its own colour, mapping stroke
      /// points into the given page rectangle. Image ink uses 0-to-1 fractions, rotated to match
      /// the image. Freeform ink is in field geometry units and is scaled by the field's size.
      /// </summary>
      private void RenderInk(PrimitiveComposer composer, InkData id, FormControl f, RectangleF box, bool isImageInk, int rotation)
      {
         foreach (Stroke s in id.Strokes)
         {
            if (!s.Deleted)
            {
               Color strokeColor = s.Color;
               DeviceRGBColor strokeColorRGB = new DeviceRGBColor((strokeColor.Red / 255d), (strokeColor.Green / 255d), (strokeColor.Blue / 255d));
               composer.SetFillColor(strokeColorRGB);
               composer.SetStrokeColor(strokeColorRGB);
               List<PointF> points = new List<PointF>();
               for (int ndx = 0; ndx < s.Points.Count; ndx++)
               {
                  Point ip = (Point)s.Points[ndx];
                  PointF p = new PointF();
                  if (isImageInk)
                  {
                     // Rotation remaps the fractions to follow the rotated image: at 90, point
                     // (0.2, 0.1) lands at X = box.X + 0.9 × Width and Y = box.Y + 0.2 × Height.
                     switch (rotation)
                     {
                        case 90:
                           p.X = (float)(box.X + ((1 - ip.Y) * box.Width));
                           p.Y = (float)(box.Y + (ip.X * box.Height));
                           break;
                        case 180:
                           p.X = (float)(box.X + ((1 - ip.X) * box.Width));
                           p.Y = (float)(box.Y + ((1 - ip.Y) * box.Height));
                           break;
                        case 270:
                           p.X = (float)(box.X + (ip.Y * box.Width));
                           p.Y = (float)(box.Y + ((1 - ip.X) * box.Height));
                           break;
                        default:
                           p.X = (float)(box.X + (ip.X * box.Width));
                           p.Y = (float)(box.Y + (ip.Y * box.Height));
                           break;
                     }
                  }
                  else
                  {
                     // Freeform coordinates are divided by the field's geometry size and clamped
                     // to 0 to 1, so a point beyond the field edge is drawn on the box edge rather
                     // than outside it.
                     p.X = (float)((Math.Max(0, Math.Min(1, ip.X / f.Geometry.Width))) * box.Width + box.X);
                     p.Y = (float)((Math.Max(0, Math.Min(1, ip.Y / f.Geometry.Height))) * box.Height + box.Y);
                  }
                  points.Add(p);
               }
               // A one-point stroke is drawn as a zero-length line so a tap still produces a path
               // to stroke.
               if (points.Count == 1)
               {
                  composer.DrawLine(points[0], points[0]);
               }
               else
               {
                  composer.DrawPolyline(points.ToArray());
               }
               composer.Stroke();
            }
         }
      }

      /// <summary>
      /// Stamps all bindings of one report page onto the matching PDF page in a foreground layer.
      /// The changes are written into the page only by the Flush at the end.
      /// </summary>
      private void GeneratePage(Document pdfDoc, TalroVel.MiForms.PDFOverlayReport pdfReport, PDFOverlayReportPage reportPage)
      {
         // Report page numbers are 1-based, while the Pages collection is 0-based.
         org.pdfclown.documents.Page pdfPage = pdfDoc.Pages[reportPage.PageNumber - 1];
         TalroVel.MiForms.Form form = reportPage.ParentForm;

         PageStamper pdfPageStamper = new PageStamper(pdfPage);
         PrimitiveComposer composer = new PrimitiveComposer(pdfPage);
         composer = pdfPageStamper.Foreground;
         // Text goes through the block composer, which draws via the stamper's foreground
         // composer, so text and graphics share one layer.
         BlockComposer blockComposer = new BlockComposer(composer);

         foreach (PDFOverlayReportBinding binding in reportPage.Bindings)
         {
            FormControl field = form.GetFormControlByGuid(binding.FieldGuid);

            if (binding is TalroVel.MiForms.PDFOverlayReportImageAnnotationBinding)
            {
               int imgNo = 0;
               TalroVel.MiForms.PDFOverlayReportImageAnnotationBinding imgBinding = (TalroVel.MiForms.PDFOverlayReportImageAnnotationBinding)binding;
               ImageAnnotation imgAnn = field as ImageAnnotation;
               if (imgAnn != null)
               {
                  // ImageNumber counts only images that were not removed, starting at 1. With
                  // images A, removed B, and C, ImageNumber 2 selects C.
                  foreach (ImageData imgData in imgAnn.ImageData)
                  {
                     if (imgData.RemovedTimestamp == null)
                     {
                        imgNo++;
                     }
                     if (imgData.RemovedTimestamp == null && imgNo == imgBinding.ImageNumber)
                     {
                        // Ink is drawn only when the image was placed, and it uses the returned
                        // rectangle so the strokes sit on the fitted image rather than on the
                        // whole binding box.
                        RectangleF? imgRect = AddImage(pdfDoc, pdfPage, composer, imgBinding, imgData);
                        if (imgRect != null)
                        {
                           foreach (InkData id in imgData.InkData)
                           {
                              RenderInk(composer, id, field, (RectangleF)imgRect, true, imgData.Rotation);
                           }
                        }
                     }
                  }
               }
            }
            else if (binding is PDFOverlayReportFreeformBinding)
            {
               PDFOverlayReportFreeformBinding freeformBinding = (PDFOverlayReportFreeformBinding)binding;
               Freeform freeformAnn = field as Freeform;
               foreach (InkData id in freeformAnn.InkData)
               {
                  // The freeform binding's percentage box is converted to points here, the same
                  // way AddImage converts image boxes.
                  RenderInk(composer, id, field, new RectangleF(((float)freeformBinding.X * pdfPage.Size.Width / 100), ((float)freeformBinding.Y * pdfPage.Size.Height / 100), ((float)freeformBinding.Width * pdfPage.Size.Width / 100), ((float)freeformBinding.Height * pdfPage.Size.Height / 100)), false, 0);
               }
            }
            else
            {
               TalroVel.MiForms.PDFOverlayReportGridBinding gridBinding = binding as TalroVel.MiForms.PDFOverlayReportGridBinding;
               bool isCheckmark = false;
               string text = "";
               if (gridBinding != null)
               {
                  text = GetGridTextForField(pdfDoc, pdfPage, composer, field, gridBinding);
               }
               else
               {
                  text = GetTextForField(field, binding);
               }
               // An empty result means nothing to stamp, and no font or block is started for this
               // binding.
               if (!string.IsNullOrEmpty(text))
               {
                  HandleFont(pdfDoc, blockComposer, pdfReport, binding);

                  XAlignmentEnum hAlign = XAlignmentEnum.Left;
                  switch (binding.Align)
                  {
                     case PDFOverlayAlign.Right:
                        hAlign = XAlignmentEnum.Right;
                        break;
                     case PDFOverlayAlign.Center:
                        hAlign = XAlignmentEnum.Center;
                        break;
                     default:
                        break;
                  }

                  YAlignmentEnum vAlign = YAlignmentEnum.Top;
                  switch (binding.VAlign)
                  {
                     case PDFOverlayVAlign.Bottom:
                        vAlign = YAlignmentEnum.Bottom;
                        break;
                     case PDFOverlayVAlign.Middle:
                        vAlign = YAlignmentEnum.Middle;
                        break;
                     default:
                        break;
                  }
                  // On a page rotated Leftward, the binding position is remapped into the page's
                  // unrotated coordinates. With relX 0.2 and relY 0.1 on a 612x792 page this gives
                  // x 61.2 and y 633.6. Text is shown there directly, even the check character.
                  if (pdfPage.Rotation == org.pdfclown.documents.contents.RotationEnum.Leftward) //rotate 90
                  {
                     float relX = (float)binding.X / 100f;
                     float relY = (float)binding.Y / 100f;
                     float x = ((1 - relY) * pdfPage.Size.Width);
                     float y = (relX * pdfPage.Size.Height);
                     x = pdfPage.Size.Width - x;
                     y = pdfPage.Size.Height - y;
                     blockComposer.Begin(new System.Drawing.RectangleF() { X = x, Y = y, Width = x + 100, Height = y + 100 }, hAlign, vAlign);
                     blockComposer.ShowText(text);
                  }
                  else if (text == "√")
                  {
                     // The check character is drawn as lines rather than text, so no block is
                     // begun here, and End is skipped to keep Begin and End paired.
                     RenderCheckmark(pdfReport, pdfDoc, pdfPage, composer, binding);
                     isCheckmark = true;
                  }
                  else
                  {
                     blockComposer.Begin(new System.Drawing.RectangleF() { X = pdfPage.Size.Width * (float)binding.X / 100f, Y = pdfPage.Size.Height * (float)binding.Y / 100f, Width = pdfPage.Size.Width * (float)binding.Width / 100f, Height = pdfPage.Size.Height * (float)binding.Height / 100f }, hAlign, vAlign);
                     blockComposer.ShowText(text);
                  }
                  if (!isCheckmark)
                  {
                     blockComposer.End();
                  }
               }
            }
         }

         pdfPageStamper.Flush();
      }

      /// <summary>
      /// Builds the PDF for a report and saves it, returning a result that starts unsuccessful.
      /// Success is set only after the file is saved. Any exception leaves it false and copies the
      /// message into the result's description fields.
      /// </summary>
      internal override ExportResult GenerateReport(Report report)
      {
         ExportResult result = new ExportResult()
         {
            Success = false,
            ID = ReportResultPrefix + report.Name
         };

         try
         {
            TalroVel.MiForms.PDFOverlayReport pdfReport = report as TalroVel.MiForms.PDFOverlayReport;
            // Without generated HTML, the report's base64 Contents holds the template PDF to
            // stamp.
            if (string.IsNullOrEmpty(pdfReport.GeneratedReportContent))
            {
               using (MemoryStream inputStrm = new MemoryStream(Convert.FromBase64String(report.Contents)))
               {
                  using (org.pdfclown.bytes.Stream pdfStrm = new org.pdfclown.bytes.Stream(inputStrm))
                  {
                     org.pdfclown.files.File pdfFile = new org.pdfclown.files.File(pdfStrm);
                     org.pdfclown.documents.Document pdfDoc = pdfFile.Document;

                     bool docHasRotatedPage = false;
                     // The scan stops at the first page rotated left or right; only then is the
                     // document rebuilt.
                     foreach (org.pdfclown.documents.Page page in pdfDoc.Pages)
                     {
                        // A page counts as rotated when its rotation is Leftward or Rightward; the
                        // whole document is then rebuilt and rasterized.
                        if (page.Rotation == org.pdfclown.documents.contents.RotationEnum.Leftward || page.Rotation == org.pdfclown.documents.contents.RotationEnum.Rightward)
                        {
                           docHasRotatedPage = true;
                           break;
                        }
                     }
                     if (docHasRotatedPage)
                     {
                        // The rebuilt document has one blank page per original page, with width
                        // and height swapped for Leftward pages, so stamping happens on unrotated
                        // pages.
                        org.pdfclown.files.File rotatedPdfFile = new org.pdfclown.files.File();
                        org.pdfclown.documents.Document rotatedPdfDoc = rotatedPdfFile.Document;
                        foreach (org.pdfclown.documents.Page page in pdfDoc.Pages)
                        {
                           org.pdfclown.documents.Page rotatedPage = null;
                           if (page.Rotation == org.pdfclown.documents.contents.RotationEnum.Leftward)
                           {
                              rotatedPage = new org.pdfclown.documents.Page(rotatedPdfDoc, new System.Drawing.SizeF(page.Size.Height, page.Size.Width));
                           }
                           else
                           {
                              rotatedPage = new org.pdfclown.documents.Page(rotatedPdfDoc, new System.Drawing.SizeF(page.Size.Width, page.Size.Height));
                           }
                           rotatedPdfDoc.Pages.Add(rotatedPage); // Adds the page to the document.
                        }
                        try
                        {
                           // The original file is not used after this point; the raster step reads
                           // the template from the input stream's bytes instead.
                           pdfFile.Dispose();
                        }
                        catch { }
                        pdfFile = rotatedPdfFile;
                        pdfDoc = rotatedPdfDoc;
                     }



                     // Every report page is stamped and flushed before any rasterizing, because
                     // the raster is added as background beneath content already in each page.
                     foreach (PDFOverlayReportPage reportPage in pdfReport.Pages)
                     {
                        GeneratePage(pdfDoc, pdfReport, reportPage);
                     }

                     //If document has a rotated page, rasterize
                     if (docHasRotatedPage)
                     {
                        NReco.PdfRenderer.License.SetLicenseKey("YOUR_PDF_RENDERER_LICENSE_OWNER", "YOUR_PDF_RENDERER_LICENSE_KEY");
                        // The renderer reads a file path, so the original template bytes are
                        // written to a temporary file, which is deleted once all pages are drawn.
                        string tempFilename = Path.GetTempFileName();
                        System.IO.File.WriteAllBytes(tempFilename, inputStrm.ToArray());
                        int imgNum = 1; // Page counter.
                        NReco.PdfRenderer.PdfToImageConverter pdfToImg = new NReco.PdfRenderer.PdfToImageConverter();
                        // Rendering at 300 dpi, then JPEG at quality 95, keeps the template
                        // legible in the rasterized output.
                        pdfToImg.Dpi = 300;
                        ImageCodecInfo[] imgCodecs = ImageCodecInfo.GetImageEncoders();
                        ImageCodecInfo imgJpgCodec = null;
                        // The loop keeps the last encoder whose MIME type is image/jpeg; that
                        // codec is used for every page.
                        foreach (ImageCodecInfo imgCodec in imgCodecs)
                        {
                           if (imgCodec.MimeType == "image/jpeg")
                           {
                              imgJpgCodec = imgCodec;
                           }
                        }
                        System.Drawing.Imaging.Encoder imgEncoder = System.Drawing.Imaging.Encoder.Quality;
                        EncoderParameters imgEncParams = new EncoderParameters(1);
                        EncoderParameter imgEncParam = new EncoderParameter(imgEncoder, 95L);
                        imgEncParams.Param[0] = imgEncParam;

                        foreach (org.pdfclown.documents.Page page in pdfDoc.Pages)
                        {
                           // Page images are fetched with a 1-based counter that advances in step
                           // with the rebuilt pages, so page n of the template backs page n of the
                           // output.
                           using (System.Drawing.Image rasterpage = pdfToImg.GenerateImage(tempFilename, imgNum))
                           {
                              PageStamper rasterStamper = new PageStamper(page);
                              PrimitiveComposer composer = rasterStamper.Background;
                              using (MemoryStream imgStrm = new MemoryStream())
                              {
                                 rasterpage.Save(imgStrm, imgJpgCodec, imgEncParams);
                                 imgStrm.Seek(0, System.IO.SeekOrigin.Begin);
                                 org.pdfclown.documents.contents.entities.Image rasterpageimage = org.pdfclown.documents.contents.entities.Image.Get(imgStrm);
                                 // The raster is drawn at 0,0 over the full page size, beneath
                                 // the overlay content already flushed into the page, so each page
                                 // shows the template image with the stamped values on top.
                                 composer.ShowXObject(rasterpageimage.ToXObject(pdfDoc), new System.Drawing.PointF(0, 0), new System.Drawing.SizeF(page.Size.Width, page.Size.Height));
                                 rasterStamper.Flush();
                              }
                           }
                           imgNum++;  // Increases pages counter.
                        }
                        try
                        {
                           System.IO.File.Delete(tempFilename);
                        }
                        catch { }
                     }

                     using (org.pdfclown.bytes.Buffer pdfBuf = new org.pdfclown.bytes.Buffer())
                     {
                        // The finished document is serialized to memory and handed to SaveFile;
                        // the path it returns becomes the result's file path.
                        pdfFile.Save(pdfBuf, org.pdfclown.files.SerializationModeEnum.Standard);
                        result.ExpandedFilePath = SaveFile("", report.ParentForm, "pdf", "", pdfBuf.ToByteArray(), report.Name + " - ");
                        result.Timestamp = DateTime.Now;
                        result.Success = true;
                     }

                     try
                     {
                        pdfFile.Dispose();
                     }
                     catch { }
                  }
               }
            }
            else
            {
               // Generated HTML is converted directly to PDF instead, with no template.
               HtmlToPdfConverter converter = new HtmlToPdfConverter();
               // Each conversion uses a fresh folder under the temp directory for the tool files,
               // and the folder is deleted recursively afterward.
               converter.PdfToolPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
               converter.License.SetLicenseKey("YOUR_PDF_GENERATOR_LICENSE_OWNER", "YOUR_PDF_GENERATOR_LICENSE_KEY");
               converter.CustomWkHtmlArgs = "--disable-smart-shrinking";

               converter.Margins.Top = 0;
               converter.Margins.Right = 0;
               converter.Margins.Bottom = 0;
               converter.Margins.Left = 0;

               // Page size comes from the first page's image size and dpi, converted to
               // millimetres. For example, 2550 pixels at 300 dpi is 8.5 inches, or 215.9 mm. With
               // zero margins, the HTML fills that page exactly.
               converter.PageHeight = (float)pdfReport.Pages[0].ImageHeight / (float)pdfReport.Pages[0].Dpi * 25.4f;
               converter.PageWidth = (float)pdfReport.Pages[0].ImageWidth / (float)pdfReport.Pages[0].Dpi * 25.4f;

               byte[] pdf = converter.GeneratePdf(pdfReport.GeneratedReportContent);

               result.ExpandedFilePath = SaveFile("", report.ParentForm, "pdf", "", pdf, report.Name + " - ");
               result.Timestamp = DateTime.Now;
               result.Success = true;

               try
               {
                  Directory.Delete(converter.PdfToolPath, true);
               }
               catch { }
            }
         }
         catch (Exception ex)
         {
            // On failure the result keeps Success false and its file path unset, and the exception
            // message is placed in all three message fields.
            result.Timestamp = DateTime.Now;
            result.DescriptionShort = ex.Message;
            result.Description = ex.Message;
            result.ResultMessage = ex.Message;
         }

         return result;
      }

   }
}
