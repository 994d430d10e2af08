using UnityEngine;

/// <summary>
/// A GUIButton of a GUIRadioButtonGroup: a click selects it in its group; the selected one keeps its pressed texture.
/// </summary>
public class GUIRadioButton : GUIButton
{
	[HideInInspector]
	public GUIRadioButtonGroup mGroup;
	bool isSelected;

	public void SetSelected(bool selected)
	{
		isSelected = selected;
		Texture2D tex = selected ? mouseDownAnim : normalAnim;
		if (tex != null)
			Texture = tex;
	}

	/// <summary>
	/// A selected button ignores hover so its pressed texture stays.
	/// </summary>
	protected override void OnMouseEnter()
	{
		if (!isSelected)
			base.OnMouseEnter();
	}

	protected override void OnMouseExit()
	{
		if (!isSelected)
			base.OnMouseExit();
	}

	protected override void OnMouseUp()
	{
		// The base call resets the texture to normal. Selecting afterwards puts the pressed
		// texture back.
		base.OnMouseUp();
		if (mPointerLeft)
			return;
		// Without a group, a click only selects. Nothing here ever deselects the button.
		if (mGroup != null)
			mGroup.OnRadioButtonClicked(this);
		else
			SetSelected(true);
	}
}
