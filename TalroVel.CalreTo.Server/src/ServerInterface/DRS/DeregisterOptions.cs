/*
 * Deregister request carrying a name and a registree.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server.ServerInterface.DRS
{
	[DataContract, Serializable]
	public class DeregisterOptions
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Registree { get; set; }
	}
}
