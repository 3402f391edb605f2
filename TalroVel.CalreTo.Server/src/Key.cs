/*
 * A serializable data-contract holder for four independent strings named XML, HexE, HexM and PEM.
 * Nothing here checks or converts between them.
 */
using System;
using TalroVel.CalreTo.DataReplication;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server {
	[Serializable]
	[DataContract]
	public class Key {

		[DataMember]
		public string XML { get; set; }

		[DataMember]
		public string HexE { get; set; }

		[DataMember]
		public string HexM { get; set; }

		[DataMember]
		public string PEM { get; set; }
	}
}
