/// <summary>
/// Two input modes, DragAndDrop at zero as the default and ClickAndClick at one.
/// </summary>
public enum ClickType
{
    DragAndDrop,
    ClickAndClick
}
