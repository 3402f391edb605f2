namespace TalroVel.CalreTo.Package
{
    /// <summary>
    /// A file copied into the app package from outside it, refreshed by UpdateReferenceFiles
    /// </summary>
    public class AppReferenceFile
    {
        public string SourceFile { get; internal set; }
        public string TargetFile { get; internal set; }
    }
}
