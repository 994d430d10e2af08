/*
 * Keeps the state of the single card being dragged: OnNewDrag hides the cursor and records the
 * item and where it came from, and OnEndDrag shows the cursor again and clears them.
 */
using UnityEngine;

public class DraggedCard
{
    public enum DRAGGED_FROM
    {
        NONE,
        CARD_LIST,
        CARD_PREVIEW,
        DECK,
        TRADE
    }
    public DRAGGED_FROM type;
    public InventoryItems item;
    public bool isDragging;
    public Rect position;
    public void OnNewDrag(InventoryItems _card, DRAGGED_FROM _from)
    {
        Screen.showCursor = false;
        item = _card;
        type = _from;
        isDragging = true;
    }
    public void OnEndDrag()
    {
        Screen.showCursor = true;
        item = null;
        type = DRAGGED_FROM.NONE;
        isDragging = false;
    }
    public void Update()
    {
        // Reads Event.current, so call it during OnGUI; only x and y change, and width and height
        // stay as they are.
        position.x = Event.current.mousePosition.x;
        position.y = Event.current.mousePosition.y;
    }
}
