/*
 * One conversation choice, selectable by mouse or key. SetChoice binds a Choice, shows its text
 * with no line limit, and hooks mouse enter and exit to recolor it and mouse up to select it.
 * Selecting runs the choice's Activate before reporting its Id through choiceDelegate.
 */
using UnityEngine;

public class UnityConversationChoice:MonoBehaviour
{
	#region Delegates
	public delegate void ChoiceDoneDelegate (int choice); 
	#endregion
	
	#region Field
	public ChoiceDoneDelegate choiceDelegate;	
	public TextFieldMesh text;
	public Choice choice;
	#endregion
	
	#region Method
	public void SetChoice (Choice ch)
	{
		choice = ch;
		text.SetMaxLines (int.MaxValue);
		text.SetText (choice.Text);	
		text.onMouseUpDelegate = OnChoiceDone;
		text.onMouseEnterDelegate = OnChoiceMouseEnter;
		text.onMouseExitDelegate = OnChoiceMouseExit;
	}
	#endregion
	
	#region Event
	void OnChoiceMouseEnter()
	{
		this.text.SetColor(new Color(0f, 0.255f, 0.510f));
	}
	
	void OnChoiceMouseExit()
	{
		this.text.SetColor(Color.black);
	}
	
	void OnChoiceDone()
	{		
		choice.Activate();
		if (choiceDelegate != null)
			choiceDelegate (choice.Id);
	}
	
	public void CheckInput () 
	{
		if (Input.GetKeyDown (choice.Key))
			OnChoiceDone ();
	} 
	#endregion
}
