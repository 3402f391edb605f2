/*
 * Dialog window that shows live video from a DirectShow camera, lets the user pick a resolution,
 * rotate the picture and switch cameras, and saves a snapshot as a JPEG temp file. On load and on
 * every rotation or camera change, GetAllAvailableResolution asks the device for its capture
 * formats and keeps those that fit the screen for the current rotation. Choosing a resolution
 * parses it into _camX and _camY, and ResizeDialog then sizes the video element and the window
 * from those values and the rotation angle. Capture renders the video element to a bitmap and
 * stores the file path in ImageFile; cancel leaves ImageFile empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using DirectShowLib;
using WPFMediaKit.DirectShow.Controls;

namespace TalroVel.MiForms.Canvas
{
    /// <summary>
    /// Interaction logic for ImageCaptureWPF.xaml
    /// </summary>
    public partial class ImageCaptureWPF : Window
    {
        /// <summary>
        /// Preferred default resolution, chosen whenever the list contains it; it is also the only
        /// entry returned when reading the device formats throws.
        /// </summary>
        private const string MIN_RES = "640x480";
        /// <summary>
        /// Screen size is cached here and refreshed on display setting changes; it drives both
        /// resolution filtering and window centering.
        /// </summary>
        private double _scrX = SystemParameters.PrimaryScreenWidth;
        private double _scrY = SystemParameters.PrimaryScreenHeight;
        /// <summary>
        /// Set in Window_Loaded and used as the wrap point when btnSwap cycles through cameras.
        /// </summary>
        private int _CameraCount = 0;
        /// <summary>
        /// Empty until a capture succeeds; btnCancel_Click resets it to empty.
        /// </summary>
        private string _ImageFile = "";
        /// <summary>
        /// Camera width and height parsed from the selected resolution string; both stay 0 until a
        /// selection has been parsed.
        /// </summary>
        private int _camX;
        private int _camY;


        public ImageCaptureWPF()
        {
            InitializeComponent();
            
            // Handles screen resolution or orientation changes so the rotation and window size are
            // recalculated.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
        }

        public int numberOfButtons { get; set; }

        #region GET/SETTERS

        /// <summary>
        /// Index into the video input device list; btnSwap advances it and wraps it back to 0 after
        /// the last camera.
        /// </summary>
        public int CameraToUse { get; set; }

        public string ImageFile
        {
            get { return _ImageFile; }
        }

        #endregion

        /// <summary>
        /// Sizes the video element to the camera resolution and the window to the rotated image
        /// plus 80 pixels for the button row, e.g. 640x480 at 90 degrees gives a 640x480 video
        /// element, a window 480 wide and 720 high, and a centered position.
        /// </summary>
        private void ResizeDialog()
        {
            this.Width = 0;
            this.Height = 0;

            int intColumnLength;
            int intRowLength;

            //rotate is 0 or 180 then make the desired margen the images condinates
            videoCapElement.Width = 0;
            videoCapElement.Height = 0;

            if (cameraRotation.Angle == 0 || cameraRotation.Angle == 180)
            {
                intColumnLength = _camX;
                intRowLength = _camY;

                videoCapElement.Width = intColumnLength;
                videoCapElement.Height = intRowLength;
            }
            //rotate is 90 or 270, then make video hight to match the same width as another rotation x and y to maintain aspect ratio
            else
            {
                int intCamX = _camX;
                int intCamY = _camY;

                videoCapElement.Width = intCamX;
                videoCapElement.Height = intCamY;

                // At 90 or 270 degrees the image is turned on its side, so window width and height
                // are swapped relative to the camera.
                intRowLength = intCamX;
                intColumnLength = intCamY;
            }


            this.Width = intColumnLength;
            this.Height = intRowLength + 80;

            ImageSize.Width = intColumnLength;
            ImageSize.Height = intRowLength;

            this.MaxWidth = ImageSize.Width;
            this.MaxHeight = ImageSize.Height + 80;

            CenterWindowOnScreen();
        }

        /// <summary>
        /// e.g. a 1920x1080 screen and a 640x560 window give Left 640 and Top 260.
        /// </summary>
        private void CenterWindowOnScreen()
        {
            double windowWidth = this.Width;
            double windowHeight = this.Height;

            //calcualte the left margin and top margin dynamically for when different size windows get sent in
            this.Left = (_scrX / 2) - (windowWidth / 2);
            this.Top = (_scrY / 2) - (windowHeight / 2);
        }

        /// <summary>
        /// Message box listing screen, camera, window and image sizes.
        /// </summary>
        private void ShowSizes()
        {
            MessageBox.Show("Screen Size: " + _scrX + "x" + _scrY + "\n" +
                "Cam Size: " + videoCapElement.ActualWidth + "x" + videoCapElement.ActualHeight + "\n" +
                "Window Size: " + Window.ActualWidth + "x" + Window.ActualHeight + "\n" +
                "Actual Size: " + this.ActualWidth + "x" + this.ActualHeight + "\n" +
                "Min Size: " + this.MinWidth + "x" + this.MinHeight + "\n" +
                "Image Size: " + ImageSize.ActualWidth + "x" + ImageSize.ActualHeight);
        }

        /// <summary>
        /// Counts video input devices without needing a window instance.
        /// </summary>
        internal static int CameraCount()
        {
            return MultimediaUtil.VideoInputDevices.Count();
        }
        #region EVENTS
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _CameraCount = MultimediaUtil.VideoInputDevices.Count();

            // The swap button is hidden only when exactly one camera is found.
            if (_CameraCount == 1)
            {
                btnSwap.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnSwap.Visibility = Visibility.Visible;
            }

            videoCapElement.VideoCaptureDevice = MultimediaUtil.VideoInputDevices.ElementAt(0);

            
            var result = GetAllAvailableResolution(videoCapElement.VideoCaptureDevice);
            // Filling and selecting in the combo box raises Resolutions_SelectionChanged, which
            // parses the chosen resolution and resizes the dialog.
            Resolutions.ItemsSource = result;

            // Default resolution 640x480
            if (result.Contains(MIN_RES))
            {
                Resolutions.SelectedValue = MIN_RES;
            }
            else
            {
                Resolutions.SelectedIndex = 0;
            }

            // A screen that is taller than wide, or square, starts with the picture turned 90
            // degrees.
            if (_scrX <= _scrY)
            {
                cameraRotation.Angle = cameraRotation.Angle + 90;
            }

            ResizeDialog();
        }

        /// <summary>
        /// Splits at the last 'x', so "1280x720" gives 1280 and 720; a value that fails Int16
        /// parsing is ignored and the previous width and height stay.
        /// </summary>
        private void ConvertResolutionStringToXandY(string resolution)
        {
            try
            {
                _camX = Int16.Parse(resolution.Substring(0, resolution.LastIndexOf('x')));
                _camY = Int16.Parse(resolution.Substring(resolution.LastIndexOf('x') + 1, resolution.Length - (resolution.LastIndexOf('x') + 1)));
            }
            catch
            {
                //Do nothing
            }
        }
        private void btnCapture_Click(object sender, RoutedEventArgs e)
        {
            //detetermine the int length of the columns and rows
            int intColumnLength = 0;
            int intRowLength = 0;

            //get the image size width and height to see if portrait or landscape
            if (ImageSize.ActualWidth > ImageSize.ActualHeight)
            {
                //landscape should be equal to
                intColumnLength = Convert.ToInt16(videoCapElement.ActualWidth);
                intRowLength = Convert.ToInt16(videoCapElement.ActualHeight);
            }
            else
            {
                //portrait should be the opposite of the actual so each one needs to be flipped
                intColumnLength = Convert.ToInt16(videoCapElement.ActualHeight);
                intRowLength = Convert.ToInt16(videoCapElement.ActualWidth);
            }


            // Rendered at 96 DPI; Convert.ToInt16 rounds the element's double sizes to whole
            // pixels.
            RenderTargetBitmap rtBitmap = new RenderTargetBitmap(intColumnLength, intRowLength, 96, 96, PixelFormats.Default);
            rtBitmap.Render(videoCapElement);

            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtBitmap));
            _ImageFile = TempFileHandler.GetTempFileName(".jpg");
            // The encoded JPEG is written to a fresh temp file whose path becomes ImageFile before
            // the window closes.
            FileStream objFileStream = new FileStream(_ImageFile, FileMode.Create);

            encoder.Save(objFileStream);
            objFileStream.Close();
            
            this.Close();
        }

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            _scrX = SystemParameters.PrimaryScreenWidth;
            _scrY = SystemParameters.PrimaryScreenHeight;

            // A display change resets any manual rotation: landscape screens get 0 degrees and
            // portrait screens 90.
            if (_scrX > _scrY)
            {
                cameraRotation.Angle = 0;
            }
            else
            {
                cameraRotation.Angle = 90;
            }

            ResizeDialog();
        }

        private void btnRotate_Click(object sender, RoutedEventArgs e)
        {
            double rotationAngle = cameraRotation.Angle;

            // Cycles 0, 90, 180, 270 and back to 0.
            if (rotationAngle == 270)
            {
                cameraRotation.Angle = 0;
            }
            else
            {
                cameraRotation.Angle = cameraRotation.Angle + 90;
            }

            // Remember the res
            string res = Convert.ToString(Resolutions.SelectedValue);

            // The valid list depends on the rotation, so it is rebuilt; the previous resolution is
            // kept if it still fits, else 640x480, else the first entry.
            var result = GetAllAvailableResolution(videoCapElement.VideoCaptureDevice);
            Resolutions.ItemsSource = result;

            if (!result.Contains(res))
            {
                 // Default resolution 640x480
                if (result.Contains(MIN_RES))
                {
                    Resolutions.SelectedValue = MIN_RES;
                }
                else
                {
                    Resolutions.SelectedIndex = 0;
                }
            }
            else
            {
                Resolutions.SelectedValue = res;
            }

            ResizeDialog();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _ImageFile = "";
            this.Close();
        }

        private void btnSwap_Click(object sender, RoutedEventArgs e)
        {
            // Remember the res
            string res = Convert.ToString(Resolutions.SelectedValue);

            var result = GetAllAvailableResolution(videoCapElement.VideoCaptureDevice);
            
            // The resolution is checked against the camera still in use, before the switch below;
            // ItemsSource is not reloaded here.
            if (!result.Contains(res))
            {
                 // Default resolution 640x480
                if (result.Contains(MIN_RES))
                {
                    Resolutions.SelectedValue = MIN_RES;
                }
                else
                {
                    Resolutions.SelectedIndex = 0;
                }
            }
            else
            {
                Resolutions.SelectedValue = res;
            }

            // With three cameras the index goes 0, 1, 2 and then back to 0.
            if (CameraToUse < _CameraCount - 1)
            {
                CameraToUse = CameraToUse + 1;
            }
            else
            {
                CameraToUse = 0;
            }

            videoCapElement.VideoCaptureDevice = MultimediaUtil.VideoInputDevices.ElementAt(CameraToUse);
        }

        private void ImageSize_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ImageSize_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The window width follows the image border whenever that border changes size.
            this.Width = ((Border)sender).ActualWidth;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        #endregion
        #region UTILITY

        /// <summary>
        /// Builds a DirectShow filter graph for the device, walks the media types of its first
        /// capture pin one at a time until none is left, and formats each type with a non-zero
        /// bitmap size and bit count as "WxH".
        /// </summary>
        private List<string> GetAllAvailableResolution(DsDevice vidDev)
        {
            try
            {
                IBaseFilter camSource = null;
                IFilterGraph2 filterGraph = new FilterGraph() as IFilterGraph2;
                filterGraph.AddSourceFilterForMoniker(vidDev.Mon, null, vidDev.Name, out camSource);
                IPin pCaptureOut = DsFindPin.ByCategory(camSource, PinCategory.Capture, 0);

                var resolutions = new List<string>();
                var videoInfo = new VideoInfoHeader();

                IEnumMediaTypes mediaTypes;
                pCaptureOut.EnumMediaTypes(out mediaTypes);
                AMMediaType[] infos = new AMMediaType[1];
                IntPtr none = IntPtr.Zero;
                mediaTypes.Next(1, infos, none);

                // Next leaves infos[0] null once the enumeration is exhausted, which ends the
                // loop.
                while (infos[0] != null)
                {
                    Marshal.PtrToStructure(infos[0].formatPtr, videoInfo);

                    if (videoInfo.BmiHeader.Size != 0 && videoInfo.BmiHeader.BitCount != 0)
                    {
                        resolutions.Add(videoInfo.BmiHeader.Width + "x" + videoInfo.BmiHeader.Height);
                    }

                    mediaTypes.Next(1, infos, none);
                }

                //get distinct
                resolutions = resolutions.Distinct().ToList();

                var validRes = new List<string>();

                foreach (var res in resolutions)
                {
                    var width = double.Parse(res.Substring(0, res.LastIndexOf('x')));
                    var height = double.Parse(res.Substring(res.LastIndexOf('x') + 1,
                        res.Length - (res.LastIndexOf('x') + 1)));

                    var toolbarHeight = btnRow.ActualHeight;

                    // A resolution is kept only if it fits inside the screen with the button row
                    // height added to both sides; at 90 or 270 degrees width is checked against
                    // screen height. On a 1920x1080 screen with a 40 pixel row, 1280x720 fits at 0
                    // degrees but not at 90, while 640x480 fits at both.
                    if (cameraRotation.Angle == 0 || cameraRotation.Angle == 180)
                    {
                        if (_scrX > width + toolbarHeight && _scrY > height + toolbarHeight)
                        {
                            validRes.Add(res);
                        }
                    }
                    else
                    {
                        if (_scrY > width + toolbarHeight && _scrX > height + toolbarHeight)
                        {
                            validRes.Add(res);
                        }
                    }
                }

                // Sorts by the width text, not its number, so "1280x720" comes before "640x480".
                var sorted = validRes.OrderBy(x => x.Substring(0, x.LastIndexOf('x'))).ToList();

                return sorted;
            }
            catch
            {
                // Any failure while reading the device yields a list holding only 640x480.
                return new List<string>() { MIN_RES };
            }
        }


        private void Resolutions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Convert current resolution to X and Y
            var resolution = Resolutions.SelectedItem;

            var result = GetAllAvailableResolution(videoCapElement.VideoCaptureDevice);

            // Re-checks the chosen item against a fresh list and falls back to 640x480 or the
            // first entry; changing the selection here raises this handler again.
            if (!result.Contains(resolution))
            {
                // Default resolution 640x480
                if (result.Contains(MIN_RES))
                {
                    Resolutions.SelectedValue = MIN_RES;
                }
                else
                {
                    Resolutions.SelectedIndex = 0;
                }
            }
            else
            {
                Resolutions.SelectedValue = resolution;
            }

            // Parsing and resizing always use the selection as it stands after the check above.
            ConvertResolutionStringToXandY(Convert.ToString(Resolutions.SelectedItem));
            ResizeDialog();
        }
        #endregion //class UTILITY
    }
}
