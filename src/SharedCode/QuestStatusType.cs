/// <summary>
/// Four statuses with DESACTIVATED at zero as the default, then ACTIVATED, FINISHED and ARCHIVED.
/// </summary>
public enum QuestStatusType
{
    DESACTIVATED,
    ACTIVATED,
    FINISHED,
    ARCHIVED
}
