/// <summary>
/// Two hit sound values, NORMAL at zero as the default and NONE at one.
/// </summary>
public enum HitSoundType
{
    NORMAL,
    NONE
}
