/*
 * A component with an empty mouse-up handler and no state.
 */
using UnityEngine;

public class CategoryButton : MonoBehaviour {
	void OnMouseUp(){
	}

}
