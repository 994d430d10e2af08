/// <summary>
/// Power card whose Clone copies itself through the base copy constructor.
/// </summary>
public class QuestCard : PowerCardBase
{
    public QuestCard()
    { }

    public QuestCard(QuestCard card)
        :
        base(card)
    {

    }

    public override PowerCardBase Clone()
    {
        return new QuestCard(this);
    }
}
