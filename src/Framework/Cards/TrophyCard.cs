/// <summary>
/// Power card whose Clone builds a copy through the base constructor.
/// </summary>
public class TrophyCard : PowerCardBase
{
    public TrophyCard()
    {}

    public TrophyCard(TrophyCard card):base(card)
    {

    }

    public override PowerCardBase Clone()
    {
        return new TrophyCard(this);
    }
}
