/*
 * Event data that carries one exception raised within the canvas code.
 */
using System;

namespace TalroVel.MiForms.Canvas
{
    class CanvasExceptionEventArgs : EventArgs
    {
        internal Exception Exception { get; set; }

        internal CanvasExceptionEventArgs(Exception e)
        {
            Exception = e;
        }
    }
}
