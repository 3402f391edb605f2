/*
 * Builds a PDF from a MiForms form with PDF Clown and hands the bytes to the exporter's SaveFile.
 * CreatePDF loads the form into the JSON model, creates the three fonts for the document, and
 * calls AddSection for each section in order, passing a PageLocation from one call to the next so
 * a section can continue on the previous section's page. AddSection works in two passes. First it
 * renders every field at 0,0 on a scratch page to measure the tallest height of each row and
 * sub-row. It then removes that page and lays the rows out on real pages, starting a new page when
 * a row would cross the bottom limit. RenderField picks a renderer by field type, and each
 * renderer returns the height it used, which the caller adds to its vertical position. The
 * checkbox caption cache is filled during measuring and read back during the real rendering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using org.pdfclown.bytes;
using org.pdfclown.documents;
using org.pdfclown.documents.contents;
using org.pdfclown.documents.contents.colorSpaces;
using org.pdfclown.documents.contents.composition;
using org.pdfclown.documents.contents.entities;
using org.pdfclown.documents.contents.fonts;
using org.pdfclown.files;
using System.Linq;

namespace TalroVel.MiForms.DataPaths
{
    using TalroVel.MiForms.JSON;
    using Image = org.pdfclown.documents.contents.entities.Image;
    using Point = TalroVel.MiForms.JSON.Point;
    using Page = org.pdfclown.documents.Page;
    using Buffer = org.pdfclown.bytes.Buffer;
    using File = org.pdfclown.files.File;
    using Form = TalroVel.MiForms.Form;
    using PDFDataPath = TalroVel.MiForms.PDFDataPath;
    /// <summary>
    /// Exporter that writes a form as a PDF file. CreatePDF is declared with new, so it hides any
    /// inherited member of that name, and the file is written through the inherited SaveFile.
    /// </summary>
    class PDFCreator : FileExporter
    {
        /// <summary>
        /// Tracks where the next section may continue. Page is null until a page exists, which
        /// tells AddSection to start a new one.
        /// </summary>
        private class PageLocation
        {
            public Page Page { get; set; }
            /// <summary>
            /// Vertical position in points, growing down the page, since the layout code adds each
            /// height to it.
            /// </summary>
            public float Location { get; set; }
        }

        /// <summary>
        /// One layout line inside a section. Row is the field's grid row, and SubRow counts the
        /// extra lines that a multi-image annotation spills into. MaxHeight is the tallest height
        /// measured for that Row and SubRow pair.
        /// </summary>
        private class RowDefinition
        {
            public int Row { get; set; }
            public int SubRow { get; set; }
            public float MaxHeight { get; set; }
        }

        /// <summary>
        /// All sizes are in PDF points, 72 to an inch. Each margin is half an inch (36 points), and
        /// the page is US Letter, 612 by 792 points.
        /// </summary>
        private const float POINTS_PER_INCH = 72.0F;
        private const float MARGIN_TOP = POINTS_PER_INCH / 2.0F;
        private const float MARGIN_LEFT = POINTS_PER_INCH / 2.0F;
        private const float MARGIN_RIGHT = POINTS_PER_INCH / 2.0F;
        private const float MARGIN_BOTTOM = POINTS_PER_INCH / 2.0F;
        private const float PAGE_WIDTH = POINTS_PER_INCH * 8.5F;
        private const float PAGE_HEIGHT = POINTS_PER_INCH * 11.0F;
        /// <summary>
        /// Usable width is 612 minus 72, that is 540 points, the page width less the left and right
        /// margins.
        /// </summary>
        private const float PAGE_WIDTHAREA = PAGE_WIDTH - 2 * POINTS_PER_INCH / 2.0F;
        private const float CHECKBOX_SIZE = 18F;
        /// <summary>
        /// 12 points. A quarter of it (3 points) separates a caption or section title from what
        /// follows.
        /// </summary>
        private const float ROW_SPACE = POINTS_PER_INCH / 6.0F;
        //1/6 inch
        private const float COLUMN_WIDTH_PERCENTAGE = 0.95F;
        /// <summary>
        /// Images per line for a field spanning every column; narrower fields get a share scaled by
        /// their column span.
        /// </summary>
        private const int IMGS_PER_ROW = 4;

        private const StandardType1Font.FamilyEnum TEXT_FONT_FACE = StandardType1Font.FamilyEnum.Helvetica;
        private const int TEXT_FONT_SIZE = 12;
        private const bool TEXT_FONT_BOLD = false;
        private const bool TEXT_FONT_ITALIC = false;

        private const StandardType1Font.FamilyEnum CAPTION_FONT_FACE = StandardType1Font.FamilyEnum.Helvetica;
        private const int CAPTION_FONT_SIZE = 12;
        private const bool CAPTION_FONT_BOLD = false;
        private const bool CAPTION_FONT_ITALIC = true;

        private const StandardType1Font.FamilyEnum SECTION_FONT_FACE = StandardType1Font.FamilyEnum.Helvetica;
        private const int SECTION_FONT_SIZE = 24;
        private const bool SECTION_FONT_BOLD = true;
        private const bool SECTION_FONT_ITALIC = false;

        private readonly DeviceRGBColor _BlackColor = new DeviceRGBColor(0, 0, 0);

        /// <summary>
        /// Created in CreatePDF for each new document, before any section is rendered; the render
        /// methods depend on them being set.
        /// </summary>
        private StandardType1Font _FieldFont;
        private StandardType1Font _CaptionFont;
        private StandardType1Font _SectionFont;

        /// <summary>
        /// Substring replacements that ReplaceInvalidChars applies, in insertion order, to every
        /// string before it is shown.
        /// </summary>
        private System.Collections.Specialized.NameValueCollection INVALID_STRING_SUBSTITUTIONS = new System.Collections.Specialized.NameValueCollection();

        public PDFCreator()
        {
            InitInvalidStringSubstitution();
        }

        /// <summary>
        /// Each key is added exactly once. NameValueCollection joins repeated keys' values with
        /// commas, so adding a key twice would insert that joined text.
        /// </summary>
        private void InitInvalidStringSubstitution()
        {
            INVALID_STRING_SUBSTITUTIONS.Add("\t", " ");
            INVALID_STRING_SUBSTITUTIONS.Add("\u00A0", " ");
            INVALID_STRING_SUBSTITUTIONS.Add("�", "?");
        }

        /// <summary>
        /// Applies every substitution in turn to the whole string. Callers must pass non-null text,
        /// because the first Replace call needs an instance.
        /// </summary>
        private string ReplaceInvalidChars(string s)
        {
            string aux = s;
            foreach (string key in INVALID_STRING_SUBSTITUTIONS.Keys)
            {
                aux = aux.Replace(key, INVALID_STRING_SUBSTITUTIONS[key]);
            }
            return aux;
        }

        #region Section/Field Methods
        /// <summary>
        /// Gathers fields from every form page whose WebGroup equals the section name, ignoring
        /// case, and orders them by row and then column. For example, (2,1), (1,3), (1,1) becomes
        /// (1,1), (1,3), (2,1). List.Sort is not stable, so fields sharing a row and column may
        /// come out in either order.
        /// </summary>
        private List<Field> GetSectionFields(JSON.Form jForm, Section section)
        {
            List<Field> fields = new List<Field>();

            foreach (JSON.Page page in jForm.Pages)
            {
                foreach (Field f in page.Fields)
                {
                    if (String.Compare(f.WebGroup, section.Name, true) == 0)
                        fields.Add(f);
                }
            }
            fields.Sort((f1, f2) => f1.Geometry.Row < f2.Geometry.Row ? -1 : f1.Geometry.Row > f2.Geometry.Row ? 1 : f1.Geometry.Column < f2.Geometry.Column ? -1 : f1.Geometry.Column > f2.Geometry.Column ? 1 : 0);

            return fields;
        }

        /// <summary>
        /// Maps a checkbox name to its first measured caption height. The entry is written in the
        /// measuring pass and reused in the render pass so both passes lay captions out the same
        /// way. Entries are never removed, so they persist for the lifetime of this PDFCreator.
        /// </summary>
        private System.Collections.Specialized.ListDictionary _CheckboxCaptionSizes = new System.Collections.Specialized.ListDictionary();

        /// <summary>
        /// Shows the caption in the italic caption font, anchored top-left inside the given box.
        /// The box height only limits the text. The returned value is the height the text actually
        /// occupied, taken from BoundBox after End.
        /// </summary>
        private float RenderCaption(Document pdfDoc, BlockComposer blockComposer, Field jField, float x, float y, float w, float h)
        {
            blockComposer.BaseComposer.SetFillColor(_BlackColor);
            blockComposer.BaseComposer.SetStrokeColor(_BlackColor);
            blockComposer.BaseComposer.SetFont(_CaptionFont, CAPTION_FONT_SIZE);
            blockComposer.Begin(new RectangleF()
            {
                X = x,
                Y = y,
                Width = w,
                Height = h
            }, XAlignmentEnum.Left, YAlignmentEnum.Top);
            blockComposer.ShowText(ReplaceInvalidChars(jField.Caption));
            blockComposer.End();

            return blockComposer.BoundBox.Height;
        }

        /// <summary>
        /// Same layout as RenderCaption, but it shows the field's Value in the regular field font.
        /// RenderField uses it for every field kind whose content is plain text.
        /// </summary>
        private float RenderTextField(Document pdfDoc, BlockComposer blockComposer, Field jField, float x, float y, float w, float h)
        {
            blockComposer.BaseComposer.SetFillColor(_BlackColor);
            blockComposer.BaseComposer.SetStrokeColor(_BlackColor);
            blockComposer.BaseComposer.SetFont(_FieldFont, TEXT_FONT_SIZE);
            blockComposer.Begin(new RectangleF()
            {
                X = x,
                Y = y,
                Width = w,
                Height = h
            }, XAlignmentEnum.Left, YAlignmentEnum.Top);
            blockComposer.ShowText(ReplaceInvalidChars(jField.Value));
            blockComposer.End();

            return blockComposer.BoundBox.Height;
        }

        /// <summary>
        /// Stacks the boxes down from y. Each box is a circle when the group is Mutex and a square
        /// otherwise, with its caption to the right. Each box advances y by max(caption height, 18)
        /// + 4.5, so a 14-point caption gives 22.5 and three such boxes return 67.5.
        /// </summary>
        private float RenderCheckboxGroup(Document pdfDoc, BlockComposer blockComposer, CheckboxGroup jGroup, float x, float y, float w, float h)
        {
            blockComposer.BaseComposer.SetFont(_FieldFont, TEXT_FONT_SIZE);

            float boxHeight = 0;
            foreach (Checkbox box in jGroup.Boxes)
            {
                // The box outline is drawn through BaseComposer while a block is open; End closes
                // the block before the caption gets its own block.
                blockComposer.Begin(new RectangleF { X = x, Y = y, Width = w, Height = h }, XAlignmentEnum.Left, YAlignmentEnum.Top);

                // The box is drawn at x,y.
                RectangleF rect = new RectangleF { X = x, Y = y, Width = CHECKBOX_SIZE, Height = CHECKBOX_SIZE };

                if (jGroup.Mutex)
                {
                    blockComposer.BaseComposer.DrawEllipse(rect);
                }
                else
                {
                    blockComposer.BaseComposer.DrawRectangle(rect);
                }
                blockComposer.BaseComposer.Stroke();

                // A box counts as checked when its Value equals its DesignValue, and is marked
                // with two corner-to-corner diagonals.
                if (box.DesignValue == box.Value)
                {
                    blockComposer.BaseComposer.DrawLine(new PointF { X = x, Y = y }, new PointF { X = x + CHECKBOX_SIZE, Y = y + CHECKBOX_SIZE });
                    blockComposer.BaseComposer.Stroke();

                    blockComposer.BaseComposer.DrawLine(new PointF { X = x + CHECKBOX_SIZE, Y = y }, new PointF { X = x, Y = y + CHECKBOX_SIZE });
                    blockComposer.BaseComposer.Stroke();
                }
                blockComposer.End();

                // On the first sight of a box name, normally the measuring pass, the caption may
                // use the full available height h.
                if (_CheckboxCaptionSizes[box.Name] == null)
                {
                    blockComposer.Begin(new RectangleF
                    {
                        X = x + CHECKBOX_SIZE + 4.5F,
                        Y = y,
                        Width = w - CHECKBOX_SIZE - 4.5F,
                        Height = h
                    }, XAlignmentEnum.Left, YAlignmentEnum.Top);
                }
                else
                {
                    float height = (float)_CheckboxCaptionSizes[box.Name];

                    // Cached heights above 1.25 × 18 = 22.5 points mean a multi-line caption,
                    // which is top-aligned. Shorter captions are centred vertically, so an
                    // 18-point caption lines up with the box's middle.
                    if (height > (1.25F * CHECKBOX_SIZE))
                    {
                        blockComposer.Begin(new RectangleF
                        {
                            X = x + CHECKBOX_SIZE + 4.5F,
                            Y = y,
                            Width = w - CHECKBOX_SIZE - 4.5F,
                            Height = height
                        }, XAlignmentEnum.Left, YAlignmentEnum.Top);
                    }
                    else
                    {
                        blockComposer.Begin(new RectangleF
                        {
                            X = x + CHECKBOX_SIZE + 4.5F,
                            Y = y,
                            Width = w - CHECKBOX_SIZE - 4.5F,
                            Height = height
                        }, XAlignmentEnum.Left, YAlignmentEnum.Middle);
                    }
                }
                blockComposer.ShowText(ReplaceInvalidChars(box.Caption));
                blockComposer.End();

                // The row is at least as tall as the box itself, plus 4.5 points of spacing
                // between boxes.
                float deltaY = Math.Max(blockComposer.BoundBox.Height, CHECKBOX_SIZE) + 4.5F;

                if (_CheckboxCaptionSizes[box.Name] == null)
                {
                    // The cached value is max(caption height, 18), not the raw caption height, so
                    // the second pass always gives the caption at least the box's height.
                    _CheckboxCaptionSizes.Add(box.Name, deltaY - 4.5F);
                }

                boxHeight += deltaY;
                y += deltaY;
            }

            return boxHeight;
        }

        /// <summary>
        /// Draws a table. The header row uses a bold Helvetica created here, and the data rows use
        /// the field font. Each row is as tall as its tallest cell, and the sum of all row heights
        /// is returned. With w = 270 and 3 columns, each cell is 90 wide and starts at x, x+90 and
        /// x+180.
        /// </summary>
        private float RenderGrid(Document pdfDoc, BlockComposer blockComposer, Grid grid, float x, float y, float w, float h)
        {
            float boxHeight = 0;
            float tempX = x;
            StandardType1Font boldFont = new StandardType1Font(pdfDoc, StandardType1Font.FamilyEnum.Helvetica, true, false);
            blockComposer.BaseComposer.SetFillColor(_BlackColor);
            blockComposer.BaseComposer.SetStrokeColor(_BlackColor);
            blockComposer.BaseComposer.SetFont(boldFont, TEXT_FONT_SIZE);

            float gridRowHeight = 0;
            // Each column starts at an equal share of w, and its text block is given that
            // share.
            foreach (string col in grid.Data.Columns)
            {
                blockComposer.Begin(new RectangleF { X = tempX, Y = y, Width = w / grid.Data.Columns.Count, Height = h }, XAlignmentEnum.Left, YAlignmentEnum.Top);
                blockComposer.ShowText(ReplaceInvalidChars(col));
                blockComposer.End();
                tempX += w / grid.Data.Columns.Count;
                // The header height is taken from the tallest column.
                gridRowHeight = Math.Max(gridRowHeight, blockComposer.BoundBox.Height);
            }
            boxHeight += gridRowHeight;
            y += gridRowHeight;

            blockComposer.BaseComposer.SetFont(_FieldFont, TEXT_FONT_SIZE);

            foreach (List<string> row in grid.Data.Rows)
            {
                float deltaY = 0;
                tempX = x;
                // Cells are read by column count, so each data row needs at least as many entries
                // as there are columns; extra entries are ignored, and a shorter row throws when
                // indexed.
                for (int i = 0; i < grid.Data.Columns.Count; i++)
                {
                    blockComposer.Begin(new RectangleF { X = tempX, Y = y, Width = w / grid.Data.Columns.Count, Height = h }, XAlignmentEnum.Left, YAlignmentEnum.Top);
                    blockComposer.ShowText(ReplaceInvalidChars(row[i]));
                    blockComposer.End();
                    tempX += w / grid.Data.Columns.Count;
                    deltaY = Math.Max(deltaY, blockComposer.BoundBox.Height);
                }
                y += deltaY;
                boxHeight += deltaY;
            }

            return boxHeight;
        }
        #endregion

        #region Graphical Methods
        /// <summary>
        /// Draws each stroke as a polyline in its own hex colour. Image ink holds fractions of the
        /// image (0 to 1) and is remapped for rotation: at 90 degrees, with x=y=0, w=100, h=50, the
        /// point (0.2, 0.1) lands at (90, 10). Other ink is in field-geometry units, divided by the
        /// field's Width and Height and clamped to 0 to 1, so X=50 on a 200-wide field maps to x +
        /// 0.25 × w.
        /// </summary>
        private void RenderInk(PrimitiveComposer composer, InkData id, Field f, float x, float y, float w, float h, bool isImageInk, int rotation)
        {
            #region Render original ink
            foreach (Stroke stroke in id.Strokes)
            {
                Color color = Utils.ColorFromHex(stroke.Color);
                // Colour components from Utils.ColorFromHex are on a 0 to 255 scale, while
                // DeviceRGBColor takes 0 to 1.
                DeviceRGBColor pen = new DeviceRGBColor((double)color.Red / 255, (double)color.Green / 255, (double)color.Blue / 255);
                composer.SetFillColor(pen);
                composer.SetStrokeColor(pen);

                List<System.Drawing.PointF> points = new List<System.Drawing.PointF>();
                for (int i = 0; i < stroke.Points.Count; i++)
                {
                    Point p = stroke.Points[i];
                    System.Drawing.PointF aux = new System.Drawing.PointF();
                    if (isImageInk)
                    {
                        switch (rotation)
                        {
                            case 90:
                                aux.X = (float)(x + ((1 - p.Y) * w));
                                aux.Y = (float)(y + (p.X * h));
                                break;
                            case 180:
                                aux.X = (float)(x + ((1 - p.X) * w));
                                aux.Y = (float)(y + ((1 - p.Y) * h));
                                break;
                            case 270:
                                aux.X = (float)(x + (p.Y * w));
                                aux.Y = (float)(y + ((1 - p.X) * h));
                                break;
                            default:
                                aux.X = (float)(x + (p.X * w));
                                aux.Y = (float)(y + (p.Y * h));
                                break;
                        }
                    }
                    else
                    {
                        aux.X = (float)(Math.Max(0, (Math.Min(1, (p.X / f.Geometry.Width)))) * w + x);
                        aux.Y = (float)(Math.Max(0, (Math.Min(1, (p.Y / f.Geometry.Height)))) * h + y);
                    }
                    points.Add(aux);
                }
                // One point cannot form a polyline, so it is drawn as a zero-length line instead.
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
            #endregion
        }

        /// <summary>
        /// Ignores the height it is given and derives one from the field's aspect ratio: a 400×200
        /// field drawn 270 wide becomes 135 high. It then draws the border, overlays the ink in
        /// field-geometry mode, and returns that height.
        /// </summary>
        private float RenderFreeform(PrimitiveComposer composer, Freeform ff, float x, float y, float w, float h)
        {
            #region Render Box
            float relation = (float)(ff.Geometry.Height / ff.Geometry.Width);
            h = w * relation;

            RectangleF boxRect = new RectangleF { X = x, Y = y, Width = w, Height = h };

            composer.SetFillColor(_BlackColor);
            composer.SetStrokeColor(_BlackColor);
            composer.DrawRectangle(boxRect);
            composer.Stroke();

            foreach (InkData id in ff.InkData)
            {
                RenderInk(composer, id, ff, x, y, w, h, false, 0);
            }
            #endregion

            return h;
        }

        /// <summary>
        /// Decodes the bytes with System.Drawing, applies a 90, 180 or 270 rotation (any other
        /// value leaves the bitmap as it is), re-encodes it as JPEG for PDF Clown and draws it at
        /// x,y. It returns the drawn width in X and the drawn height in Y. The incoming h is
        /// replaced in both branches, so the size depends only on w and the rotated bitmap's shape.
        /// </summary>
        private PointF AddImage(Document pdfDoc, PrimitiveComposer composer, byte[] imageBytes, float x, float y, float w, float h, int rotation)
        {
            using (MemoryStream mstream = new MemoryStream(imageBytes))
            {
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(mstream))
                {
                    using (MemoryStream msOutAux = new MemoryStream())
                    {
                        //Rotate image
                        switch (rotation)
                        {
                            case 90:
                                bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                                break;
                            case 180:
                                bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
                                break;
                            case 270:
                                bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                                break;
                        }

                        //modify the size to keep the image ratio
                        if (bmp.Width >= bmp.Height)
                        {
                            //just need to reduce the heigth
                            h = w * ((float)bmp.Height / (float)bmp.Width);
                        }
                        else
                        {
                            //need to reduce the width
                            w = w * ((float)bmp.Width / (float)bmp.Height);
                            h = w * ((float)bmp.Height / (float)bmp.Width);
                        }

                        // Every source format is re-encoded as JPEG. The stream must be rewound so
                        // Image.Get reads from the first byte.
                        bmp.Save(msOutAux, ImageFormat.Jpeg);
                        msOutAux.Seek(0, SeekOrigin.Begin);

                        Image img = Image.Get(msOutAux);

                        // When Image.Get returns null, nothing is drawn, but the computed size is
                        // still returned and used by the caller.
                        if (img != null)
                            composer.ShowXObject(img.ToXObject(pdfDoc), new PointF { X = x, Y = y }, new SizeF { Width = w, Height = h });
                    }
                }
            }

            return new PointF
            {
                X = w,
                Y = h
            };
        }

        /// <summary>
        /// Draws the images of an annotation and returns the tallest drawn height. In single mode,
        /// every image still listed is drawn at the same x,y, and each later image starts from the
        /// previous image's drawn size. In multiple mode, only the images belonging to this subRow
        /// are drawn, side by side.
        /// </summary>
        private float RenderImageAnnotation(Document pdfDoc, PrimitiveComposer composer, JSON.Form jForm, ImageAnnotation ia, ArrayList attachments, float x, float y, float w, float h, int subRow)
        {
            float boxHeight = 0;

            //Single Image
            if (ia.AllowsMultiple == false)
            {
                foreach (ImageData id in ia.ImageData)
                {
                    // Entries with RemovedUser set are skipped here and in
                    // GetRowDefinitionForField's count, so both agree on which images exist.
                    if (String.IsNullOrEmpty(id.RemovedUser))
                    {
                        byte[] imageBytes = null;
                        // Inline base64 content takes priority; otherwise the bytes come from an
                        // attachment with the same ID, and if several match, the last one wins.
                        if (!string.IsNullOrEmpty(id.AttachmentContent))
                        {
                            imageBytes = Convert.FromBase64String(id.AttachmentContent);
                        }
                        else
                        {
                            foreach (AttachmentData ad in attachments)
                            {
                                if (ad.ID == id.AttachmentID)
                                {
                                    imageBytes = ad.BinaryData;
                                }
                            }
                        }

                        // An image with no bytes found is skipped and adds nothing to the height.
                        if (imageBytes == null)
                            continue;
                        PointF drawnSize = AddImage(pdfDoc, composer, imageBytes, x, y, w, h, id.Rotation);
                        w = drawnSize.X;
                        h = drawnSize.Y;
                        if (h > boxHeight)
                            boxHeight = h;

                        foreach (InkData inkData in id.InkData)
                        {
                            RenderInk(composer, inkData, ia, x, y, w, h, true, id.Rotation);
                        }

                    }
                }
            }
            //Multiple Images
            else
            {
                // Rounded share of IMGS_PER_ROW for this field's span: MaxColumns 4 and
                // ColumnWidth 2 give round(4/4 × 2) = 2 images per line. With w = 256.5, each slot
                // is 128.25 wide.
                double imgsPerRow = Math.Round(((double)IMGS_PER_ROW / (double)jForm.LayoutPrefs.MaxColumns) * ia.Geometry.ColumnWidth);
                float imgWidth = w / (float)imgsPerRow;

                List<ImageData> dataImages = ia.ImageData.Where(id => String.IsNullOrEmpty(id.RemovedUser)).ToList();

                // SubRow is 1-based, so with 2 per line, subRow 2 covers list indexes 2 and 3.
                // Each image is placed at x + (i % 2) × slot width and takes 95% of a slot.
                int imgIdx = (subRow - 1) * (int)imgsPerRow;
                for (int i = imgIdx; i < imgIdx + imgsPerRow; i++)
                {
                    if (dataImages.Count > i)
                    {
                        // This mode reads bytes only from the attachments list, not from
                        // AttachmentContent.
                        foreach (AttachmentData ad in attachments)
                        {
                            if (ad.ID == dataImages[i].AttachmentID)
                            {
                                w = imgWidth * COLUMN_WIDTH_PERCENTAGE;

                                PointF drawnSize = AddImage(pdfDoc, composer, ad.BinaryData, x + (i % (int)imgsPerRow) * imgWidth, y, w, h, dataImages[i].Rotation);
                                w = drawnSize.X;
                                h = drawnSize.Y;
                                if (h > boxHeight)
                                    boxHeight = h;

                                foreach (InkData inkData in dataImages[i].InkData)
                                {
                                    RenderInk(composer, inkData, ia, x + (i % (int)imgsPerRow) * imgWidth, y, w, h, true, dataImages[i].Rotation);
                                }
                            }
                        }
                    }
                }
            }

            return boxHeight;
        }

        /// <summary>
        /// Renders a label in a Helvetica built from its own bold, italic, size and colour
        /// settings. Alignment must match "Center" or "Right" exactly, case included; any other
        /// value aligns left.
        /// </summary>
        private float RenderDynamicLabel(Document pdfDoc, BlockComposer blockComposer, DynamicLabel dl, float x, float y, float w, float h)
        {
            StandardType1Font font = new StandardType1Font(pdfDoc, StandardType1Font.FamilyEnum.Helvetica, dl.Bold, dl.Italic);
            Color jColor = Utils.ColorFromHex(dl.FontColor);
            DeviceRGBColor labelColor = new DeviceRGBColor((double)jColor.Red / 255, (double)jColor.Green / 255, (double)jColor.Blue / 255);
            blockComposer.BaseComposer.SetFillColor(labelColor);
            blockComposer.BaseComposer.SetStrokeColor(labelColor);
            blockComposer.BaseComposer.SetFont(font, dl.FontSize);
            if (dl.HorizontalAlignment == "Center")
            {
                blockComposer.Begin(new RectangleF { X = x, Y = y, Width = w, Height = h }, XAlignmentEnum.Center, YAlignmentEnum.Top);
            }
            else if (dl.HorizontalAlignment == "Right")
            {
                blockComposer.Begin(new RectangleF { X = x, Y = y, Width = w, Height = h }, XAlignmentEnum.Right, YAlignmentEnum.Top);
            }
            else
            {
                blockComposer.Begin(new RectangleF { X = x, Y = y, Width = w, Height = h }, XAlignmentEnum.Left, YAlignmentEnum.Top);
            }
            blockComposer.ShowText(ReplaceInvalidChars(dl.Value));
            blockComposer.End();

            return blockComposer.BoundBox.Height;
        }

        /// <summary>
        /// Lists the attached files' names, one per line, in regular Helvetica, and returns the
        /// height of the text.
        /// </summary>
        private float RenderFileAttachment(Document pdfDoc, BlockComposer blockComposer, FileAttachment fa, float x, float y, float w, float h)
        {
            StandardType1Font font = new StandardType1Font(pdfDoc, StandardType1Font.FamilyEnum.Helvetica, false, false);

            blockComposer.BaseComposer.SetFillColor(_BlackColor);
            blockComposer.BaseComposer.SetStrokeColor(_BlackColor);
            blockComposer.BaseComposer.SetFont(font, TEXT_FONT_SIZE);
            string txtToRender = "";
            foreach (FileData fd in fa.FileData)
            {
                txtToRender += fd.Name + "\n";
            }
            blockComposer.Begin(new RectangleF { X = x, Y = y, Width = w, Height = h }, XAlignmentEnum.Left, YAlignmentEnum.Top);
            blockComposer.ShowText(ReplaceInvalidChars(txtToRender));
            blockComposer.End();

            return blockComposer.BoundBox.Height;
        }
        #endregion

        #region Main Generation methods

        /// <summary>
        /// Renders one field at x,y and returns the height it used. The returned value includes the
        /// caption height but not the 3-point gap after the caption. So a 14-point caption with a
        /// 14-point value returns 28, with the value drawn at y + 17. A field type with no renderer
        /// here returns only its caption height, or 0.
        /// </summary>
        private float RenderField(Document pdfDoc, PrimitiveComposer composer, BlockComposer blockComposer, ArrayList attachments, JSON.Form jForm, Field f, float x, float y, float w, float h, int subRow)
        {
            float deltaY = 0;
            bool renderCaption = true;

            DynamicLabel j_dl = f as DynamicLabel;
            if (j_dl != null)
            {
                // Static-text labels and hotspots get no caption; every other field does.
                renderCaption = !j_dl.IsStaticText;
            }
            else
            {
                Hotspot j_hs = f as Hotspot;
                if (j_hs != null)
                {
                    renderCaption = false;
                }
            }

            // Captions appear only on the first sub-row, so continuation lines of a multi-image
            // field do not repeat them.
            if (subRow == 1)
            {
                if (renderCaption)
                {
                    deltaY = RenderCaption(pdfDoc, blockComposer, f, x, y, w, h);
                    y += deltaY + (ROW_SPACE / 4);
                }
            }

            // These field types are shown as their plain text value.
            if (f is InkEdit || f is Picklist || f is CTextField || f is JSON.Barcode || f is GPS)
            {
                deltaY += RenderTextField(pdfDoc, blockComposer, f, x, y, w, h);
            }
            else if (f is CheckboxGroup)
            {
                deltaY += RenderCheckboxGroup(pdfDoc, blockComposer, (CheckboxGroup)f, x, y, w, h);
            }
            else if (f is Freeform)
            {
                deltaY += RenderFreeform(composer, (Freeform)f, x, y, w, h);
            }
            else if (f is ImageAnnotation)
            {
                deltaY += RenderImageAnnotation(pdfDoc, composer, jForm, (ImageAnnotation)f, attachments, x, y, w, h, subRow);
            }
            else if (f is DynamicLabel)
            {
                deltaY += RenderDynamicLabel(pdfDoc, blockComposer, (DynamicLabel)f, x, y, w, h);
            }
            else if (f is Grid)
            {
                deltaY += RenderGrid(pdfDoc, blockComposer, (Grid)f, x, y, w, h);
            }
            else if (f is FileAttachment)
            {
                deltaY += RenderFileAttachment(pdfDoc, blockComposer, (FileAttachment)f, x, y, w, h);
            }

            return deltaY;
        }


        /// <summary>
        /// Lists the layout lines a field needs. Most fields need one line. A multi-image
        /// annotation gets one line per group of images per line: 4 images at 2 per line give
        /// sub-rows 1 and 2. With no images it still gets sub-row 1, so its caption is placed.
        /// </summary>
        private List<RowDefinition> GetRowDefinitionForField(JSON.Form jForm, Field f)
        {
            List<RowDefinition> rowDefinition = new List<RowDefinition>();

            ImageAnnotation j_ia = f as ImageAnnotation;

            if (j_ia != null && j_ia.AllowsMultiple == true)
            {
                int icount = 0;
                foreach (ImageData id in j_ia.ImageData)
                {
                    if (String.IsNullOrEmpty(id.RemovedUser))
                    {
                        icount++;
                    }
                }

                int subRow = 1;
                double imgsPerRow = Math.Round(((double)IMGS_PER_ROW / (double)jForm.LayoutPrefs.MaxColumns) * j_ia.Geometry.ColumnWidth);
                for (int i = 0; i < icount / imgsPerRow; i++)
                {
                    rowDefinition.Add(new RowDefinition() { Row = f.Geometry.Row, SubRow = subRow });
                    subRow++;
                }

                if (icount % imgsPerRow != 0 || icount == 0)
                {
                    rowDefinition.Add(new RowDefinition() { Row = f.Geometry.Row, SubRow = subRow });
                }
            }
            else
            {
                rowDefinition.Add(new RowDefinition() { Row = f.Geometry.Row, SubRow = 1 });
            }

            return rowDefinition;
        }

        /// <summary>
        /// Draws the section name in 24-point bold across the usable width, then a rule 3 points
        /// below the text. It returns the text height plus those 3 points, and callers add
        /// ROW_SPACE after it.
        /// </summary>
        private float AddSectionHeader(Document pdfDoc, BlockComposer blockComposer, Section section, float y)
        {
            //Add section title and line
            blockComposer.BaseComposer.SetFillColor(_BlackColor);
            blockComposer.BaseComposer.SetStrokeColor(_BlackColor);
            blockComposer.BaseComposer.SetFont(_SectionFont, SECTION_FONT_SIZE);
            blockComposer.Begin(new RectangleF() { X = MARGIN_LEFT, Y = y, Width = PAGE_WIDTHAREA, Height = PAGE_HEIGHT - MARGIN_TOP }, XAlignmentEnum.Left, YAlignmentEnum.Top);
            blockComposer.ShowText(ReplaceInvalidChars(section.Name));
            blockComposer.End();

            float deltaY = blockComposer.BoundBox.Height + (ROW_SPACE / 4);
            blockComposer.BaseComposer.DrawLine(new PointF { X = MARGIN_LEFT, Y = y + deltaY }, new PointF { X = PAGE_WIDTHAREA + MARGIN_LEFT, Y = y + deltaY });
            blockComposer.BaseComposer.Stroke();

            return deltaY;
        }

        /// <summary>
        /// Lays out one section and returns where the next section may continue. Measuring has to
        /// come first, because the page-break test for each row needs that row's height before
        /// anything is drawn on a real page.
        /// </summary>
        private PageLocation AddSection(Document pdfDoc, PageLocation pdfLocation, JSON.Form jForm, ArrayList attachments, Section section)
        {
            List<Field> fields = GetSectionFields(jForm, section);

            #region Get section row count
            // The scratch page exists only to give the composers a target while fields are
            // measured at 0,0 with the full page height as the limit.
            Page scratchPage = new Page(pdfDoc);
            pdfDoc.Pages.Add(scratchPage);
            PrimitiveComposer composer = new PrimitiveComposer(scratchPage);
            BlockComposer blockComposer = new BlockComposer(composer);

            // For example, with MaxColumns 4 each column is 135 points wide, and a field spanning
            // 2 columns is 270 × 0.95 = 256.5 wide.
            float colWidth = PAGE_WIDTHAREA / jForm.LayoutPrefs.MaxColumns;

            List<RowDefinition> rowDefinitionControl = new List<RowDefinition>();

            int maxRow = 0;

            // Kept only as the header height for the fit check on the previous page.
            float deltaY = AddSectionHeader(pdfDoc, blockComposer, section, 0);

            foreach (Field f in fields)
            {
                if (f.Geometry.Row > maxRow)
                {
                    maxRow = f.Geometry.Row;
                }

                float w = (f.Geometry.ColumnWidth * colWidth) * COLUMN_WIDTH_PERCENTAGE;

                List<RowDefinition> rowDefinition = GetRowDefinitionForField(jForm, f);
                foreach (RowDefinition rdField in rowDefinition)
                {
                    float auxDeltaY = this.RenderField(pdfDoc, composer, blockComposer, attachments, jForm, f, 0, 0, w, PAGE_HEIGHT, rdField.SubRow);
                    // Heights are tracked per (Row, SubRow) pair. The first field's RowDefinition
                    // becomes the shared entry, and later fields in the same line only raise its
                    // MaxHeight.
                    RowDefinition rd = rowDefinitionControl.Where(r => r.Row == rdField.Row && r.SubRow == rdField.SubRow).FirstOrDefault();
                    if (rd == null)
                    {
                        rowDefinitionControl.Add(rdField);
                        rd = rdField;
                    }
                    if (auxDeltaY > rd.MaxHeight)
                    {
                        rd.MaxHeight = auxDeltaY;
                    }
                }
            }

            // Removing the scratch page discards everything drawn while measuring; that composer
            // is never flushed.
            pdfDoc.Pages.Remove(scratchPage);
            composer = null;
            #endregion

            Page p = pdfLocation.Page;
            float location = pdfLocation.Location;

            bool sectionHeaderRendered = false;

            //Check if header could be render when the form continues in a new page
            if (p != null)
            {
                // The bottom limit is 36 + 792 − 72 = 756 points. The section continues on the
                // previous page only if its header ends above that limit; otherwise p is cleared
                // so the first row starts a new page.
                if (location + deltaY < MARGIN_TOP + PAGE_HEIGHT - (2 * MARGIN_BOTTOM))
                {
                    composer = new PrimitiveComposer(p);
                    blockComposer = new BlockComposer(composer);
                    location += AddSectionHeader(pdfDoc, blockComposer, section, location) + ROW_SPACE;
                    sectionHeaderRendered = true;
                }
                else
                {
                    p = null;
                }
            }

            #region Render section fields
            // Rows are numbered from 1 to the highest row used. A row number with no fields still
            // adds 24 points of space.
            for (int row = 1; row <= maxRow; row++)
            {
                List<RowDefinition> rdList = rowDefinitionControl.Where(rd => rd.Row == row).ToList();

                if (rdList != null && rdList.Count > 0)
                {
                    foreach (RowDefinition d in rdList)
                    {
                        // A new page is started when none exists or when this line's measured
                        // height would pass 756. The old composer is flushed first, so its content
                        // is written to the page it belongs to.
                        if (p == null || (location + d.MaxHeight > (MARGIN_TOP + PAGE_HEIGHT - (2 * MARGIN_BOTTOM))))
                        {
                            if (composer != null)
                            {
                                composer.Flush();
                            }

                            p = new Page(pdfDoc);
                            pdfDoc.Pages.Add(p);

                            location = MARGIN_TOP;

                            composer = new PrimitiveComposer(p);
                            blockComposer = new BlockComposer(composer);
                            // If the header did not fit earlier, it opens the section's first new
                            // page.
                            if (!sectionHeaderRendered)
                            {
                                location += AddSectionHeader(pdfDoc, blockComposer, section, location) + ROW_SPACE;
                                sectionHeaderRendered = true;
                            }
                        }
                        foreach (Field f in fields)
                        {
                            if (f.Geometry.Row == row)
                            {
                                // Columns are 1-based: column 3 with 135-point columns starts at 2
                                // × 135 + 36 = 306.
                                float x = ((f.Geometry.Column - 1) * colWidth) + MARGIN_LEFT;
                                float w = (f.Geometry.ColumnWidth * colWidth) * COLUMN_WIDTH_PERCENTAGE;

                                // Every field in the row is drawn at the same top position; the
                                // tallest measured height decides how far location then moves.
                                RenderField(pdfDoc, composer, blockComposer, attachments, jForm, f, x, location, w, PAGE_HEIGHT - location, d.SubRow);
                            }
                        }

                        // Lines that measured zero height add no spacing.
                        if (d.MaxHeight > 0)
                        {
                            location += d.MaxHeight + ROW_SPACE;
                        }
                    }
                }
                else
                {
                    location += (2 * ROW_SPACE);
                }
            }
            #endregion


            // A section with no rendered lines still gets its header, on the current page or on a
            // new one.
            if (sectionHeaderRendered == false)
            {
                if (p == null)
                {
                    p = new Page(pdfDoc);
                    pdfDoc.Pages.Add(p);
                    location = MARGIN_TOP;
                }

                composer = new PrimitiveComposer(p);
                blockComposer = new BlockComposer(composer);
                location += AddSectionHeader(pdfDoc, blockComposer, section, location) + ROW_SPACE;
                sectionHeaderRendered = true;
            }

            // composer is non-null at this point because either a row or the header block above
            // always created one.
            composer.Flush();

            // The next section continues from this page and position.
            return new PageLocation() { Page = p, Location = location };
        }
        #endregion

        #region Method CreatePDF
        /// <summary>
        /// Always returns an ExportResult. Any exception becomes Success = false with the
        /// exception's message. The first PageLocation has no page, so the first section opens page
        /// one, and each section's result is passed to the next.
        /// </summary>
        internal new ExportResult CreatePDF(Form miForm, PDFDataPath xDataPath)
        {
            ExportResult er = new ExportResult() { DataPathName = xDataPath.Name };
            try
            {
                JSON.Form jForm = new JSON.Form();
                jForm.LoadForm(miForm);

                using (File archivo = new File())
                {
                    //Get Document object from File instance
                    Document pdfDoc = archivo.Document;

                    _FieldFont = new StandardType1Font(pdfDoc, TEXT_FONT_FACE, TEXT_FONT_BOLD, TEXT_FONT_ITALIC);
                    _CaptionFont = new StandardType1Font(pdfDoc, CAPTION_FONT_FACE, CAPTION_FONT_BOLD, CAPTION_FONT_ITALIC);
                    _SectionFont = new StandardType1Font(pdfDoc, SECTION_FONT_FACE, SECTION_FONT_BOLD, SECTION_FONT_ITALIC);

                    PageLocation pLoc = new PageLocation();
                    foreach (Section s in jForm.Sections)
                    {
                        pLoc = this.AddSection(pdfDoc, pLoc, jForm, miForm.Attachments, s);
                    }

                    using (Buffer pdfDocBuffer = new Buffer())
                    {
                        // The document is serialised into memory in standard mode, and the bytes
                        // go to SaveFile with a pdf extension; the path it returns is recorded.
                        archivo.Save(pdfDocBuffer, SerializationModeEnum.Standard);

                        er.ExpandedFilePath = SaveFile(xDataPath.FileName, miForm, "pdf", "", pdfDocBuffer.ToByteArray(), "");

                        er.Success = true;
                    }
                }
            }
            catch (Exception ex)
            {
                er.Success = false;
                er.ResultMessage = ex.Message;
            }
            // Set on success and failure alike. A DateTime built from ticks has Kind Unspecified.
            er.Timestamp = new DateTime(DateTime.Now.Ticks);
            return er;
        }

        #endregion Method CreatePDF
    }
}
