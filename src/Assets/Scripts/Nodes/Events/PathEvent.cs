/*
 * Does for a path what NodeEvent does for a node: Load reads the first action and condition under
 * an XML element, and CheckAndActivate runs the action when the condition holds, or else unhides a
 * hidden path whose action is SETHIDDEN. Load must run before CheckAndActivate.
 */
using System;
using System.Xml;


public class PathEvent
{
	public PathData mOwner;
	public PathCondition mPathCondition;
	public PathAction mPathAction;

	public PathEvent(PathData owner)
	{
		mOwner = owner;
	}
	
	public void Load(XmlElement element)
	{
		// Exceptions are reported rather than thrown, so either field may stay null.
		try
		{
			XmlNodeList effects = element.SelectNodes("action");
			mPathAction = new PathAction(this);
			mPathAction.Load(effects[0] as XmlElement);
			
			XmlNodeList conditions = element.SelectNodes("condition");
			mPathCondition = new PathCondition(this);
			mPathCondition.Load(conditions[0] as XmlElement);
		}
		catch (Exception)
		{
			GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
		}
	}

	public void CheckAndActivate (Event_CheckType type)
	{
		if (mPathCondition.isComplete())
		{
			mPathAction.Activate (type);
		}
		else if (mPathAction.Type == PathAction.PathAction_Type.SETHIDDEN)
		{
			Path path = Manager<PathData, PathManager>.Instance.Get(mOwner.Id);
			
			if (path.IsHidden)
			{
				path.IsHidden = false;
				path.RevealIt = true;
			}
		}
	}
}
