/*
 * Defines the version 1.0 schema as one script. It creates Resources, then Registrations,
 * Responses and Tables, which each point to a resource, and Columns, which point to a table.
 * DatabaseVersionManager runs Up only when the version recorded in the database is below this
 * migration's Version.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using System.Data.SQLite;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL {

    public class MetaDataDbMigration1_000 : IDbMigration {
        /// <summary>
        /// This value is compared as a double with the REAL Version stored in DatabaseVersion.
        /// </summary>
        public const double VERSION = 1.0;

        /// <summary>
        /// Each Id is INTEGER PRIMARY KEY, so it is the rowid alias, and the DAL classes read it
        /// back through LastInsertRowId. Url is unique. DataFile is unique but nullable, and SQLite
        /// allows many NULLs in a unique column. The named constraints allow one registration per
        /// resource and registree, one table name per resource, and one column name per table.
        /// Columns marked "-- datetime" hold date values stored as TEXT.
        /// </summary>
        public const string UP = @"
            create table Resources (
                Id INTEGER PRIMARY KEY,
                Url TEXT UNIQUE NOT NULL,
                DataFile TEXT UNIQUE,
                DataType INTEGER NOT NULL
            );

            create table Registrations (
                Id INTEGER PRIMARY KEY,
                ResourceId INTEGER NOT NULL REFERENCES Resources(Id),
                Registree TEXT NOT NULL,
                Poll INTEGER,
                constraint UQ_Registrations_ResourceId_Registree unique (ResourceId, Registree)
            );

            create table Responses (
                Id INTEGER PRIMARY KEY,
                ResourceId INTEGER NOT NULL REFERENCES Resources(Id),
                Date TEXT NOT NULL, -- datetime
                HttpCodeLong INTEGER NOT NULL,
                LastModifiedDateStr TEXT, -- datetime?
                ContentLength INTEGER,
                ReceivedLength INTEGER,
                ContentType TEXT,
                Content TEXT,
                SyncDate TEXT, -- datetime?
                SyncFromDateStr TEXT, -- datetime?
                FromRow INTEGER,
                UsableLength INTEGER,
                ToRow INTEGER,
                Status INTEGER NOT NULL
            );

            create table Tables (
                Id INTEGER PRIMARY KEY, 
                ResourceId INTEGER NOT NULL REFERENCES Resources(Id),
                Name TEXT NOT NULL,
                constraint UQ_Tables_ResourceId_Name unique (ResourceId, Name)
            );

            create table Columns (
                Id INTEGER PRIMARY KEY, 
                TableId INTEGER NOT NULL REFERENCES Tables(Id),
                Name TEXT NOT NULL,
                Type INTEGER NOT NULL,
                Key INTEGER NOT NULL,
                constraint UQ_Columns_TableId_Name unique (TableId, Name)
            );
        ";

        public double Version {
            get { return VERSION; }
        }

        public void Up(SQLiteConnection db) {
            // The script uses plain "create table", so running it on a database that already has
            // these tables fails. Only the version tracking prevents a second run.
            db.Execute(UP);
        }
    }
}
