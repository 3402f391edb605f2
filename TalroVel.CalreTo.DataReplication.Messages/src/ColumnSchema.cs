using Newtonsoft.Json;

namespace TalroVel.CalreTo.DataReplication.Messages
{
	/// <summary>
	/// Describes a column in a Data Replication server resource.  Anytime you request 
	/// a schema from a subscribable resource you will get a list of columns.  The consumer
	/// can choose which columns to use. 
	/// </summary>
	public class ColumnSchema
  {
    /// <summary>
    /// The name of the column
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The data type of the column
    /// </summary>
    public ColumnSchemaType Type { get; set; }

    /// <summary>
    /// Denotes whether this is a key column. 
    /// </summary>
    public bool Key { get; set; }
   }

  /// <summary>
  /// The type of data that makes up a column
  /// </summary>
  public enum ColumnSchemaType : long
  {
    /// <summary>
    /// Defines a string type
    /// </summary>
    String = 0,

    /// <summary>
    /// Defines an integer type
    /// </summary>
    Integer = 1,

    /// <summary>
    /// Defines a float or double type
    /// </summary>
    Float = 2,

    /// <summary>
    /// Defines a datetime type
    /// </summary>
    DateTime = 4,

    /// <summary>
    /// Defines a boolean type
    /// </summary>
    Boolean = 5
  }
}
