/*
 * Agent options with a user and a base URL: the same members as AgentData, but a separate contract
 * type.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server.ServerInterface.DRS
{
	[DataContract, Serializable]
	public class AgentOptions
	{
		[DataMember]
		public string User { get; set; }
		[DataMember]
		public string BaseUrl { get; set; }
	}
}
