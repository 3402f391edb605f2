namespace TalroVel.MiForms.Storage.Database
{
    /// <summary>
    /// A database of remote sessions.
    /// </summary>
    public class RemoteSessionDatabase : MiFormsDatabase
    {
        /// <summary>
        /// Creates a new instance of the RemoteSessionDatabase class.
        /// </summary>
        private RemoteSessionDatabase()
        {
        }

        /// <summary>
        /// Creates a new instance of the RemoteSessionDatabase class.
        /// </summary>
        /// <param name="strName">The name of the file minus extension.</param>
        public RemoteSessionDatabase(string strName) : base(strName)
        {
        }

        /// <summary>
        /// Creates a new instance of the RemoteSessionDatabase class.
        /// </summary>
        /// <param name="strName">The name of the file minus extension.</param>
        /// <param name="strFile">The extension of the database file.</param>
        public RemoteSessionDatabase(string strName, string strFile) : base(strName, strFile)
        {
        }
    }
}
