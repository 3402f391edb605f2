using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services;
using System.Data.SQLite;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL
{
    /// <summary>
    /// Opens SQLite files that live in the cache folder.
    /// </summary>
    public class DBMS
    {
        private readonly CacheFileManager FileManager;

        public DBMS(CacheFileManager fileManager)
        {
            FileManager = fileManager;
        }

        /// <summary>
        /// Returns an opened connection that the caller must dispose.
        /// </summary>
        public SQLiteConnection Open(string dataFile, bool readOnly = false)
        {
            var builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = FileManager.AbsolutePath(dataFile);
            builder.ReadOnly = readOnly;
            var conn = new SQLiteConnection(builder.ToString());
            conn.Open();
            return conn;
        }
    }
}
