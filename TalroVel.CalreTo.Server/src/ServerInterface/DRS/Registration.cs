/*
 * A registree with an optional poll value; a null Poll means none was sent, which is distinct from
 * 0.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server.ServerInterface.DRS
{
	[DataContract, Serializable]
	public class Registration
	{
		[DataMember]
		public string Registree { get; set; }
		[DataMember]
		public long? Poll { get; set; }
	}
}
