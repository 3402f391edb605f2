/*
 * Event data for a touch gesture, holding two WPF Points set once at construction, with the
 * delegate that handlers of such events must match.
 */
using System;
using System.Windows;

namespace TalroVel.MiForms
{
    public class TouchGestureEventArgs: EventArgs
    {
        /// <summary>
        /// The setters are private, so neither point can be reassigned after the constructor runs.
        /// </summary>
        public Point FirstPoint { get; private set; }
        public Point SecondPoint { get; private set; }

        public TouchGestureEventArgs(Point firstPoint, Point secondPoint)
        {
            this.FirstPoint = firstPoint;
            this.SecondPoint = secondPoint;
        }
    }

    public delegate void TouchGestureEventHandler(object sender, TouchGestureEventArgs args);
}
