/*
 * Rebuilds and fills a local SQLite copy of a cached resource's tables from replication messages,
 * using SQL commands produced by the injected SqlCommandBuilder. InitializeDatabase clears the
 * database and then creates the tables from the cache's metadata. The full-data Merge empties
 * every cached table and then inserts all rows, while the delta Merge applies upserts and deletes
 * row by row. Both merges prepare one reusable command per table up front, bind each row's values
 * to it by position, and dispose the commands in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data.SQLite;

using TalroVel.CalreTo.DataReplication.Messages;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services
{
    public class MergeService
    {
        private readonly SqlCommandBuilder SqlBuilder;

        public MergeService(SqlCommandBuilder sqlBuilder)
        {
            SqlBuilder = sqlBuilder;
        }

        /// <summary>
        /// Clearing runs before creation, so the new structure is built on an empty database. If
        /// the builder returns empty command text for either step, that step is skipped instead of
        /// running an empty statement.
        /// </summary>
        public void InitializeDatabase(
            Cache cache,
            SQLiteConnection db, SQLiteTransaction trans = null,
            int commandTimeout = 30)
        {
            using (var cmd = SqlBuilder.ClearDatabase(db, trans))
            {
                if (!string.IsNullOrEmpty(cmd.CommandText))
                {
                    cmd.CommandTimeout = commandTimeout;
                    cmd.ExecuteNonQuery();
                }
            }

            // create tables with new structure
            using (var cmd = SqlBuilder.InitializeDatabase(cache, db, trans))
            {
                if (!string.IsNullOrEmpty(cmd.CommandText))
                {
                    cmd.CommandTimeout = commandTimeout;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Every table listed in the cache is emptied first, even tables with no incoming rows, so
        /// a snapshot with no rows for a table leaves that table empty.
        /// </summary>
        public void Merge(Cache cache, SQLiteConnection db, ResourceData data, SQLiteTransaction trans = null,
            int commandTimeout = 30)
        {
            foreach (var table in cache.Tables)
            {
                using (var cmd = SqlBuilder.DeleteAllRows(table, db, trans))
                {
                    cmd.CommandTimeout = commandTimeout;
                    cmd.ExecuteNonQuery();
                }
            }

            var cmds = generateUpsertCommands(cache, data.Rows, db, trans);
            try
            {
                foreach (var row in data.Rows)
                {
                    // Commands are keyed by table name, so a row whose table has no cached
                    // metadata is not in the dictionary and the indexer throws
                    // KeyNotFoundException.
                    var cmd = cmds[row.Table];
                    // Values bind by position, so the row must supply exactly one value per
                    // command parameter. For example, a command with 4 parameters and a row with 3
                    // values raises ErrorBadMessage before that row executes. Earlier rows have
                    // already been written, so undoing them depends on the caller's transaction.
                    if (row.Data.Length != cmd.Parameters.Count)
                    {
                        var msg = string.Format("Row had more or fewer values than required by schema. Expected {0} values, found {1}", cmd.Parameters.Count, row.Data.Length);
                        throw new ResponseException(DataResponseStatus.ErrorBadMessage, msg);
                    }
                    for (int i = 0; i < row.Data.Length; ++i)
                    {
                        // A null value is bound as DBNull.Value, which the ADO.NET provider writes
                        // as SQL NULL.
                        cmd.Parameters[i].Value = row.Data[i] ?? DBNull.Value;
                    }
                    cmd.CommandTimeout = commandTimeout;
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                // This runs whether or not a row fails, so every prepared command is released.
                foreach (var cmd in cmds.Values)
                    cmd.Dispose();
            }
        }

        /// <summary>
        /// Applies an incremental change set in order, so a later delete can undo an earlier upsert
        /// in the same delta.
        /// </summary>
        public void Merge(Cache cache, SQLiteConnection db, ResourceDelta delta, SQLiteTransaction trans = null,
            int commandTimeout = 30)
        {
            // Both maps are built before any row is applied, so each table's command is created
            // once and then re-bound for every row of that table.
            var upsertCmds = generateUpsertCommands(cache, delta.Rows, db, trans);
            var deleteCmds = generateDeleteCommands(cache, delta.Rows, db, trans);
            try
            {
                foreach (var row in delta.Rows)
                {
                    // Any command other than Upsert is handled through the delete commands.
                    var cmds = row.Command == RowCommand.Upsert ? upsertCmds : deleteCmds;
                    var cmd = cmds[row.Table];
                    if (row.Data.Length != cmd.Parameters.Count)
                    {
                        var msg = string.Format("Row had more or fewer values than required by schema. Expected {0} values, found {1}", cmd.Parameters.Count, row.Data.Length);
                        throw new ResponseException(DataResponseStatus.ErrorBadMessage, msg);
                    }
                    for (int i = 0; i < row.Data.Length; ++i)
                    {
                        cmd.Parameters[i].Value = row.Data[i] ?? DBNull.Value;
                    }
                    cmd.CommandTimeout = commandTimeout;
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                foreach (var cmd in upsertCmds.Values)
                    cmd.Dispose();
                foreach (var cmd in deleteCmds.Values)
                    cmd.Dispose();
            }
        }

        private Dictionary<string, SQLiteCommand> generateUpsertCommands(Cache cache, IEnumerable<RowImage> rows, SQLiteConnection db, SQLiteTransaction trans = null)
        {
            // Only tables that actually appear in Upsert rows get an upsert command; the join
            // drops tables missing from the cache.
            var cmds = from g in rows.Where(r => r.Command == RowCommand.Upsert).GroupBy(r => r.Table)
                       join t in cache.Tables on g.Key equals t.Name
                       select new { g, t }
                       into a
                       select new { a, upsert = SqlBuilder.UpsertRow(a.t, db, trans) }
                           into a
                           select new { a.a.t.Name, a.upsert };
            return cmds.ToDictionary(t => t.Name, t => t.upsert);
        }

        /// <summary>
        /// Works like generateUpsertCommands for Delete rows: it creates one DeleteRow command for
        /// each table name that appears in both the delta and the cache.
        /// </summary>
        private Dictionary<string, SQLiteCommand> generateDeleteCommands(Cache cache, IEnumerable<RowImage> rows, SQLiteConnection db, SQLiteTransaction trans = null)
        {
            return (from g in rows.Where(r => r.Command == RowCommand.Delete).GroupBy(r => r.Table)
                    join t in cache.Tables on g.Key equals t.Name
                    select new { g, t }
                    into a
                    select new { a, delete = SqlBuilder.DeleteRow(a.t, db, trans) }
                        into a
                        select new { a.a.t.Name, a.delete })
                .ToDictionary(t => t.Name, t => t.delete);
        }
    }
}
