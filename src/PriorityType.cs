/*
 * Bit flags, one per scene, that combine with bitwise OR; AllScene holds all five.
 */
using System;

[Flags]
public enum PriorityType
{
	Battle	 		= 1<<0,
	Nexus			= 1<<1,
	Dialog 			= 1<<2,
    Inventory       = 1<<3,
    Map             = 1<<4,
	
	/// <summary>
	/// 1+2+4+8+16 = 31; a new flag must be ORed in here or AllScene will not include it.
	/// </summary>
	AllScene		= Battle|Nexus|Dialog|Inventory|Map,
}
