using UnityEngine;

// The name of a side on the battle HUD
public class UpdatePlayerName : MonoBehaviour
{
	public TextMesh mText;

	/// <summary>
	/// UserFeedback calls this when its Controller is set.
	/// </summary>
	public void SetName(string name)
	{
		mText.text = name;
	}
}
