/*
 * Last tutorial step: it pauses, then returns the level to the menu state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndTutorial : Tutorial
{
	public override IEnumerator BeforeTutorial()
	{
		yield return new WaitForSeconds(5);
	}

	public override IEnumerator AfterActivation(int i)
	{
		// Menu switch happens three seconds after activation.
		yield return new WaitForSeconds(3);
		LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu) );
	}
}
