/*
 * Reference to a script assembly by name and version, with a GAC flag; strings default to "" and
 * GAC to false.
 */
using System;

namespace TalroVel.CalreTo.Server
{
	public class ScriptReferenceDescription
	{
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

		/// <summary>
		/// Declared after Name, which reads them; field order does not matter in C#.
		/// </summary>
		private bool _GAC = false;
		private string _Version = "";
		private string _Name = "";

		public string Version
		{
			get
			{
				return _Version;
			}
			set
			{
				_Version = value;
			}
		}

		public bool GAC
        {
			get
			{
				return _GAC;
			}
			set
			{
				_GAC = value;
			}
		}
	}
}
