/*
 * Holds one public Rect, set in the Inspector, on a GameObject that Unity forces to carry a
 * Camera.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GUICamera : MonoBehaviour {

    public Rect maxResolution;
}
