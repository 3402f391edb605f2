/*
 * Data contracts for app data bundles, the data files in them, apps and app files. An
 * AppDataBundleDescription holds its files as an AppData array of AppDataDescription, while
 * AppDescription and AppFileDescription stand alone. All dates are plain strings: nothing here
 * parses or checks them, so whoever fills them sets the format.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server
{
	/// <summary>
	/// DataContractSerializer writes only [DataMember] properties, and each goes on the wire under
	/// its property name, so renaming one changes the contract existing clients read.
	/// </summary>
	[DataContract, Serializable]
	public sealed class AppDataBundleDescription
	{
		/// <summary>
		/// Nothing here creates the array, so it may be null as well as empty.
		/// </summary>
		[DataMember]
		public AppDataDescription[] AppData { get; set; }
		[DataMember]
		public bool Active { get; set; }
		[DataMember]
		public string AppId { get; set; }
		[DataMember]
		public string CreatedDate { get; set; }
		[DataMember]
		public string CreatingUser { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public int ID { get; set; }
		[DataMember]
		public bool Locked { get; set; }
		[DataMember]
		public string LockDate { get; set; }
		[DataMember]
		public string LockUser { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Queue { get; set; }
		[DataMember]
		public string UpdatedDate { get; set; }
		[DataMember]
		public string UpdatingUser { get; set; }
		[DataMember]
		public string WaitToProcessUntil { get; set; }
	}

	[DataContract, Serializable]
	public sealed class AppDataDescription
	{
		[DataMember]
		public string CreatedDate { get; set; }
		[DataMember]
		public string CreatingUser { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public string FileName { get; set; }
		[DataMember]
		public int ID { get; set; }
		[DataMember]
		public string UpdatedDate { get; set; }
		[DataMember]
		public string UpdatingUser { get; set; }
	}

	[DataContract, Serializable]
	public sealed class AppDescription
	{
		[DataMember]
		public string AppId { get; set; }
		[DataMember]
		public string AppName { get; set; }
		[DataMember]
		public string AppPublisher { get; set; }
		[DataMember]
		public string AppVersion { get; set; }
	}

	[DataContract, Serializable]
	public sealed class AppFileDescription
	{
		[DataMember]
		public string FileName { get; set; }
		[DataMember]
		public long FileSize { get; set; }
	}
}
