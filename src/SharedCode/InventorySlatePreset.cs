/// <summary>
/// Three presets, BUY at zero, SELL at one and EQUIP at two, by default numbering.
/// </summary>
public enum InventorySlatePreset
{    
    BUY,
    SELL,
    EQUIP
}
