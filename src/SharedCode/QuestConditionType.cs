/// <summary>
/// Four condition kinds, GATHERPC at zero through WINBATTLE at three, implicitly numbered.
/// </summary>
public enum QuestConditionType
{
    GATHERPC,
    TRAVELTONEXUS,
    TALKTO,
    WINBATTLE
}
