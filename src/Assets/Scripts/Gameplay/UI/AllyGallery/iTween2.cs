using UnityEngine;

// The iTween 2 call form (target, value, time) over the project's iTween.
public static class iTween2
{
	public static void FadeTo(GameObject target, float alpha, float time)
	{
		iTween.fadeTo(target, time, null, alpha);
	}
}
