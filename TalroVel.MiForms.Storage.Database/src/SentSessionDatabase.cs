namespace TalroVel.MiForms.Storage.Database
{
    /// <summary>
    /// A database of sent sessions.
    /// </summary>
    public class SentSessionDatabase : MiFormsDatabase
    {
        /// <summary>
        /// Creates a new instance of the SentSessionDatabase class.
        /// </summary>
        private SentSessionDatabase()
        {
        }

        /// <summary>
        /// Creates a new instance of the SentSessionDatabase class.
        /// </summary>
        /// <param name="strName">The name of the file minus extension.</param>
        public SentSessionDatabase(string strName) : base(strName)
        {
        }

        /// <summary>
        /// Creates a new instance of the SentSessionDatabase class.
        /// </summary>
        /// <param name="strName">The name of the file minus extension.</param>
        /// <param name="strFile">The extension of the database file.</param>
        public SentSessionDatabase(string strName, string strFile) : base(strName, strFile)
        {
        }
    }
}
