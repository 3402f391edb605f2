/*
 * Carries a message for an app icon failure, and only this assembly can create it.
 */
using System;

namespace TalroVel.CalreTo.Exceptions
{
    public class AppIconException : Exception
    {
        internal AppIconException(string message) : base(message) { }
    }
}
