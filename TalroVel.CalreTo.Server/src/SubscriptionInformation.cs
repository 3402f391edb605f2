/*
 * Subscription has a level, name, token count and end date. ProductDescription ties an app ID and
 * a product ID to the same level, name and tokens, with a duration instead of an end date. Dates
 * and durations are unparsed strings.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server
{
	[DataContract, Serializable]
	public sealed class Subscription
	{
		[DataMember]
		public int SubscriptionLevel { get; set; }
		[DataMember]
		public string SubscriptionName { get; set; }
		[DataMember]
		public int Tokens { get; set; }
		[DataMember]
		public string EndDate { get; set; }
	}

	[DataContract, Serializable]
	public sealed class ProductDescription
	{
		[DataMember]
		public string AppId { get; set; }
		[DataMember]
		public string ProductId { get; set; }
		[DataMember]
		public int SubscriptionLevel { get; set; }
		[DataMember]
		public string SubscriptionName { get; set; }
		[DataMember]
		public int Tokens { get; set; }
		[DataMember]
		public string Duration { get; set; }
	}
}
