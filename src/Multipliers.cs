/// <summary>
/// Holds at most one MultiplierBonus per ENUM_CONDITION in an array indexed by the condition's
/// value, where null means that condition has no bonus. Setting a bonus replaces whatever that
/// condition's slot held.
/// </summary>
public class Multipliers
{
    public enum ENUM_CONDITION
    {
        ONHPHEAL=0,
        ONAPHEAL,
        ONRECEIVINGDAMAGE,
        ONDOINGDAMAGE,
        ONDAMAGEBLOCKED,
        ONRECEIVINGRAGEONRECEIVINGDAMAGE,
        /// <summary>
        /// MAX is the slot count, not a condition, so only values below it index the array.
        /// </summary>
        MAX
    }

    public MultiplierBonus[] mBonus;

    public Multipliers()
    {
        mBonus = new MultiplierBonus[(int)ENUM_CONDITION.MAX];
        for (int i = 0; i < (int)ENUM_CONDITION.MAX; ++i)
            mBonus[i] = null;
    }

    public MultiplierBonus GetBonus(ENUM_CONDITION condition)
    {
        return mBonus[(int)condition];
    }

    public void SetBonus(MultiplierBonus bonus)
    {
        // The slot comes from the bonus's own Condition, so no condition argument is needed.
        mBonus[(int)bonus.Condition] = bonus;
    }

    public void RemoveBonus(ENUM_CONDITION condition)
    {
        mBonus[(int)condition] = null;
    }
}
