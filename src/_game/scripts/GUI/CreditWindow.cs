/*
 * Credits screen: ShowWindow activates it and plays the enter clip, EnterAnimFinished spawns the
 * credit text and starts it, and Back or Escape plays the leave clip and destroys that text. The
 * spawned object is kept in a field so the hide path can destroy it.
 */
using System.Xml.Serialization;

using UnityEngine;

public class CreditWindow : MonoBehaviour {
	public GUIButton backButton;		 // "Back" button
	private GameObject credits;
	
	void Awake() {
		// Hide gameobject
		gameObject.SetActiveRecursively(false);
		
		// Set delegates
		backButton.SetButtonClickedDelegate(BackDelegate);
	}
	
	// Show window
	public void ShowWindow() {
		gameObject.SetActiveRecursively(true);
		// Rewinding to time 0 makes the enter clip replay in full each time the window is
		// reopened.
		gameObject.animation["credits_enter"].time = 0;
		gameObject.animation.Play("credits_enter");
	}
	
	public void HideWindow() {
		InterfaceLink.instance.SetButtonsActive(true);
		gameObject.animation.Play("credits_leave");
		Object.Destroy(credits);
	}
	
	public void BackDelegate() {
		HideWindow();
	}
	
	public void EnterAnimFinished() {
		gameObject.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		credits = Instantiate(Resources.Load("UI/Credits/credit_text")) as GameObject;
		credits.gameObject.transform.position = new Vector3(
			credits.gameObject.transform.position.x, 
			credits.gameObject.transform.position.y, 
			2.0f);
		credits.SetActiveRecursively(true);
		credits.GetComponentInChildren<Credits>().StartCredit();
	}
	
	void OnGUI() {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			BackDelegate();
		}
	}
}
