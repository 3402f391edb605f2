using Newtonsoft.Json;

namespace TalroVel.CalreTo.DataReplication.Messages
{
	/// <summary>
	/// Encapsulates a generalized row command from the data replication server on any requested resource. 
	/// </summary>
	public class RowImage
  {
    /// <summary>
    /// The resource table the command applies to in the datasource.
    /// </summary>
    [JsonProperty("t", Required = Required.Always)]
    public string Table { get; set; }

    /// <summary>
    /// A command enumeration
    /// </summary>
    [JsonProperty("c", Required = Required.Always)]
    public RowCommand Command { get; set; }

    [JsonProperty("d", Required = Required.Always)]
    public object[] Data { get; set; }
  }

  /// <summary>
  /// Encapsulates commands that can be passed from the server
  /// </summary>
  public enum RowCommand
  {
    Upsert = 0,
    Delete = 1
  }
}
