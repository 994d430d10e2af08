// Stand-in for the Unity engine (UnityEngine), written for this project: colliders keep their shape; nothing is ever hit.
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		internal Vector3 extents { get { return size * 0.5f; } }
		public Vector3 max { get { return center + extents; } }
	}

	public struct RaycastHit
	{
		public Collider collider { get { return null; } }
		public Rigidbody rigidbody { get { return null; } }
		public Transform transform { get { return null; } }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
	}

	public sealed class Rigidbody : Component
	{
		public bool useGravity = true, isKinematic;
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		/// <summary>
		/// The layer mask is ignored here, unlike Unity, which tests only colliders on the masked
		/// layers.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
	}
}
