/*
 * Reorders an AI's power card actions by rules loaded from data. LoadActionRules reads the rules
 * from XML a single time; OrganizeHand then checks each action against each rule and, from the
 * modifier the rule returns, moves the action to the front, moves it to the back or drops it.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

public class PCOrganizer {
    private string[] m_actionsLabels;
    private List<ActionRule> m_actions;
	
	private int m_apMultiplier = 0;
	private int m_rageMultiplier = 0;
	
	public PCOrganizer() {
		m_actions = new List<ActionRule>();
		
		m_actionsLabels = Enum.GetNames(typeof(AI_PowerCard_State));
	}
	
	public void LoadActionRules(XmlElement element, string rootName, string itemName) 
	{
																// theses rules are generic for all basics
		if (m_actions.Count > 0) {
			return;
		}																
		try
		{				
			XmlNode config = element.SelectSingleNode(String.Format ("{0}/config", rootName));

			if (config != null)
			{
				m_apMultiplier 		= Convert.ToInt32((config as XmlElement).GetAttribute("ap"));
				m_rageMultiplier 	= Convert.ToInt32((config as XmlElement).GetAttribute("rp"));
			}

			XmlNodeList xmlList = element.SelectNodes(String.Format ("{0}/{1}", rootName, itemName)); 
			if(xmlList != null) 
			{
                string id;
                for (int i = 0; i < xmlList.Count; i++)
				{
					id = (xmlList[i] as XmlElement).GetAttribute("id");
					id = XMLHelper.GetEditorEnumElementValue("Avatars", 1, int.Parse(id));
					// The rank attribute becomes the rule's modifier, which OrganizeHand reads as
					// 0, 1 or 2.
					m_actions.Add(new ActionRule(id, (xmlList[i] as XmlElement).GetAttribute("target"), (xmlList[i] as XmlElement).GetAttribute("carac"), (xmlList[i] as XmlElement).GetAttribute("cond"), Convert.ToInt32((xmlList[i] as XmlElement).GetAttribute("value")), Convert.ToInt32((xmlList[i] as XmlElement).GetAttribute("rank"))));
				}
		    }
		}
		catch (FileNotFoundException e)
		{
			throw e;
		}
	}
	
	public List<PowerCardAction> OrganizeHand(AIController AI, ref bool isNewFirstPriority) {
		List<PowerCardAction> actions = new List<PowerCardAction> (AI.GetActions () );

		// Rules run from last to first, so the first rule acts last and its moves win. For
		// [A,B,C], a B rule returning 0 gives [B,A,C], then an A rule returning 1 gives [B,C,A].
		for (int i  = m_actions.Count - 1; i >= 0 ; --i) {
			// Iterating a snapshot lets actions be moved or removed inside the loop.
			List<PowerCardAction> actionsCopy = new List<PowerCardAction>(actions);
			foreach (PowerCardAction one in actionsCopy) {												// for all of our actions
				if (m_actionsLabels[one.GetActionType()] == m_actions[i].Id) {					// check if actions match the rule
					int modifier = m_actions[i].applyRule(AI);
					if (modifier == 0) {														// if yes, apply modifier...
						actions.Remove(one);
						actions.Insert(0, one);	
						// The flag is only set here, never cleared, so the caller must reset it.
						isNewFirstPriority = true;	
					} else if (modifier == 1) {
						actions.Remove(one);
						actions.Add(one);
					} else if (modifier == 2) {
						actions.Remove(one);
					}
				}
			}
		}
						
		return actions;
	}
}
