/*
 * Exercises the world map by driving the game's singletons frame by frame with PlayerLoop. Each
 * fact enters the map state, clicks node buttons or sets icon destinations, and reads where the
 * player stood and what state or window followed. The constructor boots the game and registers
 * BuildScene on PlayerLoop.LevelLoading, so that loading the map level builds its camera, nodes,
 * paths and icon from the current map data. It also clears guardian and quest marks that the map's
 * nodes keep from earlier games. Travel and Travel2D return the nodes the player passed through,
 * and Node and Scene look up a data node and its scene component by id. Dispose deactivates the
 * quests a fact started through StartQuest and returns the LevelManager to the menu state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Xunit;

// J12-J14: the world map entered, travelled (3D and 2D), and its node and path events, through the calls its scene objects make.
public class MapTests : IDisposable
{
    /// <summary>
    /// Level name that EnterMap and the first fact expect once the map has loaded, and the only
    /// level for which BuildScene builds more than a GUI camera.
    /// </summary>
    const string MapScene = "Map_GrimWhyte_newNodes";

    /// <summary>
    /// xUnit builds a new instance for each fact, so this setup runs before every fact and Dispose
    /// runs after it.
    /// </summary>
    public MapTests()
    {
        StartTests.StartGame();
        // The transition prefab gets a renderer, a GUI graphic drawn by the main camera, and an
        // Animation holding both the open and the close clip before DefaultTransition is added.
        GameObject transition = PlayerLoop.CreatePrefab("DefaultTransition");
        transition.AddComponent<MeshRenderer>();
        transition.AddComponent<GUIGraphic>().renderCamera = Camera.main;
        transition.AddComponent<Animation>();
        transition.animation.AddClip(new AnimationClip(), "OnOpenTransition");
        transition.animation.AddClip(new AnimationClip(), "OnCloseTransition");
        transition.AddComponent<DefaultTransition>();
        // Entering the map then follows the path of a later load, not the first one.
        GameManager.Instance.firstLoad = false;
        // the art that the map casts from an untyped Resources.Load
        foreach (string icon in new[] { "IconGuardian", "IconSpawnMonster", "IconChangeling" }) PlayerLoop.SetResource(icon, new Texture2D(32, 32));
        // From here on, every level load calls BuildScene with the level's name.
        PlayerLoop.LevelLoading += BuildScene;
        // the nodes outlive the game: no guardian or quest mark left from another one
        foreach (Node node in Manager<MapData, MapManager>.Instance.Current.Nodes)
        {
            node.mGuardian = null;
            node.QuestBegin.Clear();
        }
        // a popup of another test may have been cut off before it showed
        LevelManager.Instance.mNewWindowComming = false;
        // Game and player are reset after the node cleanup, so each fact starts from a fresh
        // player and then sets its own start node and counter keys.
        GameManager.Instance.Reset();
        GameManager.Instance.ResetPlayer();
    }

    /// <summary>
    /// The substate is set to idle before the state changes to the menu, and the change is given
    /// 120 frames. When the menu state is already current, the switch is skipped.
    /// </summary>
    public void Dispose()
    {
        mStarted.ForEach(quest => quest.QuestStatus = QuestStatusType.DESACTIVATED);
        GameManager.Instance.isMap2D = false;
        if (!(LevelManager.Instance.CurrentState is LevelManager_State_Menu))
        {
            LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
            LevelManager.Instance.ChangeState(typeof(LevelManager_State_Menu));
            PlayerLoop.Run(120);
        }
    }

    [Fact]
    public void ANewGamePlaysTheIntroThenLoadsTheMapWithThePlayerAtTheStartNode()
    {
        // Without the map's counter key, which EnterMap adds, the map state first plays IntroMovie
        // on the empty level in the cut-scene substate. After 240 more frames the map level is
        // loaded and the substate is idle.
        GameManager.Instance.IntroMovie = ConversationTests.CutScene("IntroMovie").gameObject;
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Map));
        PlayerLoop.Run(60);
        Assert.Equal("empty", Application.loadedLevelName);
        Assert.IsType<LevelManager_SubState_CutScene>(LevelManager.Instance.CurrentSubState);

        PlayerLoop.Run(240);
        Assert.Equal(MapScene, Application.loadedLevelName);
        Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);
        Assert.Equal("node_hollow", Player.CurrentNode);
        Assert.Equal(Scene("node_hollow").transform.position, Player.Icon.transform.position);
        // Seeing the intro leaves a key for the map in the counter, the same kind of key that
        // EnterMap adds by hand to enter as a continued game.
        Assert.True(Player.Counter.HasKey("map_grimwhyte"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TravelGoesThroughTheNodesBetweenAndNotThroughAHiddenNode()
    {
        // The start is the node with this id, and the CUTSCENE counter key for Shrine is added as
        // in the other facts that walk through Shrine.
        Player.CurrentNode = "3d632a7f2ba4123ea6754b58e828a080";
        Player.Counter.Add("CUTSCENE69cde7241093448ec7240a8218b4f092");
        EnterMap();
        List<string> visited = Travel("node_moor");

        // The route lists the start, then each node in the order Travel saw CurrentNode change.
        // LastNode is the node just before the destination, here node_road.
        Assert.Equal(new[] { "3d632a7f2ba4123ea6754b58e828a080", "69cde7241093448ec7240a8218b4f092", "node_road", "node_moor" }, visited);
        Assert.Equal("node_road", Player.LastNode);
        Assert.Equal(Scene("node_moor").transform.position, Player.Icon.transform.position);

        // Skullgrim's lair is hidden until its quest is started: no way there
        Assert.True(Node("7c4b73bb60f10c04936cfde5cc3c041b").IsHidden);
        // A route of only node_moor means the click moved nothing: no path reaches the hidden
        // node.
        Assert.Equal(new[] { "node_moor" }, Travel("7c4b73bb60f10c04936cfde5cc3c041b"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheTwoDimensionalMapMovesTheOldIconThroughTheNodesBetweenAndNotThroughAHiddenNode()
    {
        // The 2D map moves OldIcon at its own speed. A speed of 500 has to let a walk end within
        // Travel2D's 600-frame cap.
        GameManager.Instance.isMap2D = true;
        GameManager.Instance.map2DIconSpeed = 500f;
        Player.CurrentNode = "3d632a7f2ba4123ea6754b58e828a080";
        Player.Counter.Add("CUTSCENE69cde7241093448ec7240a8218b4f092");
        // Entering the 2D state directly stays on the empty level, with OldIcon already on the
        // start node's data node.
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Map2D));
        PlayerLoop.Run(120);
        Assert.Equal("empty", Application.loadedLevelName);
        Assert.Same(Node("3d632a7f2ba4123ea6754b58e828a080"), Player.OldIcon.CurrentNode);

        List<string> visited = Travel2D("node_moor");
        Assert.Equal(new[] { "3d632a7f2ba4123ea6754b58e828a080", "69cde7241093448ec7240a8218b4f092", "node_road", "node_moor" }, visited);
        Assert.Equal("node_road", Player.LastNode);
        // The destination's data position and the icon's position are compared as 2D vectors.
        Assert.Equal((Vector2)Node("node_moor").Position, Player.OldIcon.Position);
        Assert.Equal(new[] { "node_moor" }, Travel2D("7c4b73bb60f10c04936cfde5cc3c041b"));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ArrivingAtAConversationACutSceneOrANexusNodeStartsIt()
    {
        // The dialog substate opens the conversation window that GameManager holds, so one is
        // built first. The cut scene made under the name 39 is the one the walk to node_stones
        // triggers.
        ConversationWindow();
        ConversationTests.CutScene("39");
        Player.Counter.Add("CUTSCENE69cde7241093448ec7240a8218b4f092");
        EnterMap();

        // No start node is set here, so the walk begins on node_hollow.
        Assert.Equal(new[] { "node_hollow", "3d632a7f2ba4123ea6754b58e828a080" }, Travel("3d632a7f2ba4123ea6754b58e828a080"));
        LevelManager_SubState_Dialog dialog = Assert.IsType<LevelManager_SubState_Dialog>(LevelManager.Instance.CurrentSubState);
        Assert.Equal("conv_trader", dialog.unityConversation.CurrentConversation.Id);
        // With the dialog cleared, the next click is taken. The next route is checked only at
        // index 3, its fourth entry, which is node_stones.
        dialog.unityConversation.CurrentDialog = null;

        Assert.Equal("node_stones", Travel("node_stones")[3]);
        Assert.IsType<LevelManager_SubState_CutScene>(LevelManager.Instance.CurrentSubState);
        // 120 frames let the cut scene end before the substate is checked as idle again.
        PlayerLoop.Run(120);
        Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);

        // Reaching node_camp changes the whole state, not just the substate, to the nexus. It
        // makes nexus_camp the current nexus and records it as the player's last nexus.
        Assert.Equal(new[] { "node_stones", "node_road", "node_camp" }, Travel("node_camp"));
        Assert.IsType<LevelManager_State_Nexus>(LevelManager.Instance.CurrentState);
        Assert.Equal("nexus_camp", Manager<NexusData, NexusManager>.Instance.Current.Data.Id);
        Assert.Equal("nexus_camp", Player.LastNexusID);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ABlockingNodeSendsThePlayerBackAndABattleNodeOpensItsBattle()
    {
        // The popup prefab and a Battle-tagged object are needed before a battle node can open its
        // popup.
        NewBattlePopupPrefab();
        Player.CurrentNode = "node_moor";
        EnterMap();

        // node_bridge blocks: the route reaches it and returns to node_moor.
        Assert.Equal(new[] { "node_moor", "node_bridge", "node_moor" }, Travel("node_bridge"));
        Assert.Equal(new[] { "node_moor", "node_barrow" }, Travel("node_barrow"));
        // Two frames let the popup open before CurrentWindow is read.
        PlayerLoop.Run(2);
        Assert.Equal("battle_chest", Assert.IsType<NewBattlePopup>(LevelManager.Instance.CurrentWindow).battleId);
        Assert.Equal("battle_chest", Manager<BattleData, BattleManager>.Instance.Current.Id);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void EachFrameHidesAndRevealsNodesAndPathsPlacesGuardiansAndMonstersAndMarksQuestGivers()
    {
        Player.CurrentNode = "node_road";
        Player.Counter.Add("CUTSCENE69cde7241093448ec7240a8218b4f092");
        EnterMap();
        Node lair = Node("7c4b73bb60f10c04936cfde5cc3c041b");
        // GetPath gives the link between two neighbouring nodes. Both the node and its link start
        // hidden, and the hidden node's renderer is off.
        Path toLair = Node("node_bridge").GetPath(lair);
        Assert.True(lair.IsHidden && toLair.IsHidden);
        Assert.False(Scene(lair.Id).renderer.enabled);
        // quest_nexus is listed in the QuestBegin of the node with this id, as the map's marks
        // require.
        Assert.Contains(Manager<Quest, QuestManager>.Instance.Get("quest_nexus"), Node("3d632a7f2ba4123ea6754b58e828a080").QuestBegin);

        // a monster comes back on the moor while the player walks elsewhere
        for (int i = 0; i < 30 && Node("node_moor").Guardian == null; i++) Travel(i % 2 == 0 ? Shrine : "node_road");
        // The loop above walks between Shrine and node_road for at most 30 trips and stops as soon
        // as node_moor has a guardian. The monster that appears there fights battle_monster.
        Assert.Equal("battle_monster", Node("node_moor").Guardian.BattleId);

        // Starting these two quests reveals the hidden node and its link within two frames. It
        // also puts a battle_guardian guardian on Shrine, whose button shows the guardian's
        // texture.
        StartQuest("dd3def5b20473bfc76c6337517638bff");
        StartQuest("001bc108e168df9add154f09dd91fe68");
        PlayerLoop.Run(2);
        Assert.False(lair.IsHidden || toLair.IsHidden);
        Assert.True(Scene(lair.Id).renderer.enabled);
        Assert.Equal("battle_guardian", Node(Shrine).Guardian.BattleId);
        Assert.Same(Node(Shrine).Guardian.mTexture, Scene(Shrine).GetComponent<GUIButton>().Texture);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AGuardianStopsThePlayerForItsBattleAndALostBattleSendsHimBack()
    {
        NewBattlePopupPrefab();
        Player.CurrentNode = "node_road";
        Player.Counter.Add("CUTSCENE69cde7241093448ec7240a8218b4f092");
        // The quest is started before entering the map, so Shrine already has its guardian when
        // the walk begins.
        StartQuest("001bc108e168df9add154f09dd91fe68");
        EnterMap();

        // The walk from node_road stops at Shrine for its battle.
        Assert.Equal(new[] { "node_road", Shrine }, Travel(Shrine));
        PlayerLoop.Run(2);
        NewBattlePopup popup = Assert.IsType<NewBattlePopup>(LevelManager.Instance.CurrentWindow);
        Assert.Equal("battle_guardian", popup.battleId);

        // the battle lost in its own scene, then the map again
        popup.OnClosed(EventArgs.Empty);
        Application.LoadLevel("Battle");
        PlayerLoop.Frame();
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Map));
        PlayerLoop.Run(240);
        Assert.Equal("node_road", Player.CurrentNode);
        Assert.Equal(Shrine, Player.LastNode);
        Assert.NotNull(Node(Shrine).Guardian);
        Assert.False(Scene("7c4b73bb60f10c04936cfde5cc3c041b").renderer.enabled);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ADirectionOfTheTwoDimensionalMapGoesToTheNeighbourNearestItsAxis()
    {
        // straight up before 14 degrees, straight right before 100 degrees
        Node node = new Node(Manager<NodeData, NodeManager>.Instance.GetData("node_road"));
        // Each pair holds a neighbour and an angle. The asserts pick node_camp over node_stones
        // for Up (0 against 14) and node_moor over node_stones for Right (90 against 100).
        node.AddDirection(Direction.Up, new Pair<Node, float>(Node("node_camp"), 0f));
        node.AddDirection(Direction.Up, new Pair<Node, float>(Node("node_stones"), 14f));
        node.AddDirection(Direction.Right, new Pair<Node, float>(Node("node_moor"), 90f));
        node.AddDirection(Direction.Right, new Pair<Node, float>(Node("node_stones"), 100f));
        Assert.Equal("node_camp", node.GoToDirection(Direction.Up).Id);
        Assert.Equal("node_moor", node.GoToDirection(Direction.Right).Id);
    }

    [Fact]
    public void ANodeActionPlaysItsOwnCutSceneAndABlockingNodeWithoutParamsSendsThePlayerBack()
    {
        ConversationTests.CutScene("42");
        Player.CurrentNode = "node_road";
        Player.Counter.Add("CUTSCENE69cde7241093448ec7240a8218b4f092");
        EnterMap();
        // The event XML holds action id 3 with the param 42, and condition id 0. Checked with
        // ONNODE it returns true and starts the cut scene registered as 42, whose clone is then
        // found in the scene.
        Assert.True(Event("node_stones", "<event><action id=\"3\"><param value=\"42\"/></action><condition id=\"0\"/></event>").CheckAndActivate(Event_CheckType.ONNODE));
        Assert.IsType<LevelManager_SubState_CutScene>(LevelManager.Instance.CurrentSubState);
        Assert.Equal("42(Clone)", UnityEngine.Object.FindObjectOfType(typeof(MovieCutScene)).name);
        PlayerLoop.Run(120);
        Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);

        Assert.Equal(new[] { "node_road", Shrine }, Travel(Shrine));
        // Action id 5 with no param makes the check return false. After 120 frames the player is
        // nevertheless back on node_road.
        Assert.False(Event(Shrine, "<event><action id=\"5\"/><condition id=\"0\"/></event>").CheckAndActivate(Event_CheckType.ONNODE));
        PlayerLoop.Run(120);
        Assert.Equal("node_road", Player.CurrentNode);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void APathKeepsItsIdAPlanOfOneNodeEndsAndTheIconTakesNoDestination()
    {
        Player.CurrentNode = "node_road";
        EnterMap();
        // The link between node_road and node_moor keeps the id it has in the path data.
        Assert.Equal("link_road_moor", Node("node_road").GetPath(Node("node_moor")).Id);

        // A plan holding one node returns true from Next twice and still reports node_road as its
        // current node.
        AStar.PathPlan plan = new AStar.PathPlan();
        plan.AddNode(Scene("node_road"));
        Assert.True(plan.Next());
        Assert.True(plan.Next());
        Assert.Equal("node_road", plan.CurrentNode.name);

        Assert.Equal(new[] { "node_road", "node_moor" }, Travel("node_moor"));
        PlayerLoop.Run(30);
        // Clearing the icon's Destination after the walk leaves it null.
        Player.Icon.Destination = null;
        Assert.Null(Player.Icon.Destination);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    const string Shrine = "69cde7241093448ec7240a8218b4f092";

    /// <summary>
    /// Quests that a fact started, kept per instance so that Dispose can set each of them back to
    /// DESACTIVATED.
    /// </summary>
    readonly List<Quest> mStarted = new List<Quest>();

    // A quest accepted: logged and active
    void StartQuest(string id)
    {
        // The quest is recorded before it is activated, so it is deactivated in Dispose even if
        // activation throws.
        mStarted.Add(Manager<Quest, QuestManager>.Instance.Get(id));
        mStarted[mStarted.Count - 1].ActivateQuest();
    }

    // An event of the node, as the map data holds one
    static NodeEvent Event(string node, string xml)
    {
        // The XML is parsed and its root element loaded into a NodeEvent built from the node's
        // data.
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        NodeEvent nodeEvent = new NodeEvent(Manager<NodeData, NodeManager>.Instance.GetData(node));
        nodeEvent.Load(doc.DocumentElement);
        return nodeEvent;
    }

    static PlayerController Player { get { return LevelManager.Instance.Player; } }

    static Node Node(string id) { return Manager<NodeData, NodeManager>.Instance.Get(id); }

    /// <summary>
    /// UnityMap keys its scene nodes by data node. The lookup only works once BuildScene has built
    /// the map level.
    /// </summary>
    static UnityNode Scene(string id) { return UnityMap.Instance.nodes[Node(id)]; }

    // The map of a continued game (its intro seen)
    static void EnterMap()
    {
        // With the map's id in the counter, the intro is skipped. 150 frames cover the transition
        // and the level load, and the level name is checked afterwards.
        Player.Counter.Add(Manager<MapData, MapManager>.Instance.Current.Id);
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Map));
        PlayerLoop.Run(150);
        Assert.Equal(MapScene, Application.loadedLevelName);
    }

    // A click on the node (a moment after the last move), then the nodes that the player stands on until the icon stops
    static List<string> Travel(string id)
    {
        // Thirty frames pass before the click so a move that just ended does not swallow it. The
        // loop then runs up to 600 frames. The i < 2 term runs two frames before IsMoving is
        // checked, so a move that starts a frame after the click is still followed. A node is
        // appended only when it differs from the last entry, so no node appears twice in a row.
        PlayerLoop.Run(30);
        List<string> visited = new List<string> { Player.CurrentNode };
        Scene(id).GetComponent<GUIButton>().buttonClicked();
        for (int i = 0; i < 600 && (i < 2 || Player.Icon.IsMoving); i++)
        {
            PlayerLoop.Frame();
            if (visited[visited.Count - 1] != Player.CurrentNode) visited.Add(Player.CurrentNode);
        }
        return visited;
    }

    // The destination of the 2D map's icon, as a click on the node sets it, then the nodes that the player stands on until the icon stops
    static List<string> Travel2D(string id)
    {
        // Unlike Travel, there is no wait and no grace frame: if IsMoving is not true straight
        // after Destination is set, the list holds only the start node.
        List<string> visited = new List<string> { Player.CurrentNode };
        Player.OldIcon.Destination = Node(id);
        for (int i = 0; i < 600 && Player.OldIcon.IsMoving; i++)
        {
            PlayerLoop.Frame();
            if (visited[visited.Count - 1] != Player.CurrentNode) visited.Add(Player.CurrentNode);
        }
        return visited;
    }

    // The battle popup as its prefab holds it, over the battle scene that the map preloads
    static void NewBattlePopupPrefab()
    {
        NexusTests.NewBattlePopupPrefab();
        // DontDestroyOnLoad keeps the Battle-tagged object through the later level loads of the
        // map.
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("Battle") { tag = "Battle" });
    }

    // The conversation window that GameManager holds
    static void ConversationWindow()
    {
        // The window is a prefab with named children. Each child holds the component that a
        // UnityConversation field expects. The text field gets a TextLine prefab with a TextMesh
        // to build its lines from.
        GameObject prefab = PlayerLoop.CreatePrefab("ConversationWindow");
        UnityConversation window = prefab.AddComponent<UnityConversation>();
        window.skipButton = Child<GUIButton>(prefab, "Skip");
        window.continueButton = Child<GUIButton>(prefab, "Continue");
        window.npcPortrait = Child<GUIGraphic>(prefab, "Portrait");
        window.npcName = Child<TextMesh>(prefab, "Name");
        window.changelingInfo = new GameObject("Changeling");
        window.changelingInfo.transform.parent = prefab.transform;
        window.npcText = Child<TextFieldMesh>(prefab, "Text");
        window.npcText.prefabText = PlayerLoop.CreatePrefab("TextLine");
        window.npcText.prefabText.AddComponent<TextMesh>();
        GameManager.Instance.ConversationWindow = prefab;
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        // Each child here also gets a MeshRenderer, unlike the Child helper in MenuTests.
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.AddComponent<MeshRenderer>();
        return child.AddComponent<T>();
    }

    // The map scene as its file holds it: the map with its camera rail and icon, a node of the map data a UnityNode (placed at its x, y),
    // a link a UnityPath with its two Bezier waypoints
    static void BuildScene(string level)
    {
        // Every level load gets a GUI camera, and only MapScene gets the rest. A node's scene
        // position is its data position divided by 100, with y flipped. Its percent along the rail
        // is x divided by 1200, the same span as the rail from x 0 to 12. For example, a node at
        // (600, 300) sits at (6, -3, 0) with percent 0.5. Objects are built inactive and activated
        // once their fields are set, so Unity defers their Awake until the fields are filled.
        new GameObject("GUI Camera") { tag = "GUI Camera" }.AddComponent<Camera>();
        if (level != MapScene) return;
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        GameObject root = new GameObject("Map") { tag = "Map" };
        UnityMap map = root.AddComponent<UnityMap>();
        map.rail = Curve<CameraRail>(Inactive("Rail", root), new Vector3(0, 0, -10), new Vector3(12, 0, -10));
        Map data = Manager<MapData, MapManager>.Instance.Current;
        Dictionary<string, UnityNode> nodes = new Dictionary<string, UnityNode>();
        foreach (Node node in data.Nodes)
        {
            GameObject go = Inactive(node.Id, root);
            go.transform.position = new Vector3(node.Position.x / 100f, -node.Position.y / 100f, 0f);
            go.AddComponent<MeshRenderer>();
            nodes[node.Id] = go.AddComponent<UnityNode>();
            nodes[node.Id].dataId = node.Id;
            nodes[node.Id].percent = node.Position.x / 1200f;
            go.active = true;
        }
        foreach (string id in Manager<MapData, MapManager>.Instance.GetData(data.Id).PathsId)
        {
            PathData link = Manager<PathData, PathManager>.Instance.GetData(id);
            GameObject go = Inactive(id, root);
            // Each link becomes a Bezier curve from its first node's position to its second's. A
            // link naming a node missing from the dictionary throws KeyNotFoundException.
            Curve<BezierPath>(go, nodes[link.NodesId[0]].transform.position, nodes[link.NodesId[1]].transform.position);
            go.AddComponent<UnityPath>().mNodes = new BaseUnityNode[] { nodes[link.NodesId[0]], nodes[link.NodesId[1]] };
            go.active = true;
        }
        map.questIconNode = Child<GUIGraphic>(PlayerLoop.CreatePrefab("QuestIconNode"), "Icon").gameObject;
        map.questIconNexus = Child<GUIGraphic>(PlayerLoop.CreatePrefab("QuestIconNexus"), "Icon").gameObject;
        GameObject icon = Inactive("Icon", root);
        icon.AddComponent<MeshRenderer>();
        map.icon = icon.AddComponent<UnityMovingIcon>();
        map.icon.speed = 5f;
        icon.active = true;
        // The starting node is the scene node of the map data's default node.
        map.startingNode = nodes[data.DefaultNode.Id];
    }

    static T Curve<T>(GameObject go, params Vector3[] points) where T : BezierPath
    {
        T curve = go.AddComponent<T>();
        // Each point gets one inactive waypoint child, and the waypoints array follows the order
        // of the points.
        curve.waypoints = Array.ConvertAll(points, p => Inactive("Waypoint", go).AddComponent<BezierWaypoint>());
        for (int i = 0; i < points.Length; i++) curve.waypoints[i].transform.position = points[i];
        return curve;
    }

    static GameObject Inactive(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        // The object is deactivated before it is parented, so it stays inactive under an active
        // parent until the caller activates it.
        go.active = false;
        go.transform.parent = parent.transform;
        return go;
    }
}
