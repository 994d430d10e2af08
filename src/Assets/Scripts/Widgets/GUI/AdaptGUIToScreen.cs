/*
 * Sizes the attached GUIGraphic to cover the whole screen when it starts, then recomputes its clip
 * bounds for that size.
 */
using UnityEngine;

[RequireComponent(typeof(GUIGraphic))] 
public class AdaptGUIToScreen : MonoBehaviour 
{ 	
    void Start() 
    {     
        GUIGraphic guiGraphic = GetComponent<GUIGraphic>(); 
     	
        // Make the rect fill an ScreenXScreenY sized rectangle 
        Vector2 lowerLeft, upperRight;
		// Screen point (0, height) is the top-left corner and (width, 0) is the bottom-right
		// corner, so the y values run the opposite way to the variable names.
		lowerLeft=guiGraphic.renderCamera.ScreenToWorldPoint(new Vector3(0,Screen.height,0))-transform.position;
		upperRight=guiGraphic.renderCamera.ScreenToWorldPoint(new Vector3(Screen.width,0,0))-transform.position;
		// Both sizes are rounded up, so an x span from -4.3 to 4.3 gives a width of 9.
		guiGraphic.SetSize(Mathf.Ceil(upperRight.x-lowerLeft.x),Mathf.Ceil(lowerLeft.y-upperRight.y));
		
        // Calculate clip bounds         
        guiGraphic.CalculateBounds();
    } 
} 
