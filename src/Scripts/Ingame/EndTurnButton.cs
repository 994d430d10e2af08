/*
 * Routes the UnityButton click to MouseUp, which calls NextStage only when every guard passes;
 * Disable(true) blocks the button outright.
 */
using UnityEngine;

public class EndTurnButton : MonoBehaviour {
	
	private bool mDisabled;

	private void Awake()
	{
		GetComponent<UnityButton>().SetButtonClickedDelegate (MouseUp);
	}

	public void MouseUp () 
	{

		if (mDisabled)
			return;
		
		// Passes only with no pop-up, an idle sub-state, the helper hidden and the battle not
		// ended; outside versus mode, CurrentTurn must also be 0.
		if (!LevelManager.Instance.HasPopUp)
			if (LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Idle))
				if (!(LevelManager.Instance.CurrentState as LevelManager_State_Battle).ShowHelper)
					if (LevelManager.Instance.HasVersus || (!LevelManager.Instance.HasVersus && (LevelManager.Instance.CurrentState as LevelManager_State_Battle).CurrentTurn == 0))
						if (!Manager<BattleData, BattleManager>.Instance.Current.BattleEnded)
							(LevelManager.Instance.CurrentState as LevelManager_State_Battle).NextStage();
	}

	public void Disable(bool onOff)
	{
		mDisabled = onOff;
	}
}
