using UnityEngine;

using System;
using System.Xml;

// An attack on HP, RP or AP (its TYPE) of the enemy, at once or each turn
public class Burden : Attack
{
	#region Constructors
	public Burden() { }

	public Burden(Burden burden) : base(burden) { }
	#endregion

	public override BaseAction Clone()
	{
		return new Burden(this);
	}

}
