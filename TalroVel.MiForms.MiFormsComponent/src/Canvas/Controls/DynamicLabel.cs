/*
 * Shows a form label's run-time value as one wrapped text block on the canvas. Redraw creates the
 * block on first use, then refreshes its position, size, colour, font, alignment and text from the
 * form control. RemoveDrawingElements takes the block off the canvas and forgets it, so the next
 * Redraw builds a new one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalroVel.MiForms.Canvas.Controls
{
    /// <summary>
    /// Canvas view of a label whose text the form sets at run time: its value drawn in the label's
    /// font, colour and alignment, wrapped inside the field.
    /// </summary>
    class DynamicLabel : CanvasFormControl
    {
        private TextBlock _Text;

        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                TalroVel.MiForms.DynamicLabel control = (TalroVel.MiForms.DynamicLabel)FormControl;
                // The block is created and added to the canvas only once, then reused by later
                // redraws.
                if (_Text == null)
                {
                    _Text = new TextBlock();
                    _Text.TextWrapping = TextWrapping.Wrap;
                    _Text.IsHitTestVisible = false;
                    CanvasItem.ParentCanvas.AddDrawingElement(_Text);
                }
                // Layout is recomputed on every redraw, so a changed width or height ratio takes
                // effect.
                _Text.Margin = new Thickness(FormControl.Position.X * CanvasItem.WidthRatio, FormControl.Position.Y * CanvasItem.HeightRatio, 0, 0);
                _Text.Width = FormControl.Size.Width * CanvasItem.WidthRatio;
                _Text.Height = FormControl.Size.Height * CanvasItem.HeightRatio;
                _Text.Foreground = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.RenderColor));
                // The helper adds decorations, so the old ones go first.
                _Text.TextDecorations = new TextDecorationCollection();
                // The font scale factor grows with WidthRatio; a ratio of 1.5 gives about 0.053.
                SetMediaFontFromDrawingFont(_Text, control.RenderFont, CanvasItem.WidthRatio * 2.54 / 72);
                // Left and any alignment other than Center or Right fall to left alignment.
                switch (control.HorizontalAlignment)
                {
                    case System.Windows.Forms.HorizontalAlignment.Center:
                        _Text.TextAlignment = TextAlignment.Center;
                        break;
                    case System.Windows.Forms.HorizontalAlignment.Right:
                        _Text.TextAlignment = TextAlignment.Right;
                        break;
                    default:
                        _Text.TextAlignment = TextAlignment.Left;
                        break;
                }
                _Text.Text = control.Value;
            }
            // When AllowRedraw refuses, the block keeps its last drawn state.
            base.Redraw();
        }

        internal override void RemoveDrawingElements()
        {
            if (_Text != null)
            {
                CanvasItem.ParentCanvas.RemoveDrawingElement(_Text);
                _Text = null;
            }
            base.RemoveDrawingElements();
        }
    }
}
