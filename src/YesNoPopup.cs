/*
 * Two-button confirmation popup in which Yes runs acceptDelegate and No runs cancelDelegate.
 * Either button may be absent, and keyboard shortcuts are handled in PopUpCheckInput.
 */
using UnityEngine;

public class YesNoPopup : IPopUp
{
	public GUIButton yesButton;
	public GUIButton noButton;
	public TextFieldMesh textfield;
	public TextMesh labelText;
	public bool deleteOnClose = true;
	public bool closeOnClick  = true;
	
	protected override void Start( )
	{
		mFlagsContainer = PopUpFlagsContainer.OnAllFlags;
		if( yesButton != null )
		{
			yesButton.SetButtonClickedDelegate(OnYesClicked);			
		}

		if( noButton != null )
		{
			noButton.SetButtonClickedDelegate(OnNoClicked);
		}
	}
	
	public void Set(string label, string text)
	{
		labelText.text = label;
		textfield.SetText( text );
	}
	
	public override void PopUpCheckInput()
	{
		// Keys count only on their release frame and only for an active button: Space or Return
		// for Yes, and Escape for No while the left mouse button is not held.
		if( yesButton != null && yesButton.gameObject.active )
		{
			if( Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp( KeyCode.Return ) )
			{
				OnYesClicked();
			}
		}

		if( noButton != null && noButton.gameObject.active )
		{
			if( Input.GetKeyUp(KeyCode.Escape) && !Input.GetMouseButton(0) )
			{
				OnNoClicked();
			}
		}
		
	}
	
	public void OnYesClicked()
	{
		// A click is ignored while Escape, Space or Return is held down. On a key's release frame
		// GetKey is already false, so the shortcuts still pass.
		if( !( Input.GetKey( KeyCode.Escape ) || Input.GetKey( KeyCode.Space ) || Input.GetKey( KeyCode.Return ) ) )
		{
			// With closeOnClick, the popup closes before the delegate runs.
			if( closeOnClick )
			{
				OnClosed(System.EventArgs.Empty);
			}

			if( acceptDelegate != null )
			{
				acceptDelegate();
			}
		}
	}
	
	public void OnNoClicked()
	{
		if( !( Input.GetKey( KeyCode.Escape ) || Input.GetKey( KeyCode.Space ) || Input.GetKey( KeyCode.Return ) ) )
		{
			if( closeOnClick )
			{
				OnClosed(System.EventArgs.Empty);
			}

			if( cancelDelegate != null )
			{
				cancelDelegate();
			}
		}
	}
	
	public override void OnRealClose (System.EventArgs ea)
	{
		// deleteOnClose selects the base close handling, and otherwise only Closing runs.
		if( deleteOnClose )
		{
			base.OnRealClose (ea);
		}
		else
		{
			Closing(ea);
		}
	}
}
