/// <summary>
/// Seven values, Heal at zero through Counter at six, in declaration order.
/// </summary>
public enum AI_PowerCard_State
{
    Heal,
    Shield,
    Attack,
    Dispel,
    Buff,
    Debuff,
    Counter
}
