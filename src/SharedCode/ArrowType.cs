/// <summary>
/// Three values with NONE at zero, so unset fields of this type read NONE.
/// </summary>
public enum ArrowType
{
    NONE,
    UPARROW,
    DOWNARROW
}
