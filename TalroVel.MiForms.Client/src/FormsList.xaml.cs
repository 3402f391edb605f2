/*
 * Shows the open top-level forms as a row of page thumbnails, lets the user switch to one, go home
 * or open a new one, and asks to be closed shortly after the mouse leaves. SetForms reconciles the
 * wpForms children with the given list, reusing each Grid whose Tag is the LoadedForm, and starts
 * one background task per root form that runs DrawImage. DrawImage renders the current page off
 * the UI thread and sends every change to WPF elements through the Dispatcher. Clicks raise
 * FormClicked with _InButtonHandler set, so a mouse leave raised meanwhile starts no close timer,
 * and MouseEnter cancels a pending close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TalroVel.MiForms.Client;
using System.IO;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Forms = System.Windows.Forms;
using System.Threading;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Windows.Shell;

namespace TalroVel.MiForms.Client
{
	using Grid = System.Windows.Controls.Grid;
    /// <summary>
    /// Interaktionslogik für FormsList.xaml
    /// </summary>
    public partial class FormsList : Window
    {
        public FormsList()
        {
            // Owner is set to the static main window before the XAML content is built, so this
            // window stays above that window and minimizes with it.
            Owner = MainWindow._MainWindow;
            InitializeComponent();
        }

        internal String User { get; set; }

        /// <summary>
        /// Runs on a thread-pool thread as the System.Threading.Timer callback, so it raises
        /// NeedClose through Dispatcher.Invoke on the UI thread; the state argument is not used.
        /// </summary>
        private void CloseTimer(Object state)
        {
            this.Dispatcher.Invoke(new Forms.MethodInvoker(delegate()
            {
                if (NeedClose != null)
                {
                    NeedClose(this, null);
                }
            }));
        }

        internal event EventHandler NeedClose;

        /// <summary>
        /// Holds the pending one-shot close timer; MouseEnter sets it back to null once the timer
        /// is stopped.
        /// </summary>
        private System.Threading.Timer _CloseTimer;
        private void canForms_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!_InButtonHandler)
            {
                // Only a leave below the top 10 pixels of the window starts the timer; for example
                // Y = 5, or a negative Y above the window, starts none.
                if (e.GetPosition(this).Y > 10)
                {
                    // Due time 1000 ms with period Infinite, so CloseTimer fires exactly once
                    // unless Change stops it first.
                    _CloseTimer = new System.Threading.Timer(CloseTimer, this, 1000, Timeout.Infinite);
                }
            }
        }

        private void canForms_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_CloseTimer != null)
            {
                // Moving both times to Infinite cancels the pending callback, so a mouse that
                // returns within the second keeps the window open.
                _CloseTimer.Change(Timeout.Infinite, Timeout.Infinite);
                _CloseTimer = null;
            }
        }

        /// <summary>
        /// Runs on a background task started by SetForms. Border colour: no errors from
        /// HasValidationErrors(false) gives light green; otherwise HasValidationErrors(true)
        /// chooses red if it is true and yellow if not.
        /// </summary>
        void DrawImage(Border b, Image i, LoadedForm addedForm, LoadedForm activeForm)
        {
            // Set Form state
            if (addedForm.Form.HasValidationErrors(false))
            {
                if (addedForm.Form.HasValidationErrors(true))
                {
                    this.Dispatcher.BeginInvoke(new Forms.MethodInvoker(() => b.BorderBrush = new SolidColorBrush(Colors.Red)), null);
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Forms.MethodInvoker(() => b.BorderBrush = new SolidColorBrush(Colors.Yellow)), null);
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Forms.MethodInvoker(() => b.BorderBrush = new SolidColorBrush(Colors.LightGreen)), null);
            }

            // Active Form
            var parentForm = activeForm;
            // Thumbnails exist only for root forms, so the active form is walked up its ParentForm
            // chain to its root; that root's thumbnail gets full opacity and every other one 0.4.
            while (parentForm.ParentForm != null)
            {
                parentForm = parentForm.ParentForm;
            }
            if (addedForm == parentForm)
            {
                this.Dispatcher.BeginInvoke(new Forms.MethodInvoker(() => i.Opacity = 1.0), null);
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Forms.MethodInvoker(() => i.Opacity = 0.4), null);
            }

            // Generate Image - this is the expensive part
            var pe = new TalroVel.MiForms.RenderEngine();
            // CurrentPage is one-based: CurrentPage 1 reads Pages[0].
            var page = (FormPage)addedForm.Form.Pages[addedForm.CurrentPage - 1];
            var bmp = pe.RenderPage(page, 100.0 / 2.54, null);

            BitmapImage bmpImage = new BitmapImage();
            using (var ms = new System.IO.MemoryStream())
            {
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                bmpImage.BeginInit();
                bmpImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // OnLoad makes the BitmapImage read the whole stream inside EndInit, so the
                // MemoryStream can be disposed when the using block ends.
                bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                bmpImage.UriSource = null;
                bmpImage.StreamSource = ms;
                bmpImage.EndInit();
            }
            // Freezing lets the UI thread use an image that was built on this background thread.
            bmpImage.Freeze();
            this.Dispatcher.BeginInvoke(new Forms.MethodInvoker(delegate()
            {
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(i, System.Windows.Media.BitmapScalingMode.HighQuality);
                i.Source = bmpImage;
                // UpdateLayout makes ActualWidth and ActualHeight reflect the uniformly stretched
                // image, so the border can be shrunk to fit it. The border was created hidden and
                // only becomes visible here, so no empty frame shows before rendering ends.
                i.UpdateLayout();

                ((Border)i.Parent).Width = i.ActualWidth;
                ((Border)i.Parent).Height = i.ActualHeight;

                ((Border)i.Parent).Visibility = Visibility.Visible;
                // Same title rule as SetForms: the session descriptor, or the form's Description
                // when the descriptor is an empty string.
                if (addedForm.Form.GetSessionDescriptor() == "")
                {
                    i.ToolTip = ((FormObject)addedForm.Form).Description;
                }
                else
                {
                    i.ToolTip = addedForm.Form.GetSessionDescriptor();
                }
            }), null);
        }

        /// <summary>
        /// Measures prefixes with a fixed en-us culture, from the full text down one character at a
        /// time, and returns the longest one whose rendered width fits; widths of zero or less give
        /// an empty string.
        /// </summary>
        internal String GetSubStringForWidth(String text, Double width, String fontFace, Double fontSize)
        {
            if (width <= 0.0) { return ""; }

            int length = text.Length;
            String newText = "";
            do
            {
                newText = text.Substring(0, length);
                var ft = new FormattedText(newText,
                    System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    new Typeface(fontFace),
                    FontSize = fontSize,
                    Brushes.Black);

                // When the full text fits, the first pass breaks and returns the text unchanged;
                // SetForms relies on this equality to tell whether it truncated.
                if (ft.Width <= width)
                {
                    break;
                }
                length--;
            }
            while (true);

            return newText;
        }

        /// <summary>
        /// Grids whose Tag is not in allForms are first gathered in a list and then removed,
        /// because changing Children while enumerating it throws.
        /// </summary>
        internal void SetForms(List<LoadedForm> allForms, LoadedForm activeForm)
        {
            lbUser.Content = User;

            // Remove obsolete Forms
            var removeForms = new List<Grid>();
            foreach (Grid g in wpForms.Children)
            {
                var f = g.Tag as LoadedForm;
                if (!allForms.Contains(f))
                {
                    removeForms.Add(g);
                }
            }
            foreach (Grid g in removeForms)
            {
                wpForms.Children.Remove(g);
            }

            foreach (var f in allForms)
            {
                // Child forms get no thumbnail of their own; DrawImage marks them through their
                // root.
                if (f.ParentForm == null)
                {
                    Grid g = null;
                    Border b = null;
                    Image i = null;
                    Label l = null;
                    foreach (var c in wpForms.Children)
                    {
                        g = c as Grid;
                        if (g != null)
                        {
                            if (g.Tag == f)
                            {
                                b = g.Children[0] as Border;
                                l = g.Children[1] as Label;
                                i = b.Child as Image;
                                break;
                            }
                            // Reset on each mismatch, so after the loop g is non-null only when a
                            // Grid for this form exists, and null means a new one must be built.
                            g = null;
                        }
                    }
                    if (g == null)
                    {
                        g = new Grid();
                        g.Width = 200;
                        g.RowDefinitions.Add(new RowDefinition());
                        g.RowDefinitions.Add(new RowDefinition());
                        ColumnDefinition cd = new ColumnDefinition();
                        cd.Width = new GridLength(200, GridUnitType.Pixel);
                        g.ColumnDefinitions.Add(cd);
                        g.Tag = f;
                        wpForms.Children.Add(g);

                        b = new Border();
                        b.HorizontalAlignment = HorizontalAlignment.Center;
                        b.Width = 85;
                        b.Height = 110;
                        // Stays hidden until DrawImage has sized it to the rendered image.
                        b.Visibility = Visibility.Hidden;
                        b.BorderThickness = new Thickness(2);
                        b.Tag = f;
                        g.Children.Add(b);

                        i = new Image();
                        i.Width = 85;
                        i.Height = 110;
                        i.Stretch = Stretch.Uniform;
                        i.Tag = f;
                        // The handler finds the form through the image's Tag.
                        i.MouseDown += new MouseButtonEventHandler(i_MouseDown);
                        b.Child = i;

                        l = new Label();
                        l.FontFamily = new System.Windows.Media.FontFamily("Calibri");
                        l.FontSize = 12;
                        l.HorizontalAlignment = HorizontalAlignment.Center;
                        l.HorizontalContentAlignment = HorizontalAlignment.Center;
                        l.Foreground = new SolidColorBrush(Colors.White);
                        Grid.SetRow(l, 1);
                        l.Tag = f;
                        g.Children.Add(l);
                    }

                    // State
                    var title = f.Form.GetSessionDescriptor();
                    if (title == "")
                    {
                        title = ((FormObject)f.Form).Description;
                    }
                    // A Label reads a single underscore as an access-key marker, so it is doubled
                    // to show literally; the doubling comes before measuring, so both characters
                    // count toward the width.
                    title = title.Replace("_", "__");
                    // A 160-pixel limit inside the 200-pixel column; when the title is cut, the
                    // shorter prefix differs from title and gets " ..." appended.
                    var newTitle = GetSubStringForWidth(title, 160, "Calibri", 12);
                    String labelText = null;
                    if (title != newTitle)
                    {
                        // Truncated titles end in " ...".
                        labelText = newTitle + " ...";
                    }
                    else
                    {
                        labelText = title;
                    }
                    l.Content = labelText;
                    

                        // Generate Image in Background
                        var formToDraw = f;
                        // Every call redraws all root forms, reused ones included, so colours and
                        // opacity follow the new active form; formToDraw gives each lambda its own
                        // copy of the loop variable.
                        var t = System.Threading.Tasks.Task.Factory.StartNew(new Action(() => DrawImage(b, i, formToDraw, activeForm)));

                }
            }
        }

        /// <summary>
        /// Does nothing without FormClicked subscribers; otherwise it raises FormClicked with the
        /// tagged form, then NeedClose.
        /// </summary>
        void i_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (FormClicked != null)
            {
                var s = sender as Image;
                _InButtonHandler = true;
                var fe = new FormClickedEventArgs();
                fe.switchForm = s.Tag as LoadedForm;
                FormClicked(this, fe);
                if (NeedClose != null)
                {
                    NeedClose(this, null);
                }
                _InButtonHandler = false;
            }
        }

        internal event FormClickedEventHandler FormClicked;
        private bool _InButtonHandler;

        /// <summary>
        /// Reads the sender's Name: imgHome sets goHome, imgNew sets openNew, any other sender
        /// raises FormClicked with every flag false and switchForm null. Unlike a thumbnail click,
        /// it does not raise NeedClose.
        /// </summary>
        internal void FormButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (FormClicked != null)
            {
                _InButtonHandler = true;
                var fe = new FormClickedEventArgs();
                var s = sender as Image;
                if (s != null)
                {
                    if (s.Name == "imgHome")
                    {
                        fe.goHome = true;
                    }
                    else if (s.Name == "imgNew")
                    {
                        fe.openNew = true;
                    }
                }
                FormClicked(this, fe);
                _InButtonHandler = false;
            }
        }

        /// <summary>
        /// Auto shows the vertical bar only when the thumbnails overflow; Hidden hides the bar.
        /// </summary>
        internal void SetScrollbarVisibile(bool isVisible)
        {
            if (isVisible)
            {
                svForms.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            else
            {
                svForms.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
        }
    }

    /// <summary>
    /// Thumbnail clicks fill switchForm; FormButton_Click sets at most one of goHome and openNew
    /// and leaves switchForm null.
    /// </summary>
    class FormClickedEventArgs : EventArgs
    {
        public bool goHome { get; set; }
        public bool openNew { get; set; }
        public LoadedForm switchForm { get; set; }
    }
}
