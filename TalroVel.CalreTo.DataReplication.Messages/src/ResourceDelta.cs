using System.Collections.Generic;

namespace TalroVel.CalreTo.DataReplication.Messages
{
	/// <summary>
	/// Encapsulates only the changes to a dataset.  Follows the same ordering principals as the full resource
	/// for incremental calls. 
	/// </summary>
	public class ResourceDelta
  {
    /// <summary>
    /// The media type supported. 
    /// </summary>
    public const string MIME_TYPE = "x-mienterprise/incremental";

    /// <summary>
    /// The changed rows
    /// </summary>
    public IEnumerable<RowImage> Rows { get; set; }
  }
}
