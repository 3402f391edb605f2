/*
 * Log entry for one data exchange event: time, user, event type, device, session, app data bundle
 * ID, success flag, result message and file name, with the time kept as an unchecked string.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server
{
	[DataContract, Serializable]
	public class DataExchange
	{
		[DataMember]
		public string Event_Time { get; set; }
		[DataMember]
		public string User { get; set; }
		[DataMember]
		public string Event_Type { get; set; }
		[DataMember]
		public string DeviceID { get; set; }
		[DataMember]
		public int SessionID { get; set; }
		[DataMember]
		public int AppDataBundleID { get; set; }
		[DataMember]
		public bool Success { get; set; }
		[DataMember]
		public string ResultMessage { get; set; }
		[DataMember]
		public string FileName { get; set; }
	}
}
