/*
 * Runs the same persistent open and close transition as DefaultTransition, but Start leaves the
 * GUIGraphic at its current size. Each phase waits on any delegate, then plays its clip for the
 * clip's full length.
 */
using UnityEngine;
using System.Collections;

public class LoadingTransition : Transition {
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		DontDestroyOnLoad(gameObject.renderer.material);
	}
	
	protected override IEnumerator OnBeginLoading()
	{
		if (onBeginLoading != null)
			yield return OnDelegate(onBeginLoading);
		
		animation.Play("OnOpenTransition", PlayMode.StopAll);
		yield return new WaitForSeconds(animation["OnOpenTransition"].length);
	}
	
	protected override IEnumerator OnEndLoading()
	{
		if (onEndLoading != null)
			yield return OnDelegate(onEndLoading);
		
		animation.Play("OnCloseTransition", PlayMode.StopAll);
		yield return new WaitForSeconds(animation["OnCloseTransition"].length);
	}
	
	void Start() {
	}
}
