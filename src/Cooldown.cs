/*
 * Counts turns down for an action. Activate loads Duration into the counter and marks it working,
 * each OnNewTurn takes one off, and at zero or below the End event fires. Register hooks an
 * action's Deactivate or OnCooldownEnd into End. With a Duration of 2, Activate sets the counter
 * to 2, the first turn leaves 1 and the second fires End.
 */
using System;
using UnityEngine;

public class Cooldown
{
    private int mDuration;
    private int mCurrentDuration;
	private bool mIsWorking = false;

    public event EventHandler End;

    #region Constructors
	public Cooldown() 
	{
		mCurrentDuration = 0;
		mDuration = 0;
	}

    /// <summary>
    /// Only Duration is copied, so the copy starts idle with a zero counter and no End subscribers.
    /// </summary>
    public Cooldown(Cooldown cooldown)
    {
        mDuration = cooldown.mDuration;
    }

	public bool IsWorking {get { return mIsWorking; }}

    #endregion

    #region Properties
    public int Duration
    {
		get { return mDuration; }
        set { mDuration = value; }
    }
    
	public int CurrentDuration 
	{
		get { return mCurrentDuration; } 
	}
    #endregion

    #region Methods
    public void OnNewTurn(object sender, EventArgs e)
    {
		Debug.Log("OnNewTurn Called!");
        mCurrentDuration--;

        // With no End subscribers, the counter keeps falling below zero and IsWorking stays true.
        if (mCurrentDuration <= 0 && End != null)
        {
			mIsWorking = false;
            End(this, EventArgs.Empty);
        }
    }

    public void Activate()
    {
        if (HasCooldown ())
        {
			Reset();
			mIsWorking = true;
        }
        else if (End != null)
        {
            End(this, EventArgs.Empty);
			mIsWorking = false;
        }
    }

    public void Reset()
    {
		Debug.Log ("Duration mCurrentDuration = " + mCurrentDuration + " mDuration " + mDuration);
        mCurrentDuration = mDuration;        
		mIsWorking=false;
    }

	public void Deactivate()
	{
		// Forces the end immediately, whatever the number of turns left.
		mCurrentDuration = 0;
		mIsWorking = false;
		if(End != null)
		{
			End(this, EventArgs.Empty); 
			mIsWorking = false;
		}
	}

    public bool HasCooldown()
    {
        return mDuration > 0;
    }

    public override string ToString()
    {
		return string.Format("{0} Rounds", mCurrentDuration);
    }

    public void Register(BaseAction action)
    {
        End += action.Deactivate;
    }

    public void Register(PowerCardAction action)
    {
        End += action.OnCooldownEnd;
    }
    #endregion
}
