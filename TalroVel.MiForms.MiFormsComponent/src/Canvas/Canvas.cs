/*
 * Shows one form page as layered WPF content and turns user input on it into form-level strokes
 * and events. There are four layers: a background image (imgPage), an ink layer (icPage), a panel
 * of control visuals (canPage), and a scroll viewer (svPage) whose scale transform (scalePage)
 * provides zoom. Setting FormPage clears the old page, loads the background image, builds canvas
 * items and ink wrappers from the page's controls and ink data, then redraws them. Touch, mouse
 * and stylus handlers convert screen positions into page coordinates using the size of imgPage and
 * the page size. They hit-test the form and raise TouchData, MouseData, DataErase, StrokeCollected
 * and StrokeErased. The shared fields _touchDownCount, _StylusDown and _ForceErase decide the ink
 * editing mode between events, and most internal methods marshal onto the Dispatcher thread before
 * touching the visuals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalroVel.MiForms.Canvas.Controls;

namespace TalroVel.MiForms.Canvas
{
    internal partial class Canvas : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Width in pixels of the band along the right and bottom edges where touches are treated
        /// as scroll-bar input rather than page input. It also serves as the top margin when
        /// auto-scrolling to a focused control.
        /// </summary>
        private const int SCROLLBARTOUCH_OFFSET = 20;
        /// <summary>
        /// Converts between the form's pen width and the WPF ink drawing width. Pen widths are
        /// divided by it when a pen is set, and stroke widths are multiplied by it when a stroke is
        /// captured, so the round trip returns the original width. For example, a width of 52.9166…
        /// becomes 2.
        /// </summary>
        private const double PEN_WIDTH_DIVISOR = 26.45833333333334;
        /// <summary>
        /// The combo box whose drop-down is currently open, if any. Redraw and the first touch on a
        /// page close its popup and set this field back to null.
        /// </summary>
        internal System.Windows.Controls.ComboBox _PoppedCombo;
        internal RenderType _RenderType = RenderType.RawInk;
        /// <summary>
        /// Canvas items for the page's non-region controls, keyed by their FormControl.
        /// Hashtable.Add throws on a duplicate key, so each FormControl can be added only once per
        /// page.
        /// </summary>
        private readonly Hashtable _Items = new Hashtable();
        /// <summary>
        /// Wrappers for page-level ink. Each one pairs a form Stroke (MFStroke) with its WPF stroke
        /// (CanvasStroke), and the erase and remove paths find entries by comparing references.
        /// </summary>
        private readonly List<Controls.CanvasInkStroke> _Ink = new List<Controls.CanvasInkStroke>();
        /// <summary>
        /// Region canvas items are kept apart from _Items. This lets RedrawControls draw them after
        /// all other items and ink.
        /// </summary>
        private readonly Hashtable _Regions = new Hashtable(); // Collection of Region Items
        private FormPage _FormPage;
        private bool _ShowPageButtons = true;
        private MiFormsComponent.FitType _FitTo;
        private bool _InkEnabled = true;
        /// <summary>
        /// True while SetEraseMode(true) is in effect. Touch, mouse-up and stylus-hover handlers
        /// then return early, so they cannot switch the ink layer out of EraseByStroke.
        /// </summary>
        private bool _ForceErase = false;
        /// <summary>
        /// One-shot flag set by ScrollToTop and ScrollToLeft. The next ScrollChanged from svPage
        /// clears it and skips both the zoom-anchor correction and the _LastScrollChange update.
        /// </summary>
        private bool _PreventScrollHandling = false;
        internal event CanvasExceptionEventHandler CanvasException;
        public event TouchGestureEventHandler TouchGestureEvent;
        private System.Windows.Shapes.Rectangle _FocusRectangle;
        private FormControl _FocusedControl;
        /// <summary>
        /// Starts at MinValue so that the first check in ShowNextPageButton finds more than 1000 ms
        /// have passed.
        /// </summary>
        private DateTime _LastScrollChange = DateTime.MinValue;
        /// <summary>
        /// Translucent black fill (alpha 65) for the blinking text cursor. The key frames in
        /// ShowCTextCursor return to this same colour.
        /// </summary>
        private System.Windows.Media.SolidColorBrush _CTextCursorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(65, 0, 0, 0));
        private System.Windows.Shapes.Rectangle _CTextCursorRectangle;
        private bool _Loaded;
        /// <summary>
        /// Component is assigned and the touch handlers are attached before InitializeComponent
        /// builds the XAML layers.
        /// </summary>
        internal Canvas(MiFormsComponent mfc)
        {
            this.Component = mfc;
            AttachTouch();
            InitializeComponent();
        }

        /// <summary>
        /// While a stylus is down, this marks bring-into-view requests as handled. That stops the
        /// scroll viewer from jumping to a newly focused element in the middle of a stroke.
        /// </summary>
        private void CanPage_RequestBringIntoView(object sender, System.Windows.RequestBringIntoViewEventArgs e)
        {
            // Stops messing up when dragging stylus
            if (_StylusDown)
                e.Handled = true;
        }

        private void AttachTouch()
        {
            this.TouchDown += canPage_TouchDown;
            this.TouchUp += canPage_TouchUp;
        }

        /// <summary>
        /// Detaches the canvas from its owner. It also clears the static CanvasItem.ParentCanvas,
        /// which FocusWidth and FocusColor rely on. Setting FormPage to null goes through
        /// SetFormPage, which clears items, ink, focus and the background image.
        /// </summary>
        internal void Cleanup()
        {
            _PoppedCombo = null;
            TalroVel.MiForms.Canvas.Controls.CanvasItem.ParentCanvas = null;
            this.Component = null;
            this.FormPage = null;
        }

        /// <summary>
        /// Copies the four ARGB channels unchanged from a System.Drawing colour to a WPF colour.
        /// DrawingColorFromMediaColor below does the reverse copy.
        /// </summary>
        internal static System.Windows.Media.Color DrawingColorToMediaColor(System.Drawing.Color drawingColor)
        {
            return System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
        }

        /// <summary>
        /// Turns the form's transparency into WPF alpha by computing 255 minus transparency.
        /// Transparency 0 gives alpha 255, which is opaque, and 190 gives 65. A transparency above
        /// 255 makes the difference negative, and Convert.ToByte then throws OverflowException.
        /// </summary>
        internal static System.Windows.Media.Color MFColorToMediaColor(Color miformsColor, uint transparency)
        {
            return System.Windows.Media.Color.FromArgb(Convert.ToByte(255 - transparency), Convert.ToByte(miformsColor.Red), Convert.ToByte(miformsColor.Green), Convert.ToByte(miformsColor.Blue));
        }

        internal static System.Drawing.Color DrawingColorFromMediaColor(System.Windows.Media.Color mediaColor)
        {
            return System.Drawing.Color.FromArgb((int)mediaColor.A, (int)mediaColor.R, (int)mediaColor.G, (int)mediaColor.B);
        }

        /// <summary>
        /// Inverse of MFColorToMediaColor, returning alpha as transparency through the out
        /// parameter. For example, alpha 65 becomes transparency 190 and alpha 255 becomes 0.
        /// Because alpha is a byte, the result always falls between 0 and 255.
        /// </summary>
        internal static Color MediaColorToMFColor(System.Windows.Media.Color mediaColor, out uint colorTransprency)
        {
            colorTransprency = Convert.ToUInt32(255 - mediaColor.A);
            return new Color(mediaColor.R, mediaColor.G, mediaColor.B);
        }

        internal MiFormsComponent Component { get; set; }

        /// <summary>
        /// Returns the touch counter to zero so that the next TouchDown hit-tests the page again.
        /// It is called on page changes and size changes, where a missed TouchUp could otherwise
        /// leave the count stuck above zero.
        /// </summary>
        internal void ResetTouchCounters()
        {
            _touchDownCount = 0;
        }

        internal System.Windows.Controls.ComboBox PoppedCombo
        {
            set
            {
                _PoppedCombo = value;
            }
        }

        /// <summary>
        /// Changing the render type rebuilds every canvas item and ink wrapper for the current
        /// page, so they are created again under the new type. If no page is loaded, only the value
        /// is stored.
        /// </summary>
        internal RenderType RenderType
        {
            get
            {
                return _RenderType;
            }
            set
            {
                _RenderType = value;
                if (_FormPage is object)
                {
                    ClearControls();
                    ClearInk();
                    CreateCanvasItems();
                    Redraw();
                }
            }
        }

        /// <summary>
        /// Adds an overlay element to the ink layer only if it is not there already, so callers
        /// such as ShowCTextCursor can call this on every update. When no z-index is given, the
        /// element gets 100.
        /// </summary>
        internal void AddDrawingElement(System.Windows.FrameworkElement element, int? zIndex = default)
        {
            if (!icPage.Children.Contains(element))
            {
                icPage.Children.Add(element);
                if (zIndex.HasValue)
                {
                    System.Windows.Controls.Panel.SetZIndex(element, zIndex.Value);
                }
                else
                {
                    System.Windows.Controls.Panel.SetZIndex(element, 100);
                }
            }
        }

        internal void RemoveDrawingElement(System.Windows.FrameworkElement element)
        {
            if (icPage.Children.Contains(element))
            {
                icPage.Children.Remove(element);
            }
        }

        private void AddCanvasStroke_Private(System.Windows.Ink.Stroke stroke)
        {
            if (!icPage.Strokes.Contains(stroke))
            {
                icPage.Strokes.Add(stroke);
            }
        }

        /// <summary>
        /// May be called from any thread. Off the UI thread the add is done synchronously through
        /// Dispatcher.Invoke, and the duplicate check inside still applies.
        /// </summary>
        internal void AddCanvasStroke(System.Windows.Ink.Stroke stroke)
        {
            if (this.Dispatcher.CheckAccess())
            {
                AddCanvasStroke_Private(stroke);
            }
            else
            {
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => AddCanvasStroke_Private(stroke)));
            }
        }

        /// <summary>
        /// Unlike strokes collected through input, this adds the wrapper to _Ink and draws it
        /// immediately.
        /// </summary>
        internal void AddInk(Controls.CanvasInkStroke inkStroke)
        {
            _Ink.Add(inkStroke);
            inkStroke.Redraw();
        }

        internal System.Windows.Controls.UIElementCollection ControlElements()
        {
            return canPage.Children;
        }

        /// <summary>
        /// Inserts at Count - 1 so the element that is currently last in canPage stays last, after
        /// all added controls. With an empty canPage the index becomes -1 and Insert throws
        /// ArgumentOutOfRangeException, so at least one child must already exist.
        /// </summary>
        internal void AddControlElement(System.Windows.FrameworkElement element)
        {
            if (!canPage.Children.Contains(element))
            {
                canPage.Children.Insert(canPage.Children.Count - 1, element);
            }
        }

        internal void RemoveControlElement(System.Windows.FrameworkElement element)
        {
            if (canPage.Children.Contains(element))
            {
                canPage.Children.Remove(element);
            }
        }

        private void RemoveCanvasStroke_Private(System.Windows.Ink.Stroke stroke)
        {
            if (icPage.Strokes.Contains(stroke))
            {
                icPage.Strokes.Remove(stroke);
            }
        }

        internal void RemoveCanvasStroke(System.Windows.Ink.Stroke stroke)
        {
            if (this.Dispatcher.CheckAccess())
            {
                RemoveCanvasStroke_Private(stroke);
            }
            else
            {
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => RemoveCanvasStroke_Private(stroke)));
            }
        }

        /// <summary>
        /// Removes the WPF stroke from the ink layer and then drops the first _Ink wrapper whose
        /// CanvasStroke is that same reference. Wrappers that have no CanvasStroke are never
        /// matched.
        /// </summary>
        internal void RemoveStroke(System.Windows.Ink.Stroke stroke)
        {
            RemoveCanvasStroke(stroke);
            CanvasInkStroke inkToRemove = null;
            foreach (CanvasInkStroke inkStroke in _Ink)
            {
                if (ReferenceEquals(inkStroke.CanvasStroke, stroke))
                {
                    inkToRemove = inkStroke;
                    break;
                }
            }

            if (inkToRemove is object)
            {
                _Ink.Remove(inkToRemove);
            }
        }

        /// <summary>
        /// Does nothing when the same page reference is set again. Otherwise it clears the canvas
        /// while _FormPage still points at the old page, then sets both the instance field and the
        /// static CanvasItem.FormPage to the new page, and finally builds and draws the new page. A
        /// null page just leaves the image empty.
        /// </summary>
        private void SetFormPage(FormPage formPage)
        {
            if (!ReferenceEquals(_FormPage, formPage))
            {
                ResetTouchCounters();
                LogTouch(false, "A new form page was displayed");
                ClearCanvas();
                _FormPage = formPage;
                CanvasItem.FormPage = formPage;
                if (_FormPage is object)
                {
                    SetImageFromFormPage();
                    CreateCanvasItems();
                    Redraw();
                }
                else
                {
                    imgPage.Source = null;
                }
            }
        }

        /// <summary>
        /// The setter marshals to the UI thread synchronously, so the page is fully built when the
        /// setter returns.
        /// </summary>
        internal FormPage FormPage
        {
            get
            {
                return _FormPage;
            }
            set
            {
                if (this.Dispatcher.CheckAccess())
                {
                    SetFormPage(value);
                }
                else
                {
                    this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => SetFormPage(value)));
                }
            }
        }

        internal bool LockCanvasToControlSize { get; set; }

        internal bool ShowPageButtons
        {
            get
            {
                return _ShowPageButtons;
            }
            set
            {
                _ShowPageButtons = value;
            }
        }

        /// <summary>
        /// Only a change of value triggers re-layout. Setting the current fit again does not
        /// recompute the canvas size.
        /// </summary>
        internal MiFormsComponent.FitType FitTo
        {
            get
            {
                return _FitTo;
            }
            set
            {
                if (!(_FitTo == value))
                {
                    _FitTo = value;
                    HandleSizeChange();
                }
            }
        }

        /// <summary>
        /// Maps the form pen onto the ink layer's default attributes with a round tip and equal
        /// width and height. A pen width of 52.9166… gives a 2-unit tip. The same attributes are
        /// read back when touch and mouse handlers build hit-test strokes.
        /// </summary>
        private void InternalSetPen(Pen drawingPen)
        {
            icPage.DefaultDrawingAttributes.Color = MFColorToMediaColor(drawingPen.Color, drawingPen.Transparency);
            icPage.DefaultDrawingAttributes.Height = drawingPen.Width/ PEN_WIDTH_DIVISOR; 
            icPage.DefaultDrawingAttributes.Width = icPage.DefaultDrawingAttributes.Height;
            icPage.DefaultDrawingAttributes.StylusTip = System.Windows.Ink.StylusTip.Ellipse;
            icPage.DefaultDrawingAttributes.IsHighlighter = drawingPen.HighlighterMode;
        }

        internal void SetPen(Pen drawingPen)
        {
            if (this.Dispatcher.CheckAccess())
            {
                InternalSetPen(drawingPen);
            }
            else
            {
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => InternalSetPen(drawingPen)));
            }
        }

        /// <summary>
        /// Erase mode uses the eraser cursor from the assembly's resources and stroke erasing.
        /// Leaving erase mode restores Ink or None depending on InkEnabled, so erase mode never
        /// re-enables ink that was turned off.
        /// </summary>
        internal void SetEraseMode(bool eraseMode)
        {
            if (eraseMode)
            {
                icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.EraseByStroke;
                var eraserCursor = System.Windows.Application.GetResourceStream(new System.Uri("/TalroVel.MiForms.MiFormsComponent;component/Canvas/Images/eraser.cur", System.UriKind.Relative));
                icPage.Cursor = new System.Windows.Input.Cursor(eraserCursor.Stream);
                _ForceErase = true;
            }
            else
            {
                _ForceErase = false;
                icPage.Cursor = System.Windows.Input.Cursors.Arrow;
                if (InkEnabled)
                {
                    icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
                }
                else
                {
                    icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
                }
            }
        }

        /// <summary>
        /// Disabling ink turns the canvas into a pointer surface with a hand cursor. It redraws the
        /// active form's focus without scrolling and restores the text cursor for text fields.
        /// Enabling ink clears focus and the cursor, and it keeps EraseByStroke if that mode is
        /// active.
        /// </summary>
        internal bool InkEnabled
        {
            get
            {
                return _InkEnabled;
            }
            set
            {
                if (!_InkEnabled.Equals(value))
                {
                    _InkEnabled = value;
                    if (!_InkEnabled)
                    {
                        icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
                        icPage.Cursor = System.Windows.Input.Cursors.Hand;
                        if (Component is object)
                        {
                            if (Component.ActiveForm is object)
                            {
                                SetFocus(Component.ActiveForm.FocusControl, false);
                                if (Component.ActiveForm.FocusControl is CTextField)
                                    ShowCTextCursor(Component.ActiveForm.FocusControl as CTextField);
                            }
                        }
                    }
                    else
                    {
                        if (icPage.EditingMode != System.Windows.Controls.InkCanvasEditingMode.EraseByStroke)
                        {
                            icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
                        }
                        ClearFocus();
                        HideCTextCursor();
                    }
                }
            }
        }

        private static int _FocusWidth = 2;
        private static System.Windows.Media.Color _FocusColor = System.Windows.Media.Colors.Blue;
        private static System.Windows.Media.SolidColorBrush _FocusBrush = new System.Windows.Media.SolidColorBrush(_FocusColor);

        /// <summary>
        /// The setter redraws through the static CanvasItem.ParentCanvas. That field is set in
        /// Canvas_Loaded and cleared by Cleanup, so the setter needs a loaded canvas.
        /// </summary>
        internal static int FocusWidth
        {
            get
            {
                return _FocusWidth;
            }
            set
            {
                _FocusWidth = value;
                CanvasItem.ParentCanvas.Redraw();
            }
        }

        /// <summary>
        /// A new colour replaces the shared brush and then redraws through CanvasItem.ParentCanvas.
        /// This has the same loaded-canvas requirement as FocusWidth.
        /// </summary>
        internal static System.Windows.Media.Color FocusColor
        {
            get
            {
                return _FocusColor;
            }
            set
            {
                _FocusColor = value;
                SetupFocusBrush();
                CanvasItem.ParentCanvas.Redraw();
            }
        }

        private static void SetupFocusBrush()
        {
            _FocusBrush = new System.Windows.Media.SolidColorBrush(_FocusColor);
        }

        /// <summary>
        /// The flag is raised before scrolling so that the resulting ScrollChanged is not treated
        /// as a zoom that needs anchoring.
        /// </summary>
        internal void ScrollToTop()
        {
            _PreventScrollHandling = true;
            if (this.Dispatcher.CheckAccess())
            {
                svPage.ScrollToTop();
            }
            else
            {
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => svPage.ScrollToTop()));
            }
        }

        internal void ScrollToLeft()
        {
            _PreventScrollHandling = true;
            if (this.Dispatcher.CheckAccess())
            {
                svPage.ScrollToLeftEnd();
            }
            else
            {
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => svPage.ScrollToLeftEnd()));
            }
        }

        /// <summary>
        /// Carries a stroke with a single point in page coordinates from a touch that landed on a
        /// non-freeform control.
        /// </summary>
        internal class TouchDataEventArgs : EventArgs
        {

            internal Stroke Stroke { get; set; }

            public TouchDataEventArgs(Stroke mfStroke)
            {
                Stroke = mfStroke;
            }
        }

        internal delegate void TouchDataEventHandler(object sender, TouchDataEventArgs e);

        internal delegate void MouseDataEventHandler(object sender, MouseDataEventArgs e);

        /// <summary>
        /// Carries a stroke with a single point in page coordinates from a left mouse press on a
        /// non-freeform control.
        /// </summary>
        internal class MouseDataEventArgs : EventArgs
        {

            internal Stroke Stroke { get; set; }

            public MouseDataEventArgs(Stroke mfStroke)
            {
                Stroke = mfStroke;
            }
        }

        /// <summary>
        /// Chooses the highest-resolution background image of the page, starting from -1 so that an
        /// image with resolution 0 still qualifies. When two images tie, the first one is kept
        /// because the comparison is strict.
        /// </summary>
        private void SetImageFromFormPage()
        {
            double maxResolution = -1.0d;
            BackgroundImage backgroundImageToUse = null;
            foreach (BackgroundImage backgroundImage in _FormPage.BackgroundImages)
            {
                if ((backgroundImage.Resolution > maxResolution))
                {
                    maxResolution = backgroundImage.Resolution;
                    backgroundImageToUse = backgroundImage;
                }
            }

            Form form = null;

            // When the page has no image of its own, a subform template on the parent form is
            // searched. The template whose FormID matches supplies an attachment, which is parsed
            // as UTF-8 form text. Its page at Number - 1 provides the images, so page Number is
            // treated as one-based.
            if ((backgroundImageToUse is null))
            {
                // No background image in this form - try the "form template"
                Form fr = _FormPage.ParentForm.ParentForm;
                if (fr is object)
                {
                    foreach (SubformTemplate subformTemplate in fr.SubformTemplates)
                    {
                        if ((subformTemplate.FormID == _FormPage.ParentForm.FormID))
                        {
                            foreach (AttachmentData attachment in fr.Attachments)
                            {
                                if ((attachment.ID == subformTemplate.AttachmentID))
                                {
                                    form = new Form();
                                    form.Load(new string(System.Text.Encoding.UTF8.GetChars(attachment.BinaryData)));
                                    if ((form.Pages.Count > 0))
                                    {
                                        FormPage formPage = (FormPage)form.Pages[(int)_FormPage.Number - 1];
                                        foreach (BackgroundImage rt in formPage.BackgroundImages)
                                        {
                                            if ((rt.Resolution > maxResolution))
                                            {
                                                maxResolution = (double)rt.Resolution;
                                                backgroundImageToUse = rt;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if ((backgroundImageToUse is object))
            {
                var image = new System.Windows.Media.Imaging.BitmapImage();
                // Reads the image from a file when ImageFile is not empty, and otherwise decodes
                // the Base64 Contents.
                var pageImageAsBytes = backgroundImageToUse.ImageFile != "" ? System.IO.File.ReadAllBytes(backgroundImageToUse.ImageFile) : Convert.FromBase64String(backgroundImageToUse.Contents);
                using (var byteStream = new System.IO.MemoryStream(pageImageAsBytes))
                {
                    image.BeginInit();
                    image.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat;
                    // OnLoad decodes the whole image during EndInit. That lets the memory stream
                    // be disposed as soon as the using block ends.
                    image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    image.UriSource = null;

                    image.StreamSource = byteStream;
                    image.EndInit();
                }

                // Locks the image and make it read-only. If the image is flagged as frozen, it cannot be unfrozen or modified.
                image.Freeze();

                imgPage.Source = image;
                imgPage.Stretch = System.Windows.Media.Stretch.Fill;
                // Re-layout runs only when an image was found. A page without any image leaves
                // imgPage.Source unchanged at this point, and SetFormPage has already cleared it.
                HandleSizeChange();
            }

            // Closes the temporary template form after its image data has been copied into the
            // bitmap.
            if (form is object)
                form.Close();
        }

        /// <summary>
        /// Builds a canvas item for each page control that CanvasFormControl.CreateControl accepts.
        /// Regions go to _Regions, everything else to _Items, and null results are skipped. Each
        /// stored ink stroke is then wrapped in a CanvasInkStroke without being drawn. Redraw draws
        /// them afterwards.
        /// </summary>
        private void CreateCanvasItems()
        {
            foreach (FormControl formControl in _FormPage.Controls)
            {
                var canvasItem = CanvasFormControl.CreateControl(formControl);
                if (canvasItem is object)
                {
                    if (canvasItem is TalroVel.MiForms.Canvas.Controls.Region)
                    {
                        _Regions.Add(formControl, canvasItem);
                    }
                    else
                    {
                        _Items.Add(formControl, canvasItem);
                    }
                }
            }

            foreach (InkData inkData in _FormPage.InkData)
            {
                foreach (Stroke cabInkStroke in inkData.Strokes)
                {
                    var canvasInkStroke = new CanvasInkStroke();
                    canvasInkStroke.MFStroke = cabInkStroke;
                    _Ink.Add(canvasInkStroke);
                }
            }
        }

        /// <summary>
        /// Publishes this canvas as the static parent for all canvas items. _Loaded lets
        /// Canvas_SizeChanged start resizing layers only after loading has finished.
        /// </summary>
        private void Canvas_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Focusable = true;
            this.IsTabStop = true;
            CanvasItem.ParentCanvas = this;
            _Loaded = true;
            tcContext.ItemChosen += tcContext_ItemChosen;
        }

        private void tcContext_ItemChosen(object sender, EventArgs e)
        {
        }

        private void canPage_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void UC_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            HandleSizeChange();
        }

        /// <summary>
        /// Sizes the ink layer and the image to canPage's actual size. Because the image stretches
        /// to Fill, imgPage.Width and imgPage.Height define the scale that every input handler uses
        /// to map screen points to page units.
        /// </summary>
        private void Canvas_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (_Loaded)
            {
                icPage.Width = canPage.ActualWidth;
                icPage.Height = canPage.ActualHeight;
                imgPage.Width = canPage.ActualWidth;
                imgPage.Height = canPage.ActualHeight;
                double viewableWidth = this.ActualWidth;
                if (svPage.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
                {
                    viewableWidth -= System.Windows.SystemParameters.VerticalScrollBarWidth;
                }

                Redraw();
            }
        }

        /// <summary>
        /// Sizes the scroll viewer to the control and the canvas according to the lock setting or
        /// FitTo. The page navigation buttons are hidden first, so any width they took from the
        /// canvas is given back before it is recomputed.
        /// </summary>
        private void HandleSizeChange()
        {
            HideNextPageButton();
            HidePrevPageButton();
            svPage.Width = this.ActualWidth;
            svPage.Height = this.ActualHeight;
            if (LockCanvasToControlSize)
            {
                canPage.Width = this.ActualWidth;
                canPage.Height = this.ActualHeight;
            }
            else
            {
                // With no page loaded the size is 0 by 0. The ratios then work out as 0/0, which
                // is NaN, and WPF treats a NaN height or width as automatic.
                System.Windows.Size pageSize = _FormPage is object ? new System.Windows.Size(_FormPage.Size.Width, _FormPage.Size.Height) : new System.Windows.Size();
                // Fit to width keeps the page's aspect ratio. For a 1000 by 1400 page in a control
                // 800.7 wide, the width is 800 and the height floor(800 × 1.4) = 1120. If 1120 is
                // taller than the control, a vertical scroll bar will appear, so the width is
                // reduced by the scroll bar width and the height is computed again.
                if (FitTo == MiFormsComponent.FitType.Width)
                {
                    canPage.Width = Math.Floor(this.ActualWidth);
                    canPage.Height = Math.Floor(canPage.Width * (pageSize.Height / pageSize.Width));
                    if (canPage.Height > this.ActualHeight)
                    {
                        canPage.Width = Math.Floor(this.ActualWidth - System.Windows.SystemParameters.VerticalScrollBarWidth);
                        canPage.Height = Math.Floor(canPage.Width * (pageSize.Height / pageSize.Width));
                    }
                }
                else if (FitTo == MiFormsComponent.FitType.Height)
                {
                    // Fit to height follows the same pattern from the height. When a horizontal
                    // scroll bar is showing, its height is taken off before the width is derived.
                    canPage.Height = Math.Floor(this.ActualHeight);
                    canPage.Width = Math.Floor(canPage.Height * (pageSize.Width / pageSize.Height));
                    if (svPage.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
                    {
                        canPage.Height = Math.Floor(this.ActualHeight - System.Windows.SystemParameters.HorizontalScrollBarHeight);
                        canPage.Width = Math.Floor(canPage.Height * (pageSize.Width / pageSize.Height));
                    }
                }
                else
                {
                    canPage.Height = Math.Floor(this.ActualHeight);
                    canPage.Width = Math.Floor(this.ActualWidth);
                }
            }

            ResetTouchCounters();
            LogTouch(false, "Size changed!");
        }

        /// <summary>
        /// Removes everything the page put on screen. The order is the text cursor, the control
        /// visuals, the ink visuals, then the focus rectangle, and finally the background image.
        /// </summary>
        internal void ClearCanvas()
        {
            HideCTextCursor();
            ClearControls();
            ClearInk();
            ClearFocus();
            imgPage.Source = null;
        }

        /// <summary>
        /// Each item removes its own drawing elements before the tables are cleared, so no visuals
        /// are left behind without an owner.
        /// </summary>
        private void ClearControls()
        {
            if (_Items is object)
            {
                foreach (CanvasItem item in _Items.Values)
                {
                    item.RemoveDrawingElements();
                }
                _Items.Clear();
                foreach (Controls.Region region in _Regions.Values)
                {
                    region.RemoveDrawingElements();
                }
                _Regions.Clear();
            }
        }

        /// <summary>
        /// Removes the focus rectangle and forgets the focused control. Keyboard focus moves to the
        /// scroll viewer so no control element keeps it.
        /// </summary>
        private void ClearFocus_Private()
        {
            if (_FocusRectangle is object)
            {
                RemoveDrawingElement(_FocusRectangle);
                _FocusRectangle = null;
            }

            svPage.Focus();
            _FocusedControl = null;
        }

        internal void ClearFocus()
        {
            if (this.Dispatcher.CheckAccess())
            {
                ClearFocus_Private();
            }
            else
            {
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => ClearFocus_Private()));
            }
        }

        /// <summary>
        /// Each ink wrapper removes its visuals before the list is emptied. The page's stored ink
        /// data is not changed.
        /// </summary>
        private void ClearInk()
        {
            if (_Ink is object)
            {
                foreach (CanvasInkStroke inkStroke in _Ink)
                {
                    inkStroke.RemoveDrawingElements();
                }
            }

            _Ink.Clear();
        }

        /// <summary>
        /// Clears the field before closing the popup so the combo is not closed twice. A combo
        /// whose template is null is dropped without any popup being closed.
        /// </summary>
        private void HidePoppedCombo()
        {
            var cb = _PoppedCombo;
            _PoppedCombo = null;
            if (cb.Template is null)
                return;
            if (cb.Template.FindName("PART_Popup", cb) is System.Windows.Controls.Primitives.Popup popup)
            {
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Closes any open combo drop-down, redraws every item, then applies focus to the same
        /// control again without scrolling. That keeps the focus rectangle in line with the new
        /// scale.
        /// </summary>
        internal void Redraw()
        {
            if (!(_PoppedCombo is null))
            {
                HidePoppedCombo();
            }

            RedrawControls();
            SetFocus(_FocusedControl, false);
        }

        internal void RedrawControl(FormControl formControl)
        {
            if (this.Dispatcher.CheckAccess())
            {
                RedrawControlInternal(formControl);
            }
            else
            {
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => RedrawControlInternal(formControl)));
            }
        }

        /// <summary>
        /// Refreshes the shared static DisplaySize from the current image size before redrawing,
        /// because that size may have changed since the last redraw. Controls that have no canvas
        /// item are ignored.
        /// </summary>
        private void RedrawControlInternal(FormControl formControl)
        {
            CanvasItem.DisplaySize = new System.Windows.Size(imgPage.Width, imgPage.Height);
            if (_Items.ContainsKey(formControl))
            {
                ((CanvasItem)_Items[formControl]).Redraw();
            }
            else if (_Regions.ContainsKey(formControl))
            {
                var rv = (Controls.Region)_Regions[formControl];
                rv.Redraw();
            }
        }

        /// <summary>
        /// Asks the control's canvas item whether it holds focus. Controls on another page, or
        /// controls without an item, return false.
        /// </summary>
        internal bool Focused(FormControl formControl)
        {
            CanvasItem.DisplaySize = new System.Windows.Size(imgPage.Width, imgPage.Height);
            if (_Items.ContainsKey(formControl))
            {
                return ((CanvasFormControl)_Items[formControl]).Focused();
            }
            else if (_Regions.ContainsKey(formControl))
            {
                var rv = (Controls.Region)_Regions[formControl];
                return rv.Focused();
            }

            return false;
        }

        /// <summary>
        /// Throws away all page ink wrappers and rebuilds them from the page's InkData. Unlike
        /// CreateCanvasItems, it draws every wrapper straight away.
        /// </summary>
        internal void RefreshPageInk()
        {
            ClearInk();
            foreach (InkData inkData in _FormPage.InkData)
            {
                foreach (Stroke cabInkStroke in inkData.Strokes)
                {
                    var canvasInkStroke = new CanvasInkStroke();
                    canvasInkStroke.MFStroke = cabInkStroke;
                    _Ink.Add(canvasInkStroke);
                }
            }

            foreach (CanvasInkStroke inkStroke in _Ink)
            {
                inkStroke.Redraw();
            }
        }

        /// <summary>
        /// Items are drawn first, then page ink, then regions. Regions are added last, so they come
        /// after items and ink in the visual tree.
        /// </summary>
        private void RedrawControls()
        {
            CanvasItem.DisplaySize = new System.Windows.Size(imgPage.Width, imgPage.Height);
            foreach (CanvasItem item in _Items.Values)
            {
                if (item is object)
                {
                    item.Redraw();
                }
            }

            foreach (CanvasInkStroke inkStroke in _Ink)
            {
                inkStroke.Redraw();
            }
            foreach (Controls.Region region in _Regions.Values)
            {
                region.Redraw();
            }
        }

        /// <summary>
        /// Off the UI thread this method re-invokes itself through the Dispatcher, and the call
        /// then takes the private path on the UI thread.
        /// </summary>
        internal void SetFocus(FormControl formControl, bool autoScroll)
        {
            if (this.Dispatcher.CheckAccess())
            {
                SetFocusPrivate(formControl, autoScroll);
            }
            else
            {
                this.Dispatcher.Invoke(new System.Windows.Forms.MethodInvoker(() => SetFocus(formControl, autoScroll)));
            }
        }

        /// <summary>
        /// Does nothing while the canvas item scale ratios are NaN, which means no layout has
        /// happened yet. It also does nothing when the control belongs to a page other than the one
        /// shown. A null control, or a control without a form or position, clears focus and the
        /// text cursor instead.
        /// </summary>
        private void SetFocusPrivate(FormControl formControl, bool autoScroll)
        {
            if (formControl is object && formControl.ParentForm is object && formControl.Position is object)
            {
                if (CanvasItem.WidthRatio.Equals(System.Double.NaN) || CanvasItem.HeightRatio.Equals(System.Double.NaN))
                    return;
                if (!ReferenceEquals(formControl.ParentPage, this.FormPage))
                    return;
                // The rectangle grows by 0.1 page units on each side before scaling. For example,
                // X = 10, width 5 and ratio 2 give a margin of 19.8 and a width of 10.4.
                System.Windows.Point displayPosition = new System.Windows.Point((formControl.Position.X - 0.1d) * CanvasItem.WidthRatio, (formControl.Position.Y - 0.1d) * CanvasItem.HeightRatio);
                System.Windows.Point displaySize = new System.Windows.Point((formControl.Size.Width + 0.2d) * CanvasItem.WidthRatio, (formControl.Size.Height + 0.2d) * CanvasItem.HeightRatio);
                // With ShowFocus off, any existing rectangle is removed, but the control is still
                // recorded as focused and the cursor logic still runs.
                if (Component.ShowFocus)
                {
                    if (_FocusRectangle is null)
                    {
                        _FocusRectangle = new System.Windows.Shapes.Rectangle();
                        AddDrawingElement(_FocusRectangle);
                    }

                    _FocusRectangle.Margin = new System.Windows.Thickness(displayPosition.X, displayPosition.Y, 0d, 0d);
                    _FocusRectangle.Width = displaySize.X;
                    _FocusRectangle.Height = displaySize.Y;
                    _FocusRectangle.StrokeThickness = _FocusWidth;
                    _FocusRectangle.Stroke = _FocusBrush;
                }
                else
                {
                    ClearFocus();
                }
                _FocusedControl = formControl;
                // When the control's own canvas item did not take focus, the scroll viewer takes
                // it so keystrokes are not left on an unrelated element.
                if (!Focused(formControl))
                {
                    svPage.Focus();
                }

                CTextField ctf = formControl as CTextField;
                if (ctf is object)
                {
                    ShowCTextCursor(ctf);
                }
                else
                {
                    HideCTextCursor();
                }

                // Auto-scrolling is skipped for checkboxes and checkbox groups, and for grids that
                // have no selected row.
                if (autoScroll)
                {
                    bool doAutoScroll = true;
                    var cb = formControl as Checkbox;
                    var cbg = formControl as CheckboxGroup;
                    if (cb is object || (cbg is object))
                    {
                        doAutoScroll = false; // Moved to have checkboxes work in Xamarin as does z on keyboard
                    }
                    else
                    {
                        var g = formControl as Grid;
                        if (g != null && g.SelectedRowIndex == -1)
                            doAutoScroll = false;
                    }

                    if (doAutoScroll)
                    {
                        // Compares the control's bounds in scaled coordinates with the visible
                        // viewport. It scrolls so the control's top sits SCROLLBARTOUCH_OFFSET
                        // pixels below the top of the viewport, clamped at 0, and scrolls
                        // horizontally to the control's left edge.
                        if (((displayPosition.Y + displaySize.Y + 350d) * scalePage.ScaleY > (svPage.VerticalOffset + svPage.Height)) || (displayPosition.Y * scalePage.ScaleY < svPage.VerticalOffset))
                        {
                            // 350 accomodates for keyboard
                            svPage.ScrollToVerticalOffset(Math.Max(displayPosition.Y - SCROLLBARTOUCH_OFFSET, 0d) * scalePage.ScaleY);
                        }
                        if (((displayPosition.X + displaySize.X) * scalePage.ScaleX > (svPage.HorizontalOffset + svPage.Width)) || (displayPosition.X * scalePage.ScaleX < svPage.HorizontalOffset))
                        {
                            svPage.ScrollToHorizontalOffset(displayPosition.X * scalePage.ScaleX);
                        }
                    }
                }
            }
            else
            {
                ClearFocus();
                HideCTextCursor();
            }
        }

        /// <summary>
        /// Shows the text cursor only when the component enables it and the scale ratios are known.
        /// The blinking rectangle is built once and reused, and it is then placed over the field's
        /// CursorBox scaled to screen coordinates.
        /// </summary>
        internal void ShowCTextCursor(CTextField ctextField)
        {
            if (!Component.ShowCTextCursor)
            {
                HideCTextCursor();
                return;
            }

            if (CanvasItem.WidthRatio.Equals(System.Double.NaN) || CanvasItem.HeightRatio.Equals(System.Double.NaN))
                return;
            if (_CTextCursorRectangle is null)
            {
                _CTextCursorRectangle = new System.Windows.Shapes.Rectangle();
                _CTextCursorRectangle.Fill = _CTextCursorBrush;
                // The key frames keep the fill at alpha 65 from 0 to 490 ms, fade it to
                // transparent by 500 ms, and hold it transparent until 1010 ms. The animation
                // repeats forever, so the cursor blinks about once per second.
                var animation = new System.Windows.Media.Animation.ColorAnimationUsingKeyFrames();
                var keyFrame = new System.Windows.Media.Animation.LinearColorKeyFrame(System.Windows.Media.Color.FromArgb(65, 0, 0, 0));
                keyFrame.KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
                animation.KeyFrames.Add(keyFrame);
                keyFrame = new System.Windows.Media.Animation.LinearColorKeyFrame(System.Windows.Media.Color.FromArgb(65, 0, 0, 0));
                keyFrame.KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(490));
                animation.KeyFrames.Add(keyFrame);
                keyFrame = new System.Windows.Media.Animation.LinearColorKeyFrame(System.Windows.Media.Colors.Transparent);
                keyFrame.KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500));
                animation.KeyFrames.Add(keyFrame);
                keyFrame = new System.Windows.Media.Animation.LinearColorKeyFrame(System.Windows.Media.Colors.Transparent);
                keyFrame.KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1));
                animation.KeyFrames.Add(keyFrame);
                keyFrame = new System.Windows.Media.Animation.LinearColorKeyFrame(System.Windows.Media.Colors.Transparent);
                keyFrame.KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1010));
                animation.KeyFrames.Add(keyFrame);
                animation.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
                animation.AutoReverse = false;
                System.Windows.Media.Animation.Storyboard.SetTarget(animation, _CTextCursorRectangle);
                System.Windows.Media.Animation.Storyboard.SetTargetProperty(animation, new System.Windows.PropertyPath("Fill.Color"));
                var storyBoard = new System.Windows.Media.Animation.Storyboard();
                storyBoard.Children.Add(animation);
                storyBoard.Begin();
                _CTextCursorRectangle.BeginAnimation(System.Windows.Media.SolidColorBrush.ColorProperty, animation);
            }

            CTextBox ctb = ctextField.CursorBox;
            System.Windows.Point cursorPosition = new System.Windows.Point(ctb.Position.X * CanvasItem.WidthRatio, ctb.Position.Y * CanvasItem.HeightRatio);
            System.Windows.Point cursorSize = new System.Windows.Point(ctb.Size.Width * CanvasItem.WidthRatio, ctb.Size.Height * CanvasItem.HeightRatio);
            _CTextCursorRectangle.Margin = new System.Windows.Thickness(cursorPosition.X, cursorPosition.Y, 0d, 0d);
            _CTextCursorRectangle.Width = cursorSize.X;
            _CTextCursorRectangle.Height = cursorSize.Y;

            // AddDrawingElement skips elements already present, so later calls only move and
            // resize the cursor.
            AddDrawingElement(_CTextCursorRectangle);
        }

        /// <summary>
        /// Removes the cursor from the ink layer but keeps the instance and its animation for the
        /// next ShowCTextCursor.
        /// </summary>
        private void HideCTextCursor()
        {
            if (_CTextCursorRectangle is object)
            {
                RemoveDrawingElement(_CTextCursorRectangle);
            }
        }

        /// <summary>
        /// Number of touches counted as pressed on the page. Only a touch that arrives while it is
        /// 0 is hit-tested. TouchUp decrements it, and when it reaches 0 the ink layer goes back to
        /// Ink mode. Mouse handlers ignore input while it is above 0.
        /// </summary>
        private int _touchDownCount;
        /// <summary>
        /// These flags are raised only while a touch focuses a text field or text box, and they are
        /// lowered again right after.
        /// </summary>
        internal bool IgnoreInkEditTextBoxFocus;
        internal bool IgnoreGridFocus;
        internal bool IgnoreGridSelect;

        private void LogTouch(bool increment, string reason)
        {
        }

        // Assumptions placed in app, for simplicity: IsStylusCaptured and IsMouseCaptured will never be true
        private void canPage_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // In forced erase mode, touch is left entirely to the ink layer's stroke eraser.
            if (_ForceErase)
            {
                return;
            }

            // With touch disabled, the touch is still counted so the matching TouchUp can balance
            // it. The ink layer either accepts the touch as ink under mouse stylus emulation or
            // ignores it.
            if (!Component.TouchBehavior.TouchEnabled)
            {
                _touchDownCount += 1;
                LogTouch(true, "canPage_TouchDown said touch was disabled");
                if (Component.MouseStylusEmulation)
                {
                    icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
                }
                else
                {
                    icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
                }

                return;
            }

            // Get the location of the TouchDown
            var touchPoint = e.GetTouchPoint(null); // Relative to Window

            // Automatically scroll is the finger is past the appropriate thresholds
            if (svPage.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
            {
                // A touch near the right edge while the vertical scroll bar is visible scrolls so
                // that the touched Y position, after scaling, is centred in the viewport.
                if (touchPoint.Position.X >= this.ActualWidth - System.Windows.SystemParameters.VerticalScrollBarWidth - SCROLLBARTOUCH_OFFSET)
                {
                    svPage.ScrollToVerticalOffset(touchPoint.Position.Y * scalePage.ScaleY - svPage.ViewportHeight / 2d);
                }
            }

            if (svPage.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
            {
                if (touchPoint.Position.Y >= this.ActualHeight - System.Windows.SystemParameters.HorizontalScrollBarButtonWidth - SCROLLBARTOUCH_OFFSET)
                {
                    svPage.ScrollToHorizontalOffset(touchPoint.Position.X * scalePage.ScaleX - svPage.ViewportWidth / 2d);
                }
            }

            bool touchHandled = false;
            FormControl control = null;
            // Only the first finger on a loaded page is hit-tested. Extra fingers just increase
            // the count in the last block.
            if (_touchDownCount == 0 && _FormPage is object)
            {
                if (!(_PoppedCombo is null))
                {
                    HidePoppedCombo();
                }

                var location = e.GetTouchPoint(canPage);
                var stroke = new Stroke();
                var point = new Point();
                // Converts a touch on canPage into page units after removing the ink layer's
                // margin. With margin 0, X 400, imgPage width 800 and page width 1000, the result
                // is X = 500.
                point.X = (location.Position.X - icPage.Margin.Left) / imgPage.Width * _FormPage.Size.Width;
                point.Y = (location.Position.Y - icPage.Margin.Top) / imgPage.Height * _FormPage.Size.Height;
                stroke.Points.Add(point);
                uint transprency;
                stroke.Color = MediaColorToMFColor(icPage.DefaultDrawingAttributes.Color, out transprency);
                stroke.Transparency = transprency;
                stroke.Width = icPage.DefaultDrawingAttributes.Width * PEN_WIDTH_DIVISOR;
                // Passes CurrentPage - 1 as the page index, so CurrentPage is treated as
                // one-based.
                var hitControl = _FormPage.ParentForm.HitTestStroke(_FormPage.ParentForm.LoadedForm.CurrentPage - 1, stroke, false, true);
                if (hitControl is object)
                {
                    control = hitControl;
                    var freeFormControl = hitControl as TalroVel.MiForms.Freeform;
                    // Touching an InkEdit focuses and scrolls to it. Touching a non-freeform
                    // control turns ink off and raises TouchData with the single-point stroke.
                    // Touching a freeform control shows the pen cursor and leaves ink drawing on.
                    if (hitControl is TalroVel.MiForms.InkEdit)
                    {
                        SetFocus((InkEdit)hitControl, autoScroll: true);
                        touchHandled = true;
                    }
                    else if (freeFormControl is null)
                    {
                        icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
                        {
                            var touchArgs = new TouchDataEventArgs(stroke);
                            _touchDownCount += 1;
                            LogTouch(true, "canPage_TouchDown is not handling a freeform: " + hitControl.Name);
                            touchHandled = true;
                            TouchData(this, touchArgs);
                            // The event stays unhandled for a Hotspot, so routing continues past
                            // the canvas.
                            if (!(hitControl is TalroVel.MiForms.Hotspot))
                            {
                                e.Handled = true;
                            }
                        }
                    }
                    else
                    {
                        icPage.UseCustomCursor = true;
                        icPage.Cursor = System.Windows.Input.Cursors.Pen;
                    }

                    // Text fields, text boxes and ink edits that are unlocked and not under a
                    // visible region get focus and, for the first two, the on-screen keyboard. A
                    // text box passes focus to its parent control. In every case the count is
                    // reset to 0 and ink is turned back on.
                    if (hitControl is CTextField || hitControl is CTextBox || hitControl is InkEdit)
                    {
                        if (!hitControl.Locked && !hitControl.IsUnderVisibleRegion())
                        {
                            IgnoreGridFocus = true;
                            IgnoreInkEditTextBoxFocus = true;
                            IgnoreGridSelect = true;
                            if (!(hitControl is InkEdit)) // None of this should be necessary for inkedits as the keyboard isn't displayed
                            {
                                OnScreenKeyboard.ShowKeyboard();
                                if (hitControl is CTextField)
                                {
                                    SetFocusPrivate(hitControl, autoScroll: true);
                                }
                                else if (hitControl is CTextBox)
                                {
                                    SetFocusPrivate((FormControl)hitControl.Parent, autoScroll: true);
                                }
                            }

                            IgnoreInkEditTextBoxFocus = false;
                            IgnoreGridFocus = false;
                            IgnoreGridSelect = false;
                        }

                        _touchDownCount = 0;
                        LogTouch(false, "canPage_TouchDown reset the touch count to 0 due to ctext field, inkedit or ctextbox: " + hitControl.Name);
                        icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
                    }
                }
                else
                {
                    // A touch that hits no control turns ink off and hides the cursor, so the
                    // finger can pan instead of drawing.
                    icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
                    icPage.UseCustomCursor = true;
                    icPage.Cursor = System.Windows.Input.Cursors.None;
                }
            }

            // Any touch not consumed above is counted, so its TouchUp is needed before the next
            // touch is hit-tested.
            if (!touchHandled)
            {
                _touchDownCount += 1;
                if (!(control is null))
                {
                    LogTouch(true, "canPage_TouchDown is handling the last case for: " + control.Name);
                }
                else
                {
                    LogTouch(true, "canPage_TouchDown is handling the last case without a control");
                }
            }
        }

        /// <summary>
        /// Manipulations that start in the scroll-bar band are swallowed so the scroll bars can be
        /// dragged. Outside Ink mode the scroll viewer becomes the container and all manipulation
        /// modes are allowed, so pan and zoom work. In Ink mode manipulation is turned off and the
        /// finger draws.
        /// </summary>
        private void canPage_ManipulationStarting(object sender, System.Windows.Input.ManipulationStartingEventArgs e)
        {
            if (!Component.TouchBehavior.TouchEnabled)
            {
                e.Handled = true;
                return;
            }

            var manipulators = e.Manipulators as System.Collections.ObjectModel.ReadOnlyCollection<System.Windows.Input.IManipulator>;
            if ((manipulators is object && manipulators.Count > 0))
            {
                var point = manipulators[0].GetPosition(canPage);
                if (svPage.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
                {
                    if (point.X >= this.ActualWidth - System.Windows.SystemParameters.VerticalScrollBarWidth - SCROLLBARTOUCH_OFFSET)
                    {
                        e.Handled = true;
                        return;
                    }
                }

                if (svPage.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
                {
                    if (point.Y >= this.ActualHeight - System.Windows.SystemParameters.HorizontalScrollBarButtonWidth - SCROLLBARTOUCH_OFFSET)
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }

            if (icPage.EditingMode != System.Windows.Controls.InkCanvasEditingMode.Ink)
            {
                OnScreenKeyboard.HideKeyboard();
                e.ManipulationContainer = svPage;
                e.Mode = System.Windows.Input.ManipulationModes.All;
            }
            else
            {
                e.Mode = System.Windows.Input.ManipulationModes.None;
            }
        }

        /// <summary>
        /// Cancels manipulation whose origin is in the scroll-bar band. Otherwise it handles swipe,
        /// zoom and pan in that order, and any exception is passed to CanvasException, or dropped
        /// when nothing is subscribed.
        /// </summary>
        private void canPage_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            if (!Component.TouchBehavior.TouchEnabled)
            {
                e.Handled = true;
                return;
            }

            var origin = e.ManipulationOrigin;
            if (svPage.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
            {
                if (origin.X >= this.ActualWidth - System.Windows.SystemParameters.VerticalScrollBarWidth - SCROLLBARTOUCH_OFFSET)
                {
                    e.Handled = true;
                    e.Cancel();
                    return;
                }
            }

            if (svPage.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible)
            {
                if (origin.Y >= this.ActualHeight - System.Windows.SystemParameters.HorizontalScrollBarButtonWidth - SCROLLBARTOUCH_OFFSET)
                {
                    e.Handled = true;
                    e.Cancel();
                    return;
                }
            }

            try
            {
                if (Component.TouchBehavior.SwipeEnabled && !e.IsInertial)
                {
                    // A non-inertial horizontal velocity above 2 DIPs per millisecond counts as a
                    // swipe. Positive X moves to the previous visible page and negative X to the
                    // next. Complete ends the manipulation, so one swipe moves only one page.
                    if (e.Velocities.LinearVelocity.X > 2d)
                    {
                        if (Component.TouchBehavior.SwipeEnabled)
                        {
                            PrevPage();
                        }

                        e.Complete();
                        e.Handled = true;
                        return;
                    }
                    else if (e.Velocities.LinearVelocity.X < -2d)
                    {
                        if (Component.TouchBehavior.SwipeEnabled)
                        {
                            NextPage();
                        }

                        e.Complete();
                        e.Handled = true;
                        return;
                    }
                }

                // Small velocities below 0.02 linear or 0.01 expansion are ignored unless the
                // movement is inertial. Zoom uses the average of the X and Y scale deltas, and pan
                // moves the offsets against the finger's translation.
                if (e.IsInertial || (Math.Abs(e.Velocities.LinearVelocity.X) > 0.02d || Math.Abs(e.Velocities.LinearVelocity.Y) > 0.02d || Math.Abs(e.Velocities.ExpansionVelocity.X) > 0.01d || Math.Abs(e.Velocities.ExpansionVelocity.Y) > 0.01d))
                {
                    if (Component.TouchBehavior.ZoomEnabled)
                    {
                        if (Math.Abs(e.Velocities.ExpansionVelocity.X) > 0.01d || Math.Abs(e.Velocities.ExpansionVelocity.Y) > 0.01d)
                        {
                            HandleZoom((e.DeltaManipulation.Scale.X + e.DeltaManipulation.Scale.Y) / 2d);
                        }
                    }

                    if (Component.TouchBehavior.PanEnabled)
                    {
                        svPage.ScrollToVerticalOffset(svPage.VerticalOffset - e.DeltaManipulation.Translation.Y);
                        svPage.ScrollToHorizontalOffset(svPage.HorizontalOffset - e.DeltaManipulation.Translation.X);
                    }
                }
            }
            catch (Exception ex)
            {
                CanvasException?.Invoke(this, new CanvasExceptionEventArgs(ex));
            }
        }

        private void canPage_ManipulationInertiaStarting(object sender, System.Windows.Input.ManipulationInertiaStartingEventArgs e)
        {
            if (!Component.TouchBehavior.TouchEnabled)
            {
                e.Handled = true;
                return;
            }

            // Inertia keeps the finger's release velocity and slows down at a fixed rate.
            e.TranslationBehavior = new System.Windows.Input.InertiaTranslationBehavior() { InitialVelocity = e.InitialVelocities.LinearVelocity, DesiredDeceleration = 2.88E-4d };
        }

        /// <summary>
        /// Balances a counted TouchDown. When no touches remain, ink drawing is turned back on.
        /// Forced erase mode returns early and leaves the count unchanged.
        /// </summary>
        private void canPage_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            if (_ForceErase)
            {
                return;
            }

            if (_touchDownCount > 0)
            {
                _touchDownCount -= 1;
                LogTouch(false, "caPage_TouchUp occurred");
            }

            if (_touchDownCount == 0)
            {
                icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
            }

            if (!Component.TouchBehavior.TouchEnabled)
            {
                e.Handled = true;
            }
        }

        internal event TouchDataEventHandler TouchData;

        /// <summary>
        /// Zoom with Ctrl and the mouse wheel is centred on the pointer. The transform origin is
        /// set relative to the canvas, for example (0.25, 0.5) for the point (200, 300) on an 800
        /// by 600 canvas, and each notch scales by 1.1 or 0.9.
        /// </summary>
        private void canPage_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                var mousePosition = System.Windows.Input.Mouse.GetPosition(this);
                canPage.RenderTransformOrigin = new System.Windows.Point(mousePosition.X / canPage.ActualWidth, mousePosition.Y / canPage.ActualHeight);
                HandleZoom(e.Delta > 0 ? 1.1d : 0.9d);
                e.Handled = true;
            }
        }

        internal event StrokeCollectedEventHandler StrokeCollected;

        internal delegate void StrokeCollectedEventHandler(object sender, StrokeCollectedEventArgs e);

        internal class StrokeCollectedEventArgs : EventArgs
        {

            internal Stroke Stroke { get; set; }

            public StrokeCollectedEventArgs(Stroke mfStroke)
            {
                Stroke = mfStroke;
            }
        }

        internal event StrokeErasedEventHandler StrokeErased;

        internal delegate void StrokeErasedEventHandler(object sender, StrokeErasedEventArgs e);

        internal class StrokeErasedEventArgs : EventArgs
        {

            internal Stroke Stroke { get; set; }
            internal FormControl FormControl { get; set; }
            internal FormPage FormPage { get; set; }

            public StrokeErasedEventArgs(Stroke mfStroke, FormControl mfControl, FormPage mfPage)
            {
                Stroke = mfStroke;
                FormControl = mfControl;
                FormPage = mfPage;
            }
        }

        /// <summary>
        /// Mouse events raised by a stylus are ignored. A genuine left press on a loaded page, with
        /// no stylus or touch active, is hit-tested as a single page-coordinate point, using the
        /// same conversion as touch but without a margin.
        /// </summary>
        private void icPage_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.StylusDevice is object)
            {
                return;
            }

            if (_FormPage is object && !_StylusDown && _touchDownCount == 0 && e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                var cabStroke = new Stroke();
                var point = new Point();
                var location = System.Windows.Input.Mouse.GetPosition(canPage);
                point.X = location.X / imgPage.Width * _FormPage.Size.Width;
                point.Y = location.Y / imgPage.Height * _FormPage.Size.Height;
                cabStroke.Points.Add(point);
                uint transprency;
                cabStroke.Color = MediaColorToMFColor(icPage.DefaultDrawingAttributes.Color, out transprency);
                cabStroke.Transparency = transprency;
                cabStroke.Width = icPage.DefaultDrawingAttributes.Width * PEN_WIDTH_DIVISOR;
                var hitControl = _FormPage.ParentForm.HitTestStroke(_FormPage.ParentForm.LoadedForm.CurrentPage - 1, cabStroke, false, false);
                if (hitControl is object)
                {
                    var freeFormControl = hitControl as TalroVel.MiForms.Freeform;
                    // In erase mode, a press on a non-freeform control raises DataErase for that
                    // point. The method then returns, leaving the ink layer in EraseByStroke.
                    if (_ForceErase)
                    {
                        if (freeFormControl is null && !(DataErase is null))
                        {
                            DataErase(this, new DataEraseEventArgs(cabStroke));
                        }

                        return;
                    }

                    // Without mouse stylus emulation, a press on a data control turns ink off and
                    // raises MouseData. A freeform control keeps ink on and shows the pen cursor,
                    // and a press on empty page area just turns ink off.
                    if (freeFormControl is null)
                    {
                        if (!Component.MouseStylusEmulation)
                        {
                            icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
                            {
                                MouseData(this, new MouseDataEventArgs(cabStroke));
                            }
                        }
                    }
                    else
                    {
                        icPage.UseCustomCursor = true;
                        icPage.Cursor = System.Windows.Input.Cursors.Pen;
                    }
                }
                else if (!_ForceErase && !Component.MouseStylusEmulation)
                {
                    icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.None;
                }
            }
        }

        /// <summary>
        /// While erase mode is on and the left button is held, every move raises DataErase for the
        /// point under the pointer when it is over a non-freeform control. Otherwise, outside
        /// stylus, touch and erase use, the cursor is reset to an arrow unless the pen cursor is
        /// showing.
        /// </summary>
        private void icPage_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_ForceErase)
            {
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && _FormPage is object)
                {
                    var cabStroke = new Stroke();
                    var point = new Point();
                    var location = System.Windows.Input.Mouse.GetPosition(canPage);
                    point.X = location.X / imgPage.Width * _FormPage.Size.Width;
                    point.Y = location.Y / imgPage.Height * _FormPage.Size.Height;
                    cabStroke.Points.Add(point);
                    uint transprency;
                    cabStroke.Color = MediaColorToMFColor(icPage.DefaultDrawingAttributes.Color, out transprency);
                    cabStroke.Transparency = transprency;
                    cabStroke.Width = icPage.DefaultDrawingAttributes.Width * PEN_WIDTH_DIVISOR;
                    var hitControl = _FormPage.ParentForm.HitTestStroke(_FormPage.ParentForm.LoadedForm.CurrentPage - 1, cabStroke, false, false);
                    var freeFormControl = hitControl as TalroVel.MiForms.Freeform;
                    if (hitControl is object && freeFormControl is null && !(DataErase is null))
                    {
                        DataErase(this, new DataEraseEventArgs(cabStroke));
                    }
                }

                return;
            }

            if (!_StylusDown && _touchDownCount == 0 && icPage.EditingMode != System.Windows.Controls.InkCanvasEditingMode.EraseByStroke && !ReferenceEquals(icPage.Cursor, System.Windows.Input.Cursors.Pen))
            {
                icPage.UseCustomCursor = true;
                icPage.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        private System.Windows.Point _mouseUpPoint;

        /// <summary>
        /// Records where the button was released in canPage coordinates. icPage_StrokeCollected
        /// uses it to discard the dot left by a plain click. Ink is then turned back on for the
        /// next press.
        /// </summary>
        private void icPage_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_ForceErase)
            {
                return;
            }

            if (!_StylusDown && _touchDownCount == 0)
            {
                _mouseUpPoint = System.Windows.Input.Mouse.GetPosition(canPage);
                icPage.UseCustomCursor = true;
                icPage.Cursor = System.Windows.Input.Cursors.Arrow;
                icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
            }
        }

        internal event MouseDataEventHandler MouseData;

        /// <summary>
        /// True between a real stylus tip going down and coming up. The mouse handlers and the
        /// bring-into-view handler check it to ignore input while the pen is writing.
        /// </summary>
        private bool _StylusDown;

        /// <summary>
        /// Applies only to a real stylus outside forced erase mode. The pen cursor appears unless
        /// the eraser end is down. Pressing the pen also turns off the component's focus display
        /// and hides the text cursor.
        /// </summary>
        private void icPage_PreviewStylusDown(object sender, System.Windows.Input.StylusDownEventArgs e)
        {
            if (e.StylusDevice.TabletDevice.Type == System.Windows.Input.TabletDeviceType.Stylus && !_ForceErase)
            {
                if (!e.Inverted)
                {
                    icPage.UseCustomCursor = true;
                    icPage.Cursor = System.Windows.Input.Cursors.Pen;
                }

                _StylusDown = true;
                Component.ShowFocus = false;
                HideCTextCursor();
            }
        }

        private void icPage_PreviewStylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            if (e.StylusDevice.TabletDevice.Type == System.Windows.Input.TabletDeviceType.Stylus)
            {
                _StylusDown = false;
            }
        }

        /// <summary>
        /// While the inverted end of the pen is down, its points are converted to page units and
        /// sent as DataErase. Pressure factors from 0 to 1 scale to 0–255, so 0.5 becomes 128 after
        /// Convert.ToInt32 rounds.
        /// </summary>
        private void icPage_PreviewStylusMove(object sender, System.Windows.Input.StylusEventArgs e)
        {
            if (e.StylusDevice.TabletDevice.Type == System.Windows.Input.TabletDeviceType.Stylus && _StylusDown && e.Inverted)
            {
                var cabStroke = new Stroke();
                foreach (System.Windows.Input.StylusPoint stylusPoint in e.GetStylusPoints(icPage))
                {
                    var point = new Point();
                    point.X = stylusPoint.X / imgPage.Width * _FormPage.Size.Width;
                    point.Y = stylusPoint.Y / imgPage.Height * _FormPage.Size.Height;
                    point.Pressure = Convert.ToInt32(stylusPoint.PressureFactor * 255d);
                    cabStroke.Points.Add(point);
                }

                uint transprency;
                cabStroke.Color = MediaColorToMFColor(icPage.DefaultDrawingAttributes.Color, out transprency);
                cabStroke.Transparency = transprency;
                cabStroke.Width = icPage.DefaultDrawingAttributes.Width * PEN_WIDTH_DIVISOR;
                if (DataErase is object)
                {
                    DataErase(this, new DataEraseEventArgs(cabStroke));
                }
            }
        }

        /// <summary>
        /// Drops ink made while touch input is disabled and a touch is counted, unless mouse stylus
        /// emulation is on.
        /// </summary>
        private void icPage_StrokeCollected(object sender, System.Windows.Controls.InkCanvasStrokeCollectedEventArgs e)
        {
            if (!Component.TouchBehavior.TouchEnabled && _touchDownCount > 0 && !Component.MouseStylusEmulation) // if stylus down and in mep mode
            {
                icPage.Strokes.Remove(e.Stroke);
                return;
            }

            // Without emulation, a one-point stroke lying exactly on the last mouse-up point is
            // the dot left by a click rather than real ink, so it is removed.
            if (!Component.MouseStylusEmulation && e.Stroke.StylusPoints.Count == 1)
            {
                var stylusPoint = e.Stroke.StylusPoints[0];
                if (stylusPoint.X == _mouseUpPoint.X)
                {
                    if (e.Stroke.StylusPoints[0].Y == _mouseUpPoint.Y)
                    {
                        icPage.Strokes.Remove(e.Stroke);
                        return;
                    }
                }
            }

            // Converts the collected stroke into page units with pressure. Highlighter strokes get
            // a fixed transparency of 128, and the width is scaled back with PEN_WIDTH_DIVISOR.
            // The stroke is stored as a wrapper that links both strokes and is then passed to
            // StrokeCollected.
            if (_FormPage is object)
            {
                var cabStroke = new Stroke();
                foreach (System.Windows.Input.StylusPoint stylusPoint in e.Stroke.StylusPoints)
                {
                    var point = new Point();
                    point.X = stylusPoint.X / imgPage.Width * _FormPage.Size.Width;
                    point.Y = stylusPoint.Y / imgPage.Height * _FormPage.Size.Height;
                    point.Pressure = Convert.ToInt32(stylusPoint.PressureFactor * 255d);
                    cabStroke.Points.Add(point);
                }

                uint transprency;
                cabStroke.Color = MediaColorToMFColor(e.Stroke.DrawingAttributes.Color, out transprency);
                if (e.Stroke.DrawingAttributes.IsHighlighter)
                {
                    cabStroke.Transparency = 128;
                }
                else
                {
                    cabStroke.Transparency = transprency;
                }

                cabStroke.TabletStroke = e.Stroke;
                cabStroke.Width = e.Stroke.DrawingAttributes.Width * PEN_WIDTH_DIVISOR;
                CanvasInkStroke canvasInkStroke = new CanvasInkStroke();
                canvasInkStroke.MFStroke = cabStroke;
                canvasInkStroke.CanvasStroke = e.Stroke;
                _Ink.Add(canvasInkStroke);
                if (StrokeCollected is object)
                {
                    StrokeCollected(this, new StrokeCollectedEventArgs(cabStroke));
                }
            }
        }

        /// <summary>
        /// When the session does not allow erasing, the page is redrawn and the method returns
        /// without deleting anything.
        /// </summary>
        private void icPage_StrokeErasing(object sender, System.Windows.Controls.InkCanvasStrokeErasingEventArgs e)
        {
            if (!_FormPage.ParentForm.SessionPrefs.AllowErase)
            {
                Redraw();
                return;
            }

            Stroke ms = null;
            FormControl fc = null;
            // Looks for the erased WPF stroke first in the ink of inkable controls, which also
            // gives the owning control. If it is not found there, page ink is searched, and fc
            // stays null for page ink.
            foreach (CanvasItem ci in _Items.Values)
            {
                var civ = ci as CanvasInkableControl;
                if (civ is object)
                {
                    foreach (CanvasInkStroke cis in civ.Ink)
                    {
                        if (ReferenceEquals(cis.CanvasStroke, e.Stroke))
                        {
                            ms = cis.MFStroke;
                            fc = civ.FormControl;
                            break;
                        }
                    }
                }
            }

            if (ms is null)
            {
                foreach (CanvasInkStroke cis in _Ink)
                {
                    if (ReferenceEquals(cis.CanvasStroke, e.Stroke))
                    {
                        ms = cis.MFStroke;
                        break;
                    }
                }
            }
            // Don't erase notes off of any region on page
            if (ms is object && StrokeErased is object)
            {
                // Compares the stroke's bounding box in page units with every visible region. Any
                // overlap with positive width or height redraws the page and returns without
                // marking the stroke deleted.
                foreach (FormControl fc2 in FormPage.Controls)
                {
                    if (fc2 is Region)
                    {
                        var r = (Region)fc2;
                        if (r.Visible)
                        {
                            var recRegion = new System.Drawing.RectangleF((float)r.Position.X, (float)r.Position.Y, (float)r.Size.Width, (float)r.Size.Height);
                            var recEraser = new System.Drawing.RectangleF((float)ms.BoundingRect.Location.X, (float)ms.BoundingRect.Location.Y, (float)ms.BoundingRect.Size.Width, (float)ms.BoundingRect.Size.Height);
                            var recIntersect = System.Drawing.RectangleF.Intersect(recRegion, recEraser);
                            if (recIntersect.Width > 0f || recIntersect.Height > 0f)
                            {
                                Redraw();
                                return;
                            }
                        }
                    }
                }

                // Marks the form stroke deleted with the time and the current user's name, and
                // detaches it from its tablet stroke before raising StrokeErased.
                var erasedArgs = new StrokeErasedEventArgs(ms, fc, _FormPage);
                ms.Deleted = true;
                ms.DeletedDate = DateTime.Now;
                ms.DeletingUser = _FormPage.ParentForm.CurrentCredentials.Username;
                ms.TabletStroke = null;
                StrokeErased(this, erasedArgs);
            }
        }

        internal event DataEraseEventHandler DataErase;

        internal delegate void DataEraseEventHandler(object sender, DataEraseEventArgs e);

        /// <summary>
        /// Carries a stroke in page coordinates that marks where an erase is requested on a data
        /// control.
        /// </summary>
        internal class DataEraseEventArgs : EventArgs
        {
            internal Stroke Stroke { get; set; }

            public DataEraseEventArgs(Stroke mfStroke)
            {
                Stroke = mfStroke;
            }
        }

        /// <summary>
        /// Multiplies both axes by the factor, never going below 1. A shrink that ends below 1.01
        /// snaps to exactly 1, so a scale of 1.12 zoomed by 0.9 (1.008) becomes 1.
        /// </summary>
        private void HandleZoom(double zoomFactor)
        {
            // Ensure we stay at least zoomed of 1
            scalePage.ScaleX = Math.Max(1d, scalePage.ScaleX * zoomFactor);
            scalePage.ScaleY = Math.Max(1d, scalePage.ScaleY * zoomFactor);
            if (zoomFactor < 1d && scalePage.ScaleX < 1.01d)
            {
                // Force to exactly 1
                scalePage.ScaleX = 1d;
                scalePage.ScaleY = 1d;
            }

            // The canvas gets scaled, not the paint canvases, so there needs to be some overflow
            // When zoomfit to height or width has been selected, dont hide the scroll bars
            if (LockCanvasToControlSize || FitTo == MiFormsComponent.FitType.Fill)
            {
                // In locked or Fill layouts the scroll bars are shown only while zoomed in. Width
                // or height fits leave their visibility alone.
                if (scalePage.ScaleX < 1.001d)
                {
                    svPage.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
                    svPage.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
                }
                else
                {
                    svPage.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Visible;
                    svPage.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Visible;
                }
            }

            double viewableWidth = this.ActualWidth;
            if (svPage.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible)
            {
                viewableWidth -= System.Windows.SystemParameters.VerticalScrollBarWidth;
            }

            RedrawControls();
        }

        /// <summary>
        /// When extents change, the offsets are kept so the page point under the mouse stays put.
        /// With offset 200, mouse X 100 and extent 1000 growing to 1200: sx is 300/1000 = 0.3 and
        /// the new offset is 0.3 × 1200 − 100 = 260. A NaN result, for example from 0/0, is not
        /// applied.
        /// </summary>
        private void svPage_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            if (!ReferenceEquals(e.OriginalSource, svPage))
            {
                // Only handle the actual canvas changes in the scrollbar-wrapped-canvas, not the childed result of ScaleTransform or RenderTransform
                return;
            }

            if (_PreventScrollHandling)
            {
                _PreventScrollHandling = false;
                return;
            }

            _LastScrollChange = DateTime.Now;
            var sv = sender as System.Windows.Controls.ScrollViewer;
            if (!(sv is null) && (sv.ComputedHorizontalScrollBarVisibility == System.Windows.Visibility.Visible || sv.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible))
            {
                if ((!e.ExtentHeightChange.Equals(0d) || !e.ExtentWidthChange.Equals(0d)))
                {
                    // Zooming occurred, apply smoothly

                    // If it was scrolled up or down zooming occurred, apply that change
                    // If it was zoomed right before we zoomed, no change (obviously)
                    // If it was a pan zoom doing it, no change (we will assume zoom centered in the box)

                    // Where was the mouse?
                    double deltaMouseX = System.Windows.Input.Mouse.GetPosition(sv).X;
                    double deltaMouseY = System.Windows.Input.Mouse.GetPosition(sv).Y;

                    // Original Scroll position
                    double oldScrollX = e.HorizontalOffset + deltaMouseX;
                    double oldScrollY = e.VerticalOffset + deltaMouseY;

                    // Original Zoom Level
                    double oldWidth = e.ExtentWidth - e.ExtentWidthChange;
                    double oldHeight = e.ExtentHeight - e.ExtentHeightChange;

                    // Relative Scroll Factor (what percentage is scaled to the left, top, etc.)
                    double sx = oldScrollX / oldWidth;
                    double sy = oldScrollY / oldHeight;

                    double newScrollX = Math.Max(sx * e.ExtentWidth - deltaMouseX, 0d);
                    double newScrollY = Math.Max(sy * e.ExtentHeight - deltaMouseY, 0d);
                    if (!newScrollX.Equals(Double.NaN) && !newScrollY.Equals(Double.NaN))
                    {
                        svPage.ScrollToHorizontalOffset(newScrollX);
                        svPage.ScrollToVerticalOffset(newScrollY);
                    }
                }
            }
        }

        /// <summary>
        /// Records that the next or previous button took its width from svPage and canPage. The
        /// matching hide method uses it to give that width back exactly once.
        /// </summary>
        private bool _CanvasResizedDueToPageNav;

        /// <summary>
        /// Shows the next-page button only when a visible page exists after the current one, and
        /// only if the last scroll change was at least 1000 ms ago. If the canvas would run under
        /// the button, the canvas is narrowed to make room.
        /// </summary>
        private void ShowNextPageButton()
        {
            if (!(Component.ActiveForm is null))
            {
                if (ShowPageButtons)
                {
                    var lastScrollChangeDelay = DateTime.Now - _LastScrollChange;
                    if ((lastScrollChangeDelay.TotalMilliseconds >= 1000d))
                    {
                        // CurrentPage is one-based, so using it as a zero-based index starts the
                        // search at the page after the current one.
                        for (int pageIndex = Component.ActiveForm.CurrentPage; pageIndex < Component.ActiveForm.Form.Pages.Count; pageIndex++)
                        {
                            var page = Component.ActiveForm.Form.Pages[pageIndex] as FormPage;
                            if (!(page.Hidden))
                            {
                                btnPageNext.Height = this.ActualHeight;
                                btnPageNext.Visibility = System.Windows.Visibility.Visible;
                                if ((canPage.Width >= this.ActualWidth - btnPageNext.Width))
                                {
                                    svPage.Width -= btnPageNext.Width;
                                    canPage.Width -= btnPageNext.Width;
                                    btnPageNext.Margin = new System.Windows.Thickness(0d, 0d, 0d, 0d);
                                    _CanvasResizedDueToPageNav = true;
                                }
                                else
                                {
                                    btnPageNext.Margin = new System.Windows.Thickness(2d * (canPage.Width * scalePage.ScaleX - this.ActualWidth) + btnPageNext.Width, 0d, 0d, 0d);
                                }

                                if (!_CanvasResizedDueToPageNav)
                                {
                                    if ((btnPageNext.Margin.Left + canPage.Width * scalePage.ScaleX + btnPageNext.Width) > this.ActualWidth)
                                    {
                                        svPage.Width -= btnPageNext.Width;
                                        canPage.Width -= btnPageNext.Width;
                                        btnPageNext.Margin = new System.Windows.Thickness(0d, 0d, 0d, 0d);
                                        _CanvasResizedDueToPageNav = true;
                                    }
                                }

                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collapses the button and, if the canvas was narrowed for it, widens svPage and canPage
        /// back and clears the flag.
        /// </summary>
        private void HideNextPageButton()
        {
            if (!(btnPageNext.Visibility == System.Windows.Visibility.Collapsed))
            {
                btnPageNext.Visibility = System.Windows.Visibility.Collapsed;
                if (_CanvasResizedDueToPageNav)
                {
                    svPage.Width += btnPageNext.Width;
                    canPage.Width += btnPageNext.Width;
                    _CanvasResizedDueToPageNav = false;
                }
            }
        }

        /// <summary>
        /// Looks for a visible earlier page and, if there is one, shows the button at full height.
        /// The canvas is narrowed when it would otherwise run under the button.
        /// </summary>
        private void ShowPrevPageButton()
        {
            if (!(Component.ActiveForm is null))
            {
                if (ShowPageButtons)
                {
                    for (int pageIndex = Component.ActiveForm.CurrentPage - 1; pageIndex > 0; pageIndex -= 1)
                    {
                        var page = Component.ActiveForm.Form.Pages[pageIndex - 1] as FormPage;
                        if (!(page.Hidden))
                        {
                            btnPagePrev.Height = this.ActualHeight;
                            btnPagePrev.Visibility = System.Windows.Visibility.Visible;
                            if ((canPage.Width >= this.ActualWidth - btnPagePrev.Width))
                            {
                                svPage.Width -= btnPageNext.Width;
                                canPage.Width -= btnPagePrev.Width;
                                _CanvasResizedDueToPageNav = true;
                            }

                            break;
                        }
                    }
                }
            }
        }

        private void HidePrevPageButton()
        {
            if (!(btnPagePrev.Visibility == System.Windows.Visibility.Collapsed))
            {
                btnPagePrev.Visibility = System.Windows.Visibility.Collapsed;
                if (_CanvasResizedDueToPageNav)
                {
                    svPage.Width += btnPageNext.Width;
                    canPage.Width += btnPageNext.Width;
                    _CanvasResizedDueToPageNav = false;
                }
            }
        }

        /// <summary>
        /// The next button appears when the pointer is within 2 pixels of the right edge, or past
        /// the scaled canvas edge when zoomed. It hides once the pointer moves left of the button's
        /// width. The previous button appears within 2 pixels of the left edge and hides past its
        /// width.
        /// </summary>
        private void canvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (btnPageNext.Visibility == System.Windows.Visibility.Collapsed)
            {
                if ((scalePage.ScaleX == 1d) && (svPage.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible))
                {
                    if (e.GetPosition(this).X >= (this.ActualWidth - 2d))
                        ShowNextPageButton();
                }
                else
                {
                    if ((e.GetPosition(this).X >= (this.ActualWidth - 2d)) || (e.GetPosition(this).X >= (canPage.Width * scalePage.ScaleX - 1d)))
                        ShowNextPageButton();
                }
            }
            else
            {
                if ((scalePage.ScaleX == 1d) && (svPage.ComputedVerticalScrollBarVisibility == System.Windows.Visibility.Visible))
                {
                    if ((e.GetPosition(this).X <= (this.ActualWidth - btnPageNext.Width)))
                        HideNextPageButton();
                }
                else
                {
                    if ((e.GetPosition(this).X < (this.ActualWidth - btnPageNext.Width) && (e.GetPosition(this).X <= (canPage.Width * scalePage.ScaleX - btnPageNext.Width))))
                        HideNextPageButton();
                }
            }

            if (btnPagePrev.Visibility == System.Windows.Visibility.Collapsed)
            {
                if ((e.GetPosition(this).X <= 2d))
                    ShowPrevPageButton();
            }
            else
            {
                if (e.GetPosition(this).X >= btnPagePrev.Width)
                    HidePrevPageButton();
            }
        }

        /// <summary>
        /// Goes to the first non-hidden page after the current one. For example, with CurrentPage
        /// 2, a hidden third page and a visible fourth page, it calls GotoPage(4). When every later
        /// page is hidden, nothing happens.
        /// </summary>
        private void NextPage()
        {
            for (int pageIndex = Component.ActiveForm.CurrentPage; pageIndex < Component.ActiveForm.Form.Pages.Count; pageIndex++)
            {
                var page = Component.ActiveForm.Form.Pages[pageIndex] as FormPage;
                if (!(page.Hidden))
                {
                    Component.GotoPage(Component.ActiveForm, pageIndex + 1);
                    break;
                }
            }
        }

        /// <summary>
        /// Hides the button before navigating so the canvas width is restored before the new page
        /// is laid out.
        /// </summary>
        private void btnPageNext_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            HideNextPageButton();
            NextPage();
        }

        /// <summary>
        /// Searches backward from the current page for a visible page. With CurrentPage 3 it checks
        /// Pages[1] first and goes to page 2. From page 1 the loop does not run, so nothing
        /// happens.
        /// </summary>
        private void PrevPage()
        {
            for (int pageIndex = Component.ActiveForm.CurrentPage - 1; pageIndex > 0; pageIndex -= 1)
            {
                var page = Component.ActiveForm.Form.Pages[pageIndex - 1] as FormPage;
                if (!(page.Hidden))
                {
                    Component.GotoPage(Component.ActiveForm, pageIndex);
                    return;
                }
            }
        }

        private void btnPagePrev_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            HidePrevPageButton();
            PrevPage();
        }

        private void canvas_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Lets the pen switch modes while hovering. The inverted end switches to stroke erasing
        /// with the default cursor, and the normal tip switches back to Ink. Forced erase mode
        /// returns early so this cannot leave erase mode.
        /// </summary>
        private void canPage_PreviewStylusInAirMove(object sender, System.Windows.Input.StylusEventArgs e)
        {
            if (_ForceErase)
                return;
            if (e.Inverted)
            {
                if (icPage.EditingMode != System.Windows.Controls.InkCanvasEditingMode.EraseByStroke)
                {
                    icPage.UseCustomCursor = false;
                    icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.EraseByStroke;
                }
            }
            else
            {
                if (icPage.EditingMode != System.Windows.Controls.InkCanvasEditingMode.Ink)
                {
                    icPage.EditingMode = System.Windows.Controls.InkCanvasEditingMode.Ink;
                    icPage.UseCustomCursor = true;
                }
            }
        }
    }
}
