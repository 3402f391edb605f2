using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalroVel.MiForms.Canvas.Controls
{
    /// <summary>
    /// Canvas view of an ink edit field: an InkEditWPF text box over the field that takes typed text
    /// and, in pen mode, handwriting sent to the recognizer. Text changes are recorded as the
    /// field's data.
    /// </summary>
    class InkEdit : CanvasFormControl
    {
        private InkEditWPF _Edit;

        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                TalroVel.MiForms.InkEdit control = (TalroVel.MiForms.InkEdit)FormControl;
                if (_Edit == null)
                {
                    _Edit = new InkEditWPF();
                    _Edit.InkEdit = control;
                    _Edit.Component = control.ParentForm.LoadedForm.Component;
                    _Edit.RecognitionResourcePath = _Edit.Component.RecognitionResourcePath;
                    _Edit.TextValue = control.Value;
                    _Edit.textBox.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
                    _Edit.textBox.GotFocus += new RoutedEventHandler(textBox_GotFocus);
                    CanvasItem.ParentCanvas.AddControlElement(_Edit);
                }
                PlaceOverField(_Edit);
                _Edit.textBox.Background = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.BackColor));
                _Edit.textBox.Foreground = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.ForeColor));
                SetMediaFontFromDrawingFont(_Edit.textBox, control.Font, CanvasItem.WidthRatio * 2.54 / 72);
                _Edit.textBox.AcceptsReturn = !control.SingleLine;
                _Edit.textBox.TextWrapping = control.SingleLine ? TextWrapping.NoWrap : TextWrapping.Wrap;
                _Edit.IsEnabled = !control.Locked;
                // The pen toggle follows the field: ink enabled shows it unchecked (pen writing).
                _Edit.InkingMode = control.InkEnabled ? InkCanvasEditingMode.Ink : InkCanvasEditingMode.None;
                // Only a different value is pushed back, so the caret stays where the user types.
                if (_Edit.TextValue != control.Value)
                    _Edit.TextValue = control.Value;
            }
            base.Redraw();
        }

        void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TalroVel.MiForms.InkEdit control = (TalroVel.MiForms.InkEdit)FormControl;
            if (_Edit.TextValue != control.Value)
            {
                Data xData = control.ParentForm.CreateData();
                xData.Value = _Edit.TextValue;
                xData.EntryMode = DataEntryMode.Keyboard;
                control.SetCurrentData(xData);
            }
        }

        void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (CanvasItem.ParentCanvas.IgnoreInkEditTextBoxFocus)
                return;
            TakeFocus();
        }

        internal override bool Focused()
        {
            if (_Edit != null)
                _Edit.FocusTextbox();
            return true;
        }

        internal override void RemoveDrawingElements()
        {
            if (_Edit != null)
            {
                CanvasItem.ParentCanvas.RemoveControlElement(_Edit);
                _Edit = null;
            }
            base.RemoveDrawingElements();
        }
    }
}
