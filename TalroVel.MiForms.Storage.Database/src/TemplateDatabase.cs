namespace TalroVel.MiForms.Storage.Database
{
    /// <summary>
    /// A database of templates.
    /// </summary>
    public class TemplateDatabase : MiFormsDatabase
    {
        /// <summary>
        /// Creates a new instance of the TemplateDatabase class.
        /// </summary>
        private TemplateDatabase()
        {
        }

        /// <summary>
        /// Creates a new instance of the TemplateDatabase class.
        /// </summary>
        /// <param name="strName">The name of the file minus extension.</param>
        public TemplateDatabase(string strName) : base(strName)
        {
        }

        /// <summary>
        /// Creates a new instance of the TemplateDatabase class.
        /// </summary>
        /// <param name="strName">The name of the file minus extension.</param>
        /// <param name="strFile">The extension of the database file.</param>
        public TemplateDatabase(string strName, string strFile) : base(strName, strFile)
        {
        }
    }
}
