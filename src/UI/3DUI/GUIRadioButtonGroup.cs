/*
 * On Awake, collects its buttons, from the inspector or else from its children with inactive ones
 * included, and gives each a back reference. A click selects that button by index, updates every
 * button and calls the optional delegate. Index -1 clears the selection.
 */
using System;
using UnityEngine;

/// <summary>
/// A set of GUIRadioButtons of which at most one is selected.
/// </summary>
public class GUIRadioButtonGroup : MonoBehaviour
{
	public GUIRadioButton[] mGUIRadioButtons;

	GUIButton.SpriteButtonClicked mButtonClicked;
	int mCurrentSelection = -1;

	void Awake()
	{
		if (mGUIRadioButtons == null || mGUIRadioButtons.Length == 0)
			mGUIRadioButtons = GetComponentsInChildren<GUIRadioButton>(true);
		foreach (GUIRadioButton button in mGUIRadioButtons)
			button.mGroup = this;
	}

	public void SetButtonClickedDelegate(GUIButton.SpriteButtonClicked del)
	{
		mButtonClicked = del;
	}

	public void OnRadioButtonClicked(GUIRadioButton button)
	{
		// A button not in the array gives index -1, so every button is deselected.
		ToggleSelection(Array.IndexOf(mGUIRadioButtons, button));
		if (mButtonClicked != null)
			mButtonClicked();
	}

	public void ToggleSelection(int index)
	{
		// An out-of-range index is stored as is and leaves every button unselected.
		mCurrentSelection = index;
		for (int i = 0; i < mGUIRadioButtons.Length; i++)
			mGUIRadioButtons[i].SetSelected(i == index);
	}

	public int GetCurrentSelection()
	{
		return mCurrentSelection;
	}

	public void ResetCurrentSelection()
	{
		ToggleSelection(-1);
	}

	public void SetActiveRecursively(bool state)
	{
		foreach (GUIRadioButton button in mGUIRadioButtons)
			button.gameObject.SetActiveRecursively(state);
	}
}
