/*
 * Data contract describing a data resource: ID, name, schema, read, write and admin flags, and a
 * refresh interval.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server
{
	/// <summary>
	/// Summary description for DataResourceDescription.
	/// </summary>
	[DataContract, Serializable]
	public sealed class DataResourceDescription
	{
		/// <summary>
		/// These defaults apply only when the constructor runs; DataContractSerializer bypasses it,
		/// so a payload without Name leaves the field null.
		/// </summary>
		private int _ID = 0;
		private string _Name = "";

		[DataMember]
		public int ID
		{
			get
			{
				return _ID;
			}
			set
			{
				_ID = value;
			}
		}

		[DataMember]
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}

		[DataMember]
		public string Schema { get; set; }
		[DataMember]
		public bool Read { get; set; }
		[DataMember]
		public bool Write { get; set; }
		[DataMember]
		public bool Admin { get; set; }
		[DataMember]
		public int RefreshInterval { get; set; }
	}
}
