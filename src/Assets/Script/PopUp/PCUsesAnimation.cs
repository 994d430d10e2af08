/*
 * Component exposing one animated graphic, assignable in the inspector.
 */
using UnityEngine;

public class PCUsesAnimation : MonoBehaviour
{
    public GUIAnimatedGraphic mAnimation;
}
