/*
 * Agent entry in a DRS reply, with a user and a base URL.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server.ServerInterface.DRS
{
	[DataContract, Serializable]
	public class AgentData
	{
		[DataMember]
		public string User { get; set; }
		[DataMember]
		public string BaseUrl { get; set; }
	}
}
