using System.Collections.Generic;

namespace TalroVel.CalreTo.DataReplication.Messages
{

	/// <summary>
	/// Specifies a patch request for a series of entities.  Useful
	/// for OData client code.  Pass any combination of Adds, Updates 
	/// and Deletes.
	/// </summary>
	public class EntityPatchRequest
  {
	  public EntityPatchRequest()
	  {
		  Adds = new List<Dictionary<string, object>>();
		  Updates = new List<Dictionary<string, object>>();
		  Deletes = new List<Dictionary<string, object>>();
		}
		   
    public IEnumerable<Dictionary<string, object>> Adds { get; set; }
    public IEnumerable<Dictionary<string, object>> Updates { get; set; }
    public IEnumerable<Dictionary<string, object>> Deletes { get; set; }
  }
}
