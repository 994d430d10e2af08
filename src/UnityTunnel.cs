/*
 * Holds the two map nodes joined by a tunnel.
 */
using UnityEngine;

public class UnityTunnel : MonoBehaviour {
	[HideInInspector]
	public UnityNode[] nodes = new UnityNode[2];
}
