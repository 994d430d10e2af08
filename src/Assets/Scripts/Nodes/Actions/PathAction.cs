/*
 * Path counterpart of the node actions. Load reads the action type from the integer id attribute
 * and the param values in order, and Activate runs the action for a check pass. On the ONNODE
 * pass, STARTBATTLE, NEXUS and STARTCONVERSATION record the path condition's id in the player
 * counter, then open the scene named by the first param. SETHIDDEN hides the path on the ALWAYS
 * pass, and the other types do nothing.
 */
using System;
using System.Xml;
using System.Collections.Generic;

public class PathAction : ActionHolder<PathAction.PathAction_Type, PathEvent>
{
	public enum PathAction_Type
	{
		STARTBATTLE,
		MONSTER,
		NEXUS,
		STARTCUTSCENE,
		STARTCONVERSATION,
		BLOCKNODE,
		GUARDIANMONSTER,
		SETHIDDEN,
		GOTONODE
	}
	public PathAction(PathEvent owner)
	{
        mOwner = owner;
	}

	public void Load(XmlElement element)
	{
		try
		{
			// The id is cast directly to PathAction_Type, so it must match the enum order; a load
			// failure shows an error message instead of throwing.
			Type = (PathAction_Type) XMLHelper.QueryIntAttribute(element, "id");
			
			XmlNodeList paramElementList = element.SelectNodes("param");

			mParams = new List<string>();
			for (int i = 0; i < paramElementList.Count; i++)
				mParams.Add(XMLHelper.QueryAttribute (paramElementList[i] as XmlElement, "value"));

		}
		catch (Exception)
		{
			GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
		}
	}

	public void Activate (Event_CheckType checkType)
	{
		switch (Type)
		{
			case PathAction_Type.STARTBATTLE:
				if (checkType == Event_CheckType.ONNODE)
				{
					LevelManager.Instance.Player.Counter.AddToCount (this.mOwner.mPathCondition.GetId());
					Manager<BattleData, BattleManager>.Instance.GoToScene(mParams[0]);
				}
				break;
			
			case PathAction_Type.MONSTER:
				break;
			
			case PathAction_Type.NEXUS:
				if (checkType == Event_CheckType.ONNODE)
				{
					LevelManager.Instance.Player.Counter.AddToCount (this.mOwner.mPathCondition.GetId());
					Manager<NexusData, NexusManager>.Instance.GoToScene (mParams [0], false);
				}
				break;
			
			case PathAction_Type.STARTCUTSCENE:
				break;
			
			case PathAction_Type.STARTCONVERSATION:
				if (checkType == Event_CheckType.ONNODE)
				{
					LevelManager.Instance.Player.Counter.AddToCount (this.mOwner.mPathCondition.GetId());
					Manager<ConversationData, ConversationManager>.Instance.GoToScene(mParams[0]);
				}
				break;
			
			case PathAction_Type.BLOCKNODE:
				break;
			
			case PathAction_Type.GUARDIANMONSTER:
				break;
			
			case PathAction_Type.SETHIDDEN:
				// Path.Update clears the hidden flag before checking events, so this branch sets
				// it again on every ALWAYS pass.
				if (checkType == Event_CheckType.ALWAYS && 
				    !Manager<PathData, PathManager>.Instance.Get(mOwner.mOwner.Id).IsHidden)
				{
					Manager<PathData, PathManager>.Instance.Get(mOwner.mOwner.Id).IsHidden = true;
				}
				
				break;
			
			case PathAction_Type.GOTONODE:
				break;
		}
	}
}
