/*
 * Draws an audio annotation form field on the page canvas as a list of recorded clips, with
 * optional record, play and delete buttons beneath it, and routes the user's clicks back to the
 * field. Redraw creates the WPF elements lazily on its first call. On every call it then
 * repositions and resizes them from the field's stored position and size times the canvas width
 * and height ratios, and sets colours, fonts and enabled states from the field's recording,
 * playing and locked flags. The click handlers pass the list's current selection to the field's
 * handle methods and then return canvas focus to the field, and RemoveDrawingElements takes every
 * element back off the canvas.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;


namespace TalroVel.MiForms.Canvas.Controls
{
    class AudioAnnotation : CanvasFormControl
    {

        /// <summary>
        /// Clip list, created on the first Redraw and kept until RemoveDrawingElements.
        /// </summary>
        ListBox _List = null;

        /// <summary>
        /// Buttons exist only while ShowButtons is true; Redraw removes and nulls them when it
        /// turns false.
        /// </summary>
        Button _RecordButton = null;
        Button _PlayButton = null;
        Button _DeleteButton = null;

        /// <summary>
        /// Cached images, loaded once from the assembly's pack resources and kept even when the
        /// buttons are removed, so a later redraw reuses them.
        /// </summary>
        Image _RecordImage = null;
        Image _PlayImage = null;
        Image _StopImage = null;
        Image _DeleteImage = null;

        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                // Stored page coordinates scaled to canvas pixels; e.g. X 100 with WidthRatio 0.5
                // gives 50.
                System.Windows.Point loc = new System.Windows.Point(FormControl.Position.X * CanvasItem.WidthRatio, FormControl.Position.Y * CanvasItem.HeightRatio);
                System.Windows.Point size = new System.Windows.Point(FormControl.Size.Width * CanvasItem.WidthRatio, FormControl.Size.Height * CanvasItem.HeightRatio);
            
                TalroVel.MiForms.AudioAnnotation control = 
                    (TalroVel.MiForms.AudioAnnotation)FormControl;

                if (_List == null)
                {
                    _List = new ListBox();
                    _List.IsTabStop = false;
                    _List.SelectionChanged += new SelectionChangedEventHandler(_List_SelectionChanged);
                    // The list is added to the canvas once; later redraws only update its layout
                    // and look.
                    CanvasItem.ParentCanvas.AddControlElement(_List);
                }
                // Canvas elements are offset by the page image's margin so they sit over the page
                // rather than at the canvas origin.
                _List.Margin =
                    new Thickness(loc.X + CanvasItem.ParentCanvas.icPage.Margin.Left, loc.Y + CanvasItem.ParentCanvas.icPage.Margin.Top, 0, 0);
                // Width is clipped to what is left of the page right of loc.X and never goes
                // negative; e.g. page 800 wide, loc.X 750 and scaled width 100 give 50, and loc.X
                // 820 gives 0.
                _List.Width = Math.Max(Math.Min(size.X, CanvasItem.ParentCanvas.imgPage.Width - loc.X), 0);
                _List.Background = new System.Windows.Media.SolidColorBrush(Canvas.DrawingColorToMediaColor(control.BackColor));
                _List.Foreground = new System.Windows.Media.SolidColorBrush(Canvas.DrawingColorToMediaColor(control.ForeColor));
                // 2.54/72 is centimetres per point, and it is multiplied by the width ratio used
                // for every other scaled value.
                SetMediaFontFromDrawingFont(_List, control.Font, CanvasItem.WidthRatio * 2.54 / 72);
                // A locked field gets a disabled list, so its selection can't change.
                _List.IsEnabled = !control.Locked;




                if (control.ShowButtons)
                {
                    if (_RecordImage == null)
                    {
                        _RecordImage = new Image();
                        BitmapImage media_record = new BitmapImage();
                        media_record.BeginInit();
                        media_record.UriSource = new Uri(@"pack://application:,,,/TalroVel.MiForms.MiFormsComponent;component/Canvas/Images/microphone2.png");
                        media_record.EndInit();
                        _RecordImage.Source = media_record;
                    }
                    if (_PlayImage == null)
                    {
                        _PlayImage = new Image();
                        BitmapImage media_play = new BitmapImage();
                        media_play.BeginInit();
                        media_play.UriSource = new Uri(@"pack://application:,,,/TalroVel.MiForms.MiFormsComponent;component/Canvas/Images/media_play_green.png");
                        media_play.EndInit();
                        _PlayImage.Source = media_play;
                    }
                    if (_StopImage == null)
                    {
                        _StopImage = new Image();
                        BitmapImage media_stop = new BitmapImage();
                        media_stop.BeginInit();
                        media_stop.UriSource = new Uri(@"pack://application:,,,/TalroVel.MiForms.MiFormsComponent;component/Canvas/Images/media_stop_red.png");
                        media_stop.EndInit();
                        _StopImage.Source = media_stop;
                    }
                    if (_DeleteImage == null)
                    {
                        _DeleteImage = new Image();
                        BitmapImage media_delete = new BitmapImage();
                        media_delete.BeginInit();
                        media_delete.UriSource = new Uri(@"pack://application:,,,/TalroVel.MiForms.MiFormsComponent;component/Canvas/Images/delete2.png");
                        media_delete.EndInit();
                        _DeleteImage.Source = media_delete;
                    }
                    // ratio is the share of the field height given to the button row; e.g. with
                    // ratio 0.2 the list gets 80 percent of the scaled height and the buttons 20
                    // percent less a 5 pixel gap.
                    double ratio = control.ButtonHeight / control.Size.Height;
                    _List.Height = Math.Max(Math.Min(size.Y * (1-ratio), (CanvasItem.ParentCanvas.imgPage.Height - loc.Y) * (1 - ratio)), 0);
                    if (_RecordButton == null)
                    {
                        // Handlers and the canvas attachment happen only when a button is created,
                        // so repeated redraws don't stack event subscriptions.
                        _RecordButton = new Button();
                        _RecordButton.IsTabStop = false;
                        _RecordButton.PreviewKeyDown += new KeyEventHandler(_RecordButton_KeyDown);
                        _RecordButton.Click += new RoutedEventHandler(_RecordButton_Click);
                        _RecordButton.TouchUp += new EventHandler<TouchEventArgs>(button_TouchDown);
                        _RecordButton.TouchDown += new EventHandler<TouchEventArgs>(button_TouchUp);
                        CanvasItem.ParentCanvas.AddControlElement(_RecordButton);
                    }
                    // The button row starts 5 pixels under the list's bottom edge.
                    _RecordButton.Margin =
                        new Thickness(loc.X + CanvasItem.ParentCanvas.icPage.Margin.Left, loc.Y + _List.Height + CanvasItem.ParentCanvas.icPage.Margin.Top+5, 0, 0);

                    // Each button is a quarter of the field width, capped at 85 percent of the
                    // remaining page width split three ways; e.g. field width 200 on a wide page
                    // gives 50 each, and with the two 10 pixel gaps the row spans 170.
                    _RecordButton.Width = Math.Max(Math.Min(size.X/4, (CanvasItem.ParentCanvas.imgPage.Width - loc.X)*0.85/3), 0);
                    // Height is the button share of the field height less the 5 pixel gap, clipped
                    // to the page and floored at 0.
                    _RecordButton.Height = Math.Max(Math.Min(size.Y*ratio-5, (CanvasItem.ParentCanvas.imgPage.Height - loc.Y)*ratio-5), 0);

                    _RecordButton.Background = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.RecordButtonProperties.BackColor));
                    _RecordButton.Foreground = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.RecordButtonProperties.ForeColor));
                    // While recording, the button shows the stop image and stays enabled even on a
                    // locked field so it can be pressed to stop; otherwise it is enabled only when
                    // not playing and not locked.
                    if (!control.IsRecording)
                    {
                        _RecordButton.Content = _RecordImage;
                        if (!control.IsPlaying)
                        {
                            _RecordButton.IsEnabled = !control.Locked;
                        }
                        else
                        {
                            _RecordButton.IsEnabled = false;
                        }
                    }
                    else
                    {
                        _RecordButton.Content = _StopImage;
                        _RecordButton.IsEnabled = true;
                    }
                    // When the form's focus field is this one, keyboard focus goes to the record
                    // button.
                    if (FormControl.ParentForm.LoadedForm.FocusControl == control)
                    {
                        _RecordButton.Focus();
                    }


                    if (_PlayButton == null)
                    {
                        _PlayButton = new Button();
                        _PlayButton.IsTabStop = false;
                        _PlayButton.PreviewKeyDown += new KeyEventHandler(_PlayButton_KeyDown);
                        _PlayButton.Click += new RoutedEventHandler(_PlayButton_Click);
                        _PlayButton.TouchUp += new EventHandler<TouchEventArgs>(button_TouchDown);
                        _PlayButton.TouchDown += new EventHandler<TouchEventArgs>(button_TouchUp);
                        CanvasItem.ParentCanvas.AddControlElement(_PlayButton);
                    }
                    // Play sits 10 pixels right of record, and delete follows play the same way.
                    _PlayButton.Margin =
                        new Thickness(_RecordButton.Margin.Left+_RecordButton.Width+10, loc.Y + _List.Height + CanvasItem.ParentCanvas.icPage.Margin.Top + 5, 0, 0);

                    // Play and delete copy the record button's size so the three match.
                    _PlayButton.Width = _RecordButton.Width;
                    _PlayButton.Height = _RecordButton.Height;

                    _PlayButton.Background = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.PlayButtonProperties.BackColor));
                    _PlayButton.Foreground = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.PlayButtonProperties.ForeColor));
                    // Same rule as record, mirrored: stop image and enabled while playing,
                    // otherwise enabled only when not recording and not locked.
                    if (!control.IsPlaying)
                    {
                        _PlayButton.Content = _PlayImage;
                        if (!control.IsRecording)
                        {
                            _PlayButton.IsEnabled = !control.Locked;
                        }
                        else
                        {
                            _PlayButton.IsEnabled = false;
                        }
                    }
                    else
                    {
                        _PlayButton.Content = _StopImage;
                        _PlayButton.IsEnabled = true;
                    }


                    if (_DeleteButton == null)
                    {
                        _DeleteButton = new Button();
                        _DeleteButton.IsTabStop = false;
                        _DeleteButton.PreviewKeyDown += new KeyEventHandler(_DeleteButton_KeyDown);
                        _DeleteButton.Click += new RoutedEventHandler(_DeleteButton_Click);
                        _DeleteButton.TouchUp += new EventHandler<TouchEventArgs>(button_TouchDown);
                        _DeleteButton.TouchDown += new EventHandler<TouchEventArgs>(button_TouchUp);
                        // Delete's image never changes, so it is set once at creation.
                        _DeleteButton.Content = _DeleteImage;
                        CanvasItem.ParentCanvas.AddControlElement(_DeleteButton);
                    }
                    _DeleteButton.Margin =
                        new Thickness(_PlayButton.Margin.Left + _PlayButton.Width + 10, loc.Y + _List.Height + CanvasItem.ParentCanvas.icPage.Margin.Top + 5, 0, 0);

                    _DeleteButton.Width = _RecordButton.Width;
                    _DeleteButton.Height = _RecordButton.Height;

                    _DeleteButton.Background = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.DeleteButtonProperties.BackColor));
                    _DeleteButton.Foreground = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.DeleteButtonProperties.ForeColor));
                    // Delete is allowed only when neither recording nor playing and the field is
                    // unlocked.
                    if (!control.IsPlaying && !control.IsRecording)
                    {
                        _DeleteButton.IsEnabled = !control.Locked;
                    }
                    else
                    {
                        _DeleteButton.IsEnabled = false;
                    }
                }
                else
                {
                    // Content is cleared before removal to detach the cached Image, since a WPF
                    // element can have only one parent and a rebuilt button must host it again.
                    if (_RecordButton != null)
                    {
                        _RecordButton.Content = null;
                        CanvasItem.ParentCanvas.RemoveControlElement(_RecordButton);
                        _RecordButton = null;
                    }
                    if (_PlayButton != null)
                    {
                        _PlayButton.Content = null;
                        CanvasItem.ParentCanvas.RemoveControlElement(_PlayButton);
                        _PlayButton = null;
                    }
                    if (_DeleteButton != null)
                    {
                        _DeleteButton.Content = null;
                        CanvasItem.ParentCanvas.RemoveControlElement(_DeleteButton);
                        _DeleteButton = null;
                    }
                    // Without buttons the list takes the whole field height, clipped to the page.
                    _List.Height = Math.Max(Math.Min(size.Y, CanvasItem.ParentCanvas.imgPage.Height - loc.Y), 0);
                }




               // The list is rebuilt from scratch on every redraw.
               _List.Items.Clear();

               // Each data value is matched by exact ordinal comparison against attachment IDs.
               // Every match adds one entry with the name and the length in seconds, a value with
               // no matching attachment adds none, and an ID shared by two attachments adds two.
               // List positions therefore count matched entries, not positions in control.Data.
               foreach (TalroVel.MiForms.Data data in control.Data)
               {
                   foreach (TalroVel.MiForms.AttachmentData ad in control.ParentForm.Attachments)
                   {
                       if (string.Compare(data.Value, ad.ID, StringComparison.Ordinal) == 0)
                       {
                           ListBoxItem noteItem = new ListBoxItem();
                          noteItem.Content = ad.Name + " (" + ad.Length + " "+Globals.rm.GetString("seconds")+")";
                          _List.Items.Add(noteItem);
                       }
                   }
               }
            }
            // Runs whether or not the redraw was allowed.
            base.Redraw();
        }

        /// <summary>
        /// Captures the touch device on the sending element and marks the event handled.
        /// </summary>
        void button_TouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null) return;
            element.CaptureTouch(e.TouchDevice);
            e.Handled = true;
        }

        /// <summary>
        /// Releases the sending element's touch capture and marks the event handled.
        /// </summary>
        void button_TouchUp(object sender, TouchEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null) return;
            element.ReleaseTouchCapture(e.TouchDevice);
            e.Handled = true;
        }


        /// <summary>
        /// Any selection change makes the canvas focus this field.
        /// </summary>
        void _List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CanvasItem.ParentCanvas.SetFocus(FormControl, true);
        }

        /// <summary>
        /// Passes the current selection; with nothing selected WPF gives index -1 and a null item.
        /// Focus then returns to the field on the canvas.
        /// </summary>
        void _DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            TalroVel.MiForms.AudioAnnotation control =
                (TalroVel.MiForms.AudioAnnotation)FormControl;

            control.HandleDelete(_List.SelectedIndex, _List.SelectedItem);
            CanvasItem.ParentCanvas.SetFocus(FormControl, true);
        }

        void _PlayButton_Click(object sender, RoutedEventArgs e)
        {
            TalroVel.MiForms.AudioAnnotation control =
                (TalroVel.MiForms.AudioAnnotation)FormControl;

            control.HandlePlay(_List.SelectedIndex, _List.SelectedItem);
            CanvasItem.ParentCanvas.SetFocus(FormControl, true);
        }

        /// <summary>
        /// Record needs no selection, only the field itself.
        /// </summary>
        void _RecordButton_Click(object sender, RoutedEventArgs e)
        {
            TalroVel.MiForms.AudioAnnotation control =
                (TalroVel.MiForms.AudioAnnotation)FormControl;
            control.HandleRecord();
            CanvasItem.ParentCanvas.SetFocus(FormControl, true);
        }

        /// <summary>
        /// Arrow keys move focus around the three buttons in a ring: Right goes record, play,
        /// delete, then back to record, and Left goes the reverse. With exactly Control or exactly
        /// Alt held the key is ignored, and other keys pass through unhandled.
        /// </summary>
        void _RecordButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control
            || e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
            {
                return;
            }
            else if (e.Key == Key.Right)
            {
                _PlayButton.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                _DeleteButton.Focus();
                e.Handled = true;
                return;
            }
            return;
        }


        /// <summary>
        /// Same ring as the record handler, seen from the play button.
        /// </summary>
        void _PlayButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control
            || e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
            {
                return;
            }
            else if (e.Key == Key.Right)
            {
                _DeleteButton.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                _RecordButton.Focus();
                e.Handled = true;
                return;
            }
            return;
        }
        /// <summary>
        /// Same ring, seen from the delete button; Right wraps back to record.
        /// </summary>
        void _DeleteButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control
            || e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
            {
                return;
            }
            else if (e.Key == Key.Right)
            {
                _RecordButton.Focus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Left)
            {
                _PlayButton.Focus();
                e.Handled = true;
                return;
            }
            return;
        }



        /// <summary>
        /// Focuses the record button when the buttons exist; it reports true in every case.
        /// </summary>
        internal override bool Focused()
        {
            if (_RecordButton != null)
                _RecordButton.Focus();

            return true;
        }

        /// <summary>
        /// Removes the list and any buttons from the canvas and nulls them, so a later Redraw
        /// builds them afresh; the cached images are kept.
        /// </summary>
        internal override void RemoveDrawingElements()
        {
            if (_List != null)
            {
                CanvasItem.ParentCanvas.RemoveControlElement(_List);
                _List = null;
            }

            if (_RecordButton != null)
            {
                _RecordButton.Content = null;
                CanvasItem.ParentCanvas.RemoveControlElement(_RecordButton);
                _RecordButton = null;
            }
            if (_PlayButton != null)
            {
                _PlayButton.Content = null;
                CanvasItem.ParentCanvas.RemoveControlElement(_PlayButton);
                _PlayButton = null;
            }
            if (_DeleteButton != null)
            {
                _DeleteButton.Content = null;
                CanvasItem.ParentCanvas.RemoveControlElement(_DeleteButton);
                _DeleteButton = null;
            }

            base.RemoveDrawingElements();
        }

    }
}
