/*
 * Stores Response records on one SQLite connection passed in, each call taking an optional
 * transaction. Create inserts all fourteen data columns and writes the new rowid back to Id.
 * Update rewrites only Status and Content. Delete removes the row matching Id.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System.Data.SQLite;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL {
    public class ResponseDAL {

        /// <summary>
        /// Each @ name is filled from the Response property of the same name. The schema makes
        /// ResourceId, Date, HttpCodeLong and Status NOT NULL, so those must be set before Create.
        /// </summary>
        private const string INSERT = @"
            insert into Responses (
                ResourceId, 
                Date, 
                HttpCodeLong, 
                LastModifiedDateStr, 
                ContentLength, 
                ReceivedLength, 
                ContentType, 
                Content, 
                SyncDate, 
                SyncFromDateStr, 
                FromRow, 
                UsableLength, 
                ToRow, 
                Status
            ) values (
                @ResourceId, 
                @Date, 
                @HttpCodeLong, 
                @LastModifiedDateStr, 
                @ContentLength, 
                @ReceivedLength, 
                @ContentType, 
                @Content, 
                @SyncDate, 
                @SyncFromDateStr, 
                @FromRow, 
                @UsableLength, 
                @ToRow, 
                @Status
            )
        ";

        /// <summary>
        /// Only Status and Content change here. Every other column keeps the value written at
        /// insert.
        /// </summary>
        private const string UPDATE = @"
            update Responses set 
                Status = @Status,
                Content = @Content
            where Id = @Id
        ";

        private const string DELETE = @"
            delete from Responses where Id = @Id
        ";

        private readonly SQLiteConnection db;

        public ResponseDAL(SQLiteConnection db) {
            this.db = db;
        }

        public void Create(Response update, SQLiteTransaction tran = null) {
            db.Execute(INSERT, update, tran);            
            // Id is INTEGER PRIMARY KEY, so the connection's last rowid is the new row's Id,
            // provided nothing else inserts on db in between.
            update.Id = db.LastInsertRowId;                
        }        

        public void Update(Response update, SQLiteTransaction tran = null) {
            db.Execute(UPDATE, update, tran);
        }

        public void Delete(Response update, SQLiteTransaction tran = null) {
            db.Execute(DELETE, update, tran);
        }
    }
}
