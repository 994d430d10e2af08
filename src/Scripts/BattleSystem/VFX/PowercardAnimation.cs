using UnityEngine;
using System.Collections;

// The card sliding in before a power card acts; at its end the character casts
public class PowercardAnimation : MonoBehaviour
{
	public float mDuration = 0.5f;

	private Character mOwner;

	public void SetParams(Character owner)
	{
		mOwner = owner;
		StartCoroutine(Play());
	}

	private IEnumerator Play()
	{
		yield return new WaitForSeconds(mDuration);
		mOwner.ActivatePowercard();
		Destroy(transform.root.gameObject);
	}
}
