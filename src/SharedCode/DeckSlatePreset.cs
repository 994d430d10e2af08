/// <summary>
/// Three presets numbered zero to two, with UNEQUIP as the default value.
/// </summary>
public enum DeckSlatePreset
{    
    UNEQUIP,
    ADDUSES,
    SELLUSES
}
