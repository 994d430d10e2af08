using System.Collections;
using UnityEngine;

/// <summary>
/// MovieCutScene is the cinematic of a movie object (GameManager's IntroMovie, WolfPriestMovie, InterventionMovie, EndingCutscene, or a cut scene loaded by its name):
/// it fades in on its movie, plays it to its end, runs its conversation if it has one, then fades out.
/// </summary>
public class MovieCutScene : CutSceneBase {
	/// <summary>
	/// The movie (its texture a MovieTexture), gets the movie in inspector
	/// </summary>
	public GUITexture movie;
	/// <summary>
	/// Id of the conversation run after the movie, empty if none
	/// </summary>
	public string conversation = "";

	/// <summary>
	/// Fades in on the movie from white, waits for its end, runs the conversation, fades out to white
	/// </summary>
	protected override IEnumerator Play () {
		yield return StartCoroutine (FadeIn (movie, Color.white));
		yield return StartCoroutine (PlayAndWait (movie));
		if (!string.IsNullOrEmpty (conversation))
			yield return StartCoroutine (StartConversation (conversation));
		yield return StartCoroutine (FadeOut (movie, Color.white));
	}
}
