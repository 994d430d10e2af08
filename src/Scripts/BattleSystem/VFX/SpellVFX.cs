using UnityEngine;
using System.Collections;

// The spell prefab of an attack or an effect: it hits (the effect is applied) then goes away
public class SpellVFX : MonoBehaviour
{
	public bool IsCasting = true;
	public float mHitTime = 0.5f;
	public float mLifeTime = 1f;

	private Character mOwner;

	public void SetOwner(Character owner)
	{
		mOwner = owner;
	}

	void Start()
	{
		StartCoroutine(Play());
	}

	private IEnumerator Play()
	{
		if (IsCasting)
			mOwner.StartCastingAnimation();
		yield return new WaitForSeconds(mHitTime);
		if (IsCasting)
		{
			// a melee's hit is the attack clip's own (its event), as for a poker-hand attack
			if (mOwner.currentActionAnime != Character.ATTACK01)
				mOwner.ApplyDmg();
			mOwner.AttackFinish();
		}
		yield return new WaitForSeconds(Mathf.Max(mLifeTime - mHitTime, 0f));
		Destroy(transform.root.gameObject);
	}
}
