/*
 * Keeps the canvas strokes drawn for a form control's ink, so that removing the control also takes
 * each stroke's drawing elements off before the base cleanup runs.
 */
using System.Collections.Generic;
using TalroVel.MiForms;

namespace TalroVel.MiForms.Canvas.Controls
{
    class CanvasInkableControl : CanvasFormControl
    {
        protected List<CanvasInkStroke> _Ink = new List<CanvasInkStroke>();
        internal List<CanvasInkStroke> Ink { get { return _Ink; } }

        internal override void RemoveDrawingElements()
        {
            ClearInk();
            base.RemoveDrawingElements();
        }

        /// <summary>
        /// Each stroke removes its own drawing elements before the list is emptied, so no stroke
        /// leaves the list while it is still drawn.
        /// </summary>
        protected void ClearInk()
        {
            foreach (CanvasInkStroke mStroke in _Ink)
            {
                mStroke.RemoveDrawingElements();
            }
            _Ink.Clear();
        }

        /// <summary>
        /// Draws every stroke of the given ink entries and keeps them in Ink.
        /// </summary>
        protected void DrawInk(System.Collections.ArrayList xInkData)
        {
            // Strokes are appended to whatever _Ink already holds and nothing is cleared here; an
            // ArrayList element that is not InkData throws InvalidCastException in the foreach
            // cast.
            foreach (InkData xData in xInkData)
            {
                foreach (Stroke mStroke in xData.Strokes)
                {
                    CanvasInkStroke mCanvasStroke = new CanvasInkStroke();
                    mCanvasStroke.MFStroke = mStroke;
                    _Ink.Add(mCanvasStroke);
                    mCanvasStroke.Redraw();
                }
            }
        }

    }
}
