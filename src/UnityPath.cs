/*
 * Draws and drives one edge between two map nodes. Awake registers the edge with both end nodes
 * and takes the straight-line distance between them as its length. Start looks up the matching
 * logic path, but only when neither end has a tunnel. GoTo and GetNextPointAtTime move a traveller
 * along the bezier curve in either direction. Each frame Update polls the logic path's hidden and
 * reveal flags, and Hide and UnHide then add a masking LineRenderer or wipe it away.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Object = UnityEngine.Object;

public class UnityPath : BaseUnityPath {
	public static Vector3 offset = new Vector3(0,0,0);
	
	[HideInInspector]
	public PathType type;
	[HideInInspector]
	public BezierPath bezierPath;
	
	Path path;
	LineRenderer blockRenderer;
	bool hidden = false;
	
	private void Awake() {
		if (bezierPath == null) {
			bezierPath = GetComponent<BezierPath>();
		}
		// Each non-null node records this edge. Length is the straight chord between the two end
		// nodes, not the curve's length, so GoTo's speed is scaled by the chord.
		if (mNodes != null) {
			Array.ForEach(mNodes, node => {if (node != null) node.AddPath(this); });
			this.Length = Vector3.Distance(Nodes[0].transform.position, Nodes[1].transform.position);
		}
	}
	
	/// <summary>
	/// If path stays null, because an end has a tunnel or the first node's logic Node is unset,
	/// IsVisible reports true and Update does nothing.
	/// </summary>
	private void Start() {
		if (Nodes[0] != null && Nodes[1] != null) {
			if (!((UnityNode)Nodes [0]).HasTunnel && !((UnityNode)Nodes [1]).HasTunnel) {
				if(((UnityNode)Nodes[0]).Node != null) path = ((UnityNode)Nodes [0]).Node.GetPath (((UnityNode)Nodes [1]).Node);
			}
		}
	}
	
	public Vector3 GoTo(ref float percent, float speed, UnityNode fromNode, UnityNode toNode) {
		// Progress is speed over chord length. For example, with speed 5, Length 10 and deltaTime
		// 0.02, percent grows by 0.01 each frame.
		percent = percent + speed * Time.deltaTime / this.Length;
		return GetNextPointAtTime(percent, fromNode, toNode);
	}
	
	public Vector3 GetNextPointAtTime(float percent, UnityNode fromNode, UnityNode toNode) {
		// Leaving from Nodes[0] walks the curve forward, and leaving from the other end walks it
		// backward. Percent is capped at 1, so 1.2 from Nodes[1] maps to time 0.
		return bezierPath.GetPointAtTime(Nodes[0] == fromNode ? Mathf.Min(1, percent) : (1 - Mathf.Min(1, percent)));
	}

	public void ReplaceNodes() {
		if (bezierPath != null && bezierPath.waypoints != null && bezierPath.waypoints.Length > 0) {
			for (int i = 0; i < bezierPath.waypoints.Length; i++) {
				// The end waypoints are pinned to the node positions, hidden and locked, and only
				// the inner waypoints stay editable. With a single waypoint only this branch runs.
				if (i == 0) {
					bezierPath.waypoints[i].visible = false;
					bezierPath.waypoints[i].positionLocked = true;
					if (bezierPath.waypoints[i].transform.position != Nodes[0].transform.position)
						bezierPath.waypoints[i].transform.position = Nodes[0].transform.position;
				} else if (i == bezierPath.waypoints.Length - 1) {
					bezierPath.waypoints[i].visible = false;
					bezierPath.waypoints[i].positionLocked = true;
					if (bezierPath.waypoints[i].transform.position != Nodes[1].transform.position)
						bezierPath.waypoints[i].transform.position = Nodes[1].transform.position;
				} else {
					bezierPath.waypoints[i].visible = true;
					bezierPath.waypoints[i].positionLocked = false;
				}
			}
		}
	}
	
	public override bool IsVisible ()
	{
		return path == null || !path.IsHidden;
	}
	
	private void Update() {
		if (path != null) {
			path.Data.CheckEvents (Event_CheckType.ALWAYS);
			// The hidden field starts false, so a path that is already hidden gets its mask on the
			// first Update.
			if (path.IsHidden != hidden) {
				hidden = path.IsHidden;
				if (hidden) {
					Hide ();
				} else {
					UnHide ();
				}
			} else if(path.RevealIt) {
				if(TransitionManager.Instance.isDone && LevelManager.Instance.CurrentState.GetType() == typeof(LevelManager_State_Map)) {
					path.RevealIt = false;
					UnHide ();
				} else {
					Hide ();
				}
			}
		}
	}
	
	public void Hide() {
		if (blockRenderer == null) {
			blockRenderer = gameObject.AddComponent<LineRenderer>();
			// The mask uses 10 segments per waypoint. For example, 3 waypoints give 30 segments
			// and 31 vertices, sampled at times spaced 1/30 apart.
			int count = bezierPath.waypoints.Length * 10;
			float add = 1.0f / count;
			
			blockRenderer.SetVertexCount(count + 1); 
			blockRenderer.SetWidth(0.25f, 0.25f);
			for (int i = 0; i <= count; i++)
				blockRenderer.SetPosition(i, bezierPath.GetPointAtTime(add * i));

			blockRenderer.renderer.material = Resources.Load("Sprite mask") as Material;
		}
	}
	
	public void UnHide() {
		// UnHide always ends with the mask removed. If none exists yet, one is built first so the
		// coroutine has a renderer to shrink.
		if (blockRenderer != null) {
			StartCoroutine(_UnHide());
		} else {
			Hide ();
			StartCoroutine (_UnHide());
		}
	}
	
	public IEnumerator _UnHide() {
		// This count matches Hide's vertex count. Spacing the steps 0.5/count apart makes the wipe
		// last about half a second, whatever the waypoint count.
		int count = bezierPath.waypoints.Length * 10 + 1;
		float add = 0.5f / count;
		
		while (TransitionManager.Instance.isDone == false || LevelManager.Instance.HasPopUp || LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Dialog))
			yield return null;
		
		// Dropping vertices from the end makes the mask retract from the Nodes[1] end back toward
		// Nodes[0].
		for (int i = count; i >= 0; i--) {
			blockRenderer.SetVertexCount(i);
			yield return new WaitForSeconds(add);
		}
		
		// Destroying the component makes blockRenderer compare equal to null in Unity, so a later
		// Hide builds a new mask.
		Destroy(blockRenderer);
	}
}
