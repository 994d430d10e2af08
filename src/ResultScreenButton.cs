/*
 * Wires this object's button click to the battle result screen's quit handler.
 */
using UnityEngine;

public class ResultScreenButton : MonoBehaviour {

	void Awake () {
		GetComponent<UnityButton>().SetButtonClickedDelegate(BattleValue.Instance.resultScreen.OnQuit);
	}
}
