/*
 * Connects three map buttons to handlers that open the inventory, the quest log popup or the quit
 * popup. Each handler first returns while saving and quitting, during a dialog substate, or when
 * the tutorial flag is set but the player is not on the tutorial map. It then acts only if the map
 * icon is still, the transition is done and the icon's node has no pending action.
 */
using UnityEngine;

public class UnityMapMenu : MonoBehaviour 
{
	public GUIButton inventoryButton;
	public GUIButton questlogButton;
	public GUIButton menuButton;
	
	void Awake()
	{
		// Delegates are set in Awake, so all three button fields must be assigned before this
		// object wakes.
		inventoryButton.SetButtonClickedDelegate(OpenInventory);
		questlogButton.SetButtonClickedDelegate(OpenQuestLog);
		menuButton.SetButtonClickedDelegate(OpenMenu);
	}
	
	/// <summary>
	/// Opens the inventory.
	/// </summary>
	private void OpenInventory()
	{
		if(LevelManager.Instance.IsSavingAndQuitting)
			return;

		if(LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Dialog))
			return;	
					
		if(GameManager.Instance.isTutorial && !LevelManager.Instance.Player.isTutorialMap)
			return;
		
		if(!UnityMap.Instance.icon.IsMoving && TransitionManager.Instance.isDone && !UnityMap.Instance.icon.CurrentNode.HasActionToActivate())
		{
			Debug.Log("OPEN INVENTORY");
			
			// In the tutorial, this button advances the object tagged as the inventory tutorial
			// instead of opening the inventory. The quest log and menu buttons do nothing then.
			if(LevelManager.Instance.isInTutorial)
			{
				Tutorial tutorial = GameObject.FindGameObjectWithTag("Inventory Tutorial").GetComponent<Tutorial>();
				tutorial.Next();
			}
			else
				LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Inventory));
		}
	}
	
	/// <summary>
	/// Opens the quest log.
	/// </summary>
	private void OpenQuestLog()
	{
		if(LevelManager.Instance.IsSavingAndQuitting)
			return;

		if(LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Dialog))
			return;
				
		if(GameManager.Instance.isTutorial && !LevelManager.Instance.Player.isTutorialMap)
			return;
		
		if(!UnityMap.Instance.icon.IsMoving && TransitionManager.Instance.isDone && !UnityMap.Instance.icon.CurrentNode.HasActionToActivate() && !LevelManager.Instance.isInTutorial)
		{
			IPopUp.Create<QuestLogPopup>().SetQuestLog( LevelManager.Instance.Player.QuestLogs );	
		}
	}
	
	/// <summary>
	/// Opens the menu.
	/// </summary>
	private void OpenMenu()
	{
		if(LevelManager.Instance.IsSavingAndQuitting)
			return;

		if(LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Dialog))
			return;			
		
		if(GameManager.Instance.isTutorial && !LevelManager.Instance.Player.isTutorialMap)
			return;
		
		if(!UnityMap.Instance.icon.IsMoving && TransitionManager.Instance.isDone && !UnityMap.Instance.icon.CurrentNode.HasActionToActivate() && !LevelManager.Instance.isInTutorial)
		{
			IPopUp.Create<QuitPopup>();
		}
	}
}
