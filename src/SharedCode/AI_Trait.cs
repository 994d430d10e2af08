/// <summary>
/// Four trait values; Fear is zero, so uninitialized fields of this type read Fear.
/// </summary>
public enum AI_Trait
{
    Fear,
    Fury,
    Magical,
    Neutral
}
