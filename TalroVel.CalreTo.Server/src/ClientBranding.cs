/*
 * Branding data nested three levels deep: BrandingInformation holds a ClientBranding and a
 * LastModified string, and ClientBranding holds the app list branding with two header gradient
 * strings and a header image string.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server
{
	[DataContract, Serializable]
	public class ClientAppListBranding
	{
		[DataMember]
		public string HeaderStartGradient { get; set; }

		[DataMember]
		public string HeaderEndGradient { get; set; }

		[DataMember]
		public string HeaderImage { get; set; }
	}

	[DataContract, Serializable]
	public class ClientBranding
	{
		/// <summary>
		/// Null unless set, so readers must check each level before reaching the AppList values.
		/// </summary>
		[DataMember]
		public ClientAppListBranding AppList { get; set; }
	}

	[DataContract, Serializable]
	public class BrandingInformation
	{
		[DataMember]
		public ClientBranding Client { get; set; }

		[DataMember]
		public string LastModified
		{
			get;
			set;
		}
	}
}
