/*
 * Shows a barcode form field on the page canvas as an editable text box whose text is kept in step
 * with the field's value. Redraw creates the box once. On each call it then applies the field's
 * font, colours, scaled position and size, text and lock state, and focuses the box when the field
 * is the form's focus field. Edits flow back through TextChanged into the field's value, and
 * gaining focus marks the field as focused on the owning component.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TalroVel.MiForms.Canvas.Controls
{
    class Barcode : CanvasFormControl
    {
        TextBox _TextBox = null;

        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                System.Windows.Point loc = new System.Windows.Point(FormControl.Position.X * CanvasItem.WidthRatio, FormControl.Position.Y * CanvasItem.HeightRatio);
                System.Windows.Point size = new System.Windows.Point(FormControl.Size.Width * CanvasItem.WidthRatio, FormControl.Size.Height * CanvasItem.HeightRatio);
                TalroVel.MiForms.Barcode control =
                    (TalroVel.MiForms.Barcode)FormControl;
                // Marks a first-time build so that event handlers are wired once, after the
                // initial text is set.
                bool newControl = false;
                if (_TextBox == null)
                {
                    _TextBox = new TextBox();
                    _TextBox.IsTabStop = false;
                    CanvasItem.ParentCanvas.AddControlElement(_TextBox);
                    newControl = true;
                }
                // Font family, size, weight and style are copied directly from the field's drawing
                // font.
                _TextBox.FontFamily = new FontFamily(control.Font.FontFamily.ToString());
                _TextBox.FontSize = control.Font.Size; 
                if (control.Font.Bold)
                    _TextBox.FontWeight = FontWeights.Bold;
                else
                    _TextBox.FontWeight = FontWeights.Normal;
                if (control.Font.Italic)
                    _TextBox.FontStyle = FontStyles.Italic;
                else
                    _TextBox.FontStyle = FontStyles.Normal;
                _TextBox.Margin =
                    new Thickness(loc.X + CanvasItem.ParentCanvas.icPage.Margin.Left, loc.Y + CanvasItem.ParentCanvas.icPage.Margin.Top, 0, 0);
                // Width and height are clipped to the page area right of and below the location,
                // and never go negative.
                _TextBox.Width = Math.Max(Math.Min(size.X, CanvasItem.ParentCanvas.imgPage.Width - loc.X), 0);
                _TextBox.Height = Math.Max(Math.Min(size.Y, CanvasItem.ParentCanvas.imgPage.Height - loc.Y), 0);
                _TextBox.Background = new System.Windows.Media.SolidColorBrush(Canvas.DrawingColorToMediaColor(control.BackColor));
                _TextBox.Foreground = new System.Windows.Media.SolidColorBrush(Canvas.DrawingColorToMediaColor(control.ForeColor));

                // Applied after the direct font settings, with the same scale as the other canvas
                // controls: the width ratio times 2.54/72, centimetres per point.
                SetMediaFontFromDrawingFont(_TextBox, control.Font, CanvasItem.WidthRatio * 2.54 / 72);
                _TextBox.Text = control.Value;
                // Puts the caret at the end of the text after each refill.
                _TextBox.Select(_TextBox.Text.Length, 0);

                if (FormControl.ParentForm.LoadedForm.FocusControl == control)
                {
                    // Layout runs first so the box, possibly just added or resized, is measured
                    // before it takes focus.
                    _TextBox.UpdateLayout();
                    _TextBox.Focus();
                }


                _TextBox.IsEnabled = !control.Locked;
                // Handlers are added after the first Text assignment, so filling a new box doesn't
                // write back into the field.
                if (newControl)
                {
                    _TextBox.TextChanged += new TextChangedEventHandler(_TextBox_TextChanged);
                    _TextBox.GotFocus    += new RoutedEventHandler(textBox_GotFocus);
                    _TextBox.LostFocus   += new RoutedEventHandler(textBox_LostFocus);
                }
                // Here base.Redraw runs only when the redraw is allowed.
                base.Redraw();
            }
        }
        /// <summary>
        /// Focuses the box if it exists and reports true either way.
        /// </summary>
        internal override bool Focused()
        {
            if (_TextBox != null)
                _TextBox.Focus();

            return true;
        }
        void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Turns on the focus display and makes this field the component's focus field.
        /// </summary>
        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            FormControl.ParentForm.LoadedForm.Component.ShowFocus = true;
            FormControl.ParentForm.LoadedForm.Component.SetFocus(FormControl);
        }
        /// <summary>
        /// Every edit is copied straight into the field's value.
        /// </summary>
        void _TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TalroVel.MiForms.Barcode control =
                (TalroVel.MiForms.Barcode)FormControl;
            control.Value = _TextBox.Text;
        }
        /// <summary>
        /// Takes the box off the canvas and drops it, so the next Redraw builds a new one and wires
        /// its handlers again.
        /// </summary>
        internal override void RemoveDrawingElements()
        {
            if (_TextBox != null)
            {
                CanvasItem.ParentCanvas.RemoveControlElement(_TextBox);
                _TextBox = null;
            }
            base.RemoveDrawingElements();
        }
    }
}
