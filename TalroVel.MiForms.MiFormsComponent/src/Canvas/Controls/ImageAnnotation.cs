/*
 * Draws an image annotation field as an Image with an InkPresenter laid over it for the current
 * picture, plus up to four action buttons in a strip below. Redraw splits the field's scaled
 * height between the image and, when ShowButtons is set, the button strip. ShowCurrentImage finds
 * the current ImageData and loads its bytes, either from the inline base64 content or from the
 * form's attachments. It then applies the rotation, fits the picture into the image area and
 * rebuilds its strokes. PlaceButton creates the buttons lazily, and after each redraw they are
 * handed to the form control. Button clicks and clicks on the image call back into the control.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TalroVel.MiForms.Canvas.Controls
{
    /// <summary>
    /// Canvas view of an image annotation field: the current image fitted into the field with its
    /// ink, and, when ShowButtons is set, import, capture, rotate and clear buttons below it.
    /// Clicking the image opens it in the inking window.
    /// </summary>
    class ImageAnnotation : CanvasFormControl
    {
        /// <summary>
        /// The Image and the InkPresenter are created together and removed together, so both are
        /// null or both are set.
        /// </summary>
        private Image _Image;
        private InkPresenter _InkPresenter;
        private Button _ImportButton;
        private Button _CaptureButton;
        private Button _RotateButton;
        private Button _ClearButton;

        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                TalroVel.MiForms.ImageAnnotation control = (TalroVel.MiForms.ImageAnnotation)FormControl;
                // The scaled form position is offset by the page element's top-left margin; e.g. X
                // 200 at ratio 0.5 with a left margin of 20 gives 120.
                System.Windows.Point loc = new System.Windows.Point(FormControl.Position.X * CanvasItem.WidthRatio + CanvasItem.ParentCanvas.icPage.Margin.Left, FormControl.Position.Y * CanvasItem.HeightRatio + CanvasItem.ParentCanvas.icPage.Margin.Top);
                double width = FormControl.Size.Width * CanvasItem.WidthRatio;
                double height = FormControl.Size.Height * CanvasItem.HeightRatio;
                // With buttons shown, their scaled height comes off the bottom of the field and
                // the image gets the rest, never below zero.
                double buttonHeight = control.ShowButtons ? control.ButtonHeight * CanvasItem.HeightRatio : 0;
                double imageHeight = Math.Max(height - buttonHeight, 0);

                if (_Image == null)
                {
                    _Image = new Image();
                    _Image.Stretch = Stretch.Fill;
                    _Image.MouseLeftButtonUp += new MouseButtonEventHandler(_Image_MouseLeftButtonUp);
                    CanvasItem.ParentCanvas.AddControlElement(_Image);
                    _InkPresenter = new InkPresenter();
                    _InkPresenter.IsHitTestVisible = false;
                    CanvasItem.ParentCanvas.AddControlElement(_InkPresenter);
                }
                ShowCurrentImage(control, loc, width, imageHeight);

                if (control.ShowButtons)
                {
                    // Four buttons share the width with three 10-unit gaps; e.g. width 430 gives
                    // (430 - 30) / 4 = 100 per button, at offsets 0, 110, 220 and 330.
                    double buttonWidth = Math.Max((width - 30) / 4, 0);
                    // The strip starts 5 units below the image area, and the buttons are 5 units
                    // shorter than the strip, so they end at the field's bottom.
                    double top = loc.Y + imageHeight + 5;
                    double bh = Math.Max(buttonHeight - 5, 0);
                    _ImportButton = PlaceButton(_ImportButton, "Import", control.ImportButtonProperties, loc.X, top, buttonWidth, bh);
                    _CaptureButton = PlaceButton(_CaptureButton, "Capture", control.CaptureButtonProperties, loc.X + (buttonWidth + 10), top, buttonWidth, bh);
                    _RotateButton = PlaceButton(_RotateButton, "Rotate", control.RotateButtonProperties, loc.X + (buttonWidth + 10) * 2, top, buttonWidth, bh);
                    _ClearButton = PlaceButton(_ClearButton, "Clear", control.ClearButtonProperties, loc.X + (buttonWidth + 10) * 3, top, buttonWidth, bh);
                    _ImportButton.IsEnabled = !control.Locked;
                    // Capturing needs a camera.
                    _CaptureButton.IsEnabled = !control.Locked && ImageCaptureWPF.CameraCount() > 0;
                    // Rotate and Clear need an image to act on.
                    _RotateButton.IsEnabled = !control.Locked && control.HasImage;
                    _ClearButton.IsEnabled = !control.Locked && control.HasImage;
                }
                else
                {
                    RemoveButtons();
                }
                // The control is given the current instances after every redraw, which are nulls
                // once the buttons have been removed.
                control.ImportButton = _ImportButton;
                control.CaptureButton = _CaptureButton;
                control.RotateButton = _RotateButton;
                control.ClearButton = _ClearButton;
            }
            base.Redraw();
        }

        /// <summary>
        /// Fits the current image into the area, centred and keeping its shape, turned by the EXIF
        /// orientation and then by the image's own rotation, and draws its ink over it. Ink points
        /// are stored as fractions of the image.
        /// </summary>
        private void ShowCurrentImage(TalroVel.MiForms.ImageAnnotation control, System.Windows.Point loc, double width, double height)
        {
            // Without an image both elements are empty at the field's corner, with a real size
            // for the canvas's overlap tests.
            _Image.Source = null;
            _Image.Margin = new Thickness(loc.X, loc.Y, 0, 0);
            _Image.Width = 0;
            _Image.Height = 0;
            _InkPresenter.Strokes.Clear();
            _InkPresenter.Margin = _Image.Margin;
            _InkPresenter.Width = 0;
            _InkPresenter.Height = 0;
            ImageData xCurrent = null;
            byte[] baImage = null;
            // Every entry is scanned, so a later entry marked Current overrides an earlier one.
            // Inline base64 content comes first; otherwise the form attachment with the matching
            // ID is used.
            foreach (ImageData xImageData in control.ImageData)
            {
                if (xImageData.Current)
                {
                    xCurrent = xImageData;
                    if (!String.IsNullOrEmpty(xImageData.AttachmentContent))
                    {
                        baImage = Convert.FromBase64String(xImageData.AttachmentContent);
                    }
                    else
                    {
                        // The reset means a current entry whose attachment is missing yields no
                        // image, not bytes from an earlier entry.
                        baImage = null;
                        foreach (AttachmentData attachment in control.ParentForm.Attachments)
                        {
                            if (attachment.ID == xImageData.AttachmentID)
                            {
                                baImage = attachment.BinaryData;
                                break;
                            }
                        }
                    }
                }
            }
            // With no bytes or a zero-size area, the empty placeholders above stay. Bytes are set
            // only together with xCurrent, so xCurrent is set past this point.
            if (baImage == null || width <= 0 || height <= 0)
                return;

            int rotation = xCurrent.Rotation;
            using (MemoryStream ms = new MemoryStream(baImage))
            {
                // System.Drawing reads only the EXIF properties here; the pixels shown come from
                // the WPF decoder below.
                using (System.Drawing.Image xOriginal = System.Drawing.Image.FromStream(ms))
                {
                    foreach (System.Drawing.Imaging.PropertyItem prop in xOriginal.PropertyItems)
                    {
                        // EXIF orientation 6 and 8 are turns of 90 and 270 degrees.
                        if (prop.Id == 0x0112)
                        {
                            if (prop.Value[0] == 6)
                                rotation += 90;
                            else if (prop.Value[0] == 8)
                                rotation += 270;
                        }
                    }
                }
            }
            // E.g. a stored rotation of 270 plus an EXIF orientation of 6 gives 360, which wraps
            // to 0 and matches no case below, so the bitmap is left unturned.
            rotation = rotation % 360;

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad decodes the whole stream at EndInit, so the bitmap no longer needs it; Freeze
            // then makes the bitmap read-only.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(baImage);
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
            image.Freeze();

            // These are the sizes of the turned bitmap, so the fit below uses the turned shape.
            double w = image.PixelWidth;
            double h = image.PixelHeight;
            if (w <= 0 || h <= 0)
                return;
            // Fit to the width, then shrink to the height if it is still too tall.
            h = h * width / w;
            w = width;
            // E.g. a 400×300 picture in a 200×100 area is 200×150 after fitting the width, which
            // is too tall, so it becomes about 133×100 and is centred about 33 units in from the
            // left.
            if (h > height)
            {
                w = w * height / h;
                h = height;
            }
            double left = loc.X + (width - w) / 2;
            double top = loc.Y + (height - h) / 2;
            _Image.Source = image;
            _Image.Margin = new Thickness(left, top, 0, 0);
            _Image.Width = w;
            _Image.Height = h;
            // The ink layer takes the image's exact bounds, so fractional ink points line up with
            // the picture.
            _InkPresenter.Margin = _Image.Margin;
            _InkPresenter.Width = w;
            _InkPresenter.Height = h;

            // Deleted strokes and strokes left with no points are skipped.
            foreach (InkData xInk in xCurrent.InkData)
            {
                foreach (Stroke mStroke in xInk.Strokes)
                {
                    if (mStroke.Deleted)
                        continue;
                    StylusPointCollection points = new StylusPointCollection();
                    foreach (Point p in mStroke.Points)
                    {
                        // Points are turned by the image's own Rotation value and scaled to the
                        // shown size; e.g. at 90, the point (0.2, 0.3) on a 100×200 display lands
                        // at (70, 40).
                        switch (xCurrent.Rotation)
                        {
                            case 90:
                                points.Add(new StylusPoint((1 - p.Y) * w, p.X * h));
                                break;
                            case 180:
                                points.Add(new StylusPoint((1 - p.X) * w, (1 - p.Y) * h));
                                break;
                            case 270:
                                points.Add(new StylusPoint(p.Y * w, (1 - p.X) * h));
                                break;
                            default:
                                points.Add(new StylusPoint(p.X * w, p.Y * h));
                                break;
                        }
                    }
                    if (points.Count == 0)
                        continue;
                    System.Windows.Ink.Stroke xStroke = new System.Windows.Ink.Stroke(points);
                    xStroke.DrawingAttributes.Color = Canvas.MFColorToMediaColor(mStroke.Color, mStroke.Transparency);
                    // Width and height get the same value, so the nib is round; e.g. a stored
                    // width of 52.9 becomes about 2.
                    xStroke.DrawingAttributes.Width = mStroke.Width / 26.45833333333334;
                    xStroke.DrawingAttributes.Height = mStroke.Width / 26.45833333333334;
                    _InkPresenter.Strokes.Add(xStroke);
                }
            }
        }

        private Button PlaceButton(Button button, string strTextKey, ButtonProperties xProps, double left, double top, double width, double height)
        {
            if (button == null)
            {
                button = new Button();
                button.IsTabStop = false;
                // The caption comes from the resource manager by key when the button is created;
                // later calls only move, size and recolour the button.
                button.Content = Globals.rm.GetString(strTextKey);
                button.Click += new RoutedEventHandler(Button_Click);
                CanvasItem.ParentCanvas.AddControlElement(button);
            }
            button.Margin = new Thickness(left, top, 0, 0);
            button.Width = width;
            button.Height = height;
            button.Background = new SolidColorBrush(Canvas.DrawingColorToMediaColor(xProps.BackColor));
            button.Foreground = new SolidColorBrush(Canvas.DrawingColorToMediaColor(xProps.ForeColor));
            return button;
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            TalroVel.MiForms.ImageAnnotation control = (TalroVel.MiForms.ImageAnnotation)FormControl;
            // Every button click first moves focus to this field.
            CanvasItem.ParentCanvas.SetFocus(FormControl, true);
            if (sender == _ImportButton)
            {
                control.HandleImportImage();
            }
            else if (sender == _CaptureButton)
            {
                // The capture dialog is modal, and no image is added when it leaves ImageFile
                // empty.
                ImageCaptureWPF xCapture = new ImageCaptureWPF();
                xCapture.ShowDialog();
                if (!String.IsNullOrEmpty(xCapture.ImageFile))
                    control.AddImage(xCapture.ImageFile);
            }
            else if (sender == _RotateButton)
            {
                control.Rotate();
            }
            else if (sender == _ClearButton)
            {
                control.ClearImage();
            }
        }

        /// <summary>
        /// The current image opens in the inking window, where ink is added to it; the field is
        /// redrawn with that ink once the window closes.
        /// </summary>
        void _Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TalroVel.MiForms.ImageAnnotation control = (TalroVel.MiForms.ImageAnnotation)FormControl;
            CanvasItem.ParentCanvas.SetFocus(FormControl, true);
            // Focus is taken even when the field is locked or empty; the inking window opens only
            // for an unlocked field with an image.
            if (control.Locked || !control.HasImage)
                return;
            InkingImage xInking = new InkingImage();
            xInking.ImageAnnotation = control;
            xInking.ShowDialog();
            // ShowDialog returns only after the window closes, so this redraw shows any ink added
            // there.
            Redraw();
        }

        internal override bool Focused()
        {
            // Focus goes to the Import button when the buttons exist; true is returned either way.
            if (_ImportButton != null)
                _ImportButton.Focus();
            return true;
        }

        private void RemoveButtons()
        {
            // Null entries are skipped, so this also works after the buttons were already removed.
            foreach (Button button in new Button[] { _ImportButton, _CaptureButton, _RotateButton, _ClearButton })
            {
                if (button != null)
                    CanvasItem.ParentCanvas.RemoveControlElement(button);
            }
            _ImportButton = null;
            _CaptureButton = null;
            _RotateButton = null;
            _ClearButton = null;
        }

        internal override void RemoveDrawingElements()
        {
            if (_Image != null)
            {
                CanvasItem.ParentCanvas.RemoveControlElement(_Image);
                CanvasItem.ParentCanvas.RemoveControlElement(_InkPresenter);
                _Image = null;
                _InkPresenter = null;
            }
            RemoveButtons();
            TalroVel.MiForms.ImageAnnotation control = FormControl as TalroVel.MiForms.ImageAnnotation;
            // The control's button references are cleared only while it still holds an Import
            // button, so a form control of another type is left alone.
            if (control != null && control.ImportButton != null)
            {
                control.ImportButton = null;
                control.CaptureButton = null;
                control.RotateButton = null;
                control.ClearButton = null;
            }
            base.RemoveDrawingElements();
        }
    }
}
