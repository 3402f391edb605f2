namespace TalroVel.MiForms.Canvas
{
    /// <summary>
    /// Determines the mode of interaction of the canvas with the mouse
    /// </summary>
    internal enum TouchMode
    {
        /// <summary>
        /// No explicit values, so members number 0 to 3 in declaration order and reordering changes
        /// them.
        /// </summary>
        Point,
        Mouse,
        Ink,
        Eraser
    }
}
