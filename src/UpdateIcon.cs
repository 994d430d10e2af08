// A running effect and the icon slot that shows it (set by OverTimeIcons)
public class UpdateIcon
{
	public BaseAction mAction;
	public IconObject mIconSlot;

	public UpdateIcon(BaseAction action)
	{
		mAction = action;
	}

	public void Hide()
	{
		// Does nothing until OverTimeIcons has assigned a slot.
		if (mIconSlot != null)
			mIconSlot.Hide(IconObjectParts.EVERYTHING);
	}
}
