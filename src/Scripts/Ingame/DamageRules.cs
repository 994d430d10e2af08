/*
 * Label that, on Awake, writes into its TextMesh the attack damage the current battle's Rules give
 * for one card combination.
 */
using UnityEngine;

public class DamageRules : MonoBehaviour {
	
	public CardCombination combination;

	private void Awake()
	{
		gameObject.GetComponent<TextMesh>().text = GetCombinationDmg() + "";
	}

	private int GetCombinationDmg()
	{
		// With no current battle, or for a combination not listed below, the label shows 0; the
		// value is read only once, so later rule changes do not update it.
		if(Manager<BattleData,BattleManager>.Instance.Current == null)
			return 0;
		
		Rules r = Manager<BattleData, BattleManager>.Instance.Current.Rules;
		switch(combination)
		{
		case CardCombination.OnePair: return r.attack_OnePairDamage;
		case CardCombination.TwoPair: return r.attack_TwoPairDamage;
		case CardCombination.ThreeOfAKind: return r.attack_ThreeOfAKindDamage;
		case CardCombination.Straight: return r.attack_StraightDamage;
		case CardCombination.Flush: return r.attack_FlushDamage;
		case CardCombination.FullHouse: return r.attack_FullHouseDamage;
		case CardCombination.FourOfAKind: return r.attack_FourOfAKindDamage;
		case CardCombination.StraightFlush: return r.attack_StraightFlushDamage;
		case CardCombination.RoyalFlush: return r.attack_RoyalFlushDamage;
		case CardCombination.FiveOfAKind: return r.attack_FiveOfAKindDamage;
		}
		
		return 0;
	}
}
