/*
 * One row of the quest list: it shows a quest title over up to two text lines and reports its
 * clicks to the owning QuestListPage.
 */
using UnityEngine;

public class QuestListElement : MonoBehaviour 
{
	public TextMesh mTitle1;
	public TextMesh mTitle2;
	public Quest mQuestData;
	public QuestListPage mOwner;
	
	GUIButton mButton;
	
	public void SetQuest(Quest quest, QuestListPage owner)
	{
		mQuestData = quest;
		mOwner = owner;
	
		string title = StringTable.Instance.GetString(mQuestData.Name);
		// Titles under 20 characters go on line one. Longer titles split after the last word whose
		// running length, counting one space per word, stays within 20. For example, "The Lost
		// Ring of the Old King" gives "The Lost Ring of " and "the Old King ".
		if (title.Length < 20)
		{
			mTitle1.text = title;
		}
		else
		{
			string[] words = title.Split(' ');
			int parseLength = 0;
			int parseLocation = -1;
			for (int i = 0; i < words.Length; i++) //First Loop determines where the split should be
			{
				parseLength += words[i].Length+1;//Add in one for the spaces.
				if (parseLength > 20)
				{
					parseLocation = i-1;
					break;
				}
											
			}
			string part1 = string.Empty;
			string part2 = string.Empty;
			for (int j = 0; j <= parseLocation; j++)
			{
				part1+= words[j] + " ";
			}
			for (int j = parseLocation+1; j < words.Length; j++)
			{
				part2+= words[j] + " ";
			}
			mTitle1.text = part1;
			mTitle2.text = part2;
		}
		
		mButton = GetComponent<GUIButton>();
		mButton.SetButtonClickedDelegate(OnButtonDown);
	}
	
	/// <summary>
	/// Short titles leave mTitle2 untouched in SetQuest, so clearing here stops an old second line
	/// from reappearing.
	/// </summary>
	public void Reset()
	{
		mTitle1.text = string.Empty;
		mTitle2.text = string.Empty;
	}
	
	public void OnButtonDown() 
	{
		mOwner.OnElementClick(this);
	}
}
