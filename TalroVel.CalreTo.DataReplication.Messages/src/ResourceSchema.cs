using System.Collections.Generic;

namespace TalroVel.CalreTo.DataReplication.Messages
{

	/// <summary>
	/// Models the schema to perform mobile data replication with an external datasource. 
	/// </summary>
	public class ResourceSchema
  {
		/// <summary>
		/// Define all the tables in a resource
		/// </summary>
	  public ResourceSchema()
	  {
		  Tables = new List<TableSchema>();
	  }
	  public IEnumerable<TableSchema> Tables { get; set; }
	}


}
