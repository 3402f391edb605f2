/*
 * Public exception type that outside code can catch but only this assembly can construct.
 */
using System;

namespace TalroVel.CalreTo.Exceptions
{
    public class AppPackageFileException : Exception
    {
        internal AppPackageFileException(string message) : base(message) { }
        /// <summary>
        /// Keeps the causing failure as InnerException.
        /// </summary>
        internal AppPackageFileException(string message, Exception innerException) : base(message, innerException) { }
    }
}
