using System.Linq;
using System.Data.SQLite;
using System.Collections.Generic;

using Dapper;

using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL
{
    /// <summary>
    /// Database layer for accessing the {Responses, Registrations, Resources} + {Sessions, Tables, Columns} tables,
    /// which together constitute the metadata cache for the application
    /// </summary>
    public class CacheDAL
    {
        /// <summary>
        /// The SQLite connection to our database
        /// </summary>
        private readonly SQLiteConnection db;

        /// <summary>
        /// Retrieves all rows from the Sessions and Resources tables, with matched registrations and responses,
        /// and all table and column metadata
        /// </summary>
        private const string SELECT = @"
            select s.* from Sessions      s where s.Id in (select distinct r.SessionId from Resources r {0});
            select r.* from Resources     r {0};
            select g.* from Registrations g inner join Resources r on g.ResourceId = r.Id {0};
            select p.* from Responses     p inner join Resources r on p.ResourceId = r.Id {0};
            select t.* from Tables        t inner join Resources r on t.ResourceId = r.Id {0};
            select c.* from Columns       c inner join Tables t on c.TableId = t.Id inner join Resources r on t.ResourceId = r.Id {0};
        ";

        /// <summary>
        /// Inserts a Resource row
        /// </summary>
        private const string INSERT = @"
            insert into Resources (SessionId, Name, Url, DataType, DataFile, AuthType, AuthUser, AuthPass, AuthEncryptedPass)
            values (@SessionId, @Name, @Url, @DataType, @DataFile, @AuthType, @AuthUser, @AuthPass, @AuthEncryptedPass) 
        ";

        /// <summary>
        /// Updates a Resource row
        /// </summary>
        private const string UPDATE = @"
            update Resources set
                SessionId = @SessionId,
                Name = @Name,
                Url = @Url, 
                DataType = @DataType, 
                DataFile = @DataFile,
                AuthType = @AuthType,
                AuthUser = @AuthUser,
                AuthPass = @AuthPass,
                AuthEncryptedPass = @AuthEncryptedPass
            where Id = @Id
        ";

        /// <summary>
        /// Deletes a row from the Resources table by ID
        /// </summary>
        private const string DELETE = @"
            delete from Resources where Id = @Id
        ";

        /// <summary>
        /// Creates an instance of the CacheDAL object, using the specified database connection
        /// </summary>
        /// <param name="db">The SQLite database connection to our database</param>
        public CacheDAL(SQLiteConnection db)
        {
            this.db = db;
        }

        /// <summary>
        /// Inserts a new resource in the session and assigns the rowId to the .Id field
        /// </summary>
        /// <param name="res">The resource instance to insert into the database</param>
        /// <param name="tran">The database transaction used for the insert</param>
        public void Create(Cache res, SQLiteTransaction tran = null)
        {
            // LastInsertRowId is read from the connection, so the insert and this read must not
            // interleave with another insert on it.
            db.Execute(INSERT, res, tran);
            res.Id = db.LastInsertRowId;
        }

        /// <summary>
        /// Reads from the Resources table, filtering by the specified where clause
        /// </summary>
        /// <param name="filter">The where clause to filter by</param>
        /// <param name="param">The parameters attached to the where clause</param>
        /// <returns>A collection of resources matching the input filter</returns>
        public IEnumerable<Cache> Read(string filter = null, object param = null)
        {
            // Select all resources
            var query = string.Format(SELECT, filter == null ? "" : " where " + filter);
            // Keyed by resource id so child rows from later result sets can find their parent.
            Dictionary<long, Cache> ress;

            // Use a grid reader to leverage multiple result sets
            using (var rdr = db.QueryMultiple(query, param))
            {
                // Read in all sessions
                var sessions = rdr.Read<Agent>(true).ToDictionary(a => a.Id);

                // Read resources into a dictionary to combine registration info
                ress = rdr.Read<Cache>(true).ToDictionary(r => r.Id, r => { r.Session = sessions[r.SessionId]; return r; });

                // Read in all registations and update the parent resource
                foreach (var reg in rdr.Read<Registration>(true))
                    ress[reg.ResourceId].Registrations.Add(reg);

                // Read in all responses and update the parent resource
                foreach (var res in rdr.Read<Response>(true))
                    ress[res.ResourceId].Responses.Add(res);

                // Read in all tables and update the parent resource
                var tables = new Dictionary<long, DbTable>();
                // The result sets must be read in the same order as the statements in SELECT,
                // since the grid reader is sequential.
                foreach (var table in rdr.Read<DbTable>(true))
                {
                    ress[table.ResourceId].Tables.Add(table);
                    // Tables are indexed by id so the columns set can be attached without a second
                    // lookup through resources.
                    tables[table.Id] = table;
                }

                // Read in all columns and update the parent table
                foreach (var col in rdr.Read<DbColumn>(true))
                    tables[col.TableId].Columns.Add(col);
            }

            // Return the results
            return ress.Values;
        }

        /// <summary>
        /// Gets a resource by name and session
        /// </summary>
        /// <param name="name">The name of the desired resource</param>
        /// <param name="agent">The logical database instance</param>
        public Cache ReadByNameAndAgent(string name, Agent agent)
        {
            // Both parameters are required; FirstOrDefault returns null when no resource matches.
            return this.Read(filter: "r.Name = @name and r.SessionId = @sessionId", param: new { name, sessionId = agent.Id }).FirstOrDefault();
        }

        /// <summary>
        /// Gets a list of all resources for an Agent
        /// </summary>
        /// <param name="agent">The Agent whose resources you want</param>
        public IEnumerable<Cache> ReadAllForAgent(Agent agent)
        {
            // With no resources for the agent, an empty collection is returned.
            return this.Read(filter: "r.SessionId = @sessionId", param: new { sessionId = agent.Id });
        }

        /// <summary>
        /// Updates values for an existing resource in the Resources table
        /// </summary>
        /// <param name="meta">The resource to update, with the new values</param>
        /// <param name="tran">The database transaction used for the update</param>
        public void Update(Cache meta, SQLiteTransaction tran = null)
        {
            // Matches on Id, so the resource must already carry the id assigned by Create.
            db.Execute(UPDATE, meta, tran);
        }

        /// <summary>
        /// Deletes an existing resource from the Resources table
        /// </summary>
        /// <param name="meta">The resource to delete</param>
        /// <param name="tran">The database transaction used for the delete</param>
        public void Delete(Cache meta, SQLiteTransaction tran = null)
        {
            // Only the Resources row is removed here; child tables are left to the database.
            db.Execute(DELETE, meta, tran);
        }
    }
}
