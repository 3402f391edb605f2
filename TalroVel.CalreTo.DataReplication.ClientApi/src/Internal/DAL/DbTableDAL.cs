/*
 * Inserts and deletes rows of the Tables table on a SQLite connection supplied by the caller,
 * optionally inside the caller's transaction. Create copies the new row id into the DbTable, so a
 * later Delete can match that row by Id.
 */
using System.Data.SQLite;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL
{
    public class DbTableDAL
    {
        const string INSERT = @"
            insert into Tables (ResourceId, Name) values (@ResourceId, @Name)
        ";

        const string DELETE = @"
            delete from Tables where Id = @Id
        ";

        private readonly SQLiteConnection db;

        public DbTableDAL(SQLiteConnection db)
        {
            this.db = db;
        }

        public void Create(DbTable table, SQLiteTransaction tran = null)
        {
            db.Execute(INSERT, table, tran);
            table.Id = db.LastInsertRowId;
        }

        public void Delete(DbTable table, SQLiteTransaction tran = null)
        {
            db.Execute(DELETE, table, tran);
        }
    }
}
