/*
 * A serializable data-contract pair of a group name and an active flag, both stored with no
 * checks.
 */
using System;
using TalroVel.CalreTo.DataReplication;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server {
	[Serializable]
	[DataContract]
	public sealed class GroupDetails {

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public bool Active { get; set; }
	}
}
