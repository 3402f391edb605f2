using System;
using TalroVel.CalreTo.Package;
using TalroVel.CalreTo.Exceptions;

namespace TalroVel.CalreTo.Package
{
    /// <summary>
    /// Represents the app package format
    /// </summary>
    public class PackageFileFormat
    {
        /// <summary>
        /// Private variables
        /// </summary>
        private int _majorVersion = 1;
        private int _minorVersion = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="packageFormat">Package format as a string in the required format</param>
        internal PackageFileFormat(string packageFormat)
        {
            //
            // Split the string
            //
            string[] format = packageFormat.Split('.');

            //
            // Check if the string is parseable
            //
            if (format.Length != 2)
            {
                throw new AppPackageFormatException("App package format must be in the format A.B");
            }

            if (!Int32.TryParse(format[0], out _majorVersion))
            {
                throw new AppPackageFormatException("Major version is not a number");
            }

            if (!Int32.TryParse(format[1], out _minorVersion))
            {
                throw new AppPackageFormatException("Minor version is not a number");
            }
        }

        /// <summary>
        /// Build the string representing the version
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return _majorVersion + "." + _minorVersion;
        }
    }
}
