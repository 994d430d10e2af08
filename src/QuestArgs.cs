/// <summary>
/// Event arguments carrying one quest message type, set in the constructor.
/// </summary>
public class QuestArgs : System.EventArgs
{
    public QuestMsgType cType;

    public QuestArgs(QuestMsgType type)
    {
        cType = type;
    }
}
