/*
 * Describes one column of a cached table's schema, linked to its table by TableId, with its schema
 * type, key flag and position in Order.
 */
namespace TalroVel.CalreTo.DataReplication.ClientApi.Internal.Models
{
    public class DbColumn
    {
        public long Id { get; set; }
        public long TableId { get; set; }
        public string Name { get; set; }
        public Messages.ColumnSchemaType Type { get; set; }
        public bool Key { get; set; }
        public long Order { get; set; }
    }
}
