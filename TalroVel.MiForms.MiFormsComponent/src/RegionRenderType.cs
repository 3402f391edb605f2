namespace TalroVel.MiForms
{
    /// <summary>
    /// Defines how a region should be rendered.
    /// </summary>
    public enum RegionRenderType
    {
        /// <summary>
        /// DoNotRender is zero, so a region that is never set is not rendered.
        /// </summary>
        DoNotRender = 0,
        Render = 1
    }
}
