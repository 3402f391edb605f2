/*
 * A serializable data-contract bundle of server details: version, data replication endpoint,
 * license, branding last-updated text and a Mapbox API key. None of these are validated.
 */
using System;
using TalroVel.CalreTo.DataReplication;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server {
	[Serializable]
	[DataContract]
	public sealed class ServerInformation {
		[DataMember]
		public string Version { get; set; }

		[DataMember]
		public string DataReplicationEndpoint { get; set; }

		[DataMember]
		public License License { get; set; }

		[DataMember]
		public string BrandingLastUpdated { get; set; }

		[DataMember]
		public string MapboxAPIKey { get; set; }
	}
}
