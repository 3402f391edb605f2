namespace TalroVel.MiForms.Storage.Database
{
    /// <summary>
    /// A database of sessions.
    /// </summary>
    public class SessionDatabase : MiFormsDatabase
    {
        /// <summary>
        /// Creates a new instance of the SessionDatabase class.
        /// </summary>
        private SessionDatabase()
        {
        }

        /// <summary>
        /// Creates a new instance of the SessionDatabase class.
        /// </summary>
        /// <param name="strName">The name of the file minus extension.</param>
        public SessionDatabase(string strName) : base(strName)
        {
        }

        /// <summary>
        /// Creates a new instance of the SessionDatabase class.
        /// </summary>
        /// <param name="strName">The name of the file minus extension.</param>
        /// <param name="strFile">The extension of the database file.</param>
        public SessionDatabase(string strName, string strFile) : base(strName, strFile)
        {
        }
    }
}
