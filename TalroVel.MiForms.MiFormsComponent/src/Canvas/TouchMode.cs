namespace TalroVel.MiForms.Canvas
{
    /// <summary>
    /// Determines the mode of interaction of the canvas with the mouse
    /// </summary>
    internal enum TouchMode
    {
        /// <summary>
        /// No explicit values, so members number 0 to 4 in declaration order and reordering changes
        /// them.
        /// </summary>
        Point,
        Mouse,
        Ink,
        Eraser,
        /// <summary>
        /// Touch pans and zooms the page instead of inking.
        /// </summary>
        Manipulate
    }
}
