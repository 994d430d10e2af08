/*
 * Turns a mouse release on this object into an attack by the linked hand, but only on the owner's
 * turn while the battle is idle.
 */
using UnityEngine;
using System.Collections;

public class AttackButton : MonoBehaviour 
{	
	public AttackHand	mAttackHandRef;
	public Card 		mCardRef;
	public TextMesh		text;
	public TextMesh     dmgText;
	
	void	OnMouseUp() 
	{	
		// Clicks are ignored during a selection, a pop-up, the helper, or any sub-state other than
		// idle.
		if(!Manager<BattleData, BattleManager>.Instance.Current.IsSelecting 
			&& !LevelManager.Instance.HasPopUp 
			&& LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Idle) 
			&& !(LevelManager.Instance.CurrentState as LevelManager_State_Battle).ShowHelper 
			&& mAttackHandRef.Stack.Halfboard.Owner.isCurrentTurn)
		{
			// A locked stack also lands in the else branch and shows the same AP tooltip.
			if(mAttackHandRef.Stack.Halfboard.Owner.ActionPoint > 0 && mAttackHandRef.Stack.IsLocked == false)
			{
				mAttackHandRef.Owner.OnCardAction();
				mAttackHandRef.Attack();
		
			}
			else
			{
				GameManager.Instance.Tooltip.New("Not enough AP to attack", Color.black, 1.0f);
			}
		}
	}
}
