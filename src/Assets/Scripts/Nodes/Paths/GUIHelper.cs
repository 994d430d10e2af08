/*
 * Draws polylines in OnGUI with a lazily made 1×1 white texture. Each segment is stretched to its
 * length, rotated about its start point and tinted through GUI.color.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GUIHelper
{
	static Texture2D sLineTexture;

	/// <summary>
	/// Draws (in OnGUI) the segments joining the points, one pixel wide.
	/// </summary>
	public static void DrawLines(List<Vector3> points, Color color)
	{
		if (sLineTexture == null)
		{
			sLineTexture = new Texture2D(1, 1);
			sLineTexture.SetPixel(0, 0, Color.white);
			sLineTexture.Apply();
		}
		Color oldColor = GUI.color;
		Matrix4x4 oldMatrix = GUI.matrix;
		GUI.color = color;
		// With fewer than two points, nothing is drawn.
		for (int i = 1; i < points.Count; i++)
		{
			Vector2 a = points[i - 1], b = points[i];
			// For a=(0,0) and b=(0,10) the angle is 90°, so the 10-pixel-long strip lies along the
			// segment.
			GUIUtility.RotateAroundPivot(Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg, a);
			GUI.DrawTexture(new Rect(a.x, a.y, (b - a).magnitude, 1f), sLineTexture);
			// The matrix is restored after each segment so rotations do not add up.
			GUI.matrix = oldMatrix;
		}
		GUI.color = oldColor;
	}
}
