/*
 * Upgrades the metadata schema to 1.001 by running one SQL script. Up executes the whole script on
 * the connection it is given, and Version reports 1.001.
 */
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Interfaces;
using System.Data.SQLite;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL {

    /// <summary>
    /// Adds sessions (agents), named and authenticated resources per session, column order and
    /// the server encryption certificates. Resources is rebuilt because a Url may now be used by
    /// more than one session.
    /// </summary>
    public class MetaDataDbMigration1_001 : IDbMigration {
        public const double VERSION = 1.001;

        /// <summary>
        /// SQLite's ALTER TABLE cannot add a table constraint, so Resources is copied into
        /// Resources_1_001, dropped and renamed. Old rows keep Id, Url, DataFile and DataType,
        /// SessionId and Name stay null, and AuthType gets 0. SQLite treats nulls as distinct under
        /// a unique constraint, so many old rows with null SessionId and Name pass. [Order] is
        /// bracketed because ORDER is a keyword, and DEFAULT 0 gives existing rows a value for the
        /// NOT NULL column.
        /// </summary>
        public const string UP = @"
            create table Sessions (
                Id INTEGER PRIMARY KEY,
                UserName TEXT,
                BaseUrl TEXT
            );

            create table Resources_1_001 (
                Id INTEGER PRIMARY KEY,
                SessionId INTEGER REFERENCES Sessions(Id),
                Name TEXT,
                Url TEXT NOT NULL,
                DataFile TEXT UNIQUE,
                DataType INTEGER NOT NULL,
                AuthType INTEGER NOT NULL DEFAULT 0,
                AuthUser TEXT,
                AuthPass TEXT,
                AuthEncryptedPass TEXT,
                constraint UQ_Resources_SessionId_Name unique (SessionId, Name)
            );
            insert into Resources_1_001 (Id, Url, DataFile, DataType) select Id, Url, DataFile, DataType from Resources;
            drop table Resources;
            alter table Resources_1_001 rename to Resources;

            alter table Columns add column [Order] INTEGER NOT NULL DEFAULT 0;

            create table ServerEncryptionCertificates (
                Id INTEGER PRIMARY KEY,
                Host TEXT UNIQUE NOT NULL,
                PubKey TEXT NOT NULL,
                KeyId TEXT
            );
        ";

        public double Version {
            get { return VERSION; }
        }

        public void Up(SQLiteConnection db) {
            db.Execute(UP);
        }
    }
}
