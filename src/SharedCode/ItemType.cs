/// <summary>
/// Six values; Runic and Ally swap order against PowerCardType, so numeric casts between them
/// mismatch.
/// </summary>
public enum ItemType
{
    Blessing,
    Secret,
    Runic,
    Ally,
    Quest,
    Treasures,
}
