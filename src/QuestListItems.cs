/*
 * A list entry showing a quest's name; a click on its button passes that quest to the parent as
 * the selection.
 */
using UnityEngine;

public class QuestListItems : MonoBehaviour 
{
	public QuestLogPopup parent;
	Quest quest;
	public GUIButton button;
	public TextFieldMesh textField;
	
	public void SetQuest(Quest q)
	{
		quest = q;
		textField.Text = StringTable.Instance.GetString(q.Name);
		Debug.Log("Adding Delegate!!!");
		button.SetButtonClickedDelegate(OnMouseUp);
	}
	
	void OnMouseUp()
	{
		Debug.Log("ON MOUSE UP");
		parent.SetSelectedQuest(quest);
	}
}
