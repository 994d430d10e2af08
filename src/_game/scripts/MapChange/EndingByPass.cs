/*
 * Runs the ending in steps: StartPart1 and StartPart3 play camera clips, StartPart2 sends the
 * conversation to a scene, and StartPart3 registers StartPart4 as the credits' end callback before
 * starting them, so StartPart4 moves the credits out of view and switches to the ending cut-scene.
 */
using UnityEngine;

public class EndingByPass : MonoBehaviour {
	public GameObject  cameraGroup;
	public Credits   creditGroup;
	public GameObject  blank;
	
	void Start() {
		creditGroup.mOnTimer = false;
	}
	
	public void StartPart1() {
		cameraGroup.animation.Play("Nexus03_camera_Ending_Part01");
	}
	
	public void StartPart2() {
		Manager<ConversationData, ConversationManager>.Instance.GoToScene("132adfdcf1ac5d3641a543aae1b4d343");
	}
	
	public void StartPart3() {
		cameraGroup.animation.Play("Nexus03_camera_Ending_Part02");
		creditGroup.endCreditCallBack = StartPart4;
		creditGroup.StartCredit();
	}
	
	public void StartPart4() {
		creditGroup.gameObject.transform.Translate(0.0f, 5000.0f, 0.0f);
		LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_CutScene), GameManager.Instance.EndingCutscene);
	}
	
}
