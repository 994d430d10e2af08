/*
 * Plays the battle-entry transition: each phase first runs its hook delegate to completion, then
 * plays a fade clip and waits for that clip's length. The loading phase removes leftover scene
 * objects rather than loading a level.
 */
using UnityEngine;
using System.Collections;

public class BattleTransition : Transition {
	public GUIGraphic fadePanel;
		
	protected override IEnumerator OnBeginLoading()
	{
		Debug.Log(GetType().ToString()+"     On Begin Loading = "+onBeginLoading);
		if (onBeginLoading != null)
			yield return OnDelegate(onBeginLoading);
		animation.Play("battleTransitionFull_fadeOut_backGround");
		// Waiting the full clip length keeps a caller that yields on BeginLoading blocked until
		// the fade ends.
		yield return new WaitForSeconds(animation["battleTransitionFull_fadeOut_backGround"].length);
	}

	protected override IEnumerator OnEndLoading()
	{
		Debug.Log(GetType().ToString()+"     On End Loading = "+onEndLoading);
		if (onEndLoading != null)
			yield return OnDelegate(onEndLoading);
		
		// StopAll halts any clip still playing, such as the background fade, before the final fade
		// starts.
		animation.Play("battleTransitionFull_fadeOut_final", PlayMode.StopAll);
		yield return new WaitForSeconds(animation["battleTransitionFull_fadeOut_final"].length);
	}
	
	/// <summary>
	/// This override never calls Application.LoadLevel; levelName is only logged.
	/// </summary>
	protected override IEnumerator OnLoading(string levelName)
	{
		Debug.Log(GetType().ToString()+"     OnLoading = "+onLoading);
		Debug.Log(GetType().ToString()+"     Level name= "+levelName);
		
		// The Map-tagged object is destroyed only when the map isn't 2D, while a Nexus scene
		// removes its Nexus-tagged object.
		if(LevelManager.Instance.LastSceneType == typeof(LevelManager_State_Map))
		{
			if(!GameManager.Instance.isMap2D)
				Destroy(GameObject.FindGameObjectWithTag("Map"));
		
		} 
		else if(LevelManager.Instance.LastSceneType == typeof(LevelManager_State_Nexus))
		{
			Destroy(GameObject.FindGameObjectWithTag("Nexus"));
		}
		Destroy(gameObject.GetComponent<NewBattlePopup>().cardContainer);
		if (onLoading != null)
			yield return OnDelegate(onLoading);
	}
}
