using UnityEngine;

/// <summary>
/// A Bezier curve whose control points are the waypoints; it starts at the first and ends at the last.
/// </summary>
public class BezierPath : MonoBehaviour {
	public BezierWaypoint[] waypoints;
	
	public Vector3 GetPointAtTime(float t) {
		Vector3[] points = new Vector3[waypoints.Length];
		for (int i = 0; i < points.Length; i++)
			points[i] = waypoints[i].Position;
		// Each pass lerps neighbouring points until one is left. For example, 3 waypoints take two
		// passes. An empty array throws.
		for (int n = points.Length - 1; n > 0; n--)
			for (int i = 0; i < n; i++)
				points[i] = Vector3.Lerp(points[i], points[i + 1], t);
		return points[0];
	}
}
