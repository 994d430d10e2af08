/*
 * Builds a quest log window that sorts quests by status into two paged lists, active and done, and
 * shows the details and reward cards of one selected quest. Start groups the quests of the
 * QuestLogs given to SetQuestLog by status into mList, and SetItems pours them into pages in
 * mSlideMaster's ACTIVE and DONE categories. Every selection, whether by clicking an entry, moving
 * the arrow or turning a page, ends in SetSelectedQuest, which fills the text fields and switches
 * mSlideMasterRewards to a card category for that quest. mCurrentQuestIndex and mCurrentQuestPage
 * track the arrow, whose index math assumes four entries per page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class QuestLogPopup : IPopUp
{
	/// <summary>
	/// Separator appended after each objective line in questObjectiveText.
	/// </summary>
	private const string STR_BR = "<BR/>";
	private const string ACTIVE = "ACTIVE";
	private const string DONE = "DONE";
	/// <summary>
	/// Reward category with no cards, shown when nothing is selected or the selected quest has no
	/// loot.
	/// </summary>
	private const string NONE = "NONE";
	/// <summary>
	/// Radio button indices passed to radiogroup.ToggleSelection.
	/// </summary>
	private const int MODE_ACTIVE = 0;
	private const int MODE_DONE = 1;
	
	public GameObject questSummaryGo;
	public TextFieldMesh questTitle;
	public TextFieldMesh questInfo;
	public TextMesh status;
	public TextMesh statusShadow;
	public TextMesh statusTitle;
	public TextMesh statusTitleShadow;
	public TextMesh objectiveTitle;
	public TextMesh objectiveTitleShadow;
	public TextFieldMesh questSummary;
	public TextMesh questObjectiveTitle;
	public TextMesh questObjectiveTitleShadow;
	public TextFieldMesh questObjectiveText;
	public TextFieldMesh rewardsText;
	public TextMesh rewardTitle;
	public GUIRadioButtonGroup radiogroup;
	public GUIRadioButton activeButton;
	public GUIRadioButton doneButton;
	public GameObject mQuestListPage;
	public GUIButton closeButton;
	public GUIButton nextButton;
	public GUIButton NextQuestListPage;
	public GUIButton PrevQuestListPage;
	public GUIButton NextQuestRewards;
	public GUIButton PrevQuestRewards;
	public GUIButton prevButton;
	public SlideMaster mSlideMaster;
	public SlideMaster mSlideMasterRewards;
	public GameObject mQuestArrow;
	public GameObject mPowercardPrefab;
	public Color activatedColor;
	public string hexActivateColor;
	public Color finishColor;
	public string hexFinishColor;
	public Color archivedColor;
	public string hexArchivedColor;
	
	private Quest selectedQuest;
	/// <summary>
	/// Starts as an empty QuestLogs; SetQuestLog has to run before Start for the lists to hold
	/// anything.
	/// </summary>
	private QuestLogs qlog = new QuestLogs();
	private int mode;
	private Vector3 mArrowBasePos;
	/// <summary>
	/// Arrow position counted across all pages of the current category, so with four rows per page
	/// index 6 means page 1, row 2.
	/// </summary>
	public int mCurrentQuestIndex;
	public int mCurrentQuestPage;
	/// <summary>
	/// One quest list per non-default status; built in Start and read by SetItems.
	/// </summary>
	private FailSafeDictionary<QuestStatusType, List<Quest>> mList;
	/// <summary>
	/// Keeps Update from querying the slide masters until SetItems has initialized them.
	/// </summary>
	private bool mLoaded;
	
	protected override void Awake()
	{
		base.Awake();
		this.mFlagsContainer = PopUpFlagsContainer.NormalWindowFlags;
		
		// Each channel is scaled to 0..255, truncated and written as two hex digits, so r 1.0
		// gives "FF" and r 0.5 gives 127.5, truncated to 127, "7F"; any value set in the inspector
		// is overwritten.
		this.hexActivateColor = ((int)(activatedColor.r * 255f)).ToString("X2") + ((int)(activatedColor.g * 255f)).ToString("X2") + ((int)(activatedColor.b * 255f)).ToString("X2");
		this.hexFinishColor = ((int)(finishColor.r * 255f)).ToString("X2") + ((int)(finishColor.g * 255f)).ToString("X2") + ((int)(finishColor.b * 255f)).ToString("X2");
		this.hexArchivedColor = ((int)(archivedColor.r * 255f)).ToString("X2") + ((int)(archivedColor.g * 255f)).ToString("X2") + ((int)(archivedColor.b * 255f)).ToString("X2");
		
		this.SetGameobject(ref this.questSummaryGo, "Quest Summary GO", "Scrollview Quest Summary", "Items");
		this.SetComponent(out this.questTitle, "titleText");
		this.SetComponent(out this.questSummary, "QuestSummary", "Scrollview Quest Summary", "Items", "Quest Summary GO");
		this.SetComponent(out this.closeButton, "Ok Button");
		this.SetComponent(out this.status, "STATUS_active_done", "Items", "Status_text");
		this.SetComponent(out this.statusShadow, "STATUS_active_done_shadow", "Items", "Status_text", "STATUS_active_done");
		
		this.mode = MODE_ACTIVE;
		this.mCurrentQuestIndex = 0;
		this.mCurrentQuestPage = 0;
		// Captured before anything moves the arrow, because SetArrowToIndex offsets every later
		// position from this base.
		this.mArrowBasePos = this.mQuestArrow.transform.localPosition;
		this.ResetArrowPos();
		// ResetArrowPos activates the arrow but ClearQuestText hides it again, so the window opens
		// without an arrow until a quest is selected.
		this.ClearQuestText();
	}
	
	protected override void Start()
	{
		closeButton.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnButtonCloseClicked));
		activeButton.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnActiveButtonClicked));
		doneButton.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnDoneButtonClicked));
		nextButton.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnNextButtonClicked));
		prevButton.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnPrevButtonClicked));
		NextQuestListPage.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnNextPageHandler));
		PrevQuestListPage.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnPrevPageHandler));
		NextQuestRewards.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnNextRewardPageHandler));
		PrevQuestRewards.SetButtonClickedDelegate(new GUIButton.SpriteButtonClicked(this.OnPrevRewardPageHandler));
		
		// Both branches hide the summary; it is shown again only by SetSelectedQuest with a
		// non-null quest.
		if(this.selectedQuest == null)
		{
			this.questSummaryGo.SetActiveRecursively(false);
		}
		
		if(this.qlog != null)
		{
			this.questSummaryGo.SetActiveRecursively(false);
			this.mList = new FailSafeDictionary<QuestStatusType, List<Quest>>();
			// No bucket is made for the default status, and quests in it are skipped below, so
			// they never appear in either list.
			foreach(QuestStatusType statusType in Enum.GetValues(typeof(QuestStatusType)))
			{
				if(statusType != default(QuestStatusType))
				{
					this.mList.Add(statusType, new List<Quest>());
				}
			}
			
			foreach(QuestLog log in this.qlog.mLogs.Values)
			{
				// Each log holds only a quest id, resolved here through QuestManager.
				Quest logQuest = Manager<Quest, QuestManager>.Instance.Get(log.mQuestId);
				if(logQuest.QuestStatus != default(QuestStatusType))
				{
					this.mList[logQuest.QuestStatus].Add(logQuest);
				}
			}
		}
		
		// The rewards slider and its NONE category must exist before SetItems, because selecting
		// the first quest there switches reward categories.
		this.mSlideMasterRewards.Init(1, new Rect(0f, 0f, 252f, 200f), 0f, true);
		this.mSlideMasterRewards.CreateSlideCategory(NONE);
		this.SetItems();
		
		// With no logs there is nothing to point at, so the arrow stays hidden.
		if(this.qlog.mLogs.Count == 0)
		{
			this.mQuestArrow.SetActiveRecursively(false);
		}
	}
	
	private void Update()
	{
		// Each paging and arrow button is put at depth 1 when its move is possible and at -1
		// otherwise, recomputed every frame from the current slide and arrow state.
		if(this.mLoaded)
		{
			Transform nextPageTransform = this.NextQuestListPage.gameObject.transform;
			nextPageTransform.localPosition = new Vector3(nextPageTransform.localPosition.x, nextPageTransform.localPosition.y, this.mSlideMaster.isSlidePossible(SlideMode.RIGHT) ? 1f : -1f);
			
			Transform prevPageTransform = this.PrevQuestListPage.gameObject.transform;
			prevPageTransform.localPosition = new Vector3(prevPageTransform.localPosition.x, prevPageTransform.localPosition.y, this.mSlideMaster.isSlidePossible(SlideMode.LEFT) ? 1f : -1f);
			
			Transform nextRewardsTransform = this.NextQuestRewards.gameObject.transform;
			nextRewardsTransform.localPosition = new Vector3(nextRewardsTransform.localPosition.x, nextRewardsTransform.localPosition.y, this.mSlideMasterRewards.isSlidePossible(SlideMode.RIGHT) ? 1f : -1f);
			
			Transform prevRewardsTransform = this.PrevQuestRewards.gameObject.transform;
			prevRewardsTransform.localPosition = new Vector3(prevRewardsTransform.localPosition.x, prevRewardsTransform.localPosition.y, this.mSlideMasterRewards.isSlidePossible(SlideMode.LEFT) ? 1f : -1f);
			
			Transform nextButtonTransform = this.nextButton.gameObject.transform;
			nextButtonTransform.localPosition = new Vector3(nextButtonTransform.localPosition.x, nextButtonTransform.localPosition.y, this.isMovingArrowPossible(true) ? 1f : -1f);
			
			Transform prevButtonTransform = this.prevButton.gameObject.transform;
			prevButtonTransform.localPosition = new Vector3(prevButtonTransform.localPosition.x, prevButtonTransform.localPosition.y, this.isMovingArrowPossible(false) ? 1f : -1f);
		}
	}
	
	public override void PopUpCheckInput()
	{
		// Escape, Q or J close the window the same way the close button does.
		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Q) || Input.GetKeyUp(KeyCode.J))
		{
			this.OnClosed(EventArgs.Empty);
		}
	}
	
	public void SetQuestLog(QuestLogs log)
	{
		this.qlog = log;
	}
	
	/// <summary>
	/// ACTIVATED and FINISHED quests fill ACTIVE pages and ARCHIVED quests fill DONE pages. A page
	/// is handed to the slider only when it is full and a new one is needed, or after the loop for
	/// the last partial page, so with four entries per page nine active quests give pages of 4, 4
	/// and 1.
	/// </summary>
	private void SetItems()
	{
		GameObject activePageGo = null;
		GameObject donePageGo = null;
		QuestListPage activePage = null;
		QuestListPage donePage = null;
		
		// Both categories are created even when one stays empty, so the tab handlers can always
		// switch to them.
		this.mSlideMaster.Init(1, new Rect(0f, 0f, 286f, 420f), 5f, false);
		this.mSlideMaster.CreateSlideCategory(ACTIVE);
		this.mSlideMaster.CreateSlideCategory(DONE);
		this.radiogroup.ToggleSelection(MODE_ACTIVE);
		
		foreach(QuestStatusType statusType in Enum.GetValues(typeof(QuestStatusType)))
		{
			if(statusType == default(QuestStatusType))
			{
				continue;
			}
			
			foreach(Quest listQuest in this.mList[statusType])
			{
				switch(statusType)
				{
				case QuestStatusType.ACTIVATED:
				case QuestStatusType.FINISHED:
					if(activePageGo == null)
					{
						activePageGo = Instantiate(Resources.Load("UI/QuestLog/QuestListPage") as GameObject) as GameObject;
						activePage = activePageGo.GetComponentInChildren<QuestListPage>();
						activePage.Init(this);
					}
					else if(activePage.isFull())
					{
						this.mSlideMaster.AddGameObjects(activePageGo, ACTIVE);
						activePageGo = Instantiate(Resources.Load("UI/QuestLog/QuestListPage") as GameObject) as GameObject;
						activePage = activePageGo.GetComponentInChildren<QuestListPage>();
						activePage.Init(this);
					}
					activePage.AddQuest(listQuest);
					break;
				case QuestStatusType.ARCHIVED:
					if(donePageGo == null)
					{
						donePageGo = Instantiate(Resources.Load("UI/QuestLog/QuestListPage")) as GameObject;
						donePage = donePageGo.GetComponentInChildren<QuestListPage>();
						donePage.Init(this);
					}
					else if(donePage.isFull())
					{
						this.mSlideMaster.AddGameObjects(donePageGo, DONE);
						donePageGo = Instantiate(Resources.Load("UI/QuestLog/QuestListPage") as GameObject) as GameObject;
						donePage = donePageGo.GetComponentInChildren<QuestListPage>();
						donePage.Init(this);
					}
					donePage.AddQuest(listQuest);
					break;
				}
			}
		}
		
		// DONE is set up first and ACTIVE after it, so when both have quests the ACTIVE tab ends
		// selected; DONE stays selected only when there are no active quests.
		if(donePageGo != null)
		{
			this.mSlideMaster.AddGameObjects(donePageGo, DONE);
			this.mSlideMaster.SetupLayers(false);
			this.mSlideMaster.SwitchCategory(DONE, true, true, false);
			this.radiogroup.ToggleSelection(MODE_DONE);
			this.SelectFirstQuestFromSelectedCat();
		}
		
		if(activePageGo != null)
		{
			this.mSlideMaster.AddGameObjects(activePageGo, ACTIVE);
			this.mSlideMaster.SetupLayers(false);
			this.mSlideMaster.SwitchCategory(ACTIVE, true, true, false);
			this.radiogroup.ToggleSelection(MODE_ACTIVE);
			this.SelectFirstQuestFromSelectedCat();
		}
		
		this.mLoaded = true;
	}
	
	/// <summary>
	/// Hides the summary, blanks the objective and status texts and shows the empty reward
	/// category.
	/// </summary>
	public void ClearQuestText()
	{
		this.questSummaryGo.SetActiveRecursively(false);
		this.questObjectiveTitle.text = string.Empty;
		this.questObjectiveTitleShadow.text = string.Empty;
		this.questObjectiveText.SetText(string.Empty);
		this.status.text = string.Empty;
		this.statusShadow.text = string.Empty;
		this.statusTitle.gameObject.SetActiveRecursively(false);
		this.objectiveTitle.gameObject.SetActiveRecursively(false);
		// Awake calls this before Start has created NONE, hence the check.
		if(this.mSlideMasterRewards.ContainCategory(NONE))
		{
			this.mSlideMasterRewards.SwitchCategory(NONE, true, true, false);
		}
		this.mQuestArrow.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// A null quest clears the details instead of filling them.
	/// </summary>
	public void SetSelectedQuest(Quest quest)
	{
		this.selectedQuest = quest;
		if(this.selectedQuest == null)
		{
			this.ClearQuestText();
			return;
		}
		
		this.statusTitle.gameObject.SetActiveRecursively(true);
		this.objectiveTitle.gameObject.SetActiveRecursively(true);
		this.questSummaryGo.SetActiveRecursively(true);
		this.questTitle.Text = StringTable.Instance.GetString(this.selectedQuest.Name);
		
		// Any other status leaves the status texts as they were.
		switch(this.selectedQuest.QuestStatus)
		{
		case QuestStatusType.ACTIVATED:
			this.status.text = StringTable.Instance.GetString("4b2776f1f3bc12a5b499b9915130ed57");
			this.statusShadow.text = StringTable.Instance.GetString("4b2776f1f3bc12a5b499b9915130ed57");
			break;
		case QuestStatusType.FINISHED:
			this.status.text = StringTable.Instance.GetString("3297ac2135fffb2006b6c5f423edd51b");
			this.statusShadow.text = StringTable.Instance.GetString("3297ac2135fffb2006b6c5f423edd51b");
			break;
		case QuestStatusType.ARCHIVED:
			this.status.text = StringTable.Instance.GetString("74050072e979f0e2c3b29224a7474c5f");
			this.statusShadow.text = StringTable.Instance.GetString("74050072e979f0e2c3b29224a7474c5f");
			break;
		}
		
		// Zero or one condition selects the first title string, two or more the second.
		string sectionTitle = quest.ConditionList.Count <= 1 ? StringTable.Instance.GetString("1e09fe0e322af717c6eabd241bfc7794") : StringTable.Instance.GetString("b39c91d476573a7a48f417ca16dcd634");
		this.questObjectiveTitle.text = sectionTitle;
		this.questObjectiveTitleShadow.text = sectionTitle;
		
		StringBuilder objectives = new StringBuilder();
		// Each condition is appended in its string form, followed by STR_BR.
		quest.ConditionList.ForEach(delegate(QuestCondition cond)
		{
			objectives.Append(cond);
			objectives.Append(STR_BR);
		});
		this.questObjectiveText.SetText(objectives.ToString());
		this.questInfo.SetText(StringTable.Instance.GetString(quest.Description));
		
		sectionTitle = quest.LootList.Count <= 1 ? StringTable.Instance.GetString("8814cf20ad787834193d1b76883f16d6") : StringTable.Instance.GetString("1c22875c87e33d1ec7cee2931254be8e");
		this.rewardTitle.text = sectionTitle;
		
		// Reward cards are built once per quest name and reused on later selections, so quests
		// sharing a name also share one card set.
		if(quest.LootList.Count > 0)
		{
			if(!this.mSlideMasterRewards.ContainCategory(quest.Name))
			{
				this.mSlideMasterRewards.CreateSlideCategory(quest.Name);
				foreach(Loot loot in quest.LootList)
				{
					GameObject card = this.CreateCard(Manager<PowerCardBase, PowercardManager>.Instance.Get(loot.ID).Clone(), loot.Uses);
					// Each card is scaled to 106 on every axis and turned 180 degrees about y for
					// display in the reward slider.
					card.transform.localScale = new Vector3(106f, 106f, 106f);
					card.transform.Rotate(0f, 180f, 0f);
					this.mSlideMasterRewards.AddGameObjects(card, quest.Name);
				}
			}
			this.mSlideMasterRewards.SwitchCategory(quest.Name, true, true, false);
		}
		else
		{
			this.mSlideMasterRewards.SwitchCategory(NONE, true, true, false);
		}
	}
	
	/// <summary>
	/// Selects the first entry of the first page in the current category and puts the arrow on row
	/// 0, or clears the details when that category has no pages; callers reset mCurrentQuestIndex
	/// and mCurrentQuestPage themselves.
	/// </summary>
	private void SelectFirstQuestFromSelectedCat()
	{
		List<GameObject> pages = this.mSlideMaster.GetComponentInChildren<SlideMaster>().GetCurrentGOList();
		if(pages != null && pages.Count > 0 && pages[0].GetComponentInChildren<QuestListPage>().mQuestElements != null)
		{
			this.SetSelectedQuest(pages[0].GetComponentInChildren<QuestListPage>().mQuestElements[0].mQuestData);
			this.SetArrowToIndex(0, false);
		}
		else
		{
			this.ClearQuestText();
		}
	}
	
	private void ResetArrowPos()
	{
		this.mQuestArrow.transform.localPosition = new Vector3(this.mArrowBasePos.x, this.mArrowBasePos.y, this.mArrowBasePos.z);
		this.mQuestArrow.SetActiveRecursively(true);
	}
	
	private void MoveArrowUpDown(bool down)
	{
		if(this.isMovingArrowPossible(down))
		{
			this.mCurrentQuestIndex += down ? 1 : -1;
			this.SetArrowToIndex(this.mCurrentQuestIndex, true);
		}
	}
	
	public void SetArrowToIndex(int index, bool setQuest)
	{
		// Integer division already floors, so index 6 gives page 1 and row 2.
		int pageIndex = (int)Mathf.Floor(index / 4);
		int questIndex = (int)Mathf.Floor(index % 4);
		Debug.Log("index " + index);
		Debug.Log("pageIndex " + pageIndex);
		Debug.Log("questIndex " + questIndex);
		
		List<GameObject> pages = this.mSlideMaster.GetCurrentGOList();
		QuestListPage page = pages[pageIndex].GetComponentInChildren<QuestListPage>();
		QuestListElement element = page.mQuestElements[questIndex];
		if(setQuest)
		{
			this.SetSelectedQuest(element.mQuestData);
		}
		
		// The arrow is shown only when the player's own quest logs from LevelManager are
		// non-empty, not qlog; it then sits 80 units lower per row, so row 2 is 160 below the
		// base.
		if(LevelManager.Instance.Player.QuestLogs.mLogs.Count > 0)
		{
			this.mQuestArrow.SetActiveRecursively(true);
			this.mQuestArrow.transform.localPosition = new Vector3(this.mArrowBasePos.x, this.mArrowBasePos.y - questIndex * 80, this.mArrowBasePos.z);
		}
	}
	
	/// <summary>
	/// Allows a move only inside the current page: from index 3 on page 0, moving down gives index
	/// 4 on page 1, which returns false, so crossing pages is left to the page buttons.
	/// </summary>
	private bool isMovingArrowPossible(bool down)
	{
		List<GameObject> pages = this.mSlideMaster.GetCurrentGOList();
		if(pages != null && pages.Count > 0)
		{
			int newIndex = this.mCurrentQuestIndex + (down ? 1 : -1);
			if(newIndex >= 0 && newIndex < this.GetCurrentQuestCount())
			{
				int newPage = (int)Mathf.Floor(newIndex / 4);
				return newPage == this.mCurrentQuestPage;
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Totals the entries of the current category: an active page counts its elements up to the
	/// first one without quest data, and an inactive page counts as a full four.
	/// </summary>
	private int GetCurrentQuestCount()
	{
		List<GameObject> pages = this.mSlideMaster.GetCurrentGOList();
		if(pages != null && pages.Count > 0)
		{
			int count = 0;
			foreach(GameObject pageGo in pages)
			{
				if(pageGo.active)
				{
					QuestListPage page = pageGo.GetComponentInChildren<QuestListPage>();
					if(page != null)
					{
						foreach(QuestListElement element in page.mQuestElements)
						{
							if(element.mQuestData == null)
							{
								break;
							}
							count++;
						}
					}
				}
				else
				{
					count += 4;
				}
			}
			return count;
		}
		return 0;
	}
	
	/// <summary>
	/// Uses the same counting as GetCurrentQuestCount to return the quest's zero-based position, or
	/// -1 when it is not on an active page.
	/// </summary>
	private int GetCurrentQuestIndex(Quest quest)
	{
		List<GameObject> pages = this.mSlideMaster.GetCurrentGOList();
		if(pages != null && pages.Count > 0)
		{
			int count = 0;
			foreach(GameObject pageGo in pages)
			{
				if(pageGo.active)
				{
					QuestListPage page = pageGo.GetComponentInChildren<QuestListPage>();
					foreach(QuestListElement element in page.mQuestElements)
					{
						if(element.mQuestData == null)
						{
							break;
						}
						count++;
						if(element.mQuestData == quest)
						{
							return count - 1;
						}
					}
				}
				else
				{
					count += 4;
				}
			}
			return -1;
		}
		return -1;
	}
	
	/// <summary>
	/// Builds a reward card from the Powercard prefab; the uses count is set only for usable cards,
	/// before SetPowerCard is called.
	/// </summary>
	private GameObject CreateCard(PowerCardBase pwcb, int uses)
	{
		GameObject card = Instantiate(Resources.Load("Powercard") as GameObject) as GameObject;
		PowerCardObject cardObject = card.GetComponentInChildren<PowerCardObject>();
		if(pwcb != null)
		{
			if(pwcb.Usable)
			{
				cardObject.mUsesCount = uses;
			}
			cardObject.SetPowerCard(pwcb, false, true);
		}
		
		// Every renderer, inactive ones included, moves to the UI layer, and VertexLit or Text
		// renderers get a new material carrying a masked shader, leaving their shared material as
		// it was.
		int uiLayer = LayerMask.NameToLayer("UI");
		Array.ForEach(card.GetComponentsInChildren<Renderer>(true), delegate(Renderer cardRenderer)
		{
			cardRenderer.gameObject.layer = uiLayer;
			if(cardRenderer.sharedMaterial.shader.name.Contains("VertexLit"))
			{
				Material maskedMaterial = new Material(cardRenderer.material);
				maskedMaterial.shader = Shader.Find("Transparent/Masked VertexLit_Zwrite");
				cardRenderer.material = maskedMaterial;
			}
			else if(cardRenderer.sharedMaterial.shader.name.Contains("Text"))
			{
				Material maskedMaterial = new Material(cardRenderer.material);
				maskedMaterial.shader = Shader.Find("GUI/Masked Z Text Shader color");
				cardRenderer.material = maskedMaterial;
			}
		});
		return card;
	}
	
	/// <summary>
	/// After sliding, the arrow jumps to the first row of the new page and selects that quest, so
	/// going from page 1 to page 2 gives index 8.
	/// </summary>
	private void OnNextPageHandler()
	{
		this.mSlideMaster.SlideGObjects(SlideMode.RIGHT, 9001, true);
		this.mCurrentQuestPage++;
		this.mCurrentQuestIndex = this.mCurrentQuestPage * 4;
		this.SetArrowToIndex(this.mCurrentQuestIndex, true);
	}
	
	private void OnPrevPageHandler()
	{
		this.mSlideMaster.SlideGObjects(SlideMode.LEFT, 9001, true);
		this.mCurrentQuestPage--;
		this.mCurrentQuestIndex = this.mCurrentQuestPage * 4;
		this.SetArrowToIndex(this.mCurrentQuestIndex, true);
	}
	
	/// <summary>
	/// Reward paging only slides the cards; the selected quest stays the same.
	/// </summary>
	private void OnNextRewardPageHandler()
	{
		this.mSlideMasterRewards.SlideGObjects(SlideMode.RIGHT, 9001, true);
	}
	
	private void OnPrevRewardPageHandler()
	{
		this.mSlideMasterRewards.SlideGObjects(SlideMode.LEFT, 9001, true);
	}
	
	public void OnButtonCloseClicked()
	{
		this.OnClosed(EventArgs.Empty);
	}
	
	/// <summary>
	/// Selection happens before the counters are reset, so the arrow index and page begin at zero
	/// for the new category.
	/// </summary>
	public void OnActiveButtonClicked()
	{
		this.mSlideMaster.SwitchCategory(ACTIVE, true, true, false);
		this.SelectFirstQuestFromSelectedCat();
		this.mCurrentQuestIndex = 0;
		this.mCurrentQuestPage = 0;
	}
	
	public void OnDoneButtonClicked()
	{
		this.mSlideMaster.SwitchCategory(DONE, true, true, false);
		this.SelectFirstQuestFromSelectedCat();
		this.mCurrentQuestIndex = 0;
		this.mCurrentQuestPage = 0;
	}
	
	public void OnNextButtonClicked()
	{
		this.MoveArrowUpDown(true);
	}
	
	public void OnPrevButtonClicked()
	{
		this.MoveArrowUpDown(false);
	}
	
	/// <summary>
	/// The arrow index is recomputed from the quest's position; SetArrowToIndex then runs with
	/// setQuest false because the quest is already selected.
	/// </summary>
	public void OnQuestElementButtonClicked(QuestListElement caller)
	{
		this.SetSelectedQuest(caller.mQuestData);
		this.mCurrentQuestIndex = this.GetCurrentQuestIndex(caller.mQuestData);
		this.SetArrowToIndex(this.mCurrentQuestIndex, false);
	}
}
