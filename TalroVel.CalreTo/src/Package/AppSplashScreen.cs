namespace TalroVel.CalreTo.Package
{
    /// <summary>
    /// A splash screen of the app: its dimensions and its file within the app package
    /// </summary>
    public class AppSplashScreen
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        public string SplashFile { get; internal set; }
    }
}
