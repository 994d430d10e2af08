/*
 * A sprite that, unless one is set, takes its render camera on Awake: the GUICamera's camera, else
 * the main camera. It exposes its material's main texture. CalculateBounds builds a world rect
 * centered on the sprite's position from its width and height.
 */
using UnityEngine;

public class GUIGraphic : SpriteBase
{
	public Camera renderCamera;
	public float width = 1f;
	public float height = 1f;
	public Rect bounds;

	public Texture2D Texture
	{
		get { return renderer.material.mainTexture as Texture2D; }
		set { renderer.material.mainTexture = value; }
	}

	protected virtual void Awake()
	{
		if (renderCamera == null)
		{
			GUICamera guiCamera = FindObjectOfType(typeof(GUICamera)) as GUICamera;
			renderCamera = guiCamera != null ? guiCamera.camera : Camera.main;
		}
	}

	public void SetSize(float w, float h)
	{
		// SetSize leaves bounds stale; CalculateBounds must run afterwards.
		width = w;
		height = h;
	}

	public void CalculateBounds()
	{
		// At position (10,5) with size 2×4, the rect starts at x 9, y 3 and is 2 wide and 4 high.
		bounds = new Rect(transform.position.x - width * 0.5f, transform.position.y - height * 0.5f, width, height);
	}
}
