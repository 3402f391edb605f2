/*
 * Serializable token with its value, an expiration kept as an unparsed string, a count of allowed
 * token requests and a flag marking it temporary.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server
{
	[DataContract, Serializable]
	public sealed class AuthToken
	{
		[DataMember]
		public int AllowedTokenRequests { get; set; }
		[DataMember]
		public string TokenValue { get; set; }
		[DataMember]
		public string TokenExpiration { get; set; }
		[DataMember]
		public bool Temporary { get; set; }
	}
}
