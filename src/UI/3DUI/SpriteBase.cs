/*
 * Keeps a tint color and copies it onto the renderer's material when one exists.
 */
using UnityEngine;

public class SpriteBase : MonoBehaviour
{
	public delegate void SpriteMouseDelegate();

	public Color color = Color.white;

	public void SetColor(Color c)
	{
		color = c;
		if (renderer != null)
			renderer.material.color = c;
	}
}
