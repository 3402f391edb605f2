using System.Collections.Generic;
using TalroVel.MiForms;

namespace TalroVel.MiForms.Canvas.Controls
{
    class CanvasInkableControl : CanvasFormControl
    {
        /// <summary>
        /// Canvas strokes currently drawn for this control; each owns its own drawing elements and
        /// must be removed before the list is cleared.
        /// </summary>
        protected List<CanvasInkStroke> _Ink = new List<CanvasInkStroke>();
        internal List<CanvasInkStroke> Ink { get { return _Ink; } }

        internal override void RemoveDrawingElements()
        {
            foreach (CanvasInkStroke mStroke in _Ink)
            {
                mStroke.RemoveDrawingElements();
            }
            _Ink.Clear();
            base.RemoveDrawingElements();
        }

    }
}
