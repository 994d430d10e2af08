/*
 * Returns one cached NPC per id, built from its NPCData on first request through the base
 * GetInstance.
 */
using System.Collections.Generic;

public class NPCManager : Manager<NPCData, NPCManager>
{
	private Dictionary<string, NPC> mNPCs = new Dictionary<string, NPC>();

	public new NPC Get(string id)
	{
		return GetInstance(id, mNPCs);
	}
}
