// Stand-in for the data-replication (DRS) REST server: one resource's schema, rows and change log, in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalroVel.CalreTo.DataReplication.Messages;

namespace DataReplicationServer
{
	/// <summary>
	/// Rows are kept per table by their key values (all values for a table without key columns). Each
	/// change since the last schema or row replacement is logged as the row command a client applies.
	/// </summary>
	public class Resource
	{
		private readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> m_Rows = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
		private readonly List<KeyValuePair<DateTime, RowImage>> m_Changes = new List<KeyValuePair<DateTime, RowImage>>();

		public ResourceSchema Schema { get; private set; }
		public DateTime SchemaVersion { get; private set; }
		public DateTime RowsVersion { get; private set; }
		public DateTime LastModified { get; private set; }

		public TableSchema Table(string name)
		{
			return Schema.Tables.FirstOrDefault(t => t.Name == name);
		}

		/// <summary>
		/// Rows of tables that stay are kept, by column name.
		/// </summary>
		public void SetSchema(ResourceSchema schema, DateTime version)
		{
			var old = m_Rows.ToDictionary(t => t.Key, t => t.Value.Values.ToList());
			Schema = schema;
			m_Rows.Clear();
			foreach (var table in schema.Tables)
			{
				m_Rows[table.Name] = new Dictionary<string, Dictionary<string, object>>();
				List<Dictionary<string, object>> rows;
				if (old.TryGetValue(table.Name, out rows))
					foreach (var row in rows)
						upsert(table, row);
			}
			m_Changes.Clear();
			SchemaVersion = LastModified = version;
		}

		public void ReplaceRows(Dictionary<string, List<Dictionary<string, object>>> tables, DateTime version)
		{
			foreach (var table in Schema.Tables)
			{
				m_Rows[table.Name].Clear();
				List<Dictionary<string, object>> rows;
				if (tables.TryGetValue(table.Name, out rows))
					foreach (var row in rows)
						upsert(table, row);
			}
			m_Changes.Clear();
			RowsVersion = LastModified = version;
		}

		/// <summary>
		/// The dictionary key names the table. Adds replace whole rows, Updates change the named columns of the
		/// row with the same key (or add it), Deletes remove the row with the key given.
		/// </summary>
		public void Patch(Dictionary<string, EntityPatchRequest> patch, DateTime version)
		{
			foreach (var entity in patch)
			{
				TableSchema table = Table(entity.Key);
				foreach (var row in entity.Value.Adds ?? Enumerable.Empty<Dictionary<string, object>>())
					log(version, table, RowCommand.Upsert, upsert(table, row));
				foreach (var row in entity.Value.Updates ?? Enumerable.Empty<Dictionary<string, object>>())
				{
					Dictionary<string, object> existing;
					var merged = m_Rows[table.Name].TryGetValue(key(table, row), out existing)
						? new Dictionary<string, object>(existing) : new Dictionary<string, object>();
					foreach (var column in row)
						merged[column.Key] = column.Value;
					log(version, table, RowCommand.Upsert, upsert(table, merged));
				}
				foreach (var row in entity.Value.Deletes ?? Enumerable.Empty<Dictionary<string, object>>())
				{
					var keyRow = keyColumns(table).ToDictionary(c => c.Name, c => value(row, c.Name));
					m_Rows[table.Name].Remove(key(table, keyRow));
					log(version, table, RowCommand.Delete, keyRow);
				}
			}
			LastModified = version;
		}

		public IEnumerable<RowImage> AllRows()
		{
			return Schema.Tables.SelectMany(t => m_Rows[t.Name].Values.Select(r => image(t, RowCommand.Upsert, r))).ToList();
		}

		public Dictionary<string, List<Dictionary<string, object>>> AllRowsAsTables()
		{
			return Schema.Tables.ToDictionary(t => t.Name, t => m_Rows[t.Name].Values.ToList());
		}

		public IEnumerable<RowImage> ChangesSince(DateTime since)
		{
			return m_Changes.Where(c => c.Key > since).Select(c => c.Value).ToList();
		}

		private Dictionary<string, object> upsert(TableSchema table, Dictionary<string, object> row)
		{
			var stored = table.Columns.ToDictionary(c => c.Name, c => value(row, c.Name));
			m_Rows[table.Name][key(table, stored)] = stored;
			return stored;
		}

		private void log(DateTime version, TableSchema table, RowCommand command, Dictionary<string, object> row)
		{
			m_Changes.Add(new KeyValuePair<DateTime, RowImage>(version, image(table, command, row)));
		}

		/// <summary>
		/// An upsert carries every column in schema order; a delete only the key columns.
		/// </summary>
		private RowImage image(TableSchema table, RowCommand command, Dictionary<string, object> row)
		{
			var columns = command == RowCommand.Upsert ? table.Columns : keyColumns(table);
			return new RowImage { Table = table.Name, Command = command, Data = columns.Select(c => value(row, c.Name)).ToArray() };
		}

		private static IEnumerable<ColumnSchema> keyColumns(TableSchema table)
		{
			return table.Columns.Any(c => c.Key) ? table.Columns.Where(c => c.Key) : table.Columns;
		}

		private static string key(TableSchema table, Dictionary<string, object> row)
		{
			return string.Join("\u001f", keyColumns(table).Select(c => Convert.ToString(value(row, c.Name), CultureInfo.InvariantCulture)));
		}

		private static object value(Dictionary<string, object> row, string column)
		{
			object value;
			return row.TryGetValue(column, out value) ? value : null;
		}
	}
}
