/*
 * Holds one achievement's definition and progress: it is read from an XML element, unlocked
 * against a numeric target, and exported to a spreadsheet as two text rows. Load must run before
 * UnlockAchievement, since the target in value is parsed as an int during unlocking. Unlocking
 * either reports the id to the Steam propulsor or shows a popup on the UI camera, depending on a
 * GameManager flag.
 */
using System;
using UnityEngine;
using System.Xml;
using SmartXLS;

[Serializable]
public class Achievement
{
	public string mId;
	public AchievementType mType;
	public string mName;
	public string mDesc;
	public string value;
	public int curValue;
	/// <summary>
	/// Only UnlockAchievement sets this; it is read through the unlocked property.
	/// </summary>
	private bool mUnlocked;
	public DateTime unlockTime;
	public string icon;
	public bool bar;
	
	public Achievement()
	{
		mId = string.Empty;
		mType = AchievementType.None;
		unlockTime = DateTime.Now;
		mUnlocked = false;
		value = string.Empty;
		curValue = 0;
		icon = string.Empty;
		bar = false;
	}
	
	public bool unlocked
	{
		get{ return mUnlocked; }
	}
	
	// each profile has its own copy of the manager's achievement
	public Achievement Clone()
	{
		// All fields are value types or strings, so unlocking the copy leaves the original's state
		// unchanged.
		return (Achievement)MemberwiseClone();
	}
	
	public bool UnlockAchievement(bool force)
	{
		// Defeat, PlayAllBattles and HpLeft unlock with no check against the target.
		if(mType != AchievementType.Defeat && mType != AchievementType.PlayAllBattles && mType != AchievementType.HpLeft)
		{
			// value must hold an integer, or int.Parse throws here; force skips the check.
			if(curValue < int.Parse(value) && !force)
			{
				return false;
			}
		}
		
		mUnlocked = true;
		unlockTime = DateTime.Now;
		
		Debug.Log("ACHIEVEMENT UNLOCKED!!!!!!" + StringTable.Instance.GetString(mName));
		Debug.Log("curValue = " + curValue + " --- needed value = " + value);
		
		// Unlocking shows exactly one of the two notifications.
		if(GameManager.Instance.usePropulsorSteam)
		{
			GameManager.Instance.propulsor.UnlockAchievement(mId);
		}
		else
		{
			GameManager.Instance.UICamera.GetComponent<AchievementPopup>().ShowAchievementPopup(mName);
		}
		
		return true;
	}
		
	public void Load(XmlElement element)
	{
		mId    		= XMLHelper.QueryAttribute(element, "id");
		mType 		= (AchievementType) XMLHelper.QueryIntAttribute(element, "type");
		mName    	= XMLHelper.QueryAttribute(element, "name");
		mDesc   	= XMLHelper.QueryAttribute(element, "desc");
		value     	= XMLHelper.QueryAttribute(element, "value");
		icon     	= XMLHelper.QueryAttribute(element, "icon");
		bar    		= XMLHelper.QueryBoolAttribute(element, "bar");
		
		if(mType == AchievementType.PlayAllBattles)
		{
			// A target of 1 means every battle, so it becomes the number of loaded battles, e.g.
			// "12" for 12 entries; battle data must be loaded before this runs.
			if(int.Parse(value) == 1)
			{
				value = "" + Manager<BattleData, BattleManager>.Instance.DataDictionary.Count;
				Debug.Log("Battles! COUNT = " + value);
			}	
		}
	}
	
	public void Export(WorkBook sheet)
	{
		// Each row holds the string key, a label, and its translated text.
		ExcelHelper.AddRow(sheet, new string[] { mName, "Achievement Name", StringTable.Instance.GetString(mName) }); 
		ExcelHelper.AddRow(sheet, new string[] { mDesc, "Name(2nd Line)", StringTable.Instance.GetString(mDesc) }); 
	}

}
