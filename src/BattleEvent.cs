/*
 * Pairs one BattleCondition with one BattleAction read from an event XML element, and passes
 * activation on to the condition. Load reads only the first action child and the first condition
 * child.
 */
using System.Xml;
using UnityEngine;

/// <summary>
/// BattleEvent.cs
/// Definit un type algo pour les events in game
/// </summary>
public class BattleEvent
{
	public BattleData mOwner;
	
	public BattleCondition mBattleCondition;
	public BattleAction mBattleAction;

	public BattleEvent(BattleData owner)
	{
		mOwner = owner;
	}

	public void Load(XmlElement element)
	{
		// An exception in either load is reported through GameManager and ends Load, so
		// mBattleCondition can stay null.
		try {
			XmlNodeList actionElem = element.SelectNodes("action");
			mBattleAction = new BattleAction(this);
			mBattleAction.Load(actionElem[0] as XmlElement);
			
			XmlNodeList conditionElem = element.SelectNodes("condition");
			mBattleCondition = new BattleCondition(this);
			mBattleCondition.Load(conditionElem[0] as XmlElement);
		} catch {
			GameManager.Instance.ShowErrorMsg(new ErrorMessage(this.GetType().ToString(), "Error during XML Loading"));
		}
	}
	
	public void Activate()
	{
		mBattleCondition.Activate();
	}

	public void Desactivate()
	{
		mBattleCondition.Desactivate();
	}
}
