/*
 * Runs scene transitions from a single manager that survives scene loads. LoadLevel starts a
 * coroutine that hides the current popup if it is marked to hide, then awaits the transition's
 * begin, load and end phases in that order. After that it destroys the transition object and may
 * restore popup priority. isDone stays false while the coroutine runs, so other code can poll it.
 */
using System.Collections;
using UnityEngine;

public class TransitionManager : MonoBehaviour
{
	private static TransitionManager sInstance;
	
	private GameObject transition;
	
	public bool isDone;

	/// <summary>
	/// Finds the scene's instance on first access and throws if there is none.
	/// </summary>
	public static TransitionManager Instance {
		get{
			if (sInstance == null) {
				sInstance = FindObjectOfType(typeof (TransitionManager)) as TransitionManager;
				if (sInstance == null) {
					throw new UnassignedReferenceException("Transition Manager Instance not found");
				}
			}
			return sInstance;
		}
	}
	
	private void Awake() {
		this.isDone = true;
		// Lets the manager, and any transition coroutine running on it, outlive the scene it
		// replaces.
		Object.DontDestroyOnLoad(this);
	}

	public void LoadLevel(Transition transition, string name) {
		StartCoroutine(LoadingLevel(transition,name));
	}

	public IEnumerator LoadingLevel(Transition transition,string levelName){
		this.isDone = false;
		
		if (LevelManager.Instance.HasPopUp)//if there's a popup here
			{
			if (LevelManager.Instance.CurrentWindow.isHidingWhenTransition)//and this popup is supposed to hide when transition happens
				{
				LevelManager.Instance.CurrentWindow.Visible = false;//hide it
				}
			}
		
        yield return transition.BeginLoading();
        yield return transition.Loading(levelName);
        yield return transition.EndLoading();
        // Destroyed only after EndLoading completes, so each Transition object serves a single
        // load.
        Destroy(transition.gameObject);
		
		this.isDone = true;
		
		if (LevelManager.Instance.HasPopUp)//if there's a popup here
			{
			if (LevelManager.Instance.CurrentWindow.Visible == false)//and it's not visible
				{
				// A popup left hidden gets its priority reset unless the current state is
				// LevelManager_State_Nexus.
				if (LevelManager.Instance.CurrentState.GetType() != typeof(LevelManager_State_Nexus)) {
					LevelManager.Instance.SetPriority();
				}
				}
			}
    }
    
    
}
