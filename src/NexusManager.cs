/*
 * Caches the runtime Nexus objects, keeps the one being visited and finds nexus locations by NPC
 * id; GoToScene connects these to LevelManager's nexus state.
 */
using System.Collections.Generic;

public class NexusManager : Manager<NexusData, NexusManager>
{
    private Dictionary<string, Nexus> mNexus = new Dictionary<string, Nexus>();
    private Nexus mCurrent;

    public Nexus Current
    {
        get { return mCurrent; }
        set { mCurrent = value; }
    }

    public new Nexus Get(string id)
    {
        return GetInstance(id, mNexus);
    }

    public void GoToScene(string id, bool unused)
    {
        // Current is set and entered before the state change, because the nexus state's enter
        // reads Current to pick the scene.
        mCurrent = Get(id);
        mCurrent.OnEnter();
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Nexus));
    }

    public NexusLocationData GetNexusLocationDataByNPCID(string npcId)
    {
        // Searches the loaded data rather than the cached Nexus objects. It returns the first
        // location whose NpcId matches, or null, and skips null entries in Locations.
        foreach (NexusData nexus in mDataDictionary.Values)
        {
            foreach (NexusLocationData location in nexus.Locations)
            {
                if (location != null && location.NpcId == npcId) return location;
            }
        }
        return null;
    }
}
