/*
 * Conversation data manager that also hands out runtime Conversation objects by id and opens one
 * in the dialog sub state.
 */
using System.Collections.Generic;

public class ConversationManager : Manager<ConversationData, ConversationManager>
{
	private Dictionary<string, Conversation> mConversations = new Dictionary<string, Conversation>();

	public new Conversation Get(string id)
	{
		return GetInstance(id, mConversations);
	}

	/// Shows the conversation in the dialog sub state.
	public void GoToScene(string id)
	{
		LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Dialog), Get(id));
	}
}
