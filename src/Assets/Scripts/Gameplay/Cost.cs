/// <summary>
/// Holds an HP, rage and action-point price, checks it against a Controller, formats it for display
/// and applies it. The Controller operators below change the controller in place through
/// AddToAttribute with the keys HP, RP and AP, so owner -= cost deducts each amount from that same
/// controller. The Cost-to-Cost operators build a new Cost from the sums or differences of the
/// components.
/// </summary>
public class Cost
{
    private int mHpCost;
    private int mRageCost;
    private int mAPCost;

    public Cost()
    {
        mHpCost = 0;
        mRageCost = 0;
        mRageCost = 0;
    }

    public Cost(int hp, int rage, int ap)
    {
        mHpCost = hp;
        mRageCost = rage;
        mAPCost = ap;
    }

    public int Health { get { return mHpCost; } }
    public int Rage { get { return mRageCost; } }
    public int ActionPoint { get { return mAPCost; } }

    /// <summary>
    /// A zero component is skipped, so it passes even when the owner's value is below zero. Any
    /// other component needs the owner to have at least that much: a cost of 3 RP against 2 rage
    /// fails.
    /// </summary>
    public bool HasRequirements(Controller owner)
    {
        if (mHpCost > owner.Health && mHpCost != 0)
        {
            return false;
        }
        if (mRageCost > owner.Rage && mRageCost != 0)
        {
            return false;
        }
        if (mAPCost > owner.ActionPoint && mAPCost != 0)
        {
            return false;
        }
        return true; 
    }

    public override string ToString()
    {
        // A nonzero part gets a " / " separator only when an earlier part was written. Cost(0, 5,
        // 2) gives "5 RP / 2 AP", and an all-zero cost gives an empty string.
        string str = mHpCost != 0 ? string.Format("{0} HP", mHpCost) : "";
        str += mRageCost != 0 ? string.Format("{0}{1} RP", str != "" ? " / " : "", mRageCost) : "";
        str += mAPCost != 0 ? string.Format("{0}{1} AP", str != "" ? " / " : "", mAPCost) : "";
        return str;
    }

    #region Operators
    public static Cost operator +(Cost v1, Cost v2)
    {
        return new Cost(v1.Health + v2.Health, v1.Rage + v2.Rage, v1.ActionPoint + v2.ActionPoint);
    }

    public static Cost operator -(Cost v1, Cost v2)
    {
        return new Cost(v1.Health - v2.Health, v1.Rage - v2.Rage, v1.ActionPoint - v2.ActionPoint);
    }

    public static Controller operator -(Controller v1, Cost v2)
    {
        v1.AddToAttribute("HP", -v2.mHpCost);
        v1.AddToAttribute("RP", -v2.mRageCost);
        v1.AddToAttribute("AP", -v2.mAPCost);
        return v1; 
    }

    public static Controller operator +(Controller v1, Cost v2)
    {
        v1.AddToAttribute("HP", v2.mHpCost);
        v1.AddToAttribute("RP", v2.mRageCost);
        v1.AddToAttribute("AP", v2.mAPCost);
        return v1;
    }
    #endregion
}
