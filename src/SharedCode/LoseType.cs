/// <summary>
/// Three outcomes: Normal at zero as the default, Restart at one, ReturnToNexus at two.
/// </summary>
public enum LoseType
{
    Normal,
    Restart,
    ReturnToNexus
}
