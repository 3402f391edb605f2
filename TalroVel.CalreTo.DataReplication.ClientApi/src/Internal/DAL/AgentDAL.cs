/*
 * Stores and loads Agent rows in the SQLite [Sessions] table, using one connection that the caller
 * passes in. Create and Update reject an agent whose UserName is null. Create copies the new rowid
 * into agent.Id. Read builds a select with an optional where clause, turns any null UserName it
 * finds into an empty string and saves that change through Update before returning the rows.
 * ReadForUser and ReadForId narrow Read to the first match, or null if there is none.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL {

    public class AgentDAL {

        private const string SELECT = @"select * from [Sessions] {0}";

        private const string INSERT = @"
            insert into [Sessions] ([UserName], [Baseurl]) values (@UserName, @BaseUrl);
        ";

        private const string UPDATE = @"
            update [Sessions] set 
                [UserName] = @UserName, 
                [BaseUrl] = @BaseUrl
            where [Id] = @Id;";

        private const string DELETE = @"
            delete from [Sessions] where [Id] = @Id;
        ";

        private readonly SQLiteConnection db;

        public AgentDAL(SQLiteConnection db) {
            this.db = db;
        }

        public void Create(Agent agent, SQLiteTransaction tran = null) {
            if(agent.UserName == null)
                throw new ArgumentNullException("UserName");
            db.Execute(INSERT, agent, tran);
            // LastInsertRowId belongs to the whole connection, so it is read straight after the
            // insert, before any other insert on db can change it.
            agent.Id = db.LastInsertRowId;
        }

        public IEnumerable<Agent> Read(string filter = null, object param = null) {
            // The filter text is placed after "where" exactly as given, so values must be passed
            // through param. For example, filter "[Id] = @id" gives "select * from [Sessions]
            // where [Id] = @id", and a null filter gives "select * from [Sessions] ".
            var sql = string.Format(SELECT, filter == null ? "" : " where " + filter);
            var r = db.Query<Agent>(sql, param: param);
            foreach(var a in r 
                .Where(a => a.UserName == null)
            ) {                
                // The empty name lets Update pass its null check. The change is written without a
                // transaction.
                a.UserName = "";
                Update(a, null);
            }
            return r;
        }

        public Agent ReadForUser(string username) {
            if(username == null)
                throw new ArgumentNullException("UserName");
            // FirstOrDefault returns null when no session has this user name.
            return Read(@"[UserName] = @username", new { username = username }).FirstOrDefault();
        }

        public Agent ReadForId(int id) {
            return Read(@"[Id] = @id", new { id = id}).FirstOrDefault();
        }

        public void Update(Agent agent, SQLiteTransaction tran = null) {
            if (agent.UserName == null)
                throw new ArgumentNullException("UserName");
            db.Execute(UPDATE, agent, tran);
        }

        public void Delete(Agent agent, SQLiteTransaction tran = null) {
            db.Execute(DELETE, agent, tran);
        }
    }
}
