using System;

// A battle event broadcast to the BattleConditions
public class BattleArgs : EventArgs
{
	public BattleMsgType cType;
	public int value;

	public BattleArgs(BattleMsgType type)
	{
		cType = type;
	}

	/// <summary>
	/// Without this constructor, value stays 0.
	/// </summary>
	public BattleArgs(BattleMsgType type, int val)
	{
		cType = type;
		value = val;
	}
}
