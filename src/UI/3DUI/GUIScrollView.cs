/*
 * Only links a scroll view to its vertical scrollbar and has no behaviour.
 */
using UnityEngine;

public class GUIScrollView : MonoBehaviour
{
	public GUIScrollbar verticalScrollbar;
}
