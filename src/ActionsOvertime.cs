using System.Collections.Generic;

// The effects running on a side over several turns, each with its icon
public class ActionsOvertime
{
	private List<UpdateIcon> mIcons = new List<UpdateIcon>();

	public List<UpdateIcon> Icons { get { return mIcons; } }

	public List<BaseAction> Actions
	{
		get { return mIcons.ConvertAll(icon => icon.mAction); }
	}

	/// <summary>
	/// Keyed by instance, so adding the same action twice keeps a single icon.
	/// </summary>
	public void Add(BaseAction action)
	{
		if (GetIcon(action) == null)
			mIcons.Add(new UpdateIcon(action));
	}

	public void Remove(BaseAction action)
	{
		UpdateIcon icon = GetIcon(action);
		if (icon != null)
		{
			icon.Hide();
			mIcons.Remove(icon);
		}
	}

	public UpdateIcon GetIcon(BaseAction action)
	{
		return mIcons.Find(icon => icon.mAction == action);
	}

	// A running effect of the same kind from the same card action
	public BaseAction GetSameAction(BaseAction action)
	{
		// Matches by runtime type and card action name, not by instance, so a second copy of an
		// effect counts as already running.
		UpdateIcon same = mIcons.Find(icon => icon.mAction.GetType() == action.GetType() && icon.mAction.Action.Name == action.Action.Name);
		return (same != null) ? same.mAction : null;
	}
}
