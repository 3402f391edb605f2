/*
 * Reply envelope that combines agent data, cache data, a single Response status and query results.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace TalroVel.CalreTo.Server.ServerInterface.DRS
{
	[DataContract, Serializable]
	public class DRSResponse
	{
		[DataMember]
		public AgentData[] AgentData { get; set; }
		[DataMember]
		public CacheData[] CacheData { get; set; }
		[DataMember]
		public Response Response { get; set; }
		/// <summary>
		/// Each list item is a dictionary of untyped values keyed by string.
		/// </summary>
		[DataMember]
		public List<Dictionary<string, object>> QueryResults { get; set; }
	}
}
