using System.Collections.Generic;

namespace TalroVel.CalreTo.DataReplication.Messages
{
	/// <summary>
	/// Encapsulates the data in a client synchronization request.  Resources are fetched in a 
	/// specific sequence of table subrequests and in that particular order.  The data replication
	/// protocol pauses the table request sequence in the event of an error, recording the rows that
	/// were sent. 
	/// </summary>
	public class ResourceData
  {
    /// <summary>
    /// The supported MediaType for resource 
    /// </summary>
    public const string MIME_TYPE = "x-mienterprise/full";

    /// <summary>
    /// A list of rows abstractly encapsulated
    /// </summary>
    public IEnumerable<RowImage> Rows { get; set; }
  }
}
