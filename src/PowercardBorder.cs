/// <summary>
/// Five border values; GRAY is zero, so unset fields of this type read GRAY.
/// </summary>
public enum PowercardBorder
{
    GRAY,
    BLUE,
    RED,
    PASSIVE,
    OTHERS
}
