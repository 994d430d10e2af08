/*
 * Caches one Map per id on top of the map data and answers which map the player is on.
 */
using System.Collections.Generic;

public class MapManager : Manager<MapData, MapManager>
{
    private Dictionary<string, Map> mMaps = new Dictionary<string, Map>();

    /// The map of the player, else the starting map.
    public Map Current
    {
        get
        {
            // A missing player or an empty CurrentMap falls back to MapData.STARTINGMAP.
            string id = LevelManager.Instance.Player != null ? LevelManager.Instance.Player.CurrentMap : null;
            return Get(string.IsNullOrEmpty(id) ? MapData.STARTINGMAP : id);
        }
    }

    /// <summary>
    /// Hides the base Get, which returns the data, and returns the cached runtime Map instead.
    /// </summary>
    public new Map Get(string id)
    {
        return GetInstance(id, mMaps);
    }
}
