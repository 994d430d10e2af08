/*
 * Main-machine state for the map. On entry it picks a transition prefab, records the current map
 * on the player, and loads an empty scene followed by the intro cut-scene on the first visit to
 * that map, or the map scene otherwise. Each tick, once the transition is done and the sub-state
 * is idle, it reloads the map scene if another scene is loaded, then drives the tutorial start.
 * Input reaches the map only while no pop-up or dialog is up.
 */
using UnityEngine;
using System.Collections;

public class LevelManager_State_Map : IState<LevelManager>
{
    private enum STATE
    {
        WAITING_INPUT,
        MOVING,
    }

    IEnumerator Preload()
    {
        Debug.Log("PRELOADBATTLE STARTING!");
        AnimationRepo.Instance.Preload();
        yield return GameManager.Instance.StartCoroutine(LevelManager.Instance.PreloadBattle());

		yield break;
    }

    public void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {

    }

    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
        Transition trans = null;
        // The first load uses the black loading screen and preloads battle animations and the
        // battle scene while it shows; firstLoad is cleared so this runs once.
        if (GameManager.Instance.firstLoad)
        {
            trans = (Object.Instantiate(Resources.Load("UI/Loading/loading_screenBlack")) as GameObject).GetComponent<LoadingTransition>();
            GameManager.Instance.firstLoad = false;
            trans.onBeginLoading = Preload;
        }
        else if(message == "loading")
        {
            trans = (Object.Instantiate(Resources.Load("UI/Loading/loading_screenBlack")) as GameObject).GetComponent<LoadingTransition>();
        }
        else
        {
            trans = (Object.Instantiate(Resources.Load("DefaultTransition")) as GameObject).GetComponent<DefaultTransition>();
        }

        mCurrentMap = Manager<MapData, MapManager>.Instance.Current;
        LevelManager.Instance.Player.CurrentMap = mCurrentMap.Id;

        // An absent counter key marks an unvisited map; adding it makes the intro cut-scene play
        // only on the first visit.
        if (!LevelManager.Instance.Player.Counter.HasKey(mCurrentMap.Id))
        {
            LevelManager.Instance.Player.Counter.Add(mCurrentMap.Id);
            trans.onEndLoading = StartIntroCutScene;
            TransitionManager.Instance.LoadLevel(trans, "empty");
        }
        else
        {
            TransitionManager.Instance.LoadLevel(trans, "Map_GrimWhyte_newNodes");
        }
    }

    public IEnumerator StartIntroCutScene()
    {
        LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_CutScene), GameManager.Instance.IntroMovie);
        yield return null;
    }

    private float mTimer = -1f;

    public void execute(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
        if (TransitionManager.Instance.isDone && LevelManager.Instance.CurrentSubState.GetType() == typeof(LevelManager_SubState_Idle))
        {
            //this is to handle crashes that occur when user restarts a game via battle restario! type HACK
            if (Application.loadedLevelName != "Map_GrimWhyte_newNodes")
            {
                Transition trans = (Object.Instantiate(Resources.Load("DefaultTransition")) as GameObject).GetComponent<DefaultTransition>();
                trans.renderer.material.color = Color.white;

                TransitionManager.Instance.LoadLevel(trans, "Map_GrimWhyte_newNodes");
                return;
            }

            if (GameManager.Instance.isTutorial && !LevelManager.Instance.Player.isTutorialIntro)
            {
                LevelManager.Instance.Player.isTutorialIntro = true;

                Manager<ConversationData, ConversationManager>.Instance.GoToScene("cdd1eb77b13163bd361c195bb1bc03c0");

            }

            if (GameManager.Instance.isTutorial && !LevelManager.Instance.Player.isTutorialMap)
            {
                // mTimer stays at -1 until the first tick outside the tutorial, which records the
                // start time.
                if (mTimer == -1f && !LevelManager.Instance.isInTutorial)
                {
                    mTimer = Time.time;
                }

                // Two seconds after that start the map tutorial begins, and isTutorialMap keeps it
                // from starting again.
                if (mTimer != -1f && Time.time - mTimer > 2.0f)
                {

                    LevelManager.Instance.Player.isTutorialMap = true;
                    MapTutorial tutorial = GameObject.FindGameObjectWithTag("Map Tutorial").GetComponent<MapTutorial>();
                    tutorial.StartTutorial();
                }
            }
        }
    }

    public void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
        if (!LevelManager.Instance.HasPopUp && LevelManager.Instance.CurrentSubState.GetType() != typeof(LevelManager_SubState_Dialog) && UnityMap.Instance != null)
        {
            UnityMap.Instance.CheckInput();
        }
    }

    public void exit(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public bool isFinished()
    {
        return m_isFinished;
    }

    public void endState()
    {
        m_isFinished = true;
    }

    private Rect mLimit;
    private Rect mSecondLimit;
    private Vector2 mOffset;

    private Map mCurrentMap;

    private STATE mCurrentState;

    private bool m_isFinished;
}
