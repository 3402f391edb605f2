/*
 * Declares an internal delegate type for canvas events whose data is a CanvasExceptionEventArgs.
 */
namespace TalroVel.MiForms.Canvas
{
    internal delegate void CanvasExceptionEventHandler(object sender, CanvasExceptionEventArgs e);
}
