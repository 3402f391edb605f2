namespace TalroVel.CalreTo.Package
{
    /// <summary>
    /// An icon of the app: its dimensions and its file within the app package
    /// </summary>
    public class AppIcon
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public string IconFile { get; internal set; }
    }
}
