/*
 * Writes rows of the Registrations table on a shared SQLite connection, each call taking an
 * optional transaction. Create inserts a row and copies the new rowid into reg.Id. Update changes
 * only Poll. Delete removes the row matching reg.Id.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System.Data.SQLite;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL {
    public class RegistrationDAL {

        private const string INSERT = @"
            insert into Registrations (ResourceId, Registree, Poll) values (@ResourceId, @Registree, @Poll)
        ";

        private const string DELETE = @"
            delete from Registrations where Id = @Id
        ";

        private const string UPDATE = @"
            update Registrations set 
                Poll = @Poll
            where Id = @Id;
        ";

        private readonly SQLiteConnection db;

        public RegistrationDAL(SQLiteConnection db) {
            this.db = db;
        }

        public void Create(Registration reg, SQLiteTransaction tran = null) {
            // The insert fails if this ResourceId and Registree pair already exists, because of
            // the unique constraint.
            db.Execute(INSERT, reg, tran);
            reg.Id = db.LastInsertRowId;
        }

        public void Delete(Registration reg, SQLiteTransaction tran = null) {
            db.Execute(DELETE, reg, tran);
        }

        public void Update(Registration reg, SQLiteTransaction tran = null) {
            db.Execute(UPDATE, reg, tran);
        }
    }
}
