using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CutSceneBase is the base component for all cinematics. It is to be added to cinematics objects in the scene.
/// </summary>

public abstract partial class CutSceneBase : MonoBehaviour {
	/// <summary>
	/// Plays the scene
	/// </summary>
	abstract protected IEnumerator Play ();

	/// <summary>
	/// Property for the time it takes to fade the white fade object in
	/// </summary>
	public float FadeInTime {
		get {
			// This is the raw clip length and does not account for any speed set by the timed
			// FadeIn.
			return whiteFade.animation ["GUITextureFadeIn"].length;
		}
	}
	/// <summary>
	/// Property for the time it takes to fade the white fade object out
	/// </summary>
	public float FadeOutTime {
		get {
			return whiteFade.animation ["GUITextureFadeOut"].length;
		}
	}
	/// <summary>
	/// The conversation object, can be null if not using one
	/// </summary>
	protected UnityConversation currentConversation = null;
	/// <summary>
	/// The GUI Camera (found with tag from GameObject)
	/// </summary>
	protected Camera guiCam;
	/// <summary>
	/// The top left corner of the GUITexture.
	/// Not used in cut scenes
	/// </summary>
	protected Vector3 TL = Vector3.zero;
	/// <summary>
	/// The bottom right corner of the GUITexture
	/// Not used in cut scenes
	/// </summary>
	protected Vector3 BR = Vector3.zero;
	/// <summary>
	/// Object that is faded to white (gets fade in value in Inspector)
	/// </summary>
	public GUITexture whiteFade;
	/// <summary>
	/// Banener object, gets banner in inpsector
	/// </summary>
	public GameObject banner;
	/// <summary>
	/// The rect of the gui texture pixelInset
	/// </summary>
	protected Rect rect = new Rect ();
	/// <summary>
	/// Game Object that belongs to CutScene
	/// Awake functionality
	/// </summary>
	protected virtual void Awake(){
		// The cinematic survives scene loads and is removed only when _Play finishes.
		DontDestroyOnLoad (gameObject);
		// An object tagged "GUI Camera" with a Camera must exist, or Awake throws.
		guiCam = GameObject.FindGameObjectWithTag ("GUI Camera").GetComponent <Camera>();
		CalculateRect ();
	}

	/// <summary>
	/// This holds the popup created by HasConversationException while StartConversation waits for
	/// it.
	/// </summary>
	private GameObject mExceptionGO = null;

    /// <summary>
    /// Starts the cinematic play sequence. Destroys itself when finished.
    /// </summary>
	IEnumerator _Play(){
		// Play runs on GameManager, not on this object. Coroutines stop when their MonoBehaviour's
		// object is destroyed, so _Play itself also runs there, which lets it log and reset
		// LevelManager after the Destroy below.
		yield return GameManager.Instance.StartCoroutine (Play ());

		// Finished
		Destroy (gameObject);
		Debug.Log("PLAY FINISHED!");
		// This returns LevelManager to idle only after the cinematic has been destroyed.
		LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
	}

    /// <summary>
    /// Calls _Play.
    /// This is being called to play the scene when the scene is loaded.
    /// </summary>
	protected virtual void Start(){
		// _Play is started on GameManager so it keeps running after this object is destroyed at
		// the end.
		GameManager.Instance.StartCoroutine (_Play ());
	}

    /// <summary>
    /// Waits for the conversation to finish before returning
    /// Use this in coroutines
    /// yield return StartCoroutine(WaitForConversation());
    /// </summary>
	public IEnumerator WaitForConversation(){
		while (currentConversation != null)
			yield return null;
	}

    /// <summary>
    /// If there is an active conversation, check its input
    /// </summary>
    public virtual void CheckInput()
    {
        if (currentConversation != null)
        {
            currentConversation.CheckInput();
        }
    }

    /// <summary>
    /// Recalculates the Rect 
    /// </summary>
	protected virtual void Update(){
		// rect is recomputed every frame so the next movie or fade uses the current value.
		CalculateRect ();
	}

    /// <summary>
    /// Starts the conversation and waits for it to finish. The conversation is marked as a special case,
    /// so it will not deactivate LevelManager after it is done. Because you will be calling cinematics after it,
    /// letting them worry about that will cause a race condition.
    /// If the conversation is shown as a popup instead, waits for the popup to close.
    /// </summary>
    /// <returns>The conversation.</returns>
    /// <param name="index">Index.</param>
    protected IEnumerator StartConversation(string index){
	    if (HasConversationException (index)) {
		// Unity's overloaded null check turns true once the popup object is destroyed, so this
		// waits for the popup to close. The field itself is never cleared here.
		while (mExceptionGO != null) {
			yield return null;
		}
		yield break;
	    }

        Conversation tmp_conversation = Manager<ConversationData, ConversationManager>.Instance.Get(index);
        tmp_conversation.Start();
        GameObject convGO = (GameObject)Instantiate(GameManager.Instance.ConversationWindow);
        currentConversation = convGO.GetComponent<UnityConversation>();

        // specialCase keeps the window from deactivating LevelManager when the conversation ends.
        // This cinematic handles that in _Play.
        currentConversation.specialCase = true;
        currentConversation.CurrentConversation = tmp_conversation;

		// The window's component compares equal to null once its object is destroyed, and that
		// ends the wait. WaitForConversation relies on the same thing.
		while (currentConversation != null) {
			yield return null;
		}
	}

	/// <summary>
	/// Determines if a dialogue has a draw when complete feature. A drawing exception usually possesses a large amount of code for special cases. This includes when a dialogue is complete, draw a certain drawing is completed based off the previous drawing.
	/// </summary>
	/// <returns><c>true</c> if this instance has conversation exception the specified index; otherwise, <c>false</c>.</returns>
	private bool HasConversationException(string index) {
		Conversation tmp_conversation = Manager<ConversationData, ConversationManager>.Instance.Get(index);
		// A conversation whose primary NPC has no name is shown as a user message popup instead of
		// a conversation window.
		if (tmp_conversation.PrimaryNPC.Name == "")
		{
			mExceptionGO = Instantiate(Resources.Load("UI/UserFeedback/UserMessagePopup") as GameObject) as GameObject;
			UserMessagePopup userFeedPop = mExceptionGO.GetComponentInChildren<UserMessagePopup>();
			userFeedPop.Set(tmp_conversation);
			return true;
		}
		else if(tmp_conversation.PrimaryNPC.Name == "StoryBot1") {
			// Each StoryBot name picks a fixed drawing asset index. The index is set per branch
			// and is not derived from the name's number.
			mExceptionGO = Instantiate(Resources.Load("UI/UserFeedback/storybook") as GameObject) as GameObject;
			StoryPopup storyBookObj = mExceptionGO.GetComponentInChildren<StoryPopup>();
			storyBookObj.SetDrawingAsset(0);
			storyBookObj.Set(tmp_conversation);
			return true;
		}
		else if(tmp_conversation.PrimaryNPC.Name == "StoryBot2") {
			mExceptionGO = Instantiate(Resources.Load("UI/UserFeedback/storybook") as GameObject) as GameObject;
			StoryPopup storyBookObj = mExceptionGO.GetComponentInChildren<StoryPopup>();
			storyBookObj.SetDrawingAsset(1);
			storyBookObj.Set(tmp_conversation);
			return true;
		}
		else if(tmp_conversation.PrimaryNPC.Name == "StoryBot3") {
			mExceptionGO = Instantiate(Resources.Load("UI/UserFeedback/storybook") as GameObject) as GameObject;
			StoryPopup storyBookObj = mExceptionGO.GetComponentInChildren<StoryPopup>();
			storyBookObj.SetDrawingAsset(2);
			storyBookObj.Set(tmp_conversation);
			return true;
		}
		else if(tmp_conversation.PrimaryNPC.Name == "StoryBot4") {
			mExceptionGO = Instantiate(Resources.Load("UI/UserFeedback/storybook") as GameObject) as GameObject;
			StoryPopup storyBookObj = mExceptionGO.GetComponentInChildren<StoryPopup>();
			storyBookObj.SetDrawingAsset(4);
			storyBookObj.Set(tmp_conversation);
			return true;
		}
		else if(tmp_conversation.PrimaryNPC.Name == "StoryBot5") {
			mExceptionGO = Instantiate(Resources.Load("UI/UserFeedback/storybook") as GameObject) as GameObject;
			StoryPopup storyBookObj = mExceptionGO.GetComponentInChildren<StoryPopup>();
			storyBookObj.SetDrawingAsset(5);
			storyBookObj.Set(tmp_conversation);
			return true;
		}
		else if(tmp_conversation.PrimaryNPC.Name == "StoryBot6") {
			mExceptionGO = Instantiate(Resources.Load("UI/UserFeedback/storybook") as GameObject) as GameObject;
			StoryPopup storyBookObj = mExceptionGO.GetComponentInChildren<StoryPopup>();
			storyBookObj.SetDrawingAsset(3);
			storyBookObj.Set(tmp_conversation);
			return true;
		}
		// Any other NPC name falls through to the normal conversation window.
		return false;
	}
	
	/// <summary>
	/// Plays the movie and waits for time
	/// </summary>
	/// <returns>The movie.</returns>
	/// <param name="guitex">Guitex.</param>
	/// <param name="time">Time.</param>
	protected IEnumerator PlayMovie(GUITexture guitex, float time){
		PlayMovie (guitex);
		yield return new WaitForSeconds (time);
	}
	
	/// <summary>
	/// Plays the movie
	/// </summary>
	/// <param name="guitex">Guitex.</param>
	protected void PlayMovie(GUITexture guitex){
		guitex.pixelInset = rect;
		guitex.enabled = true;
		(guitex.texture as MovieTexture).Play ();
	}
	
	/// <summary>
	/// Stops the movie.
	/// </summary>
	/// <param name="guitex">Guitex.</param>
	protected void StopMovie(GUITexture guitex){
		guitex.enabled = false;
		(guitex.texture as MovieTexture).Stop ();
	}

	/// <summary>
	/// Fades the gui movie1 out to gui movie2 
	/// </summary>
	/// <param name="mov1">gui Movie1.</param>
	/// <param name="mov2">To movie 2.</param>
	/// <param name="color">Color to fade to.</param>
	protected IEnumerator Fade (GUITexture mov1, GUITexture mov2, Color color)
	{
		// FadeOut covers the screen with whiteFade and stops mov1. FadeIn then starts mov2 and
		// uncovers it, so the switch happens behind the overlay.
		yield return StartCoroutine (FadeOut(mov1, color));
		yield return StartCoroutine (FadeIn(mov2, color));
	}
	
	/// <summary>
	/// Fades from the whiteFade gui texture object to transparency
	/// </summary>
	/// <param name="color">Color.</param>
	protected IEnumerator FadeIn (Color color)
	{
		whiteFade.color = color;
		whiteFade.pixelInset = rect;
		whiteFade.animation.Play ("GUITextureFadeIn", PlayMode.StopAll);
		// The wait is scaled by the clip speed. A 2 s clip at speed 0.5 waits 4 s.
		yield return new WaitForSeconds (whiteFade.animation ["GUITextureFadeIn"].length 
		                               / whiteFade.animation ["GUITextureFadeIn"].speed);

		// whiteFade is disabled so it no longer draws over the scene. FadeOut(Color) enables it
		// again.
		whiteFade.enabled = false;
	}

		

	/// <summary>
	/// Fades from the whiteFade gui texture object to transparency with a custom time parameter
	/// </summary>
	/// <param name="color">Color.</param>
	/// <param name="time">How long it should take to fade</param>
	protected IEnumerator FadeIn (Color color, float time)
	{
		// The speed stays set on the clip state, so later FadeIn(Color) calls also use it. The
		// wait is length / speed, which is length * time: with a 2 s clip and time 3, the wait is
		// 6 s.
		whiteFade.animation ["GUITextureFadeIn"].speed = 1 / time;
		yield return StartCoroutine (FadeIn (color));
	}
	
	/// <summary>
	/// Fades in a GUITexture
	/// </summary>
	/// <returns>The in.</returns>
	/// <param name="mov">Movie</param>
	protected IEnumerator FadeIn(GUITexture mov)
	{
		mov.pixelInset = rect;
		mov.animation.Play ("GUITextureFadeIn", PlayMode.StopAll);
		yield return new WaitForSeconds (mov.animation ["GUITextureFadeIn"].length);
		
		mov.enabled = false;
	}
	
	/// <summary>
	/// Plays a movie and fades it in
	/// </summary>
	/// <returns>The in.</returns>
	/// <param name="mov">Mov.</param>
	/// <param name="color">Color.</param>
	protected IEnumerator FadeIn(GUITexture mov, Color color)
	{
		// The movie starts under the overlay before the overlay fades away.
		PlayMovie (mov);
		yield return StartCoroutine(FadeIn (color));
	}

	/// <summary>
	/// Fades out a GUITexture
	/// </summary>
	/// <returns>The out.</returns>
	/// <param name="mov">Mov.</param>
	protected IEnumerator FadeOut(GUITexture mov)
	{
		mov.enabled = true;
		mov.pixelInset = rect;
		mov.animation.Play ("GUITextureFadeOut", PlayMode.StopAll);
		yield return new WaitForSeconds (mov.animation ["GUITextureFadeOut"].length);
	}
	
	/// <summary>
	/// Fades out to whiteFade GUITexture object (matching device size) 
	/// </summary>
	/// <returns>The out.</returns>
	/// <param name="color">Color.</param>
	/// <param name="time">Time that it takes to fade out</param>
	protected IEnumerator FadeOut (Color color, float time)
	{
		whiteFade.animation ["GUITextureFadeOut"].speed = 1 / time;
		yield return StartCoroutine (FadeOut (color));
	}

	/// <summary>
	/// Fades the whiteFade GUITexture object (matching device size) out
	/// </summary>
	/// <returns>The out.</returns>
	/// <param name="color">Color.</param>
	protected IEnumerator FadeOut (Color color)
	{
		whiteFade.color = color;
		whiteFade.enabled = true;
		whiteFade.pixelInset = rect;
		whiteFade.animation.Play ("GUITextureFadeOut", PlayMode.StopAll);
		yield return new WaitForSeconds (whiteFade.animation ["GUITextureFadeOut"].length
		                                 / whiteFade.animation ["GUITextureFadeOut"].speed);
	}

    /// <summary>
    /// Fades out a GUITexture, then stops the movie.
    /// </summary>
    /// <param name="color">Color.</param>
    /// <param name="mov">Mov.</param>
    protected IEnumerator FadeOut (GUITexture mov, Color color)
	{
		// The overlay covers the screen before the movie stops, so the stop is not seen.
		yield return StartCoroutine (FadeOut (color));
		StopMovie (mov);
	}
	
	/// <summary>
	/// Plays the GUITexture movie and waits for it to finish
	/// </summary>
	/// <returns>The and wait.</returns>
	/// <param name="mov">Mov.</param>
	protected IEnumerator PlayAndWait(GUITexture mov)
	{
		PlayMovie (mov);
		yield return StartCoroutine(WaitForEndOfMovie(mov));
	}
	
	/// <summary>
	/// Waits for end of movie.
	/// </summary>
	/// <returns>The for end of movie.</returns>
	/// <param name="mov">Mov.</param>
	protected IEnumerator WaitForEndOfMovie(GUITexture mov)
	{
		MovieTexture movText = mov.texture as MovieTexture;
		// A movie with loop on never stops playing, so this waits forever unless loop is off.
		while (movText.isPlaying)
			yield return null;
		mov.enabled = false;
	}
	
	/// <summary>
	/// Waits for end of loop.
	/// </summary>
	/// <returns>The for end of loop.</returns>
	/// <param name="mov">Mov.</param>
	protected IEnumerator WaitForEndOfLoop(GUITexture mov)
	{
		(mov.texture as MovieTexture).loop = false;
		// Loop is turned off so that isPlaying goes false at the end of the current pass. It is
		// turned back on afterwards.
		yield return StartCoroutine(WaitForEndOfMovie(mov));
		(mov.texture as MovieTexture).loop = true;
	}
	
	/// <summary>
	/// Waits for end of loop and then starts something else playing
	/// </summary>
	/// <returns>The for end of loop and start.</returns>
	/// <param name="mov">Mov.</param>
	/// <param name="otherMov">Other mov.</param>
	protected IEnumerator WaitForEndOfLoopAndStart(GUITexture mov, GUITexture otherMov)
	{
		PlayMovie (mov);
		// mov plays for one frame and then stays paused and enabled while otherMov finishes its
		// loop.
		yield return null;
		(mov.texture as MovieTexture).Pause ();
		yield return StartCoroutine(WaitForEndOfLoop(otherMov));
	}

	/// <summary>
	/// Fades the text.
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="text">Text.</param>
	/// <param name="fadeTo">The alpha percentage to fade to, must be between 0 and 1</param>
	protected IEnumerator FadeText(GUIText text, float fadeTo)
	{
		float time = 0;
		Color fadeFrom = text.material.color;
		Color fadeToColor = text.material.color;
		fadeToColor.a = fadeTo;
		// time counts seconds, so the fade takes about one second whatever the frame rate.
		// Color.Lerp clamps time above 1.
		while (time <= 1) {
			time += Time.deltaTime;
			text.material.color = Color.Lerp (fadeFrom, fadeToColor, time);
			yield return null;
		}
		// This sets the exact target in case the last step stopped short of it.
		text.material.color = fadeToColor;
	}

}
