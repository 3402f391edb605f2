/*
 * Three layers numbered 0 to 2, tagged with a fixed Guid for interop.
 */
using System;
using System.Runtime.InteropServices;

namespace PROVIDERLib
{
	[Guid("05e11380-9964-4626-8876-2b6236f90baf")]
	public enum LCD_LAYER
	{ 
		LAYER1 = 0,
		LAYER2, 
		LAYER3
	} 
}
