/*
 * Shows an image attachment in a window and lets the user draw or erase ink over it, keeping
 * strokes in coordinates relative to the image (0 to 1 on each axis). On load, the image of the
 * current ImageData is decoded, rotated and shown, and the shared pen from the form component is
 * applied. When the image gets its layout size, the stored strokes are projected onto the
 * InkCanvas. New strokes are mapped back to relative coordinates and stored under the current
 * user's InkData, and erased strokes are only flagged as deleted. Ctrl+wheel and touch gestures
 * zoom the page, and the scroll handler keeps the point under the mouse in place.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Stroke = TalroVel.MiForms.Stroke;

namespace TalroVel.MiForms.Canvas
{
    /// <summary>
    ///     Interaction logic for InkingImage.xaml
    /// </summary>
    internal partial class InkingImage : Window
    {
        /// <summary>
        /// Must be set before the window loads: the Loaded, SizeChanged and stroke handlers all
        /// read its ImageData and ParentForm.
        /// </summary>
        internal ImageAnnotation ImageAnnotation { get; set; }

        /// <summary>
        /// Starts as Ink, so the manipulation handler does nothing unless this is set to
        /// Manipulate.
        /// </summary>
        private TouchMode _TouchMode = TouchMode.Ink;
        public InkingImage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Finds the attachment whose ID matches imgData.AttachmentID by ordinal comparison and
        /// shows it in settingImage. If no attachment matches, the image source is left as it was.
        /// </summary>
        private void SetImage(ImageData imgData, System.Windows.Controls.Image settingImage)
        {
            RenderOptions.SetBitmapScalingMode(settingImage, BitmapScalingMode.HighQuality);

            foreach (AttachmentData att in ImageAnnotation.ParentForm.Attachments)
            {
                if (string.Compare(att.ID, imgData.AttachmentID, StringComparison.Ordinal) == 0)
                {
                    // https://social.msdn.microsoft.com/Forums/vstudio/en-US/42341a34-a366-4d42-9adb-6de104a4e624/classical-image-displayed-with-one-rotation90-counterclockwise-too-much?forum=wpf
                    int exifOrientation = 0;
                    // The bytes are decoded once with System.Drawing only to read the EXIF
                    // orientation tag, because the WPF BitmapImage below would otherwise show the
                    // picture without that rotation.
                    using (var ms1 = new MemoryStream(att.BinaryData))
                    {
                        using (System.Drawing.Image originalImage = System.Drawing.Image.FromStream(ms1))
                        {
                            foreach (var prop in originalImage.PropertyItems)
                            {
                                if (prop.Id == 0x0112)
                                {
                                    // Takes the first byte of the tag's value. If several
                                    // properties carry this ID, the last one wins.
                                    exifOrientation = prop.Value[0];
                                }
                            }
                        }
                    }
                    MemoryStream ms = new MemoryStream(att.BinaryData);
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // Rotation can only be set between BeginInit and EndInit, so the stream is
                    // assigned here and the rotation is chosen before EndInit.
                    image.StreamSource = ms;

                    int rotation = 0;
                    // Only orientations 6 and 8 add a rotation (90 and 270 degrees). Any other
                    // value, including a missing tag, leaves it at 0.
                    switch (exifOrientation)
                    {
                        case 6:
                            rotation = 90;
                            break;
                        case 8:
                            rotation = 270;
                            break;
                    }

                    // Rotation: 0,90,180 or 270 degrees
                    rotation += imgData.Rotation;
                    // Wraps the sum back into range. For example, orientation 8 (270) plus a user
                    // rotation of 180 gives 450, which becomes 90. A sum of exactly 360 stays 360,
                    // matches no case, and so gets no rotation, which is the same as 0.
                    while (rotation > 360)
                        rotation -= 360;
                    switch (rotation)
                    {
                        case 90:
                            image.Rotation = Rotation.Rotate90;
                            break;
                        case 180:
                            image.Rotation = Rotation.Rotate180;
                            break;
                        case 270:
                            image.Rotation = Rotation.Rotate270;
                            break;
                    }

                    image.EndInit();
                    settingImage.Source = image;
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds every visible stroke on the canvas from the stored relative points. It depends
        /// on imgInk and svPage having their final ActualWidth/ActualHeight, which is why it runs
        /// from imgInk_SizeChanged and not on load.
        /// </summary>
        private void DrawInk(ImageData imgData)
        {
            // Clears first so that repeated size changes do not draw the same strokes twice.
            icImage.Strokes.Clear();
            foreach (InkData inkData in imgData.InkData)
            {
                foreach (Stroke stk in inkData.Strokes)
                {
                    // Deleted strokes stay in the data (see icImage_StrokeErasing) and are just
                    // not drawn.
                    if (!stk.Deleted)
                    {
                        StylusPointCollection points = new StylusPointCollection();
                        foreach (Point p in stk.Points)
                        {
                            StylusPoint point = new StylusPoint();
                            // Each case scales the relative point to the image size and then adds
                            // half the free space around the centred image. For example, with
                            // rotation 0, p.X = 0.5, an image 400 wide and a page 600 wide:
                            // 0.5*400 + (600-400)/2 = 300. The 90, 180 and 270 cases swap or
                            // mirror the axes, and icImage_StrokeCollected inverts them exactly.
                            // Only imgData.Rotation is used here, not the EXIF rotation applied in
                            // SetImage.
                            switch (imgData.Rotation)
                            {
                                case 0:
                                    point = new StylusPoint(p.X * imgInk.ActualWidth + (svPage.ActualWidth - imgInk.ActualWidth) / 2, p.Y * imgInk.ActualHeight + (svPage.ActualHeight - imgInk.ActualHeight) / 2);
                                    break;
                                case 90:
                                    point = new StylusPoint((1 - p.Y) * imgInk.ActualWidth + (svPage.ActualWidth - imgInk.ActualWidth) / 2, p.X * imgInk.ActualHeight + (svPage.ActualHeight - imgInk.ActualHeight) / 2);
                                    break;
                                case 180:
                                    point = new StylusPoint((1 - p.X) * imgInk.ActualWidth + (svPage.ActualWidth - imgInk.ActualWidth) / 2, (1 - p.Y) * imgInk.ActualHeight + (svPage.ActualHeight - imgInk.ActualHeight) / 2);
                                    break;
                                case 270:
                                    point = new StylusPoint(p.Y * imgInk.ActualWidth + (svPage.ActualWidth - imgInk.ActualWidth) / 2, (1 - p.X) * imgInk.ActualHeight + (svPage.ActualHeight - imgInk.ActualHeight) / 2);
                                    break;
                                default:
                                    point = new StylusPoint(p.X * imgInk.ActualWidth + (svPage.ActualWidth - imgInk.ActualWidth) / 2, p.Y * imgInk.ActualHeight + (svPage.ActualHeight - imgInk.ActualHeight) / 2);
                                    break;
                            }
                            points.Add(point);
                        }
                        System.Windows.Ink.Stroke strk = new System.Windows.Ink.Stroke(points);
                        // A transparency of 128 is the only value drawn as a highlighter.
                        // icImage_StrokeCollected writes 128 back for highlighter strokes, so this
                        // mode survives a save and redraw.
                        if (stk.Transparency == 128) // pen only supports a solid or 50 % value
                            strk.DrawingAttributes.IsHighlighter = true;
                        strk.DrawingAttributes.Color = Canvas.MFColorToMediaColor(stk.Color, stk.Transparency);
                        // The same factor multiplies the width in icImage_StrokeCollected and
                        // divides it in SetPen, so a width keeps its value through a round trip.
                        // The pen widths 53 and 212 become about 2.0 and 8.0 on the canvas.
                        strk.DrawingAttributes.Width = stk.Width / 26.45833333333334;
                        strk.DrawingAttributes.Height = stk.Width / 26.45833333333334;
                        // Links the stored stroke to its canvas stroke so that
                        // icImage_StrokeErasing can find it by reference.
                        stk.TabletStroke = strk;
                        icImage.Strokes.Add(strk);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first ImageData marked Current is shown. Its ink is drawn later, when the image
        /// size changes.
        /// </summary>
        private void winImage_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var data in ImageAnnotation.ImageData)
            {
                if (data.Current)
                {
                    SetImage(data, imgInk);
                    break;
                }
            }
            SetPen();
        }

        /// <summary>
        /// Stores a newly drawn canvas stroke as a Stroke in relative image coordinates and raises
        /// the annotation's ink-added event.
        /// </summary>
        private void icImage_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            foreach (var data in ImageAnnotation.ImageData)
            {
                if (data.Current)
                {
                    InkData inkData = null;
                    // Strokes are added to the last InkData block only if the current user wrote
                    // it. Otherwise a new block for this user is appended through InkDataRW, so
                    // each block holds the consecutive strokes of one user.
                    if (data.InkData.Count > 0)
                        inkData = data.InkData.Last();

                    if (inkData == null || inkData.User != ImageAnnotation.ParentForm.CurrentCredentials.Username)
                    {
                        inkData = new InkData(ImageAnnotation.ParentForm.CurrentCredentials.Username);
                        data.InkDataRW.Add(inkData);
                    }
                    Stroke forinkStroke = new Stroke();
                    uint colstrans = new uint();
                    // The colour comes from the canvas's default drawing attributes, not from the
                    // collected stroke, so it reflects the pen selected at the time of collection.
                    forinkStroke.Color = Canvas.MediaColorToMFColor(icImage.DefaultDrawingAttributes.Color, out colstrans);
                    if (icImage.DefaultDrawingAttributes.IsHighlighter)
                        forinkStroke.Transparency = 128;
                    // Inverse of the width division in DrawInk and SetPen.
                    forinkStroke.Width = icImage.DefaultDrawingAttributes.Width * 26.45833333333334;
                    foreach (StylusPoint p in e.Stroke.StylusPoints)
                    {
                        Point forinkPoint = new Point();
                        // Inverse of the mapping in DrawInk. For example, with rotation 0, a
                        // canvas x of 300, a page 600 wide and an image 400 wide: (300 - 100) /
                        // 400 = 0.5. Points outside the image give values below 0 or above 1.
                        switch (data.Rotation)
                        {
                            case 0:
                                forinkPoint.X = (p.X - (svPage.ActualWidth - imgInk.ActualWidth) / 2) / imgInk.ActualWidth;
                                forinkPoint.Y = (p.Y - (svPage.ActualHeight - imgInk.ActualHeight) / 2) / imgInk.ActualHeight;
                                break;
                            case 90:
                                forinkPoint.X = (p.Y - (svPage.ActualHeight - imgInk.ActualHeight) / 2) / imgInk.ActualHeight;
                                forinkPoint.Y = 1 - (p.X - (svPage.ActualWidth - imgInk.ActualWidth) / 2) / imgInk.ActualWidth;
                                break;
                            case 180:
                                forinkPoint.X = 1 - (p.X - (svPage.ActualWidth - imgInk.ActualWidth) / 2) / imgInk.ActualWidth;
                                forinkPoint.Y = 1 - (p.Y - (svPage.ActualHeight - imgInk.ActualHeight) / 2) / imgInk.ActualHeight;
                                break;
                            case 270:
                                forinkPoint.X = 1 - (p.Y - (svPage.ActualHeight - imgInk.ActualHeight) / 2) / imgInk.ActualHeight;
                                forinkPoint.Y = (p.X - (svPage.ActualWidth - imgInk.ActualWidth) / 2) / imgInk.ActualWidth;
                                break;
                            default:
                                forinkPoint.X = (p.X - (svPage.ActualWidth - imgInk.ActualWidth) / 2) / imgInk.ActualWidth;
                                forinkPoint.Y = (p.Y - (svPage.ActualHeight - imgInk.ActualHeight) / 2) / imgInk.ActualHeight;
                                break;
                        }
                        // Links the stored stroke to the collected canvas stroke, so that erasing
                        // can match it later. This only happens inside the loop, so a stroke with
                        // no points stays unlinked.
                        forinkStroke.TabletStroke = e.Stroke;
                        forinkStroke.Points.Add(forinkPoint);
                    }
                    inkData.Strokes_RW.Add(forinkStroke);
                    ImageAnnotation.TriggerInkAdded();
                }
            }
        }

        private void icImage_MouseWheel(object sender, MouseWheelEventArgs e)
        {

            // Zooms only while either Ctrl key is held. Setting Handled stops the ScrollViewer
            // from also scrolling on the same wheel event.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                Mouse.GetPosition(this);
                // Each wheel notch scales by 10 percent in or out.
                HandleZoom(e.Delta > 0 ? 1.1 : 0.9);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Multiplies both scale axes by the same factor and never lets them drop below 1. For
        /// example, 1.0 * 0.9 gives 0.9, which is clamped to 1, so the page cannot shrink below its
        /// original size.
        /// </summary>
        private void HandleZoom(double zoomFactor)
        {
            scalePage.ScaleX = Math.Max(1, scalePage.ScaleX * zoomFactor);
            scalePage.ScaleY = Math.Max(1, scalePage.ScaleY * zoomFactor);
            // Scroll bars appear only while zoomed in, because at scale 1 the content fits the
            // viewer.
            if (scalePage.ScaleX > 1)
            {
                svPage.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                svPage.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
            else
            {
                svPage.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                svPage.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
        }

        /// <summary>
        /// After a zoom changes the scrollable extent, re-scrolls so that the content point under
        /// the mouse stays under it.
        /// </summary>
        private void svPage_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Ignores scroll events bubbling up from nested scroll viewers.
            if (e.OriginalSource != svPage)
                return;

            ScrollViewer scrollViewer = sender as ScrollViewer;

            if (scrollViewer != null)
            {
                if (scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible || scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {
                    // Acts only on extent changes (zoom), not on ordinary scrolling, which would
                    // otherwise be overridden.
                    if (e.ExtentHeightChange != 0 || e.ExtentWidthChange != 0)
                    {
                        System.Windows.Point position = Mouse.GetPosition(scrollViewer);
                        double mouseX = position.X;
                        double mouseY = Mouse.GetPosition(scrollViewer).Y;

                        double realHorizontalOffset = e.HorizontalOffset + mouseX;
                        double realVerticalOffset = e.VerticalOffset + mouseY;

                        double formerExtentWidth = e.ExtentWidth - e.ExtentWidthChange;
                        double formerExtentHeight = e.ExtentHeight - e.ExtentHeightChange;

                        // The fraction of the old extent under the mouse, applied to the new
                        // extent. For example, offset 0, mouse x 200 and an old width of 800 give
                        // 0.25. A new width of 880 gives 0.25*880 - 200 = 20 as the new offset.
                        double xMagnification = realHorizontalOffset / formerExtentWidth;
                        double yMagnification = realVerticalOffset / formerExtentHeight;

                        realHorizontalOffset = Math.Max(xMagnification * e.ExtentWidth - mouseX, 0);
                        realVerticalOffset = Math.Max(yMagnification * e.ExtentHeight - mouseY, 0);

                        // A former extent of 0 gives 0/0 = NaN, and the Math.Max clamp does not
                        // replace NaN, so such a case is skipped here.
                        if (!double.IsNaN(realHorizontalOffset) && !double.IsNaN(realVerticalOffset))
                        {
                            svPage.ScrollToHorizontalOffset(realHorizontalOffset);
                            svPage.ScrollToVerticalOffset(realVerticalOffset);
                        }
                    }
                }
            }
        }

        private void svPage_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Pans and zooms the page by touch only in Manipulate mode, so that in Ink mode
            // touches reach the InkCanvas.
            if (_TouchMode == TouchMode.Manipulate)
            {
                try
                {
                    // Moving too slow? No action is handled.
                    if (e.IsInertial || Math.Abs(e.Velocities.LinearVelocity.X) > 0.02 || Math.Abs(e.Velocities.LinearVelocity.Y) > 0.02 || Math.Abs(e.Velocities.ExpansionVelocity.X) > 0.01 || Math.Abs(e.Velocities.ExpansionVelocity.Y) > 0.01)
                    {
                        // The horizontal and vertical pinch scales are averaged, because
                        // HandleZoom applies a single factor to both axes.
                        HandleZoom((e.DeltaManipulation.Scale.X + e.DeltaManipulation.Scale.Y) / 2);
                        // The offset is moved against the finger's translation, so the content
                        // follows the finger.
                        svPage.ScrollToHorizontalOffset(svPage.HorizontalOffset - e.DeltaManipulation.Translation.X);
                        svPage.ScrollToVerticalOffset(svPage.VerticalOffset - e.DeltaManipulation.Translation.Y);
                        e.Handled = true;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void svPage_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            // Lets a flick keep panning, slowing at 0.96/1000 device-independent pixels per
            // millisecond squared, the unit WPF uses for this property.
            e.TranslationBehavior = new InertiaTranslationBehavior
            {
                InitialVelocity = e.InitialVelocities.LinearVelocity,
                DesiredDeceleration = 0.96 / 1000
            };
        }

        private void inkImage_TouchEnter(object sender, TouchEventArgs e)
        {

        }
        private void inkImage_TouchMove(object sender, TouchEventArgs e)
        {

        }
        private void inkImage_TouchLeave(object sender, TouchEventArgs e)
        {

        }
        private void inkImage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// Marks as deleted, with date and user, every stored stroke of the current ImageData that
        /// is linked to the erased canvas stroke. The stroke is not removed from the data, and the
        /// removed event is raised once per match.
        /// </summary>
        private void icImage_StrokeErasing(object sender, InkCanvasStrokeErasingEventArgs e)
        {
            foreach (var data in ImageAnnotation.ImageData)
            {
                if (data.Current)
                {
                    foreach (InkData inkData in data.InkData)
                    {
                        foreach (Stroke stk in inkData.Strokes)
                        {
                            if (stk.TabletStroke == e.Stroke)
                            {
                                // Clears the link so the stroke can no longer match a canvas
                                // stroke.
                                stk.TabletStroke = null;
                                stk.Deleted = true;
                                stk.DeletedDate = DateTime.Now;
                                stk.DeletingUser = ImageAnnotation.ParentForm.CurrentCredentials.Username;
                                ImageAnnotation.TriggerInkRemoved();
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Applies the shared ImagePen from the form component to the canvas and checks the toggle
        /// button whose Tag matches the pen. Other buttons are not unchecked here; btnPen_Click
        /// does that before calling this method.
        /// </summary>
        private void SetPen()
        {
            Pen pen = ImageAnnotation.ParentForm.LoadedForm.Component.ImagePen;
            icImage.DefaultDrawingAttributes.Height = pen.Width / 26.45833333333334;
            icImage.DefaultDrawingAttributes.Width = icImage.DefaultDrawingAttributes.Height;
            icImage.DefaultDrawingAttributes.StylusTip = StylusTip.Ellipse;
            icImage.DefaultDrawingAttributes.IsHighlighter = pen.HighlighterMode;
            icImage.DefaultDrawingAttributes.Color = Canvas.MFColorToMediaColor(pen.Color, pen.Transparency);
            var colour = icImage.DefaultDrawingAttributes.Color;
            // Builds the Tag format used by the pen buttons: "R,G,B," followed by 128 for a
            // highlighter or 0 for a solid pen, for example "255,0,0,0". Only a button with
            // exactly this text is checked.
            string penTag = string.Format("{0},{1},{2},", colour.R, colour.G, colour.B);
            if (icImage.DefaultDrawingAttributes.IsHighlighter)
                penTag += "128";
            else
                penTag += "0";
            foreach (var item in spPens.Children)
            {
                var button = item as System.Windows.Controls.Primitives.ToggleButton;
                if (button != null && button.Tag != null && button.Tag.ToString() == penTag)
                    button.IsChecked = true;
            }
        }

        /// <summary>
        /// Switches the canvas between erasing by stroke and inking with the pen encoded in the
        /// clicked button's Tag. Every button other than the eraser needs a Tag of at least four
        /// comma-separated byte values, or the parsing below throws.
        /// </summary>
        private void btnPen_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in spPens.Children)
            {
                var button = item as System.Windows.Controls.Primitives.ToggleButton;
                if (button != null)
                    button.IsChecked = false;
            }
            var newButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            Pen pen = new Pen();
            // Any button not named btnEraser is treated as a pen button.
            switch (newButton.Name)
            {
                case "btnEraser":
                    icImage.EditingMode = InkCanvasEditingMode.EraseByStroke;
                    break;
                default:
                    string[] penProperties = newButton.Tag.ToString().Split(',');
                    icImage.EditingMode = InkCanvasEditingMode.Ink;
                    pen.Color.Red = Convert.ToByte(penProperties[0]);
                    pen.Color.Green = Convert.ToByte(penProperties[1]);
                    pen.Color.Blue = Convert.ToByte(penProperties[2]);
                    // A fourth value of 0 selects a thin solid pen (53). Any other value selects a
                    // wide highlighter (212).
                    if (Convert.ToByte(penProperties[3]) == 0)
                    {
                        pen.Width = 53;
                        pen.HighlighterMode = false;
                    }
                    else
                    {
                        pen.Width = 212;
                        pen.HighlighterMode = true;
                    }
                    // The pen is stored on the form component, so the next InkingImage opened for
                    // this form starts with it. SetPen then applies it to the canvas and re-checks
                    // the matching button.
                    ImageAnnotation.ParentForm.LoadedForm.Component.ImagePen = pen;
                    SetPen();
                    break;
            }
            // Re-checks the clicked button after all buttons were cleared above, including the
            // eraser, which SetPen does not handle.
            newButton.IsChecked = true;
        }

        /// <summary>
        /// Redraws the ink of the first current ImageData whenever the image is resized, since
        /// DrawInk's mapping depends on the image's and page's actual sizes.
        /// </summary>
        private void imgInk_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            foreach (var data in ImageAnnotation.ImageData)
            {
                if (data.Current)
                {
                    DrawInk(data);
                    break;
                }
            }
        }
    }
}
