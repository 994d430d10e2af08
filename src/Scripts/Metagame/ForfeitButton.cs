/*
 * Forfeit control for battles. Update re-evaluates every frame and hides both the text and the
 * button while any blocking condition holds. MouseUp runs once per lock and sets IsFleeing;
 * outside versus mode it ends the game for both sides, returns to idle, sends the player back off
 * a non-nexus node and removes temporary cards. It always finishes by going to the last scene.
 */
using UnityEngine;

public class ForfeitButton : MonoBehaviour 
{
	public TextMesh textMesh;
	public UnityButton button;
	public bool forceHide;
	public bool mActivationLock;
	
	private void Awake()
	{
		button.SetButtonClickedDelegate (MouseUp);
		
		forceHide = false;
		mActivationLock = false;
	}
	
	private void Start()
	{
		Enable (false);
		mActivationLock = false;
	}
	
	public void MouseUp () 
	{
		if (mActivationLock)
			return;
		// The lock is set before any work, so repeated clicks do nothing; only Awake and Start
		// clear it in this class.
		mActivationLock = true;
		LevelManager.Instance.IsFleeing = true;
		
		if (!LevelManager.Instance.HasVersus)
		{
			LevelManager.Instance.Player.OnEndGame ();
			LevelManager.Instance.Player.mEnemy.OnEndGame ();
			// return to idle state
			if (LevelManager.Instance.CurrentSubState.GetType () != typeof(LevelManager_SubState_Idle))
				LevelManager.Instance.ChangeSubState (typeof(LevelManager_SubState_Idle));
			
			// set player back to last safe node it wasn't a nexus because you can't leave one
			if (!Manager<NodeData, NodeManager>.Instance.GetData (LevelManager.Instance.Player.CurrentNode).HasNodeType (NodeAction.NodeAction_Type.NEXUS))
			{
				// The player is sent back to LastNode through OldIcon.Destination on the 2D map,
				// or through NewDestination otherwise.
				if (GameManager.Instance.isMap2D)
					LevelManager.Instance.Player.OldIcon.Destination = Manager<NodeData, NodeManager>.Instance.Get (LevelManager.Instance.Player.LastNode);
				else
					LevelManager.Instance.Player.NewDestination = Manager<NodeData, NodeManager>.Instance.Get (LevelManager.Instance.Player.LastNode);
			}
			LevelManager.Instance.Player.mInventory.RemoveTemporaryCards();
		}
		
		LevelManager.Instance.GoToLastScene ();
	}
	
	private void Update()
	{
		// Bug #78:  reformat the if branching statement to prevent checking HasVersus if currentComponent is null
		if (Manager<BattleData, BattleManager>.Instance.Current != null)
		{
			// Checks run in order and the first true one hides the button; it is shown only when
			// none of them hold.
			if (forceHide)
				Enable (false);
			else if (Manager<BattleData, BattleManager>.Instance.Current.BattleEnded)
				Enable (false);
			else if (Manager<BattleData, BattleManager>.Instance.Current.IsSelecting)
				Enable (false);
			else if (LevelManager.Instance.HasConversation)
				Enable (false);
			else if (!LevelManager.Instance.HasDistributed)
				Enable (false);
			else if (LevelManager.Instance.isInTutorial)
				Enable (false);
			else if (LevelManager.Instance.HasPopUpQueued)
				Enable (false);
			else if (LevelManager.Instance.InBerendurException)
				Enable (false);
			else
				Enable (true);
		}
		else
			Enable (false);
	}
	
	public void Enable (bool onOff)
	{
		// Sets the active flag on these two objects only, without recursing into their children.
		textMesh.gameObject.active = onOff;
		button.gameObject.active = onOff;
	}
}
