/*
 * Picklist filter strategies numbered 0 and 10, with 1 to 9 unused.
 */
using System;

namespace TalroVel.MiForms
{
	public enum PicklistFilterStrategy
	{
		MatchAnywhere = 0,
		MatchFromStart = 10,
	}
}
