/*
 * Reads, inserts and deletes ServerEncryptionCertificates rows on a connection owned by the
 * caller. Host is unique in that table, so Read matches at most one row.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System.Data.SQLite;
using System.Linq;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL
{
    /// <summary>
    /// Stores one server encryption certificate per server url (Host).
    /// </summary>
    public class ServerEncryptionCertificateDAL
    {
        private const string SELECT = @"
            select * from ServerEncryptionCertificates where Host = @host
        ";

        private const string INSERT = @"
            insert into ServerEncryptionCertificates (Host, PubKey, KeyId) values (@Host, @PubKey, @KeyId)
        ";

        private const string DELETE = @"
            delete from ServerEncryptionCertificates where Id = @Id
        ";

        private readonly SQLiteConnection db;

        public ServerEncryptionCertificateDAL(SQLiteConnection db)
        {
            this.db = db;
        }

        public ServerEncryptionCertificate Read(string host)
        {
            // Returns null when no row has this host.
            return db.Query<ServerEncryptionCertificate>(SELECT, new { host }).FirstOrDefault();
        }

        public void Insert(ServerEncryptionCertificate cert, SQLiteTransaction tran = null)
        {
            db.Execute(INSERT, cert, tran);
            // LastInsertRowId belongs to the connection, so it is this row's Id only if nothing
            // else inserts on it in between. A second insert for the same Host fails on the unique
            // constraint.
            cert.Id = db.LastInsertRowId;
        }

        public void Delete(ServerEncryptionCertificate cert, SQLiteTransaction tran = null)
        {
            // Only Id is used to pick the row.
            db.Execute(DELETE, cert, tran);
        }
    }
}
