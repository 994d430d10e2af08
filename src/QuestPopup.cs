/*
 * Shows one quest in a dialog whose title, text and portrait depend on its status, and acts on
 * that status when the player accepts. SetQuest has to run before Start, which fills the view;
 * OnAcceptClicked, from the button or Space and Return, activates an ACTIVATED quest, gives loot
 * for an ARCHIVED one, then closes and calls acceptDelegate if set.
 */
using UnityEngine;
using System;

public class QuestPopup : IPopUp
{
	public TextMesh title;
	public GUIGraphic portrait;
	public TextFieldMesh textField;
	public GUIButton acceptButton;
	
	public Quest quest;
	
	protected override void Awake()
	{
		base.Awake();
		this.mFlagsContainer = PopUpFlagsContainer.QuestWindowFlags;
	}
	
	protected override void Start()
	{
		acceptButton.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnAcceptClicked));
		
		if(this.quest != null)
		{
			title.text = StringTable.Instance.GetString(this.quest.Name);
			
			switch(this.quest.QuestStatus)
			{
			case QuestStatusType.ACTIVATED:
				// With no giver set, a fixed sprite material from Resources takes the place of the
				// NPC portrait.
				if(String.IsNullOrEmpty(this.quest.NPCGiver))
				{
					this.portrait.renderer.material = (Resources.Load("_flagMA Sprite") as Material);
				}
				else
				{
					this.portrait.renderer.material = Manager<NPCData, NPCManager>.Instance.Get(this.quest.NPCGiver).Material;
				}
				textField.SetText(StringTable.Instance.GetString(this.quest.Description));
				break;
			case QuestStatusType.FINISHED:
				// Names the finisher NPC by its localized name.
				textField.SetText("Quest Finished! " 
					+ StringTable.Instance.GetString(Manager<NPCData, NPCManager>.Instance.GetData(this.quest.NPCFinisher).LocaleName) 
						+ " will give you your Quest Reward(s)");
				this.portrait.Texture = Manager<NPCData, NPCManager>.Instance.Get(this.quest.NPCFinisher).Texture;
				break;
			case QuestStatusType.ARCHIVED:
				this.portrait.renderer.material =  Manager<NPCData, NPCManager>.Instance.Get(this.quest.NPCFinisher).Material;
				textField.SetText(quest.LootString);
				this.portrait.gameObject.active = true;
				break;
			}
		}
	}
	
	public void SetQuest(Quest q)
	{
		this.quest = q;
	}
	
	public override void PopUpCheckInput()
	{
		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
		{	
			this.OnAcceptClicked();
		}
	}
	
	public void OnAcceptClicked()
	{	
		switch(this.quest.QuestStatus)
		{
		case QuestStatusType.ACTIVATED:
			this.quest.ActivateQuest();
			break;
		// A FINISHED quest only closes the dialog.
		case QuestStatusType.FINISHED:
			break;
		case QuestStatusType.ARCHIVED:
			this.quest.GiveLoot();
			break;
	 }
		
		// The dialog closes before acceptDelegate runs.
		this.OnClosed(EventArgs.Empty);
		if(this.acceptDelegate != null)
		{
			this.acceptDelegate();
		}
	}
}
