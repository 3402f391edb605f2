/*
 * Holds one named field with a description, a required flag and a string value, as a mutable
 * record whose setters store whatever they are given, including null.
 */
namespace TalroVel.MiForms.Server
{
	public class DemographicField
	{
		public string Name
		{
			get { return _strName; }
			set { _strName = value; }
		}

		public string Description
		{
			get { return _strDescription; }
			set { _strDescription = value; }
		}

		public bool Required 
		{
			get { return _bRequired; }
			set { _bRequired = value; }
		}

		public string Value
		{
			get { return _strValue; }
			set { _strValue = value; }
		}

		// Private member variables
		private string      _strName        = "";
		private string      _strDescription = "";
        private bool        _bRequired;
		private string      _strValue       = "";

		public DemographicField()
		{
		}

		/// <summary>
		/// Sets only name, description and required flag; Value keeps its empty-string default
		/// until assigned.
		/// </summary>
		public DemographicField(string name, string description, bool required)
		{
			_strName = name;
			_strDescription = description;
			_bRequired = required;
		}
	}
}
