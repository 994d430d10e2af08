/*
 * A lazily created singleton mapping each AnimationTypes value and key to a prefab id, filled by
 * Preload from the editor XML. GetAnimationID preloads on first use and returns MissingAsset for
 * any unknown or null key.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

// The prefab names of the battle animations, by kind and key (a runic type, HP, LOCK...),
// read from /Editor/Animations/animation[@type,@key,@id] of the editor document.
public class AnimationRepo
{
	public const string MissingAsset = "MissingAsset";

	private static AnimationRepo sInstance;
	private Dictionary<AnimationTypes, Dictionary<string, string>> mAnimations;

	public static AnimationRepo Instance
	{
		get
		{
			if (sInstance == null)
				sInstance = new AnimationRepo();
			return sInstance;
		}
	}

	public void Preload()
	{
		// Every enum value gets an empty inner dictionary first, so mAnimations[type] never
		// throws, even without XML.
		mAnimations = new Dictionary<AnimationTypes, Dictionary<string, string>>();
		foreach (AnimationTypes type in System.Enum.GetValues(typeof(AnimationTypes)))
			mAnimations.Add(type, new Dictionary<string, string>());

		XmlElement root = (XMLHelper.editorDocument != null) ? XMLHelper.GetEditorElement("Animations") : null;
		// Without the editor document or element, the map stays empty and every lookup yields
		// MissingAsset.
		if (root == null)
			return;
		foreach (XmlElement node in root.SelectNodes("animation"))
		{
			AnimationTypes type = XMLHelper.QueryEnumAttribute<AnimationTypes>(node, "type");
			// Assigning through the indexer means a later entry with the same type and key
			// replaces the earlier one.
			mAnimations[type][XMLHelper.QueryAttribute(node, "key")] = XMLHelper.QueryAttribute(node, "id");
		}
	}

	public string GetAnimationID(AnimationTypes type, string key)
	{
		if (mAnimations == null)
			Preload();
		string id;
		// The null check is needed because TryGetValue throws on a null key.
		if (key != null && mAnimations[type].TryGetValue(key, out id))
			return id;
		return MissingAsset;
	}
}
