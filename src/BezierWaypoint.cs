/*
 * A BezierPath control point placed at its transform's world position.
 */
using UnityEngine;

public class BezierWaypoint : MonoBehaviour {
	public bool visible = true;
	public bool positionLocked;
	
	public Vector3 Position {
		get { return transform.position; }
	}
}
