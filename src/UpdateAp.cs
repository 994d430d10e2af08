using UnityEngine;

// The action-point globe of the battle HUD: one orb lit per action point left
public class UpdateAp : MonoBehaviour
{
	public Controller mPlayer;
	public AudioClip orbSound;
	public GameObject[] mOrbs;

	void Update()
	{
		if (mPlayer == null || mOrbs == null)
			return;
		// With 2 points and 5 orbs, orbs 0 and 1 are lit and 2 to 4 are off.
		for (int i = 0; i < mOrbs.Length; i++)
			mOrbs[i].active = i < mPlayer.ActionPoint;
	}
}
