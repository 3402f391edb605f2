/*
 * Holds a database name, an exception message string and an override-directory flag as plain
 * read/write properties; both strings start empty rather than null, and the flag starts false.
 */
using System;

namespace TalroVel.MiForms.Client
{
    class CorruptedDatabase
    {
        #region Fields
        string _strDatabaseName = "";
        string _strException = "";
        bool _overrideDir = false;

        #endregion

        #region Properties
        public string DatabaseName
        {
            get { return _strDatabaseName; }
            set { _strDatabaseName = value; }
        }

        public string Exception
        {
            get { return _strException; }
            set { _strException = value; }
        }

        public bool IsOverrideDir
        {
            get { return _overrideDir; }
            set { _overrideDir = value; }
        }
        #endregion
    }
}
