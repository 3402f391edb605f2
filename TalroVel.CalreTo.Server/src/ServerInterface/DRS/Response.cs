/*
 * Status record: date, sync date and last modified date as strings, a DataResponseStatus from the
 * replication client API, and free-text details.
 */
using System;
using System.Runtime.Serialization;
using TalroVel.CalreTo.DataReplication.ClientApi.Interfaces;

namespace TalroVel.CalreTo.Server.ServerInterface.DRS
{
	[DataContract, Serializable]
	public class Response
	{
		[DataMember]
		public string Date { get; set; }
		[DataMember]
		public string SyncDate { get; set; }
		[DataMember]
		public string LastModifiedDate { get; set; }
		[DataMember]
		public DataResponseStatus Status { get; set; }
		[DataMember]
		public string Details { get; set; }
	}
}
