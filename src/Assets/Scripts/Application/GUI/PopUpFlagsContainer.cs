/// <summary>
/// Maps a PriorityType to how a window shows: ShowAndHideOther if the priority is in that mask,
/// else After if it is in the after mask, else On. The first check wins on overlap, so OnAllFlags,
/// with both masks zero, always answers On.
/// </summary>
public class PopUpFlagsContainer
{
    public static readonly PopUpFlagsContainer OnAllFlags = new PopUpFlagsContainer(0, 0);
    public static readonly PopUpFlagsContainer NormalWindowFlags = new PopUpFlagsContainer(PriorityType.Inventory, 0);
    public static readonly PopUpFlagsContainer QuestWindowFlags = new PopUpFlagsContainer(0, PriorityType.Dialog);

    public PopUpFlagsContainer(PriorityType after, PriorityType showAndHideOther)
    {
        mAfter = after;
        mShowAndHideOther = showAndHideOther;
    }

    public WindowShowingType GetShowingType(PriorityType priority)
    {
        if ((mShowAndHideOther & priority) != 0) return WindowShowingType.ShowAndHideOther;
        if ((mAfter & priority) != 0) return WindowShowingType.After;
        return WindowShowingType.On;
    }

    private PriorityType mAfter;
    private PriorityType mShowAndHideOther;
}
