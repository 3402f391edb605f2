/*
 * License contract as a tree: a License lists AuthorizedApp entries, and each app lists its
 * AppFeature entries by name. No list is created here, so any level may be null.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace TalroVel.CalreTo.Server
{
    [DataContract, Serializable]
	public class AppFeature
	{
		[DataMember]
		public string Name { get; set; }
	}

    [DataContract, Serializable]
	public class AuthorizedApp
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public List<AppFeature> Features { get; set; }
	}

    [DataContract, Serializable]
	public class License
	{
		[DataMember]
		public List<AuthorizedApp> Apps { get; set; }
	}

}
