using System;

namespace TalroVel.MiForms
{
	/// <summary>
	/// Section hotspots only differ in type, so we need to define a new class for
	/// their type
	/// </summary>
	[Serializable]
	public class SectionHotspot : Hotspot
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="xParent"></param>
		internal SectionHotspot(Hotspot xParent)
		{
			// copy the attributes from the parent object
			CopyAttributesFromParentHotSpot(xParent);
		}
	}
}
