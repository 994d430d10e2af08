/*
 * Loads a Texture2D from Resources by name, or null otherwise.
 */
using UnityEngine;

public static class UnityHelper
{
	public static Texture2D GetTexture(string name)
	{
		return Resources.Load(name, typeof(Texture2D)) as Texture2D;
	}
}
