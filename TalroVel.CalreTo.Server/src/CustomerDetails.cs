/*
 * Serializable customer record: name, contact name, phone, e-mail and free-form details, an Active
 * flag and a license level held as a string. No property has a default, so the strings stay null
 * until set.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server
{
	/// <summary>
	/// Summary description for CustomerDetails.
	/// </summary>
	[DataContract, Serializable]
	public sealed class CustomerDetails
	{
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string ContactName { get; set; }
		[DataMember]
		public string ContactPhone { get; set; }
		[DataMember]
		public string ContactEmail { get; set; }
		[DataMember]
		public string ContactDetails { get; set; }
		[DataMember]
		public bool Active { get; set; }
		[DataMember]
		public string LicenseLevel { get; set; }
	}
}
