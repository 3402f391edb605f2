/*
 * Two page render choices, with NoRender as 0, the value of an unset field.
 */
namespace TalroVel.MiForms
{
    public enum PageRenderType
    {
        NoRender = 0,
        Ink = 1
    }
}
