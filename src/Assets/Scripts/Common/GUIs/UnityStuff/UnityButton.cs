/*
 * Swaps the renderer's main texture as the mouse enters, leaves, presses and releases over this
 * object. Hover and click sounds play through the UI camera's audio source unless sounds are cut.
 * A release invokes one click delegate, which SetButtonClickedDelegate replaces rather than adds
 * to.
 */
using UnityEngine;

/// <summary>
/// Class to handle button events, including mouse over, mouse click, etc. Also handles animation of the button.
/// </summary>
public class UnityButton: MonoBehaviour 
{	
	public delegate void SpriteButtonClicked();
	
	public SpriteButtonClicked buttonClicked = null;
	
	public Texture2D normalAnim;
	public Texture2D hoverAnim;
	public Texture2D mouseDownAnim;
	
    protected void OnMouseEnter()
    {
		// A texture left unassigned keeps whatever texture is currently shown.
		if(hoverAnim != null)
		{
			renderer.material.mainTexture = hoverAnim;
		}
		
		if(!SoundManager.Instance.CUTSOUNDS)
			GameManager.Instance.UICamera.audio.PlayOneShot(Resources.Load("Universal_Menu_Button_Mouseover", typeof(AudioClip)) as AudioClip);
    }
    
    protected void OnMouseExit()
    {
		if(normalAnim != null)
		{
			renderer.material.mainTexture = normalAnim;
		}
    }
	
    protected void OnMouseDown()
    {
		if(mouseDownAnim != null)
		{
			renderer.material.mainTexture = mouseDownAnim;
		}
    }

    protected void OnMouseUp()
    {	
		if(normalAnim != null)
		{
			renderer.material.mainTexture = normalAnim;
		}
		
		// The delegate fires on any release after a press on this object, even if the pointer has
		// moved off it.
		if(buttonClicked != null)
        {
			buttonClicked();
        }
		
		if(!SoundManager.Instance.CUTSOUNDS)
			GameManager.Instance.UICamera.audio.PlayOneShot(Resources.Load("Universal_Menu_Button_Mouseclick", typeof(AudioClip)) as AudioClip);
    }
	
	public void SetButtonClickedDelegate( SpriteButtonClicked del )
	{
		buttonClicked = del;
	}
}
