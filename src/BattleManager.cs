/*
 * Returns Battle instances by id through the base GetInstance, holds the battle in progress as
 * Current, and GoToScene sets Current before changing the level state.
 */
using System.Collections.Generic;

public class BattleManager : Manager<BattleData, BattleManager>
{
	private Dictionary<string, Battle> mBattles = new Dictionary<string, Battle>();
	private Battle mCurrent;

	public Battle Current
	{
		get { return mCurrent; }
		set { mCurrent = value; }
	}

	public new Battle Get(string id)
	{
		return GetInstance(id, mBattles);
	}

	public void GoToScene(string id)
	{
		mCurrent = Get(id);
		LevelManager.Instance.ChangeState(LevelManager.Instance.HasVersus ? typeof(LevelManager_State_BattleVersus) : typeof(LevelManager_State_Battle));
	}
}
