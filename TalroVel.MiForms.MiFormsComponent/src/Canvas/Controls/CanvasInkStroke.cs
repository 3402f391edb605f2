/*
 * Draws one form ink stroke on the canvas by turning its stored points into a WPF ink stroke. Each
 * Redraw removes the previous canvas stroke. Then, unless the stroke is marked deleted, it builds
 * a new one with scaled points, colour and width, links it back on the source stroke and adds it
 * to the canvas.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Input;

namespace TalroVel.MiForms.Canvas.Controls
{
    class CanvasInkStroke : CanvasItem
    {
        /// <summary>
        /// Source stroke from the form; its TabletStroke refers to the canvas stroke while one is
        /// shown.
        /// </summary>
        internal Stroke MFStroke { get; set; }
        internal System.Windows.Ink.Stroke CanvasStroke { get; set; }

        internal override void Redraw()
        {
            if (AllowRedraw())
            {
                // The old stroke is dropped first so a redraw doesn't leave two copies on the
                // canvas.
                if (CanvasStroke != null)
                {
                    MFStroke.TabletStroke = null;
                    ParentCanvas.RemoveCanvasStroke(CanvasStroke);
                }


                if (!MFStroke.Deleted)
                {
                    StylusPointCollection stylusPoints = new StylusPointCollection();
                    foreach (Point point in MFStroke.Points)
                    {
                        // Pressure is stored as 0 to 255 and scaled to the 0 to 1 range
                        // StylusPoint accepts; 255 gives 1.0.
                        StylusPoint stylusPoint = new StylusPoint(point.X * CanvasItem.WidthRatio,
                            point.Y * CanvasItem.HeightRatio, ((float)point.Pressure) / 255);
                        stylusPoints.Add(stylusPoint);
                    }
                    CanvasStroke = new System.Windows.Ink.Stroke(stylusPoints);
                    CanvasStroke.DrawingAttributes.Color = Canvas.MFColorToMediaColor(MFStroke.Color, MFStroke.Transparency);
                    // Width is divided by a fixed constant and used for both pen dimensions; e.g.
                    // a width of 264.58 gives 10.
                    CanvasStroke.DrawingAttributes.Width = MFStroke.Width / 26.45833333333334;
                    CanvasStroke.DrawingAttributes.Height = MFStroke.Width / 26.45833333333334;
                    MFStroke.TabletStroke = CanvasStroke;
                    ParentCanvas.AddCanvasStroke(CanvasStroke);
                }
            }
            base.Redraw();
        }
        internal override void RemoveDrawingElements()
        {
            if (CanvasStroke != null)
            {
                ParentCanvas.RemoveCanvasStroke(CanvasStroke);
                CanvasStroke = null;
            }
            base.RemoveDrawingElements();
        }


    }
}
