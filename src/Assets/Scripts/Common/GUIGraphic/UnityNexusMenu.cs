/*
 * Connects four nexus buttons to handlers and hides the leave indicator. Each handler does nothing
 * while a save-and-quit is running or a pop-up is queued. If the nexus has an automatic
 * conversation pending, the handler jumps to that conversation scene, clears the flag and stops
 * there. Only otherwise does it perform its own action: open the inventory substate, the quit
 * pop-up outside the tutorial, the quest log, or the nexus quit.
 */
using UnityEngine;

public class UnityNexusMenu : MonoBehaviour 
{
	public GUIButton inventoryButton;
	public GUIButton questlogButton;
	public GUIButton openButton;
	public GUIButton leaveButton;
	public GameObject leaveIndicator;
	
	/// <summary>
	/// Runs once per instance; every button field and the leave indicator must be assigned, or a
	/// NullReferenceException is thrown here.
	/// </summary>
	void Awake()
	{
		inventoryButton.SetButtonClickedDelegate(OpenInventory);
		questlogButton.SetButtonClickedDelegate(OpenQuestLog);
		openButton.SetButtonClickedDelegate(OpenMenu);
		leaveButton.SetButtonClickedDelegate(LeaveNexus);
		
		leaveIndicator.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Opens the inventory.
	/// </summary>
	private void OpenInventory()
	{
		if(LevelManager.Instance.IsSavingAndQuitting)
			return;

		// Killing two birds with ones stone.
		if(LevelManager.Instance.HasPopUpQueued)
			return;
			
		// A pending automatic conversation takes priority over the button's own action, so the
		// first click only starts the conversation and a second click is needed to reach the
		// action.
		if(UnityNexus.Instance.HasAutoConversation)
		{
			Manager<ConversationData, ConversationManager>.Instance.GoToScene(UnityNexus.Instance.autoConversationId);
			
			UnityNexus.Instance.HasAutoConversation = false;
			return;
		}

		LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Inventory));
	}
	
	/// <summary>
	/// Opens the menu.
	/// </summary>
	private void OpenMenu()
	{
		if(LevelManager.Instance.IsSavingAndQuitting)
			return;


		// Killing two birds with ones stone.
		if(LevelManager.Instance.HasPopUpQueued)
			return;
		
		if(UnityNexus.Instance.HasAutoConversation)
		{
			Manager<ConversationData, ConversationManager>.Instance.GoToScene(UnityNexus.Instance.autoConversationId);
			
			UnityNexus.Instance.HasAutoConversation = false;
			return;
		}
		
		Debug.Log ("UnityNexusMenu - OpenMenu Is in Tutorial = " + LevelManager.Instance.isInTutorial);
		// In the tutorial the quit pop-up is suppressed, so a click here only logs.
		if(!LevelManager.Instance.isInTutorial)
		{
			IPopUp.Create<QuitPopup>();
		}
	}
	
	/// <summary>
	/// Opens the quest log.
	/// </summary>
	private void OpenQuestLog()
	{
		if(LevelManager.Instance.IsSavingAndQuitting)
			return;


		// Killing two birds with ones stone.
		if(LevelManager.Instance.HasPopUpQueued)
			return;
			
		if(UnityNexus.Instance.HasAutoConversation)
		{
			Manager<ConversationData, ConversationManager>.Instance.GoToScene(UnityNexus.Instance.autoConversationId);
			
			UnityNexus.Instance.HasAutoConversation = false;
			return;
		}
		
		// The newly created pop-up is filled with the player's quest logs straight away.
		IPopUp.Create<QuestLogPopup>().SetQuestLog( LevelManager.Instance.Player.QuestLogs );	
	}
	
	private void LeaveNexus()
	{
		if(LevelManager.Instance.IsSavingAndQuitting)
			return;


		// Killing two birds with ones stone.
		if(LevelManager.Instance.HasPopUpQueued)
			return;
			
		if(UnityNexus.Instance.HasAutoConversation)
		{
			Manager<ConversationData, ConversationManager>.Instance.GoToScene(UnityNexus.Instance.autoConversationId);
			
			UnityNexus.Instance.HasAutoConversation = false;
			return;
		}
		
		UnityNexus.Instance.OnQuitClicked();
	}
}
