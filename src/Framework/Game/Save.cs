/*
 * Records a named save: creating or overwriting it stamps the current time and captures the level
 * manager's player controller, and Load hands that controller back to the level manager. The
 * profile name is kept alongside the save name.
 */
using System;

using Ionic.Zip;

using UnityEngine;

[Serializable]
public class Save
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
    public PlayerController PlayerController
    {
        get
        {
            return mPlayerController;
        }
        set
        {
            mPlayerController = value;
        }
    }

    public Save(string name, ZipFile zip, string profileName)
    {
        mName = name;
        mProfileName = profileName;
        mDateCreated = DateTime.Now;
        OnSave(zip);
    }

    public void Overwrite(ZipFile zip)
    {
        mDateCreated = DateTime.Now;
        OnSave(zip);
    }

    private void OnSave(ZipFile zip)
    {
        mPlayerController = LevelManager.Instance.Player;
    }

    public void Load(ZipFile zip)
    {
        // Restores whichever controller the most recent construction or Overwrite captured.
        LevelManager.Instance.Player = mPlayerController;
    }

    string  mProfileName;
    string  mName;
    DateTime mDateCreated;
    PlayerController mPlayerController;
}
