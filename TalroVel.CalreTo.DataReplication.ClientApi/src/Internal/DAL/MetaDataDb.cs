/*
 * Opens metadata.sqlite through DBMS and builds seven DALs over that one connection, so they all
 * share it and can join a transaction begun here with BeginTransaction. Initialize brings the
 * schema up to date with the listed migrations. Dispose closes the shared connection, after which
 * none of the DALs can be used.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using System;
using System.Data.SQLite;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL
{
    /// <summary>
    /// One connection to the metadata database with the DALs over it.
    /// </summary>
    public class MetaDataDb : IDisposable
    {
        public const string DATA_FILE = "metadata.sqlite";

        private readonly SQLiteConnection db;

        public MetaDataDb(DBMS dbms)
        {
            db = dbms.Open(DATA_FILE);
            Agents = new AgentDAL(db);
            Caches = new CacheDAL(db);
            Registrations = new RegistrationDAL(db);
            Responses = new ResponseDAL(db);
            Tables = new DbTableDAL(db);
            Columns = new DbColumnDAL(db);
            ServerEncryptionCertificates = new ServerEncryptionCertificateDAL(db);
        }

        public AgentDAL Agents { get; }
        public CacheDAL Caches { get; }
        public RegistrationDAL Registrations { get; }
        public ResponseDAL Responses { get; }
        public DbTableDAL Tables { get; }
        public DbColumnDAL Columns { get; }
        public ServerEncryptionCertificateDAL ServerEncryptionCertificates { get; }

        public static void Initialize(DBMS dbms)
        {
            // The instance lives only as long as the migrations take, and its connection is closed
            // when the using block ends.
            using (var meta = new MetaDataDb(dbms))
            {
                new DatabaseVersionManager(new IDbMigration[] { new MetaDataDbMigration1_000(), new MetaDataDbMigration1_001() }).Initialize(meta.db);
            }
        }

        public SQLiteTransaction BeginTransaction()
        {
            return db.BeginTransaction();
        }

        public void Dispose()
        {
            db.Dispose();
        }
    }
}
