/// <summary>
/// Specializes the generic Manager base for Quest, adding no members of its own.
/// </summary>
public class QuestManager : Manager<Quest, QuestManager>
{
}
