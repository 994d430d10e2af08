/*
 * Runs the game's top-level flow as a singleton with two state machines: a main one for scenes
 * such as menu, map, nexus and battle, and a sub-state machine for overlays such as dialog,
 * inventory or idle. Update sends input, once the transition is done, to a visible pop-up,
 * otherwise to the sub-state and, only while that is idle, to the main state. It then ticks both
 * machines, except that the frame after a change ticks only the changed machine. Pop-ups queue and
 * show one at a time, each installed at end of frame by a coroutine on GameManager. Each state or
 * sub-state entry sets a priority that the current pop-up maps to a showing type controlling its
 * visibility, while main-state changes push the previous type on a stack used by GoToLastScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class LevelManager
{
    LevelManager()
    {
        // The main machine starts in the menu state, and its exit and enter events are forwarded
        // through this class's own events.
        mStatemachine = new StateMachine<LevelManager>(this, typeof(LevelManager_State_Menu));
        mStatemachine.StateExit += OnExitState;
        mStatemachine.StateEnter += OnEnterState;

        mSubStatemachine = new StateMachine<LevelManager>(this, typeof(LevelManager_SubState_Idle));
        mSubStatemachine.StateExit += OnExitSubState;
        mSubStatemachine.StateEnter += OnEnterSubState;
		// Runs after the handlers are attached, so any enter event this change raises reaches
		// OnEnterSubState.
		mSubStatemachine.changeState(typeof(LevelManager_SubState_Idle));
		
        // Stack of earlier main-state types, newest on top.
        mQueueState = new Stack<System.Type>();
        mPopUpWindows = new Queue<IPopUp>();
    }
    
    public event EventHandler<TEventArgs<System.Type>> ExitState;
    public event EventHandler<TEventArgs<System.Type>> ExitSubState;
    public event EventHandler<TEventArgs<System.Type>> EnterState;
    public event EventHandler<TEventArgs<System.Type>> EnterSubState;

    public static LevelManager Instance
    {
        get 
        { 
            // sInstance is built by a static readonly initializer, so this property is never null.
            return sInstance; 
        }
    }

    public IState<LevelManager> CurrentState
    {
        get
        {
            return mStatemachine.getCurrentState();
        }
    }

    public IState<LevelManager> CurrentSubState
    {
        get
        {
            return mSubStatemachine.getCurrentState();
        }
    }

    public System.Type LastSceneType
    {
        get
        {
            // Stack.Peek throws when the stack is empty; the first ChangeState always pushes, and
            // GoToLastScene never pops below one entry.
            return mQueueState.Peek();
        }
    }

    public PlayerController Player { get { return mPlayer; } set { mPlayer = value; } }

    public bool HasPopUp
    {
        get
        {
            // A window whose showing type is After is set but held hidden, so it does not count as
            // shown here.
            return CurrentWindow != null && (mShowingType == WindowShowingType.On || mShowingType == WindowShowingType.ShowAndHideOther);
        }
    }
    
    public bool HasPopUpQueued
    {
        get
        {
            // The three clauses reduce to: the queue is non-empty or a current window exists.
            return mPopUpWindows.Count > 0 && CurrentWindow != null || mPopUpWindows.Count == 0 && CurrentWindow != null || mPopUpWindows.Count > 0 && CurrentWindow == null;
        }
    }

    public IPopUp CurrentWindow
    {
        get
        {
            return mCurrentWindow;
        }

        set
        {
			// The assignment is deferred to the end of the frame, so reading CurrentWindow right
			// after setting it still returns the old window.
			GameManager.Instance.StartCoroutine(SetWindow(value));
        }
    }

    private IEnumerator SetWindow(IPopUp popup)
    {
        // While set, AddPopUp queues new windows and _AddPopUpToFront waits, so neither installs
        // over the window on its way.
        mNewWindowComming = true;
        yield return new WaitForEndOfFrame();

        mCurrentWindow = popup;

        if (mCurrentWindow != null)
        {
			mCurrentWindow.OnOpened(EventArgs.Empty);
			// Closing the window advances the queue through OnPopUpClosed; _AddPopUpToFront
			// detaches this handler when it displaces the window.
			mCurrentWindow.Closed += OnPopUpClosed;
			SetPriority();
        }
        mNewWindowComming = false;
    }

    public void Update()
    {
        // The frame after a change only ticks the changed machine and reads no input; if both
        // flags are set, the sub-state goes first and the main state waits one more frame.
        if (mIsSubStateChanged)
        {
            mSubStatemachine.update();
            mIsSubStateChanged = false;
            return;
        }
        else if (mIsStateChanged)
        {
            mStatemachine.update();
            mIsStateChanged = false;
            return;
        }

        if (TransitionManager.Instance.isDone)
        {
            // A visible pop-up takes all input, blocking both state machines.
            if (CurrentWindow != null && HasPopUp && CurrentWindow.gameObject.active)
            {
                //if it has pop up is currentwindow
                mCurrentWindow.PopUpCheckInput();
            }
            else if (!isInTutorial)
            {
                //is not in tutorial
                mSubStatemachine.CheckInput();
                // Scene input reaches the main state only while no overlay sub-state is active.
                if (mSubStatemachine.currentStateIs(typeof(LevelManager_SubState_Idle)))
                {
                    mStatemachine.CheckInput();
                    
                }
            }
        }
       
        // Sub-state is ticked before the main state every normal frame.
        mSubStatemachine.update();
        mStatemachine.update();
    }

    public void Render2D()
    {
        if (!mSubStatemachine.currentStateIs(typeof(LevelManager_SubState_Idle)))
        {
            // With an overlay on the 2D map, GUI is disabled and the main state is not drawn at
            // all.
            if (GameManager.Instance.isMap2D)
            {
                GUI.enabled = false;
            }
            else
            {
                mStatemachine.Render2D();
            }
        }
        else
        {
            // While idle, the main state is drawn only when no pop-up is shown.
            if (!HasPopUp) mStatemachine.Render2D();
        }
        
        // Re-enabled before the sub-state draws so its GUI stays interactive.
        GUI.enabled = true;

        mSubStatemachine.Render2D();
    }

    public void ChangeState(System.Type stateType)
    {
        ChangeState(stateType, null);
    }

    public void ChangeState(System.Type stateType, object message)
    {
      
        // Exit hooks occur in StateMachine.changeState so no worries
        // we want to push the last state that had the push flag
        if (mQueueState.Count > 0)
        {
            // Pushes the current type unless the target is already on top. Example: stack [Map],
            // current Battle, ChangeState(Map) pushes nothing, while ChangeState(Nexus) gives
            // [Map, Battle].
            if (mQueueState.Peek() != stateType)
            {
                mQueueState.Push(mStatemachine.getCurrentStateType());
            }
        }
        else
        {
            mQueueState.Push(mStatemachine.getCurrentStateType());
        }

        // Makes the next Update spend its tick on the main machine only.
        mIsStateChanged = true;

        mStatemachine.changeState(stateType, message);
        GameManager.Instance.Tooltip.Remove();
    }

    public void ChangeSubState(System.Type stateType)
    {
        ChangeSubState(stateType, null);
    }

    public void ChangeSubState(System.Type stateType, object message)
    {
        mIsSubStateChanged = true;
        

        mSubStatemachine.changeState(stateType, message);
        GameManager.Instance.Tooltip.Remove();
    }

    public void GoToLastScene()
    {
        mIsStateChanged = true;

        // Drops entries equal to the current state so it never returns to itself, keeping at least
        // one. Example: stack [Menu, Map, Battle] in Battle pops Battle, changes to Map and leaves
        // [Menu, Map]; nothing is pushed here.
        while (mQueueState.Count > 1 && mStatemachine.currentStateIs(mQueueState.Peek()))
        {
            mQueueState.Pop();
        }
        mStatemachine.changeState(LastSceneType);

		
	}

    private IEnumerator _AddPopUpToFront(IPopUp popUpObject)
    {
        // Waits for a pending SetWindow so the window displaced below is the one actually
        // installed.
        while (mNewWindowComming)
        {
            yield return new WaitForEndOfFrame();
        }

        if (mCurrentWindow == null)
        {
            CurrentWindow = popUpObject;
        }
        else
        {
            // The displaced window is hidden and detached so it cannot advance the queue while it
            // waits.
            CurrentWindow.Visible = false;
            mCurrentWindow.Closed -= OnPopUpClosed;
            if(mPopUpWindows.Count > 0)
            {
                // Rebuilds the queue with the displaced window first. Example: current A, queue
                // [B, C], adding D to the front shows D with queue [A, B, C].
                Queue<IPopUp> temp = new Queue<IPopUp>();
                temp.Enqueue(mCurrentWindow);
                foreach(IPopUp ipu in mPopUpWindows)
                {
                    temp.Enqueue(ipu);
                }
                mPopUpWindows = temp;
            }
            else
            {
                mPopUpWindows.Enqueue(mCurrentWindow);
            }
            CurrentWindow = popUpObject;
        }
    }
    
    public void AddPopUpToFront(IPopUp popUpObject)
    {
        GameManager.Instance.StartCoroutine(_AddPopUpToFront(popUpObject));
    }

    public void AddPopUp(IPopUp popUpObject)
    {
        // Shown at once only when nothing is shown or pending; otherwise appended to the back.
        if (mCurrentWindow == null && !mNewWindowComming)
        {
            CurrentWindow = popUpObject;
        }
        else
        {
            mPopUpWindows.Enqueue(popUpObject);
        }
    }

    public void OnPopUpClosed(object sender, System.EventArgs e)
    {
        if (mPopUpWindows.Count > 0)
        {
            // The next window goes through the deferred setter, so mCurrentWindow keeps the closed
            // window until end of frame.
            CurrentWindow = mPopUpWindows.Dequeue();
        }
        else
        {
            mCurrentWindow = null;

            // A dialog conversation hidden by ShowAndHideOther is shown again once no pop-ups
            // remain.
            if (mSubStatemachine.currentStateIs(typeof(LevelManager_SubState_Dialog)) && (CurrentSubState as LevelManager_SubState_Dialog).unityConversation != null)
            {
                (CurrentSubState as LevelManager_SubState_Dialog).unityConversation.Visible = true;
            }
        }
    }

    public void OnExitSubState(object sender, TEventArgs<System.Type> ea)
    {
        // Handlers receive a null sender; only the event args carry the state type.
        if (ExitSubState != null) ExitSubState(null, ea);
    }

    public void OnExitState(object sender, TEventArgs<System.Type> ea)
    {
        if (ExitState != null) ExitState(null, ea);
    }

    public void OnEnterSubState(object sender, TEventArgs<System.Type> ea)
    {
        if (ea.Info == typeof(LevelManager_SubState_Dialog))
        {
            mCurrentPriority = PriorityType.Dialog;
        }
        else if (ea.Info == typeof(LevelManager_SubState_Inventory))
        {
            mCurrentPriority = PriorityType.Inventory;
        }
        else if (ea.Info == typeof(LevelManager_SubState_Idle))
        {
            // Returning to idle takes the priority from the main state, where the map counts only
            // for the 2D or non-2D type matching isMap2D; other states leave the priority
            // unchanged.
            if(mStatemachine.getCurrentStateType() == (!GameManager.Instance.isMap2D ? typeof(LevelManager_State_Map) : typeof(LevelManager_State_Map2D)))
            {
                mCurrentPriority = PriorityType.Map;
            }
            else if (mStatemachine.getCurrentStateType() == typeof(LevelManager_State_Nexus))
            {
                mCurrentPriority = PriorityType.Nexus;
            }
            else if (mStatemachine.getCurrentStateType() == typeof(LevelManager_State_Battle))
            {
                mCurrentPriority = PriorityType.Battle;
            }
        }

        // Recomputes the current window's showing type for the new priority.
        if (mCurrentWindow != null) SetPriority();
        if (EnterSubState != null) EnterSubState(null, ea);
    }

    public void OnEnterState(object sender, TEventArgs<System.Type> ea)
    {
        if (ea.Info == (!GameManager.Instance.isMap2D ? typeof(LevelManager_State_Map) : typeof(LevelManager_State_Map2D)))
        {
            mCurrentPriority = PriorityType.Map;
        }
        else if (ea.Info == typeof(LevelManager_State_Nexus))
        {
            mCurrentPriority = PriorityType.Nexus;
        }
        else if (ea.Info == typeof(LevelManager_State_Battle))
        {
            mCurrentPriority = PriorityType.Battle;
        }

        if (mCurrentWindow != null) SetPriority();
        if (EnterState != null) EnterState(null, ea);
    }

    public void SetPriority()
    {
        // Each window decides from the priority whether it shows now, after, or over other
        // content.
        mShowingType = mCurrentWindow.GetPriority(mCurrentPriority);
        // During a transition the window is always hidden, whatever its showing type.
        if (TransitionManager.Instance.isDone)
        {
            switch (mShowingType)
            {
                case WindowShowingType.After:
                    mCurrentWindow.Visible = false;

                    break;

                case WindowShowingType.On:

                    if (mCurrentWindow.blankScreen != null)
                    {
                        // Clears the window's blank screen colour before showing it.
                        mCurrentWindow.blankScreen.SetColor(Color.clear);
                    }

                    mCurrentWindow.Visible = true;

                    break;

                case WindowShowingType.ShowAndHideOther:
                    mCurrentWindow.Visible = true;

                    // In a dialog, the conversation is hidden, or forceVisible is set on the
                    // dialog sub-state when there is no conversation yet.
                    if (mCurrentPriority == PriorityType.Dialog)
                    {
                        if ((CurrentSubState as LevelManager_SubState_Dialog).unityConversation == null)
                        {
                            (CurrentSubState as LevelManager_SubState_Dialog).forceVisible = true;
                        }
                        else
                        {
                            (CurrentSubState as LevelManager_SubState_Dialog).unityConversation.Visible = false;
                        }
                    }

                    break;
            }
        }
        else
        {
            mCurrentWindow.Visible = false;
        }
    }

    /// <summary>
    /// Created once when the class is first used; the private constructor prevents any other
    /// instance.
    /// </summary>
    private static readonly LevelManager sInstance = new LevelManager();
    
    private int mLastLevel;

    private Stack<System.Type> mQueueState;

    private StateMachine<LevelManager> mStatemachine;
    private StateMachine<LevelManager> mSubStatemachine;

    private PlayerController mPlayer;
    
    private bool mIsSubStateChanged;
    private bool mIsStateChanged;

    public bool HasConversation;
    public bool OverrideAutoConversation;
    public bool HasDistributed;
    public bool HasVersus;
    public bool HasUserMessagePopup;
    public bool NextNexusLoadIsWhite;
    public bool IsFleeing;
    public bool InDoomSelection;
    public bool IsSavingAndQuitting;
    public bool InBerendurException;

    private Queue<IPopUp> mPopUpWindows;
    private IPopUp mCurrentWindow;

    public bool isInTutorial;
    public TradeInventory tradeWindow;

    /// <summary>
    /// Only held and exposed through HiddenNodes and HiddenPaths; this class does not read them.
    /// </summary>
    private System.Collections.Generic.Dictionary<NodeCondition, NodeData> hiddenNodes = new System.Collections.Generic.Dictionary<NodeCondition, NodeData>();
    private System.Collections.Generic.Dictionary<PathCondition, PathData> hiddenPaths = new System.Collections.Generic.Dictionary<PathCondition, PathData>();

    private PriorityType mCurrentPriority;
    private WindowShowingType mShowingType;

    public bool mNewWindowComming;

    public Dictionary<NodeCondition, NodeData> HiddenNodes { get { return hiddenNodes; } }
    public Dictionary<PathCondition, PathData> HiddenPaths { get { return hiddenPaths; } }

    public IEnumerator PreloadBattle()
    {
        // Loads the scene named Battle, then yields once so callers can run this as a coroutine.
        Application.LoadLevel("Battle");
        Debug.Log("PRELOADBATTLE FINISHED!");

        yield return null;
    }
}
