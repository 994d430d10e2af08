public partial class InventoryValue
{
    // The layout of the legacy OnGUI inventory (TitleRect, CategoryRect, CategoryButtonsRect, CardListRect, CardPreviewRect, DeckRect, DecksRects).
    public void InitializeValue()
    {
        throw new System.NotImplementedException();
    }
}
