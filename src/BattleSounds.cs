using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Battle sounds.
/// It's a collection of all sounds in the battle system.
/// I put them in a collection to be able to replace them without megashit coding it.
/// </summary>
/// 
/// mSounds[index].
/// index:
/// 0 = click on card sound
/// 
public class BattleSounds : MonoBehaviour
{
	public static BattleSounds Instance;

	public List<GameObject> Sounds;
	
	// Use this for initialization
	void Awake ()
	{
		// Set on each Awake, so the last instance to wake is the one kept.
		Instance = this;
	}
}
