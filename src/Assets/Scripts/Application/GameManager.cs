using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance
    {
        get { return sInstance; }
    }

    #region Inspector
    public GameObject UICamera;
    public Tooltip Tooltip;
    public Font DialogFont;
    public GUISkin enterNameWindowSkin;
    public GameObject ConversationWindow;

    public GameObject IntroMovie;
    public GameObject EndingCutscene;
    public GameObject WolfPriestMovie;
    public GameObject InterventionMovie;

    public bool isDemo;
    public bool isDemoPress;
    public bool isTutorial;
    public bool isMap2D;
    public bool isClick;
    public bool isMusic = true;
    public bool isSound = true;
    public bool isProfile;
    public bool firstLoad = true;
    public bool usePropulsorSteam;
    public bool useDEVCheats;
    public int steamAppId;
    public bool steamDebug;
    #endregion

    public ProfileManager Profiles = new ProfileManager();
    public PropulsorSteam propulsor;

    public Vector2 MousePosition
    {
        get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }
    }

    void Awake()
    {
        sInstance = this;
        DontDestroyOnLoad(gameObject);

        propulsor = new PropulsorSteam();
        if (usePropulsorSteam)
        {
            propulsor.Init(steamAppId, steamDebug);
        }

        mLevelManager = LevelManager.Instance;
    }

    void Update()
    {
        mLevelManager.Update();
        propulsor.Update();
    }

    void OnGUI()
    {
        mLevelManager.Render2D();
    }

    public void ShowErrorMsg(ErrorMessage error)
    {
        Debug.LogError(error.ToString());
    }

    public void Save(bool inGame)
    {
        throw new System.NotImplementedException();
    }

    public void Load()
    {
        throw new System.NotImplementedException();
    }

    public void Reset()
    {
        throw new System.NotImplementedException();
    }

    public void ResetPlayer()
    {
        throw new System.NotImplementedException();
    }

    public void SetOptions(PlayerOptions options)
    {
        throw new System.NotImplementedException();
    }

    public static void CreatePlayer(out PlayerController player, AvatarData avatar)
    {
        throw new System.NotImplementedException();
    }

    private static GameManager sInstance;
    private LevelManager mLevelManager;
}
