using System;
using TalroVel.CalreTo.Exceptions;

namespace TalroVel.CalreTo.Package
{
    /// <summary>
    /// Represents the version of an app, in the format A.B.C.D
    /// </summary>
    public class AppVersion
    {
        private Version _version = new Version(1, 0, 0, 0);

        public AppVersion()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="appVersion">App version as a string in the required format</param>
        public AppVersion(string appVersion)
        {
            if (!Version.TryParse(appVersion, out _version))
            {
                throw new AppPackageFormatException("App version must be in the format A.B.C.D");
            }
        }

        public override string ToString()
        {
            return _version.ToString();
        }
    }
}
