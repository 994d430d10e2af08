/*
 * Wraps an NPCData. The constructor loads a texture and two materials from Resources once, while
 * the names are localized on every read.
 */
using UnityEngine;

public class NPC
{
	private NPCData mData;
	private Texture2D mTexture;
	private Material mMaterial;
	private Material mMaterial2;

	public NPC(NPCData data)
	{
		mData = data;
		// Resources.Load with "as" gives null when the asset is missing or of another type, so
		// these fields may be null.
		mTexture = Resources.Load(data.Texture, typeof(Texture2D)) as Texture2D;
		mMaterial = Resources.Load(data.NpcTexture, typeof(Material)) as Material;
		mMaterial2 = Resources.Load(data.AtlNpcTexture, typeof(Material)) as Material;
	}

	public NPCData Data
	{
		get { return mData; }
	}

	public string Name
	{
		get { return StringTable.Instance.GetString(mData.LocaleName); }
	}

	public string AltName
	{
		get { return StringTable.Instance.GetString(mData.LocaleAltName); }
	}

	public Texture2D Texture
	{
		get { return mTexture; }
	}

	public Material Material
	{
		get { return mMaterial; }
	}

	public Material Material2
	{
		get { return mMaterial2; }
	}

	public bool HasWares
	{
		get { return mData.Wares.Count > 0; }
	}
}
