/*
 * Draws a freeform field on the canvas. In field-values mode with a non-empty value, a wrapped
 * TextBlock shows the recognized text; it ignores hit tests and is created once and reused across
 * redraws. In that case the ink is also drawn only if the field keeps it visible on screen. In
 * every other case the text block is taken away and the ink is drawn. Every redraw clears the
 * previous ink first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalroVel.MiForms.Canvas.Controls
{
    /// <summary>
    /// Canvas view of a freeform field: its recognized text in field-values mode, and its ink
    /// according to the canvas render mode.
    /// </summary>
    class Freeform : CanvasInkableControl
    {
        private TextBlock _Text;

        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                TalroVel.MiForms.Freeform control = (TalroVel.MiForms.Freeform)FormControl;
                // Ink from the last redraw goes first, so each path below draws at most one fresh
                // copy.
                ClearInk();

                bool bDrawInk = true;
                if (CanvasItem.ParentCanvas._RenderType == RenderType.FieldValues && !String.IsNullOrEmpty(control.Value))
                {
                    if (_Text == null)
                    {
                        _Text = new TextBlock();
                        _Text.TextWrapping = TextWrapping.Wrap;
                        _Text.IsHitTestVisible = false;
                        CanvasItem.ParentCanvas.AddDrawingElement(_Text);
                    }
                    // The field's form position and size are scaled by the canvas item's ratios;
                    // e.g. X 100 at a width ratio of 0.5 puts the text 50 units from the left.
                    _Text.Margin = new Thickness(FormControl.Position.X * CanvasItem.WidthRatio, FormControl.Position.Y * CanvasItem.HeightRatio, 0, 0);
                    _Text.Width = FormControl.Size.Width * CanvasItem.WidthRatio;
                    _Text.Height = FormControl.Size.Height * CanvasItem.HeightRatio;
                    _Text.Foreground = new SolidColorBrush(Canvas.DrawingColorToMediaColor(control.RenderColor));
                    // The helper adds decorations, so the old ones go first.
                    _Text.TextDecorations = new TextDecorationCollection();
                    SetMediaFontFromDrawingFont(_Text, control.RenderFont, CanvasItem.WidthRatio * 2.54 / 72);
                    _Text.Text = control.Value;
                    // A recognized value replaces the ink unless the ink is to stay visible.
                    bDrawInk = control.InkVisibleOnScreen;
                }
                else
                {
                    // Outside field-values mode, or with an empty value, the text block leaves the
                    // canvas and the ink alone is shown.
                    RemoveText();
                }

                if (bDrawInk)
                    DrawInk(control.InkData);
            }
            base.Redraw();
        }

        private void RemoveText()
        {
            if (_Text != null)
            {
                CanvasItem.ParentCanvas.RemoveDrawingElement(_Text);
                // With the field nulled, the next field-values redraw builds and adds a fresh text
                // block.
                _Text = null;
            }
        }

        internal override void RemoveDrawingElements()
        {
            // The text block is owned here, so it is removed before the base class removes the
            // rest.
            RemoveText();
            base.RemoveDrawingElements();
        }
    }
}
