/*
 * Shows a newly offered quest with its objectives, description, giver portrait and a slider of
 * reward cards, and activates the quest when it is accepted. Awake binds the text widgets and OK
 * button by path. Start fills them from quest, which must be set through SetQuest beforehand, and
 * then builds the reward slider. Update keeps the two reward arrows in step with whether the
 * slider can move that way. Accepting by button or by Space, Return or Escape runs OnAcceptClicked
 * once, guarded by activated.
 */
using UnityEngine;
using System.Text;

public class NewQuestPopUp : IPopUp
{
	/// <summary>
	/// Name of the empty slide category shown when the quest has no loot.
	/// </summary>
	public const string NONE = "NONE";
	public TextFieldMesh title;
	public TextFieldMesh titleShadow;
	public TextMesh questObjectiveTitle;
	public TextMesh rewardText;
	public TextFieldMesh questObjectives;
	public TextFieldMesh questDescription;
	
	public GUIGraphic portrait;

	public GUIButton acceptButton;
	public GUIButton NextRewardButton;
	public GUIButton PreviousRewardButton;
	
	public Quest quest;
	
	public GameObject powercardPrefab;
	
	public SlideMaster mRewardSlideMaster;
	public GameObject mPowercardPrefab;
	public TextFieldMesh rewardsText;

	public AudioClip popupSound;
	
	public bool activated;
	
	protected override void Awake ()
	{
		base.Awake ();
		activated = false;
		SetComponent(out title, "titleText", "Scrollview All", "Items" );
		SetComponent(out titleShadow, "titleTextShadow", "Scrollview All", "Items" );
		SetComponent(out questObjectiveTitle, "Quest Objectives", "Scrollview All", "Items" );
		SetComponent(out rewardText, "Rewards", "Scrollview All", "Items" );
		SetComponent(out questObjectives, "questObjectivesText", "Scrollview All", "Items" );
		SetComponent(out questDescription, "questInfoText",  "Scrollview All", "Items");
		SetComponent(out portrait, "Portrait",  "Scrollview All", "Items", "Portrait_Frame");
		SetComponent(out acceptButton, "Ok Button");
	}
	
	protected override void Start( )
	{
		activated = false;

		SoundManager.Instance.PlaySound("Interface/New_Adventure_when_quest_dialog_opens_", false);
		if( !SoundManager.Instance.CUTSOUNDS )
		{
			 GameManager.Instance.UICamera.audio.PlayOneShot( popupSound );
		}

		acceptButton.SetButtonClickedDelegate(OnAcceptClicked);
		NextRewardButton.SetButtonClickedDelegate(OnNextRewardButton);
		PreviousRewardButton.SetButtonClickedDelegate(OnPreviousRewardButton);
		
		if (quest != null)
		{

			title.Text = StringTable.Instance.GetString(quest.Name);
			titleShadow.Text = title.Text;
			
			StringBuilder sb = new StringBuilder();
			
			// Zero or one condition selects one heading string, and two or more select the other.
			questObjectiveTitle.text = quest.ConditionList.Count <= 1 ? StringTable.Instance.GetString("1e09fe0e322af717c6eabd241bfc7794") : StringTable.Instance.GetString("b39c91d476573a7a48f417ca16dcd634");
			// Each condition is appended in its string form followed by "<BR/>", so three
			// conditions give three entries, each ending in that separator.
			quest.ConditionList.ForEach(
				delegate(QuestCondition cond)
				{
					sb.Append( cond );
					sb.Append("<BR/>");
				});

			questObjectives.SetText( sb.ToString());
			questDescription.SetText( StringTable.Instance.GetString( quest.Description ));

			// Without a giver NPC, the "_flagMA Sprite" material from Resources is shown.
			if (string.IsNullOrEmpty( quest.NPCGiver ))
			{
				portrait.renderer.material = Resources.Load("_flagMA Sprite") as Material;
			}
			else
			{
				portrait.renderer.material = (Manager<NPCData, NPCManager>.Instance.Get( quest.NPCGiver ).Material);
			}
			portrait.renderer.material.shader = Shader.Find("Transparent/Vertex Colored");
			
			// More than one loot entry selects one reward heading, and zero or one selects the
			// other.
			if (quest.LootList.Count > 1)
			{
				rewardsText.text = StringTable.Instance.GetString("1c22875c87e33d1ec7cee2931254be8e");
			}
			else
			{
				rewardsText.text = StringTable.Instance.GetString("8814cf20ad787834193d1b76883f16d6");
			}
			
			// The NONE category is created even when loot exists, so the no-loot branch below
			// always has a category to switch to.
			mRewardSlideMaster.Init(1, new Rect(0, 0, 252, 200), 0.0f, false);
			mRewardSlideMaster.CreateSlideCategory(NONE);
			 
			if( quest.LootList.Count > 0 )
			{
				// Cards are built only if no category with the quest's name exists yet, so that
				// category never receives the same cards twice.
				if( !mRewardSlideMaster.ContainCategory( quest.Name ))
				{
					mRewardSlideMaster.CreateSlideCategory( quest.Name );
					quest.LootList.ForEach(
						delegate(Loot loot)
						{
							// Each loot ID fetches a card from the power-card manager, and its
							// Clone goes to CreateCard together with the entry's Uses.
							GameObject go = CreateCard( Manager<PowerCardBase, PowercardManager>.Instance.Get( loot.ID ).Clone(), loot.Uses );
							go.transform.localScale = new Vector3(106, 106, 106);
					        go.transform.Rotate(0, 180, 0);
							mRewardSlideMaster.AddGameObjects(go, quest.Name);
						});
				}
				// The slider shows the quest's category when there is loot and NONE otherwise.
				mRewardSlideMaster.SwitchCategory( quest.Name, true, true, false);
			}
			else
			{
				mRewardSlideMaster.SwitchCategory( NONE, true, true, false);
			}
		}
	}
	
	private void Update()
	{
		// Each arrow's local z is set to 1 when the slider can move in that direction and to -1
		// otherwise. Its x and y are kept.
		NextRewardButton.gameObject.transform.localPosition = new Vector3(NextRewardButton.gameObject.transform.localPosition.x, NextRewardButton.gameObject.transform.localPosition.y, mRewardSlideMaster.isSlidePossible(SlideMode.RIGHT) ? 1 : -1);
		PreviousRewardButton.gameObject.transform.localPosition = new Vector3(PreviousRewardButton.gameObject.transform.localPosition.x, PreviousRewardButton.gameObject.transform.localPosition.y, mRewardSlideMaster.isSlidePossible(SlideMode.LEFT) ? 1 : -1);
	}
	
	/// <summary>
	/// Instantiates the "Powercard" resource and returns it. For a non-null card, uses is copied
	/// only when the card is Usable. Every child renderer goes to the UI layer. Renderers whose
	/// shader name contains "VertexLit" or "Text" get a new Material copy with a masked shader, so
	/// the shared material keeps its shader.
	/// </summary>
	private GameObject CreateCard( PowerCardBase pwcb, int uses )
	{
		GameObject card0 = (GameObject) Instantiate((Resources.Load("Powercard") as GameObject));
		PowerCardObject card = card0.GetComponentInChildren<PowerCardObject>();
		if( pwcb != null )
		{
			if( pwcb.Usable ) card.mUsesCount = uses;
			card.SetPowerCard(pwcb, false);
		}

		int layer = LayerMask.NameToLayer("UI");

		Renderer[] renderers = card0.GetComponentsInChildren<Renderer>(true);
		System.Array.ForEach(renderers,
			delegate(Renderer obj)
			{
				obj.gameObject.layer = layer;
				if( obj.sharedMaterial.shader.name.Contains("VertexLit") )
				{
					Material tempMat = new Material(obj.material);
					tempMat.shader = Shader.Find ("Transparent/Masked VertexLit_Zwrite");
					obj.material = tempMat;
				}
				else if( obj.sharedMaterial.shader.name.Contains("Text"))
				{
					Material tempMat = new Material(obj.material);
					tempMat.shader = Shader.Find ("GUI/Masked Z Text Shader color");
					obj.material = tempMat;
				}
			});
		return card0;
	}
		
	/// <summary>
	/// Activates the quest and closes before running acceptDelegate, and activated stops a second
	/// key or click from repeating this.
	/// </summary>
	public void OnAcceptClicked()
	{
		if( !activated )
		{
			activated = true;
			quest.ActivateQuest();
			OnClosed(System.EventArgs.Empty);
			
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
	/// Unlike CreateCard, this uses the powercardPrefab field and disables PowerCardObject. It
	/// scales the card to 100×100×1, turns it 180° on Y and moves the renderers to UI without
	/// changing their shaders. The object is not returned.
	/// </summary>
	public void SetCard( PowerCardBase card )
	{
		GameObject card0 = (GameObject) Instantiate(powercardPrefab);
		card0.transform.localScale = new Vector3(100, 100, 1);
		card0.transform.localRotation = Quaternion.Euler(0, 180, 0);
		PowerCardObject pwcc = card0.GetComponentInChildren<PowerCardObject>();
		pwcc.SetPowerCard(card,false);
		pwcc.enabled = false;
		
		int layer = LayerMask.NameToLayer("UI");
		Renderer[] renderers = card0.GetComponentsInChildren<Renderer>(true);
		System.Array.ForEach(renderers, obj => obj.gameObject.layer = layer);
	}
	
	private void OnPreviousRewardButton() 
	{
		// Both arrows pass the same 9001 and true to SlideGObjects and differ only in direction.
		mRewardSlideMaster.SlideGObjects(SlideMode.LEFT, 9001, true);
	}
	
	private void OnNextRewardButton()
	{
		mRewardSlideMaster.SlideGObjects(SlideMode.RIGHT, 9001, true);
	}
}
