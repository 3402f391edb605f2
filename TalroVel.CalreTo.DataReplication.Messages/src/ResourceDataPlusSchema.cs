namespace TalroVel.CalreTo.DataReplication.Messages
{
	/// <summary>
	/// A client can provide the resource schema to the server as a general action in the sync protocol.
	/// </summary>
	public class ResourceDataPlusSchema
  {
    /// <summary>
    /// The content-type for this.
    /// </summary>
    public const string MIME_TYPE = "x-mienterprise/full+schema"; 
    
    /// <summary>
    /// Defines the schema
    /// </summary>
    public ResourceSchema Schema { get; set; }

    /// <summary>
    /// Holds the data
    /// </summary>
    public ResourceData Data { get; set; }
  }
}
