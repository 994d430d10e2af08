/*
 * Holds one player's profile: name, creation time, options, statistics and an optional Save that
 * supplies the player controller when loading.
 */
using System;
using UnityEngine;
using Ionic.Zip;

[System.Serializable]
public class Profile 
{
    public string Name
    {
        get
        {
            return mName;
        }
        set
        {
            mName = value;
        }
    }
    public Save Save
    {
        get
        {
            return mSave;
        }
        set
        {
            Debug.Log("save being sot to  " + value);
            mSave = value;
        }
    }
    public PlayerOptions Options
    {
        get { return mOptions; }
    }

    public bool HasSave
    {
        get { return mSave != null; }
    }

    /// <summary>
    /// Creates the save on the first call using the given name and this profile's name; later calls
    /// overwrite the existing save and ignore name.
    /// </summary>
    public void NewSave(string name)
    {
        if (mSave == null)
        {
            mSave = new Save(name, null, mName);
        }
        else
        {
            mSave.Overwrite(null);
        }
    }

    /// <summary>
    /// Ignores index and hands the save's player controller to LevelManager; HasSave must be true
    /// first.
    /// </summary>
    public void Load(int index)
    {
        LevelManager.Instance.Player = mSave.PlayerController;
    }

    public Profile(string name)
    {
        mName = name;
        mDateCreated = DateTime.Now;
    }

    [System.NonSerialized]
    private static int index = -1;
    [System.NonSerialized]
    static Vector2 scrollPosition = Vector2.zero;

    public void OnGUI()
    {
    }

    private Save mSave;
    private PlayerOptions mOptions = new PlayerOptions();
    public PlayerStatistics mPlayerStats = new PlayerStatistics();
    string mName;
    DateTime mDateCreated;

    public void SaveProfile(ZipFile entry)
    {
      

    }
}
