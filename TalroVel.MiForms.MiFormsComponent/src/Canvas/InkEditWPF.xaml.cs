/*
 * Turns pen strokes drawn over a text box into typed text inside a WPF user control. Each
 * collected stroke restarts a two-second timer. When the timer fires and the recognizer is idle, a
 * copy of the canvas strokes goes to a BackgroundWorker, which builds a Recognizer and returns
 * text. The completion handler inserts that text at the caret, removes those strokes and raises
 * RecognitionCompleted. Stylus and mouse events switch the canvas between inking and letting input
 * through to the text box, and its width follows the text box's vertical scroll bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Ink;
using System.ComponentModel;



namespace TalroVel.MiForms.Canvas
{
    /// <summary>
    /// Interaction logic for InkEditWPF.xaml
    /// </summary>
    internal partial class InkEditWPF : UserControl
    {
        /// <summary>
        /// Single worker for recognition; because the tick handler checks IsBusy, at most one batch
        /// is recognized at a time.
        /// </summary>
        private readonly BackgroundWorker bgWorker;
        /// <summary>
        /// Snapshot of the strokes handed to the running worker, kept on the UI thread so
        /// completion removes exactly those strokes; strokes drawn during recognition stay on the
        /// canvas for the next batch.
        /// </summary>
        private StrokeCollection pendingStrokes;

        internal static readonly DependencyProperty TextValueProperty = DependencyProperty.Register(
          "TextValue", typeof(string), typeof(InkEditWPF));

        internal static readonly DependencyProperty InkEditFieldProperty = DependencyProperty.Register(
         "InkEditField", typeof(InkEdit), typeof(InkEditWPF));

        internal void FocusTextbox()
        {
            textBox.Focus();
        }

        /// <summary>
        /// Passed to a new Recognizer for every batch, so a change takes effect on the next
        /// recognition.
        /// </summary>
        string _RecognitionResourceBaseDir = String.Empty;
        string _RecognitionResourcePath = String.Empty;


        internal string RecognitionResourceBaseDir
        {
            get { return _RecognitionResourceBaseDir; }
            set { _RecognitionResourceBaseDir = value; }
        }


        internal string RecognitionResourcePath
        {
            get { return _RecognitionResourcePath; }
            set { _RecognitionResourcePath = value; }
        }

        internal string TextValue
        {
            get { return textBox.Text; }
            // Moving the caret to the end makes the next recognized text append after the assigned
            // value.
            set { textBox.Text = value; textBox.Select(textBox.Text.Length, 0); }
        }

        /// <summary>
        /// Pen-idle time that must pass after the last stroke before recognition starts.
        /// </summary>
        const double FADE_DELAY = 2; // seconds

        private readonly DispatcherTimer dTimer;

        /// <summary>
        /// The null checks always succeed here because the readonly fields are still null, so each
        /// handler is attached exactly once.
        /// </summary>
        internal InkEditWPF()
        {
            InitializeComponent();
            
            // recognizer background worker
            if (bgWorker == null)
            {
                bgWorker = new BackgroundWorker();
            }

            bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);

            // fade timer
            if (dTimer == null)
            {
                dTimer = new DispatcherTimer();
            }
            dTimer.Interval = TimeSpan.FromSeconds(FADE_DELAY);
            dTimer.Tick += new EventHandler(dTimer_Tick);

        }

        /// <summary>
        /// If the worker is busy this returns without stopping the timer, so it ticks again after
        /// another FADE_DELAY and retries the batch.
        /// </summary>
        private void dTimer_Tick(object sender, EventArgs e)
        {
            var timer = (DispatcherTimer)sender;
            if (bgWorker.IsBusy)
                return;
            // The Tag holds the live inkCanvas.Strokes collection; a copy of it is passed to the
            // worker, and only the strokes in that copy are removed on completion.
            pendingStrokes = new StrokeCollection((StrokeCollection)timer.Tag);
            bgWorker.RunWorkerAsync(pendingStrokes);
            // Stopping after the launch gives one recognition per pause in writing.
            timer.Stop();
        }

        /// <summary>
        /// Restarting on every stroke delays recognition until the pen is idle; for example,
        /// strokes at 0 s and 1.5 s produce a tick at 3.5 s.
        /// </summary>
        private void inkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            dTimer.Stop();
            if (inkCanvas.Strokes.Count > 0)
            {
                dTimer.Tag = inkCanvas.Strokes;
                dTimer.Start();
            }
        }

        private event EventHandler recognitionCompleted;
        internal event EventHandler RecognitionCompleted
        {
            add { recognitionCompleted += value; }
            remove { recognitionCompleted -= value; }
        }

        /// <summary>
        /// On a worker error this returns early: the text is unchanged, the strokes stay on the
        /// canvas, the event is not raised, and the next tick copies those strokes again.
        /// </summary>
        void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                return;
            // Example: a result of "cat" becomes " cat " (5 characters). If the caret is at 5, the
            // text replaces the current selection there and the caret then moves to 10 with
            // nothing selected.
            String newText = " " + (String)e.Result + " ";
            textBox.SelectedText = newText;
            textBox.SelectionStart += newText.Length;
            textBox.SelectionLength = 0;
            // The strokes sent to the worker are removed only after the text is inserted, which
            // ends that batch.
            foreach (System.Windows.Ink.Stroke s in pendingStrokes)
                inkCanvas.Strokes.Remove(s);
            inkCanvas.InvalidateVisual();
            textBox.Focus();

            // Listeners receive this control as sender and null event args.
            if (recognitionCompleted != null)
            {
                recognitionCompleted(this, null);
            }
        }


        /// <summary>
        /// Runs on the worker thread and creates and initializes a fresh Recognizer for each batch.
        /// The text comes back through e.Result, and an exception reaches the completion handler as
        /// e.Error.
        /// </summary>
        void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Recognizer RecognizerRef;

            RecognizerRef = new Recognizer(_RecognitionResourceBaseDir,_RecognitionResourcePath);
            RecognizerRef.Init(true);
            String InkText = String.Empty;

            RecognizerRef.RecognizeInkEdit(this.InkEdit, (System.Windows.Ink.StrokeCollection)e.Argument, out InkText);

            e.Result = InkText;

        }


        internal InkEdit InkEdit { get; set; }

        internal MiFormsComponent Component { get; set; }

        /// <summary>
        /// The getter reports the canvas editing mode, but the setter only changes the toggle
        /// button: Ink unchecks it and any other mode checks it, leaving the canvas itself to the
        /// toggle's handler and the stylus events.
        /// </summary>
        internal InkCanvasEditingMode InkingMode
        {
            get { return inkCanvas.EditingMode;  }
            set { if (value == InkCanvasEditingMode.Ink)
                    toggleButton.IsChecked = false;
                else
                    toggleButton.IsChecked = true;
                    }
        }

        /// <summary>
        /// While the text box shows a vertical scroll bar, the canvas is made narrower by the
        /// scroll bar's width so ink does not cover it.
        /// </summary>
        private void ieWPFName_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            grid.Width = this.Width;
            grid.Height = this.Height;
            if (_TextboxScrollBar == System.Windows.Visibility.Collapsed)
                inkCanvas.Width = this.Width;
            else
                inkCanvas.Width = this.Width - SystemParameters.HorizontalScrollBarButtonWidth;

        }

        /// <summary>
        /// _stylusEditMode follows the toggle button. _StylusIn is set when a pen enters or comes
        /// into range, and cleared when it leaves or goes out of range, or on the next mouse entry.
        /// </summary>
        bool _stylusEditMode = false;
        bool _StylusIn = false;

        private void toggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (toggleButton.IsChecked == true) 
            {
                _stylusEditMode = true;
                // Match the Inkable behavior. Force the canvas of the regular InkEdit field to no longer use ink but only the
                // WPF canvas which will take in the ink and send it to the recognizer.
                this.InkEdit.InkEnabled = false;
            } else
            {
                _stylusEditMode = false;
                // Match the Inkable behavior. Force the canvas of the regular InkEdit field to use ink. Use the
                // WPF canvas only as a textbox
                this.InkEdit.InkEnabled = true;
            }
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it and returns the first
        /// match in child order, or null if none is found.
        /// </summary>
        childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Last seen scroll bar visibility; LayoutUpdated fires often, so the canvas width is
        /// recomputed only when this changes.
        /// </summary>
        Visibility _TextboxScrollBar = Visibility.Collapsed;
        private void textBox_LayoutUpdated(object sender, EventArgs e)
        {
            ScrollViewer tb_scrollviewer;
            tb_scrollviewer = FindVisualChild<ScrollViewer>(textBox);
            if (tb_scrollviewer != null)
            {
                Visibility vis = tb_scrollviewer.ComputedVerticalScrollBarVisibility;
                if (vis != _TextboxScrollBar)
                {
                    _TextboxScrollBar = vis;
                    if (vis == Visibility.Collapsed)
                        inkCanvas.Width = textBox.ActualWidth;
                    else
                        inkCanvas.Width = Math.Max(0, textBox.ActualWidth - SystemParameters.HorizontalScrollBarButtonWidth);
                }
            }
        }

        /// <summary>
        /// A mouse entry with no pen present turns inking off and hit-testing off, so clicks reach
        /// the text box. If a pen has just entered, the entry is taken as the pen's own, so the
        /// mode is kept and only the flag is cleared.
        /// </summary>
        private void inkCanvas_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!_StylusIn)
            {
                this.inkCanvas.EditingMode = InkCanvasEditingMode.None;
                this.inkCanvas.IsHitTestVisible = false;
            }
            else
            {
                _StylusIn = false;
            }
        }

        private void grid_StylusEnter(object sender, StylusEventArgs e)
        {
            // Only pen devices switch the canvas; touch input is ignored here. With the toggle
            // unchecked the pen inks on this canvas, and when it is checked the canvas lets input
            // through.
            if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
            {
                if (!_stylusEditMode)
                {
                    inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    inkCanvas.IsHitTestVisible = true;
                }
                else
                {
                    inkCanvas.EditingMode = InkCanvasEditingMode.None;
                    inkCanvas.IsHitTestVisible = false;
                }
                _StylusIn = true;
            }
        }

        private void grid_StylusInAirMove(object sender, StylusEventArgs e)
        {
            
           
        }

        private void grid_StylusLeave(object sender, StylusEventArgs e)
        {
            if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
            {
                inkCanvas.EditingMode = InkCanvasEditingMode.None;
                inkCanvas.IsHitTestVisible = false;
                _StylusIn = false;
            }
        }

        private void LogTouch(String msg)
        {
        }

        /// <summary>
        /// The three ignore flags on the form canvas are set only for the duration of ShowKeyboard
        /// and are then cleared, in the reverse of the order they were set.
        /// </summary>
        private void textBox_TouchDown(object sender, TouchEventArgs e)
        {
            LogTouch("Down!");
            if (Component.TouchBehavior.TouchEnabled)
            {
                this.Component.formCanvas.IgnoreInkEditTextBoxFocus = true;
                this.Component.formCanvas.IgnoreGridFocus = true;
                this.Component.formCanvas.IgnoreGridSelect = true;
                OnScreenKeyboard.ShowKeyboard();
                this.Component.formCanvas.IgnoreGridFocus = false;
                this.Component.formCanvas.IgnoreGridSelect = false;
                this.Component.formCanvas.IgnoreInkEditTextBoxFocus = false;
            }
        }
        
        /// <summary>
        /// Handled the same way as grid_StylusLeave: the canvas stops inking and passes input
        /// through.
        /// </summary>
        private void grid_StylusOutOfRange(object sender, StylusEventArgs e)
        {
            if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
            {
                inkCanvas.EditingMode = InkCanvasEditingMode.None;
                inkCanvas.IsHitTestVisible = false;
                _StylusIn = false;
            }
        }

        /// <summary>
        /// Mirrors grid_StylusEnter, so a hovering pen prepares the canvas before it enters the
        /// grid.
        /// </summary>
        private void grid_StylusInRange(object sender, StylusEventArgs e)
        {
            if (e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
            {
                if (!_stylusEditMode)
                {
                    inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
                    inkCanvas.IsHitTestVisible = true;
                }
                else
                {
                    inkCanvas.EditingMode = InkCanvasEditingMode.None;
                    inkCanvas.IsHitTestVisible = false;
                }
                _StylusIn = true;
            }
        }

        /// <summary>
        /// Only passes a label to LogTouch, whose body is empty.
        /// </summary>
        private void textBox_TouchUp(object sender, TouchEventArgs e)
        {
            LogTouch("Up!");
        }

    }
}
