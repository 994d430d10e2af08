/*
 * Only holds the scrollbar's slider thumb and has no behaviour.
 */
using UnityEngine;

public class GUIScrollbar : MonoBehaviour
{
	public Thumb slider;
}
