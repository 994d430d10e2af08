/*
 * Keeps the list of player profiles and which one is current, and gives new or renamed profiles a
 * unique name. Names are compared after trimming and without regard to case, and a clash adds the
 * next number as a suffix. Deleting a profile also moves the current selection to a neighbour.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ProfileManager
{
	private Profile mCurrent;
	
	private List<Profile> mProfiles;
	
	public ProfileManager()
	{
		mProfiles = new List<Profile>();
	}
	
	public Profile Current
	{
		get
		{
			return mCurrent;
		}
		set
		{
			mCurrent = value;
		}
	}
	
	public List<Profile> Profiles
	{
		get
		{
			return mProfiles;
		}
	}
	
	public string[] Names
	{
		get
		{
			string[] names = new string[Count];
			for(int c = 0; c < Count; c++)
			{
				names[c] = mProfiles[c].Name;
			}
			return names;
		}
	}
	
	public int Count
	{
		get
		{
			return mProfiles.Count;
		}
	}
	
	/// <summary>
	/// With "Bob" and "bob 1" present, "Bob" becomes "Bob 1", which clashes with "bob 1", so the
	/// result is "Bob 2".
	/// </summary>
	public string New(string name)
	{
		String ProfileName = name.Trim();
		int num = 0;
		bool hasChanged;
		do
		{
			hasChanged = false;
			foreach(Profile prof in mProfiles)
			{
				if(String.Equals(ProfileName, prof.Name, StringComparison.OrdinalIgnoreCase))
				{
					num = num + 1;
					ProfileName = String.Format("{0} {1}", name.Trim(), num);
					hasChanged = true;
					// The scan restarts after each rename because the new candidate may match a
					// profile already passed.
					break;
				}
			}
		} while(hasChanged);
		
		Profile profile = new Profile(ProfileName);
		mProfiles.Add(profile);
		
		return ProfileName;
	}
	
	public void SetNewName(Profile p, string name)
	{
		String ProfileName = name.Trim();
		int num = 0;
		bool hasChanged;
		do
		{
			hasChanged = false;
			foreach(Profile prof in mProfiles)
			{
				// Skipping p lets a profile keep its own name without gaining a suffix.
				if(prof != p && String.Equals(ProfileName, prof.Name, StringComparison.OrdinalIgnoreCase))
				{
					num = num + 1;
					ProfileName = String.Format("{0} {1}", name.Trim(), num);
					hasChanged = true;
					break;
				}
			}
		} while(hasChanged);
		
		p.Name = ProfileName;
	}
	
	/// <summary>
	/// An index of -1 or one out of range is ignored.
	/// </summary>
	public void Delete(int index)
	{
		if(index != -1)
		{
			if(mProfiles.Count > 0 && index < mProfiles.Count)
			{
				mProfiles.RemoveAt(index);
				if(mProfiles.Count > 0)
					mCurrent = mProfiles[index == 0 ? 0 : index - 1];
				else
					mCurrent = null;
			}
		}
	}
	
	public void SetCurrent(int index)
	{
		if(index != -1)
		{
			mCurrent = mProfiles[index];
			return;
		}
		mCurrent = null;
	}
	
	public void SetCurrent(string name)
	{
		// The match is exact and case-sensitive; Current becomes null if no profile matches.
		mCurrent = mProfiles.Find(delegate(Profile prof) {
			return prof.Name == name;
		});
	}
}
