/*
 * Battle HUD for one controller. Setting Controller passes that controller to the name label, the
 * AP globe and the life and rage bars. The turn callbacks play the turn animations and show or
 * hide the AI-playing effect and the AP globe's parent, while the conversation callbacks stop the
 * animation.
 */
using UnityEngine;

[System.Serializable]
public class UserFeedback : MonoBehaviour
{
	

	#region Properties

	public UpdatePlayerName PlayerName;

	public UpdateAp ApGlobe;
	protected Controller mController; 

	public Controller Controller 
	{
		get { return mController; }
		// A null value throws at mController.mName, and all four HUD references must already be
		// assigned.
		set
		{
			mController = value;
			this.PlayerName.SetName(mController.mName);
			this.ApGlobe.mPlayer = mController;
			this.lifeBar.controller = mController;
			this.rageBar.controller = mController;
		}
	}

	public UnityBar lifeBar;
	public UnityBar rageBar;
	
	public GameObject aiPlaying;

	#endregion
	#region Public Methods
	
	public void StartBattle()
	{
	}

	public void OnNewTurn(bool isFirst)
	{
		if (isFirst)
		{
			// With AnimationPlayMode.Stop, other animations on this object are stopped before the
			// clip plays.
			animation.Play("OnBeginGameNewTurn", AnimationPlayMode.Stop);
		}
		else
		{
			animation.Play("NewTurn", AnimationPlayMode.Stop);
		}
		
		// Controller must be set before this point; the orb sound plays only for halfboard Id 1,
		// and only when sounds are not cut.
		if(mController.mHalfboard.Id == 1 && !SoundManager.Instance.CUTSOUNDS)
		{
			BattleValue.Instance.audioSourceAll.PlayOneShot(this.ApGlobe.orbSound);
		}
		
		
		aiPlaying.gameObject.SetActiveRecursively(true);
		aiPlaying.animation.Play("playingTurnEffect");
		
		this.ApGlobe.gameObject.transform.parent.gameObject.SetActiveRecursively(true);
	}

	public void OnEndTurn(bool isFirst)
	{
		aiPlaying.gameObject.SetActiveRecursively(false);
		
		if (isFirst)
		{
			animation.Play("OnBeginGameEndTurn");
		}
		else
		{
			animation.Play("endTurn");
		}
		
		this.ApGlobe.gameObject.transform.parent.gameObject.SetActiveRecursively(false);
	}

	public void OnBeginConversation()
	{
		animation.Stop();
	}

	public void OnEndConversation()
	{
		animation.Stop();
	}
	#endregion
}
