/*
 * Lays out the category buttons in a row beside the Category object, in the editor as well as in
 * play. Start turns child GUIText black, and Update re-places the buttons every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class InventoryCategory : MonoBehaviour {

	public GameObject[] mButtons;
	public GameObject Category;
	// Use this for initialization
	void Start () {
		GUIText[] texts = GetComponentsInChildren<GUIText>();
		int length = texts.Length;
		for(int i = 0; i < length; i ++ ){
			GUIText t = texts[i];
			t.material.color = Color.black;
		}
		CalculateButtonPosition();
	}
	
	public void CalculateButtonPosition(){
		Camera cam = Camera.mainCamera;
		Vector2 vect = cam.ScreenToViewportPoint(new Vector3(InventoryValue.Instance.CategoryButtonTexture.width,InventoryValue.Instance.CategoryButtonTexture.height));
		for(int i = 0; i < mButtons.Length; i ++){
			// Button i sits at Category x + offset*(i+1) + i button widths in viewport units: i=0
			// is one offset to the right, and i=1 is two offsets plus one width.
			var vector = new Vector3(Category.transform.position.x + InventoryValue.Instance.CategoryButtonsOffset * (i+1) + vect.x * i, Category.transform.position.y+InventoryValue.Instance.CategoryButtonsOffsetY,1);
			vector.z = 1f; 
			mButtons[i].transform.position = vector;
		}
	}
	
	void Update(){
		CalculateButtonPosition();
	}
}
