/*
 * Pairs a node's condition and action, read from an event XML element; CheckAndActivate runs the
 * action when the condition holds, and otherwise still unhides a SETHIDDEN node and its paths.
 * Load must run first, since Type, CheckAndActivate and GetId read the fields it sets.
 */
using System;
using System.Xml;
using UnityEngine;

public class NodeEvent
{
	public NodeData mOwner;
	public NodeCondition mNodeCondition;
	public NodeAction mNodeAction;

	public NodeAction.NodeAction_Type Type
	{
		get { return mNodeAction.Type; }
	}

	public NodeEvent(NodeData owner)
	{
		mOwner = owner;
	}

	public void Load(XmlElement element)
	{
		// Exceptions are reported, not thrown, which can leave the action set but the condition
		// null.
		try
		{
			XmlNodeList effects = element.SelectNodes("action");
			mNodeAction = new NodeAction(this);
			mNodeAction.Load(effects[0] as XmlElement);
			
			XmlNodeList conditions = element.SelectNodes("condition");
			mNodeCondition = new NodeCondition(this);
			mNodeCondition.Load(conditions[0] as XmlElement);
		}
		catch (Exception)
		{
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
		}
	}

	/// <summary>
	/// Returns the action's result when the condition is complete, else false.
	/// </summary>
	public bool CheckAndActivate (Event_CheckType checkType)
	{
		bool toReturn = false;
		
		if (mNodeCondition.isComplete())
		{			
			toReturn = mNodeAction.Activate(checkType);
			
			if (checkType == Event_CheckType.ONNODE)
				mNodeCondition.NewRandom();
		}
		else if (mNodeAction.Type == NodeAction.NodeAction_Type.SETHIDDEN)
		{
			Node node = Manager<NodeData, NodeManager>.Instance.Get(mOwner.Id);
			
			if (node.IsHidden)
			{
				node.IsHidden = false;
				
				foreach (Path path in node.Paths.Values)
				{
					path.RevealIt = true;
					path.IsHidden = false;
				}
			}
		}
		
		return toReturn;
	}

	public string GetId()
	{
		if (mNodeAction.Params != null && mNodeAction.Params.Count > 0)
		{
			// The counter key uses the first action parameter when one is present.
			return Counter.GetString(mOwner.Id, mNodeAction.Params[0]);
		}
		else
		{
			return Counter.GetString(mOwner.Id);
		}
	}
}
