/*
 * Draws the fields of one form page as WPF elements over a scaled page image. CanvasItem keeps
 * static state that every item shares: the parent canvas, the page being shown, the display size,
 * and the width and height ratios that turn page coordinates into display coordinates. The ratios
 * are recomputed whenever the page or the display size is set. CanvasFormControl.CreateControl
 * builds the matching canvas wrapper for a form control, links the control to it and calls Create.
 * Redraw checks AllowRedraw, places elements using the ratios, and then calls the base Redraw.
 * FileAttachment adds a WPF list on a separate control layer and places it over its field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace TalroVel.MiForms.Canvas.Controls
{
    /// <summary>
    /// Representation of the FormPage on the MiFormsCanvas
    /// </summary>
    internal class CanvasItem
    {
        /// <summary>
        /// Shared by every item, and read without a null check when drawing and removing elements,
        /// so it must be set before any item draws.
        /// </summary>
        internal static Canvas ParentCanvas { get; set; }

        private static FormPage _FormPage;
        /// <summary>
        /// Setting the page recomputes the ratios at once, so items drawn afterwards use the new
        /// page's size. Setting it to null leaves the previous ratios in place.
        /// </summary>
        internal static FormPage FormPage
        {
            get { return _FormPage; }
            set {
                _FormPage = value;
                CalculateRatios();
            }
        }

        /// <summary>
        /// Display units per page unit, shared by all items. Example: a display width of 800 over a
        /// page width of 1600 gives 0.5, so a field at X 200 is drawn at 100.
        /// </summary>
        internal static double WidthRatio;
        internal static double HeightRatio;

        /// <summary>
        /// Runs only when a page is set. A zero page width or height gives an infinite or NaN ratio
        /// under double division, and AllowRedraw keeps such ratios from being used for drawing.
        /// </summary>
        internal static void CalculateRatios()
        {
            if (FormPage != null)
            {
                WidthRatio = DisplaySize.Width / FormPage.Size.Width;
                HeightRatio = DisplaySize.Height / FormPage.Size.Height;
            }
        }

        private static System.Windows.Size _DisplaySize;

        /// <summary>
        /// Setting it recomputes the ratios, so after a resize they already match the new size when
        /// the items are redrawn.
        /// </summary>
        internal static System.Windows.Size DisplaySize
        {
            get { return _DisplaySize; }
            set { _DisplaySize = value; CalculateRatios(); }
        }

        /// <summary>
        /// Drawing is allowed only when both the display and the page have a positive width and
        /// height, which keeps the ratios finite and non-zero. It reads FormPage.Size directly, so
        /// FormPage must be set before this is called.
        /// </summary>
        protected virtual bool AllowRedraw()
        {
            if (DisplaySize.Width > 0 && DisplaySize.Height > 0 && FormPage.Size.Width > 0 && FormPage.Size.Height > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Adds wpf controls to the main Grid in MiFormsCanvas
        /// CanvasItem during creation 
        /// </summary> 
        internal virtual void Create() { }

        /// <summary>
        /// Redraw the component using wpf elements (like Rectangle) and display them in the DrawingCanvas Canvas
        /// </summary>
        internal virtual void Redraw() { }

        /// <summary>
        /// Removes every wpf element
        /// </summary>
        internal virtual void RemoveDrawingElements() { }
    }

    /// <summary>
    /// Canvas wrapper for one form control. It draws the optional highlight rectangle and provides
    /// the font, focus and placement helpers that the specific wrappers use.
    /// </summary>
    internal class CanvasFormControl : CanvasItem
    {
        protected System.Windows.Shapes.Rectangle _HighlightRectangle;
        internal FormControl FormControl { get; set; }


        /// <summary>
        /// Returns a wrapper for the first type in the chain that the control is an instance of.
        /// FormControl is set before Create, so Create can read it. A Hotspot gets the plain base
        /// wrapper, and any other type gives null, which callers must handle.
        /// </summary>
        internal static CanvasFormControl CreateControl(FormControl formControl)
        {
            TalroVel.MiForms.CTextField textbox = formControl as TalroVel.MiForms.CTextField;
            if (textbox != null)
            {
                CTextField g = new CTextField();
                g.FormControl = textbox;
                g.Create();
                return g;
            }

            TalroVel.MiForms.CheckboxGroup checkboxGroup = formControl as TalroVel.MiForms.CheckboxGroup;
            if (checkboxGroup != null)
            {
                CheckBoxGroup g = new CheckBoxGroup();
                g.FormControl = checkboxGroup;
                g.Create();
                return g;
            }

            TalroVel.MiForms.Freeform freeform = formControl as TalroVel.MiForms.Freeform;
            if (freeform != null)
            {
                Freeform g = new Freeform();
                g.FormControl = freeform;
                g.Create();
                return g;
            }

            TalroVel.MiForms.Picklist picklist = formControl as TalroVel.MiForms.Picklist;
            if (picklist != null)
            {
                Picklist g = new Picklist();
                g.FormControl = picklist;
                g.Create();
                return g;
            }


            TalroVel.MiForms.Hotspot hotspot = formControl as TalroVel.MiForms.Hotspot;
            if (hotspot != null)
            {
                CanvasFormControl g = new CanvasFormControl();
                g.FormControl = hotspot;
                g.Create();
                return g;
            }

            TalroVel.MiForms.InkEdit inkEdit = formControl as TalroVel.MiForms.InkEdit;
            if (inkEdit!= null)
            {
                InkEdit g = new InkEdit();
                g.FormControl = inkEdit;
                g.Create();
                return g;
            }

            TalroVel.MiForms.DynamicLabel dynamicLabel = formControl as TalroVel.MiForms.DynamicLabel;
            if (dynamicLabel != null)
            {
                DynamicLabel g = new DynamicLabel();
                g.FormControl = dynamicLabel;
                g.Create();
                return g;
            }

            TalroVel.MiForms.ImageAnnotation imageAnnotation = formControl as TalroVel.MiForms.ImageAnnotation;
            if (imageAnnotation != null)
            {
                ImageAnnotation g = new ImageAnnotation();
                g.FormControl = imageAnnotation;
                g.Create();
                return g;
            }

            TalroVel.MiForms.FileAttachment fileattachment = formControl as TalroVel.MiForms.FileAttachment;
            if (fileattachment != null)
            {
                FileAttachment g = new FileAttachment();
                g.FormControl = fileattachment;
                g.Create();
                return g;
            }
            TalroVel.MiForms.AudioAnnotation audioAnnotation = formControl as TalroVel.MiForms.AudioAnnotation;
            if (audioAnnotation != null)
            {
                AudioAnnotation g = new AudioAnnotation();
                g.FormControl = audioAnnotation;
                g.Create();
                return g;
            }

            TalroVel.MiForms.Barcode barcode = formControl as TalroVel.MiForms.Barcode;
            if (barcode != null)
            {
                Barcode g = new Barcode();
                g.FormControl = barcode;
                g.Create();
                return g;
            }

            TalroVel.MiForms.Grid grid = formControl as TalroVel.MiForms.Grid;
            if (grid != null)
            {
                Grid g = new Grid();
                g.FormControl = grid;
                g.Create();
                return g;
            }

            TalroVel.MiForms.Region region = formControl as TalroVel.MiForms.Region;
            if (region != null)
            {
                Region g = new Region();
                g.FormControl = region;
                g.Create();
                return g;
            }

            return null;
        }

        /// <summary>
        /// Copies the family, size, bold and italic settings from a System.Drawing font. The size
        /// is the point size times displayRatio, so 10 pt at a ratio of 0.5 gives 5. Bold and
        /// italic are only set when the font has them and are never set back to normal here.
        /// </summary>
        internal static void SetMediaFontFromDrawingFont(System.Windows.Controls.Control windowsControl, System.Drawing.Font drawingFont, double displayRatio)
        {
            windowsControl.FontFamily = new System.Windows.Media.FontFamily(drawingFont.Name);
            windowsControl.FontSize = drawingFont.SizeInPoints * displayRatio;
            if (drawingFont.Bold)
            {
                windowsControl.FontWeight = FontWeights.Bold;
            }
            if (drawingFont.Italic)
            {
                windowsControl.FontStyle = FontStyles.Italic;
            }
        }

        /// <summary>
        /// Does the same as the font overload, but takes the face, size and flags as separate
        /// values for callers that have no font object.
        /// </summary>
        internal static void SetMediaFontFromDrawingFont(System.Windows.Controls.Control windowsControl, string fontFace, double fontSize, bool isBold, bool isItalic, double displayRatio)
        {
            windowsControl.FontFamily = new System.Windows.Media.FontFamily(fontFace);
            windowsControl.FontSize = fontSize * displayRatio;
            if (isBold)
            {
                windowsControl.FontWeight = FontWeights.Bold;
            }
            if (isItalic)
            {
                windowsControl.FontStyle = FontStyles.Italic;
            }
        }

        /// <summary>
        /// TextBlock variant that also maps underline and strikeout, adding them to the block's
        /// TextDecorations.
        /// </summary>
        internal static void SetMediaFontFromDrawingFont(System.Windows.Controls.TextBlock textBlock, System.Drawing.Font drawingFont, double displayRatio)
        {
            textBlock.FontFamily = new System.Windows.Media.FontFamily(drawingFont.Name);
            textBlock.FontSize = drawingFont.SizeInPoints * displayRatio;
            if (drawingFont.Bold)
            {
                textBlock.FontWeight = FontWeights.Bold;
            }
            if (drawingFont.Italic)
            {
                textBlock.FontStyle = FontStyles.Italic;
            }
            if (drawingFont.Underline)
            {
                textBlock.TextDecorations.Add(TextDecorations.Underline);
            }
            if (drawingFont.Strikeout)
            {
                textBlock.TextDecorations.Add(TextDecorations.Strikethrough);
            }
        }

        /// <summary>
        /// A control is drawn only when it has a parent and belongs to the page the canvas is
        /// showing, so fields of other pages leave no elements. After that the base size checks
        /// apply.
        /// </summary>
        protected override bool AllowRedraw()
        {
            if (FormControl.Parent == null)
                return false;

            if (FormControl.ParentPage != CanvasItem.ParentCanvas.FormPage)
                return false;

            return base.AllowRedraw();
        }

        /// <summary>
        /// The highlight rectangle is created and added to the drawing layer once, and later calls
        /// only resize and recolour it. Turning Highlight off removes it. When drawing isn't
        /// allowed, an existing rectangle is left unchanged, and the base Redraw is called in every
        /// case.
        /// </summary>
        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                if (FormControl.Highlight)
                {
                    if (_HighlightRectangle == null)
                    {
                        _HighlightRectangle = new Rectangle();
                        CanvasItem.ParentCanvas.AddDrawingElement(_HighlightRectangle, 1);
                    }
                    // The rectangle starts one unit up and left of the scaled field and is two
                    // units larger, so it reaches one unit past the field on every side. Example:
                    // X 100, width 40 and ratio 0.5 give a left edge of 49 and a width of 22.
                    _HighlightRectangle.Margin = new Thickness(FormControl.Position.X * CanvasItem.WidthRatio - 1, FormControl.Position.Y * CanvasItem.HeightRatio - 1, 0, 0);
                    _HighlightRectangle.Width = (FormControl.Size.Width * CanvasItem.WidthRatio) + 2;
                    _HighlightRectangle.Height = (FormControl.Size.Height * CanvasItem.HeightRatio) + 2;
                    _HighlightRectangle.Stroke = new SolidColorBrush(TalroVel.MiForms.Canvas.Canvas.DrawingColorToMediaColor( FormControl.HighlightRectangleColor));
                    _HighlightRectangle.StrokeThickness = 2;
                    _HighlightRectangle.Fill = new SolidColorBrush(TalroVel.MiForms.Canvas.Canvas.DrawingColorToMediaColor(FormControl.HighlightColor));


                }
                else if (_HighlightRectangle != null)
                {
                    // Setting the field to null after removal lets a later Redraw with Highlight
                    // on create and add a fresh rectangle.
                    CanvasItem.ParentCanvas.RemoveDrawingElement(_HighlightRectangle);
                    _HighlightRectangle = null;
                } 
            }

           
            base.Redraw();
        }

        /// <summary>
        /// Takes the highlight rectangle off the canvas. A later Redraw adds a new one if Highlight
        /// is still set.
        /// </summary>
        internal override void RemoveDrawingElements()
        {
            if (_HighlightRectangle != null)
            {
                CanvasItem.ParentCanvas.RemoveDrawingElement(_HighlightRectangle);
                _HighlightRectangle = null;
            }

            base.RemoveDrawingElements();
        }

        /// <summary>
        /// Default for wrappers without their own focus handling: never focused.
        /// </summary>
        internal virtual bool Focused()
        {
            return false;
        }

        /// <summary>
        /// A control of the field that gets the keyboard focus moves the component's focus to the
        /// field, unless it is there already, and has it shown.
        /// </summary>
        protected void TakeFocus()
        {
            // The call is skipped when the field already holds the focus, so SetFocus isn't
            // repeated on every keyboard focus event. ShowFocus is set before SetFocus, so the
            // moved focus is shown.
            if (!ReferenceEquals(FormControl.ParentForm.LoadedForm.FocusControl, FormControl))
            {
                FormControl.ParentForm.LoadedForm.Component.ShowFocus = true;
                FormControl.ParentForm.LoadedForm.Component.SetFocus(FormControl);
            }
        }

        /// <summary>
        /// Puts a control of the control layer over the field at its scaled position.
        /// </summary>
        protected void PlaceOverField(FrameworkElement xElement)
        {
            // Example: X 200, width 300 and ratio 0.5 give a position of 100 and a width of 150.
            // On a page image 200 wide the width is cut to 100, and a field whose scaled X is 250
            // gets a width of 0.
            System.Windows.Point position = new System.Windows.Point(FormControl.Position.X * CanvasItem.WidthRatio, FormControl.Position.Y * CanvasItem.HeightRatio);
            System.Windows.Point size = new System.Windows.Point(FormControl.Size.Width * CanvasItem.WidthRatio, FormControl.Size.Height * CanvasItem.HeightRatio);

            // The control layer is not the page item container, so the container's margin is
            // added to line the control up with the page image.
            xElement.Margin = new Thickness(position.X + CanvasItem.ParentCanvas.icPage.Margin.Left, position.Y + CanvasItem.ParentCanvas.icPage.Margin.Top, 0, 0);
            // Clipped so the control never reaches past the right or bottom edge of the page
            // image, and clamped to 0 when the field starts beyond that edge.
            xElement.Width = Math.Max(Math.Min(size.X, CanvasItem.ParentCanvas.imgPage.Width - position.X), 0);
            xElement.Height = Math.Max(Math.Min(size.Y, CanvasItem.ParentCanvas.imgPage.Height - position.Y), 0);
        }
    }

    internal class FileAttachment : CanvasFormControl
    {
        /// <summary>
        /// Created on the first allowed Redraw, then reused and only repositioned on later calls.
        /// </summary>
        private System.Windows.Controls.ListView _ListView;

        /// <summary>
        /// The list goes into the control layer, not the drawing layer used for the highlight. The
        /// base Redraw then handles the highlight.
        /// </summary>
        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                if (_ListView == null)
                {
                    _ListView = new ListView();
                    CanvasItem.ParentCanvas.AddControlElement(_ListView);
                }

                PlaceOverField(_ListView);
            }


            base.Redraw();
        }
    }
}
