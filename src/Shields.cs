/*
 * Keeps at most one Shield per type string and picks the one that covers a given attack.
 */
using System;
using System.Collections.Generic;

public class Shields
{
    public enum ENUM_TARGET
    {
        ANY = 0,
        ALLY = 1,
        PLAYER = 2,
        MAX = 3
    }

    private const string STR_RUNIC = "RUNIC";
    private const string STR_POKERBLITZ = "POKERBLITZ";
    private const string STR_ANY = "ANY";
    private const string ATTACK_STRING = "ATTACK";
    private const string ATTRIBUTE_STRING = "ATTRIBUTE";
    private const string MELEE_STRING = "MELEE";
    private const string HEAL_STRING = "HEAL";

    public FailSafeDictionary<string, Shield> mShields;

    public Shields()
    {
        mShields = new FailSafeDictionary<string, Shield>();
    }

    /// <summary>
    /// Search order: the exact attack type (RP is looked up as FEAR), then the POKERBLITZ shield if
    /// the type is a pokerblitz type or the attack has no effect, otherwise the RUNIC shield for a
    /// runic type other than MELEE, then the ANY shield, and finally null. MELEE therefore never
    /// matches the RUNIC shield.
    /// </summary>
    public Shield GetShield(PlayerAttack pAtk)
    {
        string type = pAtk.type;

        if (type == "RP")
            type = "FEAR";

        Shield shield;
        if (mShields.TryGetValue(type, out shield))
            return shield;

        if (CardValue.IsPokerblitzType(type) || pAtk.effect == null)
        {
            if (mShields.TryGetValue(STR_POKERBLITZ, out shield))
                return shield;
        }
        else if (PowerCard.IsRunicType(type) && type != MELEE_STRING)
        {
            if (mShields.TryGetValue(STR_RUNIC, out shield))
                return shield;
        }

        if (mShields.TryGetValue(STR_ANY, out shield))
            return shield;

        return null;
    }

    public void AddShield(Shield shield)
    {
        // A shield of the same type replaces the earlier one.
        if (mShields.ContainsKey(shield.Type))
            mShields[shield.Type] = shield;
        else
            mShields.Add(shield.Type, shield);
    }

    public void RemoveShield(Shield shield)
    {
        if (mShields.ContainsKey(shield.Type))
            mShields.Remove(shield.Type);
    }
}
