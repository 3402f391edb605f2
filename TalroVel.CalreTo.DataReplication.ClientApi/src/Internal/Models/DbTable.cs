/*
 * Describes one table of a cached database resource, linked by ResourceId; the constructor starts
 * it with an empty column list.
 */
using System.Collections.Generic;

namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models
{
    public class DbTable
    {
        public DbTable()
        {
            Columns = new List<DbColumn>();
        }

        public long Id { get; set; }
        public long ResourceId { get; set; }
        public string Name { get; set; }
        public List<DbColumn> Columns { get; set; }
    }
}
