/*
 * Keeps a full-screen transition overlay alive across scene loads. Each loading phase first waits
 * on the optional delegate through OnDelegate, then plays its open or close clip and waits for
 * that clip's length. Start stretches the GUIGraphic to cover the camera's view.
 */
using UnityEngine;
using System.Collections;

public class DefaultTransition : Transition {
	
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
		GUIGraphic theGUIGraphic = GetComponent< GUIGraphic >();
		
		// The corners sit one pixel beyond the screen's top and bottom edges and are made relative
		// to the graphic's position.
		Vector2 topLeft = theGUIGraphic.renderCamera.ScreenToWorldPoint( new Vector3( 0f, Screen.height + 1f, 0f ) ) - theGUIGraphic.transform.position;	
		Vector2 buttomRight = theGUIGraphic.renderCamera.ScreenToWorldPoint( new Vector3( Screen.width, -1f, 0f ) ) - theGUIGraphic.transform.position;
		
		// Ceil rounds up, so the size never falls short of the measured span.
		theGUIGraphic.SetSize( Mathf.Ceil( buttomRight.x-topLeft.x ),Mathf.Ceil( topLeft.y-buttomRight.y ) );
	}
}
