// Stand-in for iTween (a Unity tweening plugin, its 1.x API and the 2.x FadeTo), written for this project: the tweens that the project calls,
// run over frames by an iTween component on the target (applied at once when time and delay are 0).
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EasingType { easeOutExpo, easeInOutExpo }
	public enum LoopType { none }

	float mTime, mDelay, mElapsed;
	EasingType? mEasing;
	Func<Action<float>> mSetup;
	Action<float> mApply;

	public static void fadeTo(GameObject target, float? fadeTime, float? delay, float? alpha) { fadeTo(target, fadeTime, delay, alpha, null); }
	public static void FadeTo(GameObject target, float alpha, float time) { fadeTo(target, time, null, alpha); }
	public static void fadeTo(GameObject target, float? fadeTime, float? delay, float? alpha, EasingType? transition)
	{
		float to = alpha ?? 0f;
		Run(target, fadeTime, delay, transition, () => Fade(target, null, to));
	}
	// From the given alpha (0 if none) back to the object's own, which is set at once.
	public static void fadeFrom(GameObject target, float? fadeTime, float? delay, float? alpha)
	{
		List<float> own = Alphas(target);
		Fade(target, null, alpha ?? 0f)(1f);
		Run(target, fadeTime, delay, null, () => Fade(target, own, 0f));
	}

	public static void moveTo(GameObject target, float? time, float? delay, Vector3 position, EasingType? transition)
	{
		Transform t = target.transform;
		Run(target, time, delay, transition, () => { Vector3 from = t.localPosition; return u => t.localPosition = Vector3.Lerp(from, position, u); });
	}
	public static void moveToBezier(GameObject target, float? time, float? delay, List<Vector3> bezier)
	{
		Transform t = target.transform;
		Run(target, time, delay, null, () => { Vector3[] p = Path(t.localPosition, bezier); return u => t.localPosition = PointOnPath(p, u); });
	}
	public static void moveToBezierWorld(GameObject target, float? time, float? delay, EasingType? transition, string onComplete, object onCompleteParams,
		GameObject onCompleteTarget, LoopType? loopType, bool? orientToPath, float? lookSpeed, Vector3[] bezier)
	{
		Transform t = target.transform;
		Run(target, time, delay, transition, () => { Vector3[] p = Path(t.position, bezier); return u => t.position = PointOnPath(p, u); });
	}

	// To the given local euler angles; an axis left null keeps its angle. Each angle turns the short way.
	public static void rotateTo(GameObject target, float? time, float? delay, float? x, float? y, float? z)
	{
		Transform t = target.transform;
		Run(target, time, delay, null, () =>
		{
			Vector3 from = t.localEulerAngles;
			Vector3 to = new Vector3(x ?? from.x, y ?? from.y, z ?? from.z);
			return u => t.localEulerAngles = new Vector3(Turn(from.x, to.x, u), Turn(from.y, to.y, u), Turn(from.z, to.z, u));
		});
	}

	static void Run(GameObject target, float? time, float? delay, EasingType? easing, Func<Action<float>> setup)
	{
		if ((time ?? 1f) <= 0f && (delay ?? 0f) <= 0f) { setup()(1f); return; }
		iTween tween = target.AddComponent<iTween>();
		tween.mTime = time ?? 1f; tween.mDelay = delay ?? 0f; tween.mEasing = easing; tween.mSetup = setup;
	}

	void Update()
	{
		mElapsed += Time.deltaTime;
		if (mElapsed < mDelay) return;
		if (mSetup == null) { Destroy(this); return; } // a copy made by Instantiate: the tween is not copied
		if (mApply == null) mApply = mSetup();
		float t = mTime <= 0f ? 1f : Mathf.Clamp01((mElapsed - mDelay) / mTime);
		mApply(Ease(t));
		if (t >= 1f) Destroy(this);
	}

	float Ease(float t)
	{
		if (t <= 0f || t >= 1f) return t;
		switch (mEasing)
		{
			case EasingType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
			case EasingType.easeInOutExpo: return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
			default: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2 * t + 2, 3) / 2f; // iTween's default, easeInOutCubic
		}
	}

	static float Turn(float from, float to, float u)
	{
		float d = Mathf.Repeat(to - from + 180f, 360f) - 180f;
		return from + d * u;
	}

	static Vector3[] Path(Vector3 start, IList<Vector3> points)
	{
		List<Vector3> p = new List<Vector3>(points);
		if (p.Count == 0 || p[0] != start) p.Insert(0, start);
		return p.ToArray();
	}
	// A Catmull-Rom curve through every point of the path.
	static Vector3 PointOnPath(Vector3[] p, float u)
	{
		int n = p.Length - 1;
		if (n < 1) return p[0];
		int i = Math.Min((int)(u * n), n - 1);
		float s = u * n - i;
		Vector3 a = p[Math.Max(i - 1, 0)], b = p[i], c = p[i + 1], d = p[Math.Min(i + 2, n)];
		return 0.5f * (2f * b + (c - a) * s + (2f * a - 5f * b + 4f * c - d) * (s * s) + (3f * b - a - 3f * c + d) * (s * s * s));
	}

	// The alphas of the colours that a fade changes: the materials of the object's and its children's renderers, GUITextures and GUITexts.
	static List<float> Alphas(GameObject target)
	{
		List<float> alphas = new List<float>();
		EachColor(target, c => { alphas.Add(c.a); return c; });
		return alphas;
	}
	static Action<float> Fade(GameObject target, List<float> toEach, float to)
	{
		List<float> from = Alphas(target);
		return u =>
		{
			int i = 0;
			EachColor(target, c => { if (i < from.Count && (toEach == null || i < toEach.Count)) c.a = Mathf.Lerp(from[i], toEach != null ? toEach[i] : to, u); i++; return c; });
		};
	}
	static void EachColor(GameObject target, Func<Color, Color> change)
	{
		foreach (Renderer r in target.GetComponentsInChildren<Renderer>(true)) if (r.material != null) r.material.color = change(r.material.color);
		foreach (GUITexture g in target.GetComponentsInChildren<GUITexture>(true)) g.color = change(g.color);
		foreach (GUIText g in target.GetComponentsInChildren<GUIText>(true)) if (g.material != null) g.material.color = change(g.material.color);
	}
}
