/*
 * Carries a message for an app package format failure, and only this assembly can create it.
 */
using System;

namespace TalroVel.CalreTo.Exceptions
{
    public class AppPackageFormatException : Exception
    {
        internal AppPackageFormatException(string message) : base(message) { }
    }
}
