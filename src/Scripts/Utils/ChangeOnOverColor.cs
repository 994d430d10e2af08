/*
 * Tints the child TextMesh's material with InterfaceLink.instance colors, using the hover color
 * while the pointer is over the object and the normal color otherwise, on enable and after level
 * loads.
 */
using UnityEngine;

/**
 * It will change the color of the text on mouse hover
 * */
public class ChangeOnOverColor : MonoBehaviour
{
	private TextMesh button;
	
	public bool isProfileButton = false;
	
	void Awake()
	{
		button = GetComponentInChildren<TextMesh>();
		// Calling the exit handler directly sets the normal color before any hover.
		OnMouseExit();
	}
	
	private void OnMouseEnter()
	{
		button.renderer.material.color = InterfaceLink.instance.overColor;
	}
	
	private void OnMouseExit()
	{
		button.renderer.material.color = InterfaceLink.instance.normalColor;
	}
	
	private void OnEnable()
	{
		button.renderer.material.color = InterfaceLink.instance.normalColor;
	}
	
	private void OnLevelWasLoaded()
	{
		button.renderer.material.color = InterfaceLink.instance.normalColor;
	}
}
