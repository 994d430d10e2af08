using UnityEngine;

// The row of icons of the effects running on one side; each running effect gets the next free slot
public class OverTimeIcons : MonoBehaviour
{
	public IconObject[] mSlots;
	public int mHalfboardId;

	void Update()
	{
		LevelManager_State_Battle battle = LevelManager.Instance.CurrentState as LevelManager_State_Battle;
		// Icons are shown only while a battle state has this half board and its owner.
		if (battle == null || battle.HalfBoards == null || battle.HalfBoards[mHalfboardId] == null || battle.HalfBoards[mHalfboardId].Owner == null)
			return;
		ActionsOvertime actions = battle.HalfBoards[mHalfboardId].Owner.ActionsOvertime;
		if (actions == null) // a loaded player's, until Controller.StartBattle
			return;
		for (int i = 0; i < mSlots.Length; i++)
		{
			// Slots beyond the effect count are hidden; effects beyond the slot count get no slot.
			UpdateIcon icon = (i < actions.Icons.Count) ? actions.Icons[i] : null;
			if (icon == null)
			{
				mSlots[i].Hide(IconObjectParts.EVERYTHING);
			}
			else if (icon.mIconSlot != mSlots[i])
			{
				// The texture is loaded only when an icon changes slot, not on every frame.
				icon.mIconSlot = mSlots[i];
				mSlots[i].SetContent(Resources.Load(AnimationRepo.Instance.GetAnimationID(AnimationTypes.PowerCardIcon, icon.mAction.Action.Card.Id), typeof(Texture)) as Texture);
				// The arrow points up when the effect's owner is this side's owner, and down
				// otherwise.
				mSlots[i].SetArrow(icon.mAction.Owner == battle.HalfBoards[mHalfboardId].Owner ? ArrowType.UPARROW : ArrowType.DOWNARROW);
			}
		}
	}
}
