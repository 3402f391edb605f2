/*
 * Options for registering a cache: name, URL, a DataType from the replication client API, and the
 * registree.
 */
using System;
using System.Runtime.Serialization;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;

namespace TalroVel.CalreTo.Server.ServerInterface.DRS
{
	[DataContract, Serializable]
	public class CacheRegistrationOptions
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Url { get; set; }
		[DataMember]
		public DataType Type { get; set; }
		[DataMember]
		public string Registree { get; set; }
	}
}
