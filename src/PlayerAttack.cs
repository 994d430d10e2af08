/*
 * Describes one attack: a float damage value, an optional effect, type and attribute strings, and
 * a bit-flag field of PAtkType values.
 */
using UnityEngine;

public class PlayerAttack
{
	public BaseAction effect;
	public float damage;
	private int damageCeil;
	public string type;
	public string attribute;
	public int pAtkFlag;
    public bool completed;

	public PlayerAttack()
	{
		effect = null;
		pAtkFlag = 0;
        completed = false;
	}

	public PlayerAttack(int _damage, string _attribute)
	{
		effect = null;
		damage = _damage;
		attribute = _attribute;
		pAtkFlag = 0;
        completed = false;
	}

	public int Damage
	{
		get
		{
			// Rounds up, so 2.1 damage reports 3, while ToString rounds to the nearest whole
			// number instead.
			damageCeil = Mathf.CeilToInt(damage);
			return damageCeil;
		}
	}

	public override string ToString()
	{
		if (!isInstant())
			return string.Format("{0}\n{1}", effect.Action.Name, Mathf.RoundToInt(damage));
		else
			return Mathf.RoundToInt(damage).ToString();
	}

	public bool isInstant()
	{
		// An attack with no effect, or with an effect lasting under 1, counts as instant.
		return effect == null || effect.Duration.Duration < 1;
	}

	public bool isOvertime()
	{
		return effect != null && effect.Duration.Duration > 0;
	}

	public bool isAlly()
	{
		return effect != null && effect.Action.Card.Type == PowerCardType.Ally;
	}

	public bool isOn(PAtkType bt)
	{
		// True only when every bit of bt is set in the flags.
		return (pAtkFlag & (int)bt) == (int)bt;
	}

	public void SetOn(PAtkType bt)
	{
		// Sets only bt's bits and leaves the other flags as they were.
		pAtkFlag |= (int)bt;
	}

	public void SetOff(PAtkType bt)
	{
		pAtkFlag &= ~(int)bt;
	}

	public void setPAtkFlag(int setting)
	{
		pAtkFlag = setting;
	}
}
