/*
 * Shows a finished quest's name, summary and a portrait, and on acceptance archives the quest,
 * grants its loot and closes. Awake binds the child widgets by path, and Start fills them, but
 * only if quest was set through SetQuest before Start runs. The OK button and the Space, Return
 * and Escape keys all lead to OnAcceptClicked.
 */
using UnityEngine;

public class CompleteQuestPopUp : IPopUp
{
	public TextFieldMesh title;
	public TextFieldMesh titleShadow;
	public TextFieldMesh questCompleteDescription;
	public GUIGraphic portrait;
	
	public GUIButton acceptButton;

	public Quest quest;
	
	public GameObject powercardPrefab;
	public GUIScrollView scrollview;
	
	public AudioClip popupSound;
	
	/// <summary>
	/// Lets OnAcceptClicked run only once, even when a key and a click both arrive.
	/// </summary>
	private bool activated;
	
	protected override void Awake ()
	{
		base.Awake ();
		mFlagsContainer = PopUpFlagsContainer.QuestWindowFlags;
		SetComponent(out title, "questTitle", "Scrollview All", "Items" );
		SetComponent(out titleShadow, "questTitleShadow", "Scrollview All", "Items" );
		SetComponent(out questCompleteDescription, "questInfoText",  "Scrollview All", "Items");
		SetComponent(out portrait, "Portrait",  "Scrollview All", "Items", "Portrait_Frame");
		SetComponent(out acceptButton, "Ok Button");
		SetComponent(out scrollview, "Scrollview All");
	}
	
	protected override void Start( )
	{
		activated = false;
		
		// The named interface sound always plays, and popupSound plays on the UI camera only when
		// CUTSOUNDS is false.
		SoundManager.Instance.PlaySound("Interface/Quest_Objectives_Completed_but_not_Archived_", false);
		if( !SoundManager.Instance.CUTSOUNDS )
		{
			 GameManager.Instance.UICamera.audio.PlayOneShot( popupSound );
		}

		acceptButton.SetButtonClickedDelegate(OnAcceptClicked);
		
		if (quest != null)
		{
			title.Text = StringTable.Instance.GetString(quest.Name);
			titleShadow.Text = title.Text;
			questCompleteDescription.SetText( StringTable.Instance.GetString( quest.Summary ));

	
			// The portrait comes from the finisher NPC if one is set. Otherwise, if the first
			// condition is WINBATTLE, it shows the opponent's picture. Failing that, it uses the
			// giver from the player's quest log when NPCGiver is empty, or else NPCGiver. Indexing
			// [0] requires at least one condition.
			if (string.IsNullOrEmpty(quest.NPCFinisher))
			{
				if( quest.ConditionList[0].Type == QuestConditionType.WINBATTLE)
				{
					// Params[0] is looked up as battle data, whose AvatarId gives the avatar whose
					// PreBattlePicture names a Material under Resources. A null load falls back to
					// "_flagMA Sprite".
					Material oppmat = Resources.Load(Manager<AvatarData, AvatarManager>.Instance.GetData (Manager<BattleData, BattleManager>.Instance.GetData(quest.ConditionList[0].Params[0]).AvatarId).PreBattlePicture) as Material;
					if( oppmat == null )
					{
						oppmat = Resources.Load("_flagMA Sprite") as Material;
					}
					portrait.renderer.material = oppmat;
				}
				else if( string.IsNullOrEmpty( quest.NPCGiver ) )
				{
					portrait.renderer.material = (Manager<NPCData, NPCManager>.Instance.Get(LevelManager.Instance.Player.QuestLogs.Get(quest.Id).QuestGiver).Material);
				}
				else
				{
					portrait.renderer.material = (Manager<NPCData, NPCManager>.Instance.Get(quest.NPCGiver).Material);
				}
			}
			else
			{
				portrait.renderer.material = (Manager<NPCData, NPCManager>.Instance.Get(quest.NPCFinisher).Material);
			}
			portrait.renderer.material.shader = Shader.Find("Transparent/Vertex Colored");
			
		}

	}
	
	
	public void OnAcceptClicked()
	{
		if( !activated )
		{
			activated = true;
			// The quest is archived and its loot is granted before OnClosed, and the delegate runs
			// last.
			quest.QuestStatus = QuestStatusType.ARCHIVED;
			quest.GiveLoot();
			OnClosed(System.EventArgs.Empty);

			// For this one quest id, any acceptDelegate set by the caller is replaced by the full
			// ending, and the finished flags are set before EndGameAchievement.
			if (quest.Id == "dd3def5b20473bfc76c6337517638bff")
			{
				acceptDelegate = StartEndingSequence;
				LevelManager.Instance.Player.mFinishedTheGame = true;
				GameManager.Instance.Profiles.Current.mPlayerStats.finished=true;
				GameManager.Instance.Profiles.Current.mPlayerStats.EndGameAchievement();
			}
			else if( quest.Id == "001bc108e168df9add154f09dd91fe68" && GameManager.Instance.isDemoPress)
			{
				acceptDelegate = StartDemoEndingSequence;
			}
			if (acceptDelegate != null)
			{				
				acceptDelegate();
			}
		}
	}
	
	public void SetQuest( Quest q )
	{
		quest = q;
	}
	
	public override void PopUpCheckInput()
	{
		if( Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp( KeyCode.Return ) || Input.GetKeyUp(KeyCode.Escape) )
		{
			OnAcceptClicked();
		}
		
	}
	
	/// <summary>
	/// Instantiates the "Powercard" resource at scale 100×100×1, turned 180° about Y, and shows the
	/// card with PowerCardObject disabled. Every child renderer, inactive ones included, is moved
	/// onto the UI layer.
	/// </summary>
	public void SetCard( PowerCardBase card )
	{
		GameObject card0 = (GameObject) Instantiate((Resources.Load("Powercard") as GameObject));
		card0.transform.localScale = new Vector3(100, 100, 1);
		card0.transform.localRotation = Quaternion.Euler(0, 180, 0);
		PowerCardObject pwcc = card0.GetComponentInChildren<PowerCardObject>();
		pwcc.SetPowerCard(card,false);
		pwcc.enabled = false;
		int layer = LayerMask.NameToLayer("UI");
		Renderer[] renderers = card0.GetComponentsInChildren<Renderer>(true);
		System.Array.ForEach(renderers, obj => obj.gameObject.layer = layer);
	}
	
	private void StartEndingSequence()
	{
		GameObject ending = GameObject.FindGameObjectWithTag("EndingStuff");
		EndingByPass endingScript = ending.GetComponentInChildren<EndingByPass>();
		endingScript.StartPart1();
	}
	
	private void StartDemoEndingSequence()
	{
		Manager<ConversationData,ConversationManager>.Instance.GoToScene("5cebd78f03c05020b9bd7c91b1e13705");
	}
}
