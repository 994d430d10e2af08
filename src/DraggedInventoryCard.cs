/*
 * Lets an object be dragged with the left mouse button in the GUI camera's view, keeping the
 * grabbed point under the cursor and the object's distance from the camera unchanged. Mouse down
 * starts the drag, mouse drag moves the object, and mouse up ends the drag.
 */
using UnityEngine;

public class DraggedInventoryCard : MonoBehaviour {
	public InventoryCard.InventoryPosition postionType;
	public InventoryCard draggedCard;
	
	private Vector3 mScreenSpace;
	private Vector3 mOffset;
	
	private Vector3 mCurrentScreenSpace;
	
	private Vector3 mLastPosition;
	
	private bool beingDragged;
	
	private Camera renderCamera;
	
	private void Awake(){
		// The camera comes from the object tagged "GUI Camera" rather than from an inspector
		// field.
		renderCamera = GameObject.FindGameObjectWithTag("GUI Camera").camera;
	}
	
	public void OnBeginDrag(){
		beingDragged = true;
		Vector3 temp =  renderCamera.WorldToScreenPoint(transform.position);
		mScreenSpace = temp;
		mCurrentScreenSpace =temp;
		mCurrentScreenSpace.z = mScreenSpace.z;
		mLastPosition = transform.position;
		// mOffset is the gap between the object and the cursor's world point at the object's
		// screen depth, so the object does not jump to centre on the cursor.
		mOffset = transform.position - renderCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mScreenSpace.z));
	}
	
	public void OnMouseDown(){
		if(Input.GetMouseButtonDown(0)){
			OnBeginDrag();
		}
	}
	
	public void OnMouseUp(){
		if(Input.GetMouseButtonUp(0))
			beingDragged = false;
	}
	
	public void OnMouseDrag(){
		if(beingDragged){
			mCurrentScreenSpace.y = Input.mousePosition.y;
			mCurrentScreenSpace.x = Input.mousePosition.x;
			
			transform.position = renderCamera.ScreenToWorldPoint(mCurrentScreenSpace) + mOffset;
		}
	}
	
}
