/*
 * Pairs an item with a recorded layer, position and colour.
 */
using UnityEngine;

public class SelectorItem<T>
{
	public T		item;
	public int		lastLayer;
	public Vector3	lastPosition;
	public Color	lastColor;
}
