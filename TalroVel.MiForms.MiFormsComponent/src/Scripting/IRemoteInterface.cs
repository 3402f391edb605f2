namespace TalroVel.MiForms.Scripting
{
    /// <summary>
    /// The server side script running location for a MiSS application needs to
    /// implement the IRemoteInterface
    /// </summary>
    public interface IRemoteInterface
    {
        /// <summary>
        /// Implements calling the remote server for MiSS applications.
        /// </summary>
        /// <param name="lcMethod">The method to be called on the remote server</param>
        /// <param name="Parameters">The parameters to send to the server</param>
        /// <returns>The value to be returned to the local client</returns>
        object Invoke(string lcMethod, object[] Parameters);
    }
}
