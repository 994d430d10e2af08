/*
 * Base for scene transitions with begin, loading and end coroutine phases, each able to wait on an
 * optional hook.
 */
using UnityEngine;
using System.Collections;

public abstract class Transition : MonoBehaviour {
	public delegate IEnumerator TransitionDelegate();
	
	public TransitionDelegate onBeginLoading;	
	public TransitionDelegate onEndLoading;
	public TransitionDelegate onLoading;
	
	protected abstract IEnumerator OnBeginLoading();
	protected abstract IEnumerator OnEndLoading();
	
	void Awake()
	{
		// The transition object survives level loads, so it can run all three phases.
		DontDestroyOnLoad(gameObject);	
	}

  	protected Coroutine OnDelegate(TransitionDelegate del)
    {
        // Returning the started coroutine lets a phase yield on it and resume after the hook
        // finishes.
        return StartCoroutine(del());
    }
	
	public Coroutine BeginLoading()
	{
		return StartCoroutine(OnBeginLoading());
	}
	
	public Coroutine EndLoading()
	{
		return StartCoroutine(OnEndLoading());
	}
	
	public Coroutine Loading(string levelName)
	{
		return StartCoroutine(OnLoading(levelName));
	}
	
	protected virtual IEnumerator OnLoading(string levelName)
	{
		Application.LoadLevel(levelName);
		// Polls once per frame until the load completes, so onLoading runs in the new scene.
		while(Application.isLoadingLevel)
			yield return null;
		
		if (onLoading != null)
			yield return OnDelegate(onLoading);
	}
}
