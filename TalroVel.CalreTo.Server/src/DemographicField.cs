/*
 * A named field with a description, a required flag and a value, serialized as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace TalroVel.CalreTo.Server
{
	[DataContract, Serializable]
	public sealed class DemographicField
	{
		private string _strName = "";
		private string _strDescription = "";
		private bool _bRequired = false;
		private string _strValue = "";

		/// <summary>
		/// Leaves every string as "" and Required false.
		/// </summary>
		public DemographicField()
		{
		}

		/// <summary>
		/// Sets name, description and required flag; Value keeps its initial "" until assigned.
		/// </summary>
		public DemographicField(string name, string description, bool required)
		{
			_strName = name;
			_strDescription = description;
			_bRequired = required;
		}

		[DataMember]
		public string Name
		{
			get
			{
				return _strName;
			}
			set
			{
				_strName = value;
			}
		}
		[DataMember]
		public string Description
		{
			get
			{
				return _strDescription;
			}
			set
			{
				_strDescription = value;
			}
		}
		[DataMember]
		public bool Required
		{
			get
			{
				return _bRequired;
			}
			set
			{
				_bRequired = value;
			}
		}
		[DataMember]
		public string Value
		{
			get
			{
				return _strValue;
			}
			set
			{
				_strValue = value;
			}
		}
	}
}
