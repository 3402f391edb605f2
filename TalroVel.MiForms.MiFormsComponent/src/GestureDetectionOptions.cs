using System;

namespace TalroVel.MiForms
{

    /// <summary>
    /// Summary description for GestureDetectionOptions.
    /// </summary>
    [Serializable()]
    public class GestureDetectionOptions
    {
        /// <summary>
        /// Default min number of zigzags to accept scribble gestures
        /// </summary>
        public int Scribble_MinZigZags = 6;
        /// <summary>
        /// Default min distance 
        /// </summary>
        public double Scribble_MinDistance = 0.2d;
    }
}
