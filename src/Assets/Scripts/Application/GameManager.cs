/*
 * Long-lived game root. On waking it registers itself as the shared instance, reads all game data
 * once per process, restores the saved profiles and applies the current profile's options. Every
 * frame it drives LevelManager's update and 2D rendering and pumps the Steam layer. Profiles go to
 * and come from a single binary file under the persistent data path, and a player is built from
 * avatar data with its starting cards.
 */
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Ionic.Zip;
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
    public float map2DIconSpeed;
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
        // Input's origin is the bottom-left and GUI's the top-left, so on a 600-pixel-high screen
        // a mouse y of 100 becomes 500.
        get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }
    }

    void Awake()
    {
        // Set first, because the data loaders report XML errors through
        // GameManager.Instance.ShowErrorMsg.
        sInstance = this;
        DontDestroyOnLoad(gameObject);

        // Always created so that Update can call it unconditionally; only Init depends on
        // usePropulsorSteam.
        propulsor = new PropulsorSteam();
        if (usePropulsorSteam)
        {
            propulsor.Init(steamAppId, steamDebug);
        }

        LoadData();
        LoadProfiles();
        // With no save file or no current profile, the inspector's option values stay.
        if (Profiles.Current != null) SetOptions(Profiles.Current.Options);
        mLevelManager = LevelManager.Instance;
    }

    // the editor document and the strings first, battles before achievements, all of it before any player or profile
    private void LoadData()
    {
        // A static flag, so a second GameManager, for example in a reloaded scene, skips all of
        // this.
        if (sDataLoaded) return;
        sDataLoaded = true;

        string data = Application.dataPath + "/Data/";
        using (ZipFile zip = ZipFile.Read(data + "editor.zip"))
        {
            XMLHelper.Load(zip, "editor.xml");
        }
        string[] strings = Directory.GetFiles(data + "Strings", "*.xml");
        // Sorted by name so the string files load in a fixed order; because a later file overrides
        // an earlier one's ids, the last name wins.
        System.Array.Sort(strings);
        foreach (string file in strings)
        {
            StringTable.Instance.Load(file);
        }

        Manager<PowerCardBase, PowercardManager>.Instance.Load(data + "PowerCards.xml", "PowerCards", "PowerCard");
        Manager<Rules, RuleManager>.Instance.Load(data + "Rules.xml", "Rules", "Rule");
        Manager<Treasure, TreasureManager>.Instance.Load(data + "Treasures.xml", "Treasures", "Treasure");
        Manager<AvatarData, AvatarManager>.Instance.Load(data + "Avatars.xml", "Avatars", "Avatar");
        Manager<BattleData, BattleManager>.Instance.Load(data + "Battles.xml", "Battles", "Battle");
        Manager<NPCData, NPCManager>.Instance.Load(data + "NPCs.xml", "NPCs", "NPC");
        Manager<ConversationData, ConversationManager>.Instance.Load(data + "Conversations.xml", "Conversations", "Conversation");
        Manager<Quest, QuestManager>.Instance.Load(data + "Quests.xml", "Quests", "Quest");
        Manager<NexusData, NexusManager>.Instance.Load(data + "Nexus.xml", "Nexuses", "Nexus");
        Manager<MapData, MapManager>.Instance.Load(data + "Maps.xml", "Maps", "Map");
        Manager<Achievement, AchievementManager>.Instance.Load(data + "Achievements.xml", "Achievements", "Achievement");

        Debug.Log(string.Format("Data loaded: {0} power cards, {1} rules, {2} treasures, {3} avatars, {4} battles, {5} NPCs, {6} conversations, {7} quests, {8} nexus, {9} maps with {10} nodes and {11} paths, {12} achievements",
            PowercardManager.Instance.DataDictionary.Count, RuleManager.Instance.DataDictionary.Count, TreasureManager.Instance.DataDictionary.Count,
            AvatarManager.Instance.DataDictionary.Count, BattleManager.Instance.DataDictionary.Count, NPCManager.Instance.DataDictionary.Count,
            ConversationManager.Instance.DataDictionary.Count, QuestManager.Instance.DataDictionary.Count, NexusManager.Instance.DataDictionary.Count,
            MapManager.Instance.DataDictionary.Count, NodeManager.Instance.DataDictionary.Count, PathManager.Instance.DataDictionary.Count,
            AchievementManager.Instance.DataDictionary.Count));
    }

    void Update()
    {
        // LevelManager updates before the Steam layer each frame.
        mLevelManager.Update();
        propulsor.Update();
    }

    void OnGUI()
    {
        // All IMGUI drawing goes through LevelManager's Render2D.
        mLevelManager.Render2D();
    }

    public void ShowErrorMsg(ErrorMessage error)
    {
        Debug.LogError(error.ToString());
    }

    // Writes the profiles to disk; in the game the current profile's save takes the player first
    public void Save(bool inGame)
    {
        if (inGame)
        {
            // Profiles.Current must be set when inGame is true.
            Profiles.Current.NewSave(Profiles.Current.Name);
        }
        // The folder may not exist on a first save, and File.Create would then fail.
        Directory.CreateDirectory(Application.persistentDataPath);
        using (FileStream file = File.Create(SavePath))
        {
            new BinaryFormatter().Serialize(file, Profiles);
        }
        isProfile = true;
        // Requires a SavePopup component on UICamera; the popup stays shown for 1.5 seconds.
        StartCoroutine(ShowSavePopup());
    }

    private IEnumerator ShowSavePopup()
    {
        SavePopup popup = UICamera.GetComponent<SavePopup>();
        popup.ShowPopup();
        yield return new WaitForSeconds(1.5f);
        popup.HidePopup();
    }

    // Back to the last save: the profiles are read again from disk and the current one's player comes back
    public void Load()
    {
        // The name is kept because LoadProfiles replaces the whole ProfileManager, so the same
        // profile is picked again by name.
        string current = Profiles.Current != null ? Profiles.Current.Name : null;
        LoadProfiles();
        Profiles.SetCurrent(current);
        if (Profiles.Current != null && Profiles.Current.HasSave)
        {
            // Slot 0 is loaded, and the quest logs then get OnGame, as a new player's do in
            // ResetPlayer.
            Profiles.Current.Load(0);
            LevelManager.Instance.Player.QuestLogs.OnGame();
        }
    }

    // The profiles as last saved, each with the player of its save
    private void LoadProfiles()
    {
        // Without a save file, Profiles and isProfile keep their current values.
        if (!File.Exists(SavePath)) return;
        using (FileStream file = File.OpenRead(SavePath))
        {
            Profiles = (ProfileManager)new BinaryFormatter().Deserialize(file);
        }
        foreach (Profile profile in Profiles.Profiles)
        {
            // UpdateAchievementValues runs on each profile's stats once they are read back.
            profile.mPlayerStats.UpdateAchievementValues();
        }
        isProfile = true;
    }

    // Before a new game: no player, battle or nexus of the former one
    public void Reset()
    {
        mLevelManager.Player = null;
        Manager<BattleData, BattleManager>.Instance.Current = null;
        Manager<NexusData, NexusManager>.Instance.Current = null;
    }

    public void ResetPlayer()
    {
        PlayerController player;
        // Always the PLAYER_AVATAR avatar.
        CreatePlayer(out player, Manager<AvatarData, AvatarManager>.Instance.GetData(PLAYER_AVATAR));
        mLevelManager.Player = player;
        player.QuestLogs.OnGame();
    }

    // The profile's options become the game's: click mode, music, sound and, but on OS X (where it needs a restart), screen and quality
    public void SetOptions(PlayerOptions options)
    {
        isClick = options.isClickAndClick;
        isMusic = options.isMusic;
        isSound = options.isSound;
        // CUTSOUNDS makes SoundManager.PlaySound return at once, so turning sound off silences
        // effects; music follows isMusic in PlayMusic.
        SoundManager.Instance.CUTSOUNDS = !options.isSound;
        // A width of 0 or less leaves both resolution and quality untouched.
        if (Application.platform != RuntimePlatform.OSXPlayer && options.rezWidth > 0)
        {
            Screen.SetResolution(options.rezWidth, options.rezHeight, options.fullscreen);
            QualitySettings.currentLevel = options.quality;
        }
    }

    // A player of the avatar: its name, health and rage, and an inventory holding its starting deck, equipped, and its other cards
    public static void CreatePlayer(out PlayerController player, AvatarData avatar)
    {
        player = new PlayerController();
        player.mName = StringTable.Instance.GetString(avatar.LocaleName);
        // Starts at full health.
        player.mMaxHealth = player.mCurrentHealth = avatar.StartingHealth;
        player.mMaxRage = avatar.StartingRage;
        player.mInventory = new Inventory();
        for (int i = 0; i < avatar.Deck.Count; i++)
        {
            // Each entry's card is fetched by Key and cloned before it is added, with Value as the
            // second argument.
            InventoryItems item = player.mInventory.AddingCardImmediate(Manager<PowerCardBase, PowercardManager>.Instance.Get(avatar.Deck[i].Key).Clone(), avatar.Deck[i].Value, false);
            // Only the first DECK_SIZE entries are equipped, entry i into slot i; any further
            // entries stay in the inventory unequipped.
            if (i < Inventory.DECK_SIZE) player.mInventory.ChangeCard(i, item);
        }
        for (int i = 0; i < avatar.Inventory.Count; i++)
        {
            player.mInventory.AddingCardImmediate(Manager<PowerCardBase, PowercardManager>.Instance.Get(avatar.Inventory[i].Key).Clone(), avatar.Inventory[i].Value, false);
        }
    }

    private static string SavePath
    {
        get { return Application.persistentDataPath + "/profiles.sav"; }
    }

    private const string PLAYER_AVATAR = "avatar_changeling";
    private static GameManager sInstance;
    /// <summary>
    /// Shared by every GameManager for the life of the process.
    /// </summary>
    private static bool sDataLoaded;
    private LevelManager mLevelManager;
}
