/*
 * Keeps integer bonuses per target kind (any, ally, player), each split first by a bonus-type
 * string such as the constants below and then by a key. Lookups of an unknown type or key yield 0.
 * SetBonus adds onto an existing value, and RemoveBonus subtracts but never lets a value drop
 * below 0.
 */
using System;
using System.Linq;

[Serializable]
public class PlayerBonus
{
    public enum ENUM_TARGET
    {
        ANY = 0,
        ALLY=1, 
        PLAYER=2, 
        MAX=3
    }

    public FailSafeDictionary<string, FailSafeDictionary<string, int>>[] mBonus;

    public PlayerBonus()
    {
        // One outer dictionary per target is created here, so indexing with any target below MAX
        // never finds null.
        mBonus = new FailSafeDictionary<string, FailSafeDictionary<string, int>>[(int)ENUM_TARGET.MAX];

        for (int i=0; i<(int)ENUM_TARGET.MAX; ++i)
        {
            mBonus[i] = new FailSafeDictionary<string, FailSafeDictionary<string, int>>();
        }
    }

    public static readonly string ATTACK_STRING = "ATTACK";
    public static readonly string BURNS_STRING = "BURNS";
    public static readonly string BURDEN_STRING = "BURDEN";
    public static readonly string ATTACK_POKERBLITZ = "POKERBLITZ";
    public static readonly string ATTRIBUTE_STRING = "ATTRIBUTE";
    public static readonly string MELEE_STRING = "MELEE";
    public static readonly string HEAL_STRING = "HEAL";
    public static readonly string SHIELD_STRING = "SHIELD";

    /// <summary>
    /// A missing bonus type and a missing key both give 0 rather than throwing.
    /// </summary>
    public int GetBonus(ENUM_TARGET target, string bonusType, string key)
    {
        FailSafeDictionary<string, int> dictionary;
        if (mBonus[(int)target].TryGetValue(bonusType, out dictionary))
        {
            int bonus;
            if (dictionary.TryGetValue(key, out bonus))
            {
                return bonus;
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// An existing entry accumulates: setting 3 and then 2 for the same key stores 5. A new bonus
    /// type gets its inner dictionary created before the key is added.
    /// </summary>
    public void SetBonus(ENUM_TARGET target, string bonusType, string key, int bonus)
    {
        FailSafeDictionary<string, int> dictionary;
        if (mBonus[(int)target].TryGetValue(bonusType, out dictionary))
        {
            if (mBonus[(int)target][bonusType].ContainsKey(key))
                mBonus[(int)target][bonusType][key] += bonus;
            else
                dictionary.Add(key, bonus);
        }
        else
        {
            mBonus[(int)target].Add(bonusType, new FailSafeDictionary<string, int>());
            mBonus[(int)target][bonusType].Add(key, bonus);
        }
    }

    /// <summary>
    /// Clamped at 0, so removing 8 from a stored 5 leaves 0, not -3. An unknown type or key is
    /// ignored.
    /// </summary>
    public void RemoveBonus(ENUM_TARGET target, string bonusType, string key, int bonus)
    {
        if (mBonus[(int)target].ContainsKey(bonusType) && mBonus[(int)target][bonusType].ContainsKey(key))
        {
            mBonus[(int)target][bonusType][key] -= bonus;
            mBonus[(int)target][bonusType][key] = Math.Max(mBonus[(int)target][bonusType][key], 0);
        }
    }
}
