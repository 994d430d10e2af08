/*
 * Wires a tutorial hit box to a map node: hovering highlights the node, and a click sends the map
 * icon to it and advances list[0].
 */
using UnityEngine;
using System.Collections;

public class MapTutorial : Tutorial
{
	public GUIButton hitBox;
	public UnityNode destination;
    public override IEnumerator BeforeTutorial()
    {
        yield return null;
        hitBox.buttonClicked = OnBattleClicked;
        hitBox.onMouseEnterDelegate = OnMouseOver;
        hitBox.onMouseExitDelegate = OnMouseOut;
    }
	
	void OnBattleClicked()
	{		
		UnityMap.Instance.icon.Destination = destination;
        list[0].Next();
	}	
	
	void OnMouseOver()
	{
		destination.OnMouseEnter();
	}
	
	void OnMouseOut()
	{
		destination.OnMouseExit();
	}
}
