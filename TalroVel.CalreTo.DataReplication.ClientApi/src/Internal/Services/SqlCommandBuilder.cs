/*
 * Generates SQLite commands for a cache's data file from its DbTable and DbColumn metadata. Each
 * command is bound to the caller's connection and transaction and returned unexecuted. Every
 * identifier passes through quote. Row commands use positional parameters p0, p1 and so on, whose
 * values the caller must fill in column Order.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.DAL;
using TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models;
using System.Linq;
using static TalroVel.CalreTo.DataReplication.Messages.ColumnSchemaType;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Services
{
    public class SqlCommandBuilder
    {
        /// <summary>
        /// DateTime values are stored as TEXT. A column type missing from this map makes
        /// InitializeDatabase throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<Messages.ColumnSchemaType, string> columnTypes = new Dictionary<Messages.ColumnSchemaType, string>()
        {
            { Messages.ColumnSchemaType.Boolean, "BOOL"},
            { Messages.ColumnSchemaType.DateTime, "TEXT"},
            { Messages.ColumnSchemaType.Float, "REAL"},
            { Messages.ColumnSchemaType.Integer, "INTEGER"},
            { Messages.ColumnSchemaType.String, "TEXT"}
        };

        public SQLiteCommand InitializeDatabase(Cache cache, SQLiteConnection db, SQLiteTransaction trans)
        {
            var sb = new StringBuilder();
            foreach (var table in cache.Tables)
            {
                // All tables go into one SQL string. For table t with key column id (Integer) and
                // column name (String), the result is create table "t" ( "id" INTEGER, "name"
                // TEXT, PRIMARY KEY ("id") );.
                sb.AppendFormat("create table {0} (\n", quote(table.Name));

                foreach (var column in table.Columns)
                {
                    sb.AppendFormat("\t{0} {1}", quote(column.Name), columnTypes[column.Type]);
                    // Columns are written in list order, while the key list is sorted by Order. A
                    // comma follows every column except the last.
                    if (column != table.Columns.Last())
                        sb.Append(",\n");
                }

                var keys = tableKeys(table);
                if(keys.Any())
                    sb.AppendFormat(",\n\tPRIMARY KEY ({0})\n", string.Join(", ", keys.Select(quote)));
                else
                    sb.Append("\n");

                sb.Append(");\n\n");
            }

            var sql = sb.ToString();
            return new SQLiteCommand(sql, db, trans);
        }

        public SQLiteCommand ClearDatabase(SQLiteConnection db, SQLiteTransaction trans)
        {
            var sb = new StringBuilder();

            // Every table currently listed in sqlite_master is dropped in one script; with no
            // tables the command text is empty.
            var tableNames = db.Query<string>("select name from sqlite_master where type = 'table'");
            foreach (var tableName in tableNames)
            {
                sb.AppendFormat("drop table {0};", quote(tableName));
            }
            var sql = sb.ToString();
            return new SQLiteCommand(sql, db, trans);
        }

        public SQLiteCommand UpsertRow(DbTable table, SQLiteConnection db, SQLiteTransaction trans)
        {
            var columns = tableColumns(table);

            // Parameters and placeholders come from the same ordered column array, so index i
            // binds to column i. Columns id, name yield insert or replace into "t" ("id", "name")
            // values (@p0, @p1). Replacement relies on the primary key declared by
            // InitializeDatabase.
            var parameters = columns.Select((k, i) => new SQLiteParameter($"p{i}"));
            var variables = columns.Select((c, i) => $"@p{i}");
            var sql = string.Format("insert or replace into {0} ({1}) values ({2});\n", quote(table.Name), string.Join(", ", columns.Select(quote)), string.Join(", ", variables));

            var comm = new SQLiteCommand(sql, db, trans);
            comm.Parameters.AddRange(parameters.ToArray());
            return comm;
        }

        public SQLiteCommand DeleteAllRows(DbTable table, SQLiteConnection db, SQLiteTransaction trans)
        {
            var sql = "delete from " + quote(table.Name) + ";";
            return new SQLiteCommand(sql, db, trans);
        }

        public SQLiteCommand DeleteRow(DbTable table, SQLiteConnection db, SQLiteTransaction trans)
        {
            var keys = tableKeys(table);

            // Only key columns form the where clause, joined with and, so p0 binds the first key
            // by Order.
            var parameters = keys.Select((k, i) => new SQLiteParameter($"p{i}"));
            var variables = keys.Select((k, i) => $"{quote(k)} = @p{i}");
            var sql = string.Format("delete from {0} where {1};\n", quote(table.Name), string.Join(" and ", variables));

            var comm = new SQLiteCommand(sql, db, trans);
            comm.Parameters.AddRange(parameters.ToArray());
            return comm;
        }

        private IEnumerable<string> tableColumns(DbTable table)
        {
            // ToArray materializes the result, so each Select in the callers enumerates the same
            // fixed sequence.
            return table.Columns.OrderBy(c => c.Order).Select(c => c.Name).ToArray();
        }

        private IEnumerable<string> tableKeys(DbTable table)
        {
            return table.Columns.OrderBy(c => c.Order).Where(c => c.Key).Select(c => c.Name).ToArray();
        }

        private static string quote(string name)
        {
            // Wraps the name in double quotes and doubles any embedded quote, so a"b becomes
            // "a""b". Null becomes an empty quoted name.
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
