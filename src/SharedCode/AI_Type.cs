/// <summary>
/// Four AI types, Brawler at zero through Tactician at three, implicitly numbered.
/// </summary>
public enum AI_Type
{
    Brawler,
    Scout,
    Defender,
    Tactician
}
