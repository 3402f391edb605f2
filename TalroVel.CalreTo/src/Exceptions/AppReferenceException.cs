/*
 * Same pattern: constructors are internal, so only this assembly can raise it.
 */
using System;

namespace TalroVel.CalreTo.Exceptions
{
    public class AppReferenceException : Exception
    {
        internal AppReferenceException(string message) : base(message) { }
        /// <summary>
        /// Passes the underlying failure through as InnerException.
        /// </summary>
        internal AppReferenceException(string message, Exception innerException) : base(message, innerException) { }
    }
}
