/*
 * Cache entry in a DRS reply: ID, name, URL, data type, sync and modified dates, plus response and
 * registration arrays.
 */
using System;
using System.Runtime.Serialization;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;

namespace TalroVel.CalreTo.Server.ServerInterface.DRS
{
	[DataContract, Serializable]
	public class CacheData
	{
		[DataMember]
		public string ID { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Url { get; set; }
		[DataMember]
		public DataType Type { get; set; }
		[DataMember]
		public string LastSyncDate { get; set; }
		[DataMember]
		public string LastModifiedDate { get; set; }
		/// <summary>
		/// Response here is this namespace's Response class, because types in the enclosing
		/// namespace win over those imported with using.
		/// </summary>
		[DataMember]
		public Response[] Responses { get; set; }
		[DataMember]
		public Registration[] Registrations { get; set; }
	}
}
