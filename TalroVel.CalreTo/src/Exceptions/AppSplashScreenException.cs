/*
 * Carries a message for a splash screen failure, and only this assembly can create it.
 */
using System;

namespace TalroVel.CalreTo.Exceptions
{
    public class AppSplashScreenException : Exception
    {
        internal AppSplashScreenException(string message) : base(message) { }
    }
}
