namespace TalroVel.MiForms.Storage.Database
{
    /// <summary>
    /// A database of picklists.
    /// </summary>
    public class PicklistDatabase : MiFormsDatabase
    {
        /// <summary>
        /// Creates a new instance of the PicklistDatabase class.
        /// </summary>
        private PicklistDatabase()
        {
        }

        /// <summary>
        /// Creates a new instance of the PicklistDatabase class.
        /// </summary>
        /// <param name="strName">The name of the file minus extension.</param>
        public PicklistDatabase(string strName) : base(strName)
        {
        }

        /// <summary>
        /// Creates a new instance of the PicklistDatabase class.
        /// </summary>
        /// <param name="strName">The name of the file minus extension.</param>
        /// <param name="strFile">The extension of the database file.</param>
        public PicklistDatabase(string strName, string strFile) : base(strName, strFile)
        {
        }

        /// <summary>
        /// Gets a record by PicklistRecord.
        /// </summary>
        /// <param name="strFormID">The form to which the picklist belongs.</param>
        /// <param name="iFormVersion">The version of the form.</param>
        /// <param name="strPicklistName">The name of the picklist.</param>
        /// <returns>A picklist record.</returns>
        public PicklistRecord GetRecordByFormPicklist(string strFormID, int iFormVersion, string strPicklistName)
        {
            // Linear scan in list order, so the first matching record wins if duplicates exist.
            for (int iCount = 0; iCount < _Records.Count; iCount++)
            {
                // The cast assumes every entry in _Records is a PicklistRecord; any other record
                // type throws InvalidCastException here.
                PicklistRecord Record = (PicklistRecord)_Records[iCount];
                // Match needs all three keys equal, compared with string ==, so form ID and
                // picklist name are case-sensitive ordinal matches. Note the version is checked
                // against FormRevision.
                if (Record.FormID == strFormID && Record.FormRevision == iFormVersion && Record.PicklistName == strPicklistName)
                    return Record;
            }

            // No match, or an empty store, yields null rather than an exception; callers must
            // check.
            return null;
        }
    }
}
