/*
 * Inserts and deletes rows of the Columns table over one SQLite connection, using a DbColumn as
 * the parameter source and an optional transaction.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System;
using System.Data.SQLite;
using System.Linq;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL
{
    public class DbColumnDAL
    {
        private const string INSERT = @"
            insert into Columns (TableId, Name, Type, Key, [Order]) values (@TableId, @Name, @Type, @Key, @Order);
        ";

        private const string DELETE = @"
            delete from Columns where Id = @Id;
        ";

        private readonly SQLiteConnection db;

        public DbColumnDAL(SQLiteConnection db)
        {
            this.db = db;
        }

        public void Create(DbColumn column, SQLiteTransaction tran = null)
        {
            db.Execute(INSERT, column, tran);
            // Stores the new row id on the column so Delete, which matches on Id, can remove it;
            // it is read right after the insert because LastInsertRowId is per connection.
            column.Id = db.LastInsertRowId;
        }

        public void Delete(DbColumn column, SQLiteTransaction tran = null)
        {
            db.Execute(DELETE, column, tran);
        }
    }
}
