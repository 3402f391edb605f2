using TalroVel.CalreTo.Package;

namespace TalroVel.CalreTo.Package
{
    /// <summary>
    /// The validation state of a package file
    /// </summary>
    public enum PackageFileValidationState
    {
        /// <summary>
        /// Unknown validation state
        /// </summary>
        Indeterminate,

        /// <summary>
        /// The app package file has no manifest
        /// </summary>
        NoManifest,

        /// <summary>
        /// App package manifest unvalided
        /// </summary>
        ManifestUnvalidated,

        /// <summary>
        /// Valid app package manifest file
        /// </summary>
        ValidManifest,

        /// <summary>
        /// Invalid app package manifest file
        /// </summary>
        InvalidManifest
    }
}
