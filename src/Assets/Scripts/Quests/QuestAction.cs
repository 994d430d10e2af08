/*
 * Reads a quest action's type and string parameters from XML, then runs that action when
 * activated. Any failure while loading is reported as an error message instead of being thrown.
 */
using System.Collections.Generic;
using System.Xml;

public class QuestAction : ActionHolder<QuestAction.QuestAction_Type, Quest>
{
	public enum QuestAction_Type
	{
		ACTIVATEQUEST = 0,
		STARTCONVERSATION = 1,
		REMOVEPCFROMPLAYER = 2,
		STARTCUTSCENE = 3
	}
	
	public QuestAction(Quest owner)
	{
		mOwner = owner;
	}
	
	public void Load(XmlElement element)
	{
		try
		{
			Type = (QuestAction_Type)XMLHelper.QueryIntAttribute(element, "id");
			
			XmlNodeList paramsList	= element.SelectNodes("param");
			// Parameters keep their document order; the first is the one that Activate uses.
			mParams					= new List<string>();
			
			for (int i = 0; i < paramsList.Count; i++)
			{
				mParams.Add(XMLHelper.QueryAttribute(paramsList[i] as XmlElement, "value"));
			}
		}
		catch
		{
			GameManager.Instance.ShowErrorMsg(new ErrorMessage(this.GetType().ToString(), "Error during XML Loading"));
		}

	}
	
	public void Activate()
	{
		switch(Type)
		{
			// This type does nothing here.
			case QuestAction_Type.ACTIVATEQUEST:
				break;
			case QuestAction_Type.STARTCONVERSATION:
				StartConversation(mParams[0]);
				break;
			case QuestAction_Type.REMOVEPCFROMPLAYER:
				// The count passed is the number of uses the player's inventory reports for that
				// card.
				RemovePowerCard(mParams[0], LevelManager.Instance.Player.mInventory.SearchForNumOfUses(mParams[0]));
				break;
			case QuestAction_Type.STARTCUTSCENE:
				StartCutScene(mParams[0]);
				break;
		}
	}
}
