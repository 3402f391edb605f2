/*
 * Describes a resource table; the constructor starts Columns empty, so it is non-null unless a
 * caller assigns null.
 */
using System.Collections.Generic;

namespace TalroVel.CalreTo.DataReplication.Messages
{
	public class TableSchema
  {
	  public TableSchema()
	  {
		  Columns = new List<ColumnSchema>();
	  }
    public string Name { get; set; }
    public IEnumerable<ColumnSchema> Columns { get; set; }

		public string FileName { get; set; }

		public int? FileID { get; set; }

		public bool IsCSV { get; set; }
	}
}
