/*
 * Tracks the pointer over one button: enter, exit and press swap the texture when one is set.
 * Release restores the normal texture and, unless the pointer left after the press, calls the up
 * delegate, buttonClicked and onButtonClicked in that order, then plays the click sound. Sounds
 * stay silent when isPlaySound is off, GameManager is missing or sounds are cut.
 */
using System;
using UnityEngine;

/// <summary>
/// A GUIGraphic answering the mouse: hover/down textures, delegates and the menu button sounds (as UnityButton).
/// </summary>
public class GUIButton : GUIGraphic
{
	public delegate void SpriteButtonClicked();

	public SpriteButtonClicked buttonClicked = null;

	public SpriteMouseDelegate onMouseUpDelegate = null,
	onMouseEnterDelegate = null,
	onMouseOverDelegate = null,
	onMouseExitDelegate = null;

	public event EventHandler onButtonClicked;

	public bool isPlaySound = true;

	public Texture2D normalAnim;
	public Texture2D hoverAnim;
	public Texture2D mouseDownAnim;

	// Set when the pointer leaves the button: a press released off it is no click
	protected bool mPointerLeft;

	protected virtual void OnMouseEnter()
	{
		mPointerLeft = false;
		if (hoverAnim != null)
			Texture = hoverAnim;
		if (onMouseEnterDelegate != null)
			onMouseEnterDelegate();
		PlaySound("Universal_Menu_Button_Mouseover");
	}

	protected virtual void OnMouseOver()
	{
		if (onMouseOverDelegate != null)
			onMouseOverDelegate();
	}

	protected virtual void OnMouseExit()
	{
		mPointerLeft = true;
		if (normalAnim != null)
			Texture = normalAnim;
		if (onMouseExitDelegate != null)
			onMouseExitDelegate();
	}

	protected virtual void OnMouseDown()
	{
		mPointerLeft = false;
		if (mouseDownAnim != null)
			Texture = mouseDownAnim;
	}

	protected virtual void OnMouseDrag()
	{
	}

	protected virtual void OnMouseUp()
	{
		if (normalAnim != null)
			Texture = normalAnim;
		// A press whose pointer left and came back still counts as a click, since OnMouseEnter
		// clears the flag.
		if (mPointerLeft)
			return;
		if (onMouseUpDelegate != null)
			onMouseUpDelegate();
		if (buttonClicked != null)
			buttonClicked();
		if (onButtonClicked != null)
			onButtonClicked(this, EventArgs.Empty);
		PlaySound("Universal_Menu_Button_Mouseclick");
	}

	public void SetButtonClickedDelegate(SpriteButtonClicked del)
	{
		buttonClicked = del;
	}

	void PlaySound(string name)
	{
		// The clip is loaded by name on every call.
		if (isPlaySound && GameManager.Instance != null && !SoundManager.Instance.CUTSOUNDS)
			GameManager.Instance.UICamera.audio.PlayOneShot(Resources.Load(name, typeof(AudioClip)) as AudioClip);
	}
}
