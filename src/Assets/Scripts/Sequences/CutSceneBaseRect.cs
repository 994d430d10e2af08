using UnityEngine;

public abstract partial class CutSceneBase : MonoBehaviour {
	/// <summary>
	/// Makes the rect (the pixelInset of the movies and of the white fade) fill the screen
	/// </summary>
	protected void CalculateRect(){
		rect = new Rect (0, 0, Screen.width, Screen.height);
	}
}
