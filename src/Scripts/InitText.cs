using UnityEngine;

// The two lines of the initiative text of the battle screen
public class InitText : MonoBehaviour
{
	/// <summary>
	/// Both meshes come from the inspector; this class only holds them.
	/// </summary>
	public TextMesh mainText;
	public TextMesh upperText;
}
