/*
 * Brings a SQLite database up to the newest schema by running each migration whose version is
 * above the last one recorded in a DatabaseVersion table. The constructor sorts the migrations by
 * Version. Initialize turns foreign key enforcement off and opens a serializable transaction. It
 * then creates the tracking table if it is missing and reads the latest recorded version, or 0.0
 * when there is none. Each newer migration runs in ascending order and is recorded as it runs.
 * Finally the transaction commits and foreign keys are turned back on.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL {

    public class DatabaseVersionManager {
        
        private const string TRACKING_TABLE = "DatabaseVersion";
        private const double INITIAL_VERSION = 0.0;        
        private const string RECORDMIGRATION = "insert into DatabaseVersion (Date, Version) values (@Date, @Version);";
        /// <summary>
        /// This picks the Version of the row with the highest Id, not the highest Version. With
        /// rows (1, 1.0) and (2, 1.5) the result is 1.5.
        /// </summary>
        private const string READLASTMIGRATIONVERSION = "select Version from DatabaseVersion where Id = (select max(Id) from DatabaseVersion);";
        private static string INITIALIZETRACKING = @"
                create table if not exists DatabaseVersion (
                    Id INTEGER PRIMARY KEY AUTOINCREMENT, -- AUTOINCREMENT guarantees that Id will monotonically increase, so we can use it to get latest
                    Date TEXT NOT NULL,
                    Version REAL NOT NULL
                );
            ";

        private readonly IDbMigration[] Migrations;

        public DatabaseVersionManager(IEnumerable<IDbMigration> migrations) {
            // Sorting makes the migrations run in ascending order, so each recorded version is
            // higher than the one before it.
            Migrations = migrations.OrderBy(m => m.Version).ToArray();
        }

        public void Initialize(SQLiteConnection db) {
            db.Execute("pragma foreign_keys = OFF;");
            using (var trans = db.BeginTransaction(IsolationLevel.Serializable)) {
                initializeTracking(db, trans);
                var currentVersion = readCurrentVersion(db, trans);
                foreach(var m in Migrations) {
                    // Example: if 1.0 is recorded and the migrations are 1.0 and 1.1, only 1.1
                    // runs and 1.1 is then recorded.
                    if(m.Version > currentVersion) {
                        m.Up(db);                    
                        recordMigration(db, trans, m.Version);
                    }
                }                
                trans.Commit();
            }
            db.Execute("pragma foreign_keys = ON;");
        }

        private void initializeTracking(SQLiteConnection db, SQLiteTransaction trans) {
            db.Execute(INITIALIZETRACKING, null, trans);
        }

        private void recordMigration(SQLiteConnection db, SQLiteTransaction trans, double version) {
            db.Execute(RECORDMIGRATION, new { 
                Date = DateTime.UtcNow, 
                Version = version
            }, trans);
        }

        private double readCurrentVersion(SQLiteConnection db, SQLiteTransaction trans) {
            var r = db.Query<double>(READLASTMIGRATIONVERSION, null, trans);
            // An empty tracking table gives 0.0, so every migration with a positive version runs
            // on a new database.
            if(r.Count() > 0)
                return r.First();
            else 
                return INITIAL_VERSION;
        }
    }
}
