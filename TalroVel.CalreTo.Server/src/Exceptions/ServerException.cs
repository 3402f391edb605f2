using System;

namespace TalroVel.CalreTo.Server.Exceptions
{
    /// <summary>
    /// Implements the base of all server exceptions.
    /// </summary>
	[Serializable]
    public class ServerException : Exception
    {
        /// <summary>
        /// The only constructor, so every derived type must supply both message and inner
        /// exception.
        /// </summary>
        public ServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
