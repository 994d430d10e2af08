using UnityEngine;

public static class Bezier
{
	/// <summary>
	/// Point at t (0..1) of the quadratic Bezier curve from a to b with control point ctrl.
	/// </summary>
	public static Vector2 QBlerp(Vector2 a, Vector2 ctrl, Vector2 b, float t)
	{
		return Vector2.Lerp(Vector2.Lerp(a, ctrl, t), Vector2.Lerp(ctrl, b, t), t);
	}
}
