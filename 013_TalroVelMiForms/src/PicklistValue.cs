using System;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Values start at 1, so zero is not a named member; Abort is marked obsolete but stays
	/// defined.
	/// </summary>
	public enum PicklistExpiredValue 
   {
      Nothing = 1,
      Warn = 2,
      Discard = 3,
      [Obsolete("This enum value is deprecated, do not use.")]
      Abort = 4,
   }

	/// <summary>
	/// Values are spaced by ten, so the numbers alone do not give the order of use.
	/// </summary>
	public enum PicklistFilterStrategy
	{
		MatchAnywhere = 0,
		MatchFromStart = 10,
	}
}
