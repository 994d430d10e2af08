/*
 * Bit flags for four directions plus diagonal combinations, with None at zero.
 */
using System;

[Flags]
public enum Direction
{
	None            = 0,
	Up 				= 1 << 0,
	Down			= 1 << 1,
	Left 			= 1 << 2,
	Right 			= 1 << 3,
	
	/// <summary>
	/// Diagonals are unions of two bits, so Up_Left is 1|4 = 5.
	/// </summary>
	Up_Left			= Up|Left,
	Up_Right		= Up|Right,
	Down_Left		= Down|Left,
	Down_Right		= Down|Right,
}
