using UnityEngine;

public partial class InventoryValue
{
    // The layout of the legacy OnGUI inventory (TitleRect, CategoryRect, CategoryButtonsRect, CardListRect, CardPreviewRect, DeckRect, DecksRects).
    public void InitializeValue()
    {
        TitleRect = GUIRect(TitlePosition, Vector2.zero); // the title has a position only
        CategoryRect = GUIRect(CategoryPosition, CategorySize);
        CardListRect = GUIRect(CardListPosition, CardListSize);
        CardPreviewRect = GUIRect(CardPreviewPosition, CardPreviewSize);
        DeckRect = GUIRect(DeckPosition, DeckSize);

        // As InventoryCategory.CalculateButtonPosition lays the buttons, whose offsets are fractions of the viewport (y up)
        CategoryButtonsRect = new Rect[CategoryNbButtons];
        for (int i = 0; i < CategoryNbButtons; i++)
        {
            // Button i sits (i + 1) gaps plus i button widths right of the category. With an
            // offset of 0.01, a 1000-wide screen and 64-wide buttons, button 0 starts 10 right of
            // it and button 1 starts 84 right of it. Subtracting moves the buttons up in GUI
            // space.
            CategoryButtonsRect[i] = new Rect(CategoryRect.x + CategoryButtonsOffset * Screen.width * (i + 1) + CategoryButtonTexture.width * i,
                CategoryRect.y - CategoryButtonsOffsetY * Screen.height, CategoryButtonTexture.width, CategoryButtonTexture.height);
        }

        // One row a deck slot, the first at DeckFirstCardOffset in the deck, each DeckCardOffsetY under the one before
        DecksRects = new Rect[Inventory.DECK_SIZE];
        for (int i = 0; i < DecksRects.Length; i++)
        {
            // With DeckCardOffsetY 30, slot 2 starts 60 below slot 0. The width is reduced by the
            // x offset, so every row ends at the deck's right edge.
            DecksRects[i] = new Rect(DeckRect.x + DeckFirstCardOffset.x, DeckRect.y + DeckFirstCardOffset.y + DeckCardOffsetY * i, DeckRect.width - DeckFirstCardOffset.x, DeckCardOffsetY);
        }
    }

    // The screen point of the position's transform, y turned to GUI space (from the top)
    private Rect GUIRect(UnityPosition position, Vector2 size)
    {
        Vector3 point = Camera.mainCamera.WorldToScreenPoint(position.transform.position);
        return new Rect(point.x, Screen.height - point.y, size.x, size.y);
    }
}
