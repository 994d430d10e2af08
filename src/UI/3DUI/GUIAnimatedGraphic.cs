/*
 * A GUIGraphic subclass that adds no members.
 */
using UnityEngine;

public class GUIAnimatedGraphic : GUIGraphic
{
}
