using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


[Serializable]
public class Node : IDrawable, IDynamicData
    {
        private const float UpAngleLimit = 15f; //0 & 15
        private const float UpLRAngleLimit = 75f; //15-75
        private const float LRAngleLimit = 105f; //75-105
        private const float DownLRAngleLimit = 165f; //105-165
        private const float DownAngleLimit = 180f; //165-180

        private bool mIsHidden; //Is the node visible in Map (2D/3D)
        public static float PATHING_DEFAULT_NODE_TOLERANCE;
        private Rect mRectangleNode; //rect of the node
        private Rect mRectangleQuest; //rect of the node with the quest mark
        private Rect mRectangleQuestMark; //the yellow/grey star
        private Rect mRectangleNexusQuest; //the nexus teleport stone
        private Rect mRectangleEnemy; //the enemy icon

        public static Texture2D mTextureNode = UnityHelper.GetTexture("IconNode"); //node texture
        public static Texture2D mTextureNodeQuest = UnityHelper.GetTexture("IconNodeQuest");
        public static Texture2D mTextureQuest = UnityHelper.GetTexture("MapExclamationMark");
        public static Texture2D mTextureNexusQuest = UnityHelper.GetTexture("IconNexus01");
        public static Texture2D mTextureQuestStart = UnityHelper.GetTexture("QuestStartIcon");//Grey star
        public static Texture2D mTextureQuestComplete = UnityHelper.GetTexture("QuestCompleteIcon"); //Yellow star
        public static Texture2D mTextureEnemy = UnityHelper.GetTexture("IconSpawnMonster");//Enemy icon

        public static Color mNormalColor; //normal color of the node
        public static Color mHoverColor; //color when the cursor is touching/on the node


        private NodeData mData; //attached data of a node
        private bool mInside;//if cursor is inside node
        private string mDataId; //the id of the node data

        /*Paths of node*/
        private System.Collections.Generic.Dictionary<Node, Path> mPaths; //All the paths that is bonded to this node
        private FailSafeDictionary<Direction, Pair<Node, float>> mPathsDirection; //The paths tagged according to direction they are relatively to this node. /We assume this node is as the origin of our coordinates (0,0) so the angle will work the specific node

        /*Quests*/
        private List<Quest> mListQuestObjective; //conditions --> list of quest that has this node as a condition
        private List<Quest> mListQuestBegin; //quest given from this node
        private List<Quest> mListQuestFinish; //quest need to return to this node

        private Map mOwner; //owner map of this node

        public Guardian mGuardian; //the node guardian

        /// <summary>
        /// Constructor, init mData as data
        /// </summary>
        public Node(NodeData data)
        {
          // data must not be null, since its Id is read straight away. Textures and the owning map
          // are set up later in Initialize.
          mData = data;
          mDataId = mData.Id;


          mListQuestObjective = new List<Quest>();
          mListQuestBegin = new List<Quest>();
          mListQuestFinish = new List<Quest>();

          mPaths = new FailSafeDictionary<Node, Path>();
          mPathsDirection = new FailSafeDictionary<Direction, Pair<Node, float>>();
        }

        /// <summary>
        /// Initializing all node textures and their positions
        /// </summary>
        public void Initialize()
        {
          // The rects are worked out once from the data position, so they do not follow later
          // position changes until Initialize runs again.
          mOwner = MapManager.Instance.Get(mData.OwnerId); //initiate the map

          mRectangleNode = GetRect(Position, Vector2.zero, mTextureNode, 0.25f); //get the rect of node based on its position
          mRectangleQuest = GetRect(Position, Vector2.zero, mTextureNode, 0.375f); //question mark
          mRectangleNexusQuest = GetRect(Position, Vector2.zero, mTextureNexusQuest, 1.0f); //the nexus
          mRectangleQuestMark = GetRect(Position, new Vector2(20, -20), mTextureQuestStart, 1.0f); //the star yellow/grey

          mRectangleEnemy = GetRect(Position, Vector2.zero, mTextureEnemy, 0.5f); //the enemy marker symbol
        }

        private static Rect GetRect(Vector2 pos, Vector2 offset, Texture2D texture, float scale)
        {
          // Centres the scaled texture on pos + offset. Example: a 64x64 texture at scale 0.25
          // gives a 16x16 rect starting 8 units left of and above the centre.
          Rect r = new Rect(
              pos.x + (offset.x - (texture.width * 0.5f * scale)),
              pos.y + (offset.y - (texture.height * 0.5f * scale)),
              texture.width * scale,
              texture.height * scale);
          return r;
        }

        /// <summary>
        /// Render the node and its package(s) if existed
        /// </summary>
        public void Render()
        {
          // Hidden nodes draw nothing, not even a guardian.
          if (mIsHidden)
            return;

          Color originalColor = GUI.color; //CACHE THE ORIGINAL 

          if (mInside)
          {
            GUI.color = mHoverColor;
          }
          else
          {
            // Without hover, a guardian is drawn in place of the node and its markers. GUI.color
            // has not been changed yet at this point, so returning early needs no restore.
            if (mGuardian != null)
            {
              mGuardian.Render();
              return;
            }

            if (mData.HasNodeType(NodeAction.NodeAction_Type.NEXUS)) //nexus node
              GUI.color = Color.green;
            else if (mData.HasNodeType(NodeAction.NodeAction_Type.STARTCONVERSATION)) //start conversation node
              GUI.color = Color.yellow;
            else if (mData.HasNodeType(NodeAction.NodeAction_Type.ONECONVERSATION)) //just converse node
              GUI.color = Color.yellow;
            else
              GUI.color = mNormalColor;
          }

          /*Render node - NORMAL node*/
          //Node with quest
          if (HasQuestObjective)
          {
            GUI.DrawTexture(mRectangleNode, mTextureNodeQuest); //green question node
            // The colour is restored before the overlay, so the quest and nexus marks draw
            // untinted on top of the tinted node.
            GUI.color = originalColor;

            if (mData.HasNodeType(NodeAction.NodeAction_Type.NEXUS)) //nexus node with a quest objective
              GUI.DrawTexture(mRectangleNexusQuest, mTextureNexusQuest); //render teleport stone
            else
              GUI.DrawTexture(mRectangleNode, mTextureQuest); //quest
          }
          else
          {
            //Nothing there
            if (mData.HasNodeType(NodeAction.NodeAction_Type.STARTBATTLE))
              GUI.DrawTexture(mRectangleEnemy, mTextureEnemy); //render enemy marker node
            else
              GUI.DrawTexture(mRectangleNode, mTextureNode);
            // The colour is restored here too, so the star below always uses the colour from
            // before Render.
            GUI.color = originalColor;

          }

          /*Draw the star/indicators only*/
          if (HasQuestFinish)
            GUI.DrawTexture(mRectangleQuestMark, mTextureQuestComplete); //quest complete - yellow star marker
          else if (HasQuestBegin)
            GUI.DrawTexture(mRectangleQuestMark, mTextureQuestStart); //quest begin - grey star marker

        }

        /// <summary>
        /// Determines whether this instance has ONE conversation with WT quest mark.
        /// </summary>
        /// <returns><c>true</c> if this instance has conversation once; otherwise, <c>false</c>.</returns>
        public bool HasConversationOnceWTQuestMark()
        {
          foreach (NodeEvent n in mData.NodeEvents)
          {
            // True as soon as any such event has its condition complete.
            if (n.mNodeAction.Type == NodeAction.NodeAction_Type.ONECONVERSATIONWTQUESTMARK && n.mNodeCondition.isComplete())
              return true;
          }
          return false;
        }

        /// <summary>
        /// Checks the input of if cursor touched the node itself
        /// </summary>
        /// <returns></returns>
        public bool CheckInput()
        {
          // Uses the hover state from the last Update and fires on the release of the left button,
          // not on the press.
          if (mInside && Input.GetMouseButtonUp(0))
          {
            return true;
          }
          return false;
        }

        /// <summary>
        /// Calculates the distance from the right node to the given argument's node.
        /// ### Given Value - argument
        /// Example: KEY = NODE A, VALUE = DISTANCE. Search NODE A and return DISTANCE (the value)
        /// </summary>
        /// <param name="fromNode"></param>
        /// <returns></returns>
        public float GetCostFromNode(Node fromNode)
        {
          if (fromNode == null)
          {
            throw new ArgumentNullException("GetCostFromNode()", "fromNode is null.");
          }

          Path path;
          // Paths are keyed by the neighbour node, so the cost is the length of the path joining
          // that node to this one. With no such path this throws instead of returning a value.
          if (mPaths.TryGetValue(fromNode, out path))
          {
            return path.Length;
          }
          throw new ArgumentNullException("GetCostFromNode()", "path not found.");
        }

        /// <summary>
        /// Getting all the known surrounded nodes that is connected to this node (link). This is the all-in-one array contained all the nodes has PATHS
        /// </summary>
        /// <param name="neighbors">Reference to output</param>
        public void GetNeighbors(List<Node> neighbors)
        {
          if (neighbors == null)
          {
            throw new ArgumentNullException("GetNeighbors()", "neighbors is null.");
          }

          // The caller's list is cleared and refilled, so it can be reused between searches
          // without stale entries.
          neighbors.Clear();

          foreach (var p in mPaths) //Go through all the nodes in the dictionary ### mPaths is a dictionary contained all the nodes that is linked by paths
          {
            // A neighbour is left out when either the neighbour node or the path to it is hidden.
            if (!p.Key.IsHidden && !p.Value.IsHidden)
            {
              neighbors.Add(p.Key); //add it, if it's not being hidden
            }
          }
        }

        /// <summary>
        /// Gets the path of this rectangleNode and given rectangleNode.
        /// ### next - to find which node do you want to search for (as KEY). Then return the path bonded to the rectagnle 'next' node.
        /// </summary>
        /// <param name="next"></param>
        /// <returns></returns>
        public Path GetPath(Node next)
        {
          if (next == null)
          {
            throw new ArgumentNullException("GetPath()", "next is null.");
          }

          if (mPaths.ContainsKey(next))
          {
            return mPaths[next];
          }
          return null;
        }

        /// <summary>
        /// Adding the following node (argument 'node') into the node's neighbor (this)
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="node"></param>
        public void AddDirection(Direction dir, Pair<Node, float> node)
        {
          // Each direction keeps the single neighbour whose angle is closest to that direction's
          // ideal: Up 0, Down 180, Left/Right 90, up diagonals 45, down diagonals 135. The
          // comparison is strict, so on a tie the first path added stays.
          if (mPathsDirection.ContainsKey(dir))
          {
            float old = mPathsDirection[dir].Second;
            float newOne = node.Second;

            switch (dir)
            {
              case Direction.Up:
                if (Mathf.Abs(newOne) < Mathf.Abs(old))
                  mPathsDirection[dir] = node;
                break;
              case Direction.Down:
                if (Mathf.Abs(newOne - DownAngleLimit) < Mathf.Abs(old - DownAngleLimit))
                  mPathsDirection[dir] = node;
                break;
              case Direction.Left:
              case Direction.Right:
                // Example: Right holds a neighbour at 60 and a new one comes at 100; |100-90| = 10
                // beats |60-90| = 30, so the new one replaces it.
                if (Mathf.Abs(newOne - 90) < Mathf.Abs(old - 90))
                  mPathsDirection[dir] = node;
                break;
              case Direction.Up_Left:
              case Direction.Up_Right:
                if (Mathf.Abs(newOne - 45) < Mathf.Abs(old - 45))
                  mPathsDirection[dir] = node;
                break;
              case Direction.Down_Left:
              case Direction.Down_Right:
                if (Mathf.Abs(newOne - 135) < Mathf.Abs(old - 135))
                  mPathsDirection[dir] = node;
                break;
            }

          }
          else
          {
            mPathsDirection.Add(dir, node);
          }
        }

        /// <summary>
        /// Adding path towards the node the node, there are two ID in Dictionary mPaths - one for current node, one for other node
        /// </summary>
        /// <param name="path"></param>
        public void AddPath(Path path)
        {
          // Keyed by the node at the other end of the path.
          mPaths.Add(path.GetNeighbor(this), path);
          //-----------------------------

          //Now, we will give the angle according to the given angle of the PATH.

          Node node = path.GetNeighbor(this);

          float angle = 0f;

          Vector2 destinationNode = new Vector2();

          // *** Remember ***
          //Path.Nodes[0] is checked against this node to decide which end of the path we are on

          if (path.Nodes[0] == this)
            destinationNode = path.Data.Points[1] - mData.Position; //calculate the difference of nodes 
          else
            destinationNode = path.Data.Points[path.Data.Points.Count - 2] - mData.Position;


          //Compare with the node without path
          Vector2 up = new Vector2(0.0f, -1.0f);

          // Vector3.Angle gives an unsigned angle from 0 to 180 against screen-up (y grows
          // downward in GUI space), so left and right are told apart only by the sign of x below.
          // Example: an offset of (10, -10) gives 45, which lands in the 15-75 band and is offered
          // to Up, Up_Right and Right.
          angle = Vector3.Angle(destinationNode, up);

          // Bands: under 15 is Up only; 15-75 is Up plus a diagonal and a side; 75-105 is a side
          // only; 105-165 is Down plus a diagonal and a side; 165 and over is Down only. One path
          // can therefore be offered to up to three directions.
          if (angle < UpAngleLimit)
            AddDirection(Direction.Up, new Pair<Node, float>(node, angle));
          else if (angle < UpLRAngleLimit)
          {
            AddDirection(Direction.Up, new Pair<Node, float>(node, angle));

            if (destinationNode.x > 0)
            {
              AddDirection(Direction.Up_Right, new Pair<Node, float>(node, angle));
              AddDirection(Direction.Right, new Pair<Node, float>(node, angle));
            }
            else
            {
              AddDirection(Direction.Up_Left, new Pair<Node, float>(node, angle));
              AddDirection(Direction.Left, new Pair<Node, float>(node, angle));
            }

          }
          else if (angle < LRAngleLimit)
          {
            if (destinationNode.x > 0)
            {
              AddDirection(Direction.Right, new Pair<Node, float>(node, angle));
            }
            else
            {
              AddDirection(Direction.Left, new Pair<Node, float>(node, angle));
            }
          }
          else if (angle < DownLRAngleLimit)
          {
            AddDirection(Direction.Down, new Pair<Node, float>(node, angle));

            if (destinationNode.x > 0)
            {
              AddDirection(Direction.Down_Right, new Pair<Node, float>(node, angle));
              AddDirection(Direction.Right, new Pair<Node, float>(node, angle));
            }
            else
            {
              AddDirection(Direction.Down_Left, new Pair<Node, float>(node, angle));
              AddDirection(Direction.Left, new Pair<Node, float>(node, angle));
            }
          }
          else
          {
            AddDirection(Direction.Down, new Pair<Node, float>(node, angle));
          }

        }

        /// <summary>
        /// Updating the node, the offset is added to the mouse position when checking hover.
        /// </summary>
        public void Update(Vector2 offset)
        {
          bool wasInside = mInside;

          mInside = mRectangleNode.Contains(GameManager.Instance.MousePosition + offset);
          // The tooltip changes only when the cursor enters or leaves, so it is created once per
          // entry instead of once per frame.
          if (wasInside && !mInside)
          {
            GameManager.Instance.Tooltip.Remove();
          }
          else if (!wasInside && mInside)
          {
            string text;

            // Tooltip priority is guardian, then battle, then nexus. Other node types get no
            // tooltip.
            if (mData.HasNodeType(NodeAction.NodeAction_Type.GUARDIANMONSTER, out text))
            {
              GameManager.Instance.Tooltip.New(text, Color.black, false);
            }
            else if (mData.HasNodeType(NodeAction.NodeAction_Type.STARTBATTLE, out text))
            {
              GameManager.Instance.Tooltip.New(text, Color.black, false);
            }
            else if (mData.HasNodeType(NodeAction.NodeAction_Type.NEXUS, out text))//out teleport tag
            {
              GameManager.Instance.Tooltip.New(text, Color.black, false);
            }
          }

          // Runs every update whether or not the cursor is over the node.
          mData.CheckEvents(Event_CheckType.ALWAYS);

        }

        /// <summary>
        /// Execute if valid node
        /// </summary>
        public bool OnNode()
        {
          Debug.Log("ON NODE.... Data = " + mData.Id);

          Tutorial tuts;

          if (mData.Id == "69cde7241093448ec7240a8218b4f092")
          {
            // The counter key is recorded before the cutscene starts, so it plays only once per
            // player; returning true skips the normal node events for this visit.
            if (!LevelManager.Instance.Player.Counter.HasKey("CUTSCENE69cde7241093448ec7240a8218b4f092")) //is there any cutscene...
            {
              LevelManager.Instance.Player.Counter.Add("CUTSCENE69cde7241093448ec7240a8218b4f092"); //add watched cutscene
              LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_CutScene), GameManager.Instance.WolfPriestMovie); //Change to wolf priest movie
              return true;
            }
          }
          else if (mData.Id == "3d632a7f2ba4123ea6754b58e828a080") //package node to inventory
          {
            if (GameManager.Instance.isTutorial && !LevelManager.Instance.Player.isTutorialInventory) //has the tutorial been prompt
            {
              // The flag is set before the equip check, so the prompt is considered done even when
              // it is not shown because the item is already equipped.
              LevelManager.Instance.Player.isTutorialInventory = true; //set the tutorial prompt to true

              if (!LevelManager.Instance.Player.mInventory.mCurrentItems[PowerCardType.Blessing][0].isEquipped) //Don't display when the item has been equipped...
              {
                tuts = GameObject.FindGameObjectWithTag("Inventory Tutorial").GetComponent<Tutorial>();
                tuts.StartTutorial();
                return true;
              }
            }
          }

          bool hasEvent = false;
          if (mGuardian != null) //if has guardian, activate the Guardian
          {
            mGuardian.Activate();
            hasEvent = true;

            // The node events are not run while a guardian is present; OnBattleReturn runs OnNode
            // again after a won battle.
            LevelManager.Instance.EnterState += OnBattleReturn;
          }
          else
            for (int i = 0; i < NodeEvents.Count; ++i)
              if (NodeEvents[i].CheckAndActivate(Event_CheckType.ONNODE))
                hasEvent = true;

          return hasEvent;
        }

        public void OnBattleReturn(object sender, TEventArgs<Type> e)
        {
          //Check whether or not does this guy win the battle!
          Type target = GameManager.Instance.isMap2D ? typeof(LevelManager_State_Map2D) : typeof(LevelManager_State_Map);

          // Only reacts when the state being entered is the map state for the current mode;
          // entering any other state leaves the handler subscribed for the next entry.
          if (e.Info == target)
          {
            // Reads mGuardian.BattleId, so the guardian must still be set when this handler runs.
            if (LevelManager.Instance.Player.BattleLogs.Get(this.mGuardian.BattleId) != null && LevelManager.Instance.Player.BattleLogs.Get(this.mGuardian.BattleId).HasWin)
            {
              // The guardian is cleared before OnNode runs again, so the second pass fires the
              // node events instead of starting the battle a second time and does not subscribe
              // again.
              mGuardian = null;
              OnNode();
            }
            else //Rollback the node when didn't win
            {
              // Without a recorded win, the player is sent back to the last node, through the icon
              // in 2D or the destination in 3D.
              if (GameManager.Instance.isMap2D)
                LevelManager.Instance.Player.OldIcon.Destination = NodeManager.Instance.Get(LevelManager.Instance.Player.LastNode);
              else
                LevelManager.Instance.Player.NewDestination = NodeManager.Instance.Get(LevelManager.Instance.Player.LastNode);
            }

            //Remove this event, once finished...
            LevelManager.Instance.EnterState -= OnBattleReturn;
          }
        }

        /// <summary>
        /// Adding a guardian to this node. Only fire on init
        /// </summary>
        /// <param name="battleId"></param>
        /// <param name="texture"></param>
        public void AddGuardian(string battleId, Texture2D texture)
        {
          mGuardian = new Guardian(battleId, this, texture);
        }

        /// <summary>
        /// Based on the argumentation given direction by this given node, It returns the node based on the path's bonded angle (all angle from current node)
        /// ### Direction
        /// UP = UP WALLS NEXT NODE
        /// DOWN = DOWN WALLS NEXT NODE
        /// LEFT = LEFT ...
        /// RIGHT = YEP
        /// UP_LEFT = you get the pattern by now...
        /// UP_RIGHT = ...
        /// DOWN_LEFT
        /// DOWN_RIGHT
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public Node GoToDirection(Direction dir)
        {
          // Returns null when no path was classed in that direction.
          if (mPathsDirection.ContainsKey(dir))
            return mPathsDirection[dir].First;
          else
            return null;
        }

        #region Properties
        /// <summary>
        /// Shortcut for accessing mIsHidden
        /// </summary>
        public bool IsHidden
        {
          get { return mIsHidden; }
          set { mIsHidden = value; }
        }

        /// <summary>
        /// Shortcut for accessing mData
        /// </summary>
        public NodeData Data
        {
          get
          {
            return mData;
          }
        }

        /// <summary>
        /// Shortcut for accessing mPaths
        /// </summary>
        public System.Collections.Generic.Dictionary<Node, Path> Paths
        {
          get
          {
            return mPaths;
          }
        }

        /// <summary>
        /// Shortcut for accessing mListQuestObjective
        /// </summary>
        public System.Collections.Generic.List<Quest> QuestObjective
        {
          get
          {
            return mListQuestObjective;
          }
        }

        /// <summary>
        /// Is there any objective?
        /// </summary>
        public bool HasQuestObjective
        {
          get
          {
            if (this.mListQuestObjective.Count > 0)
            {
              Int32 unachieved = 0;
              foreach (Quest q in this.mListQuestObjective)
              {
                // Only ACTIVATED quests count. The node shows as an objective while at least one
                // of their conditions is unmet.
                if (q.QuestStatus == QuestStatusType.ACTIVATED)
                  foreach (QuestCondition qc in q.ConditionList)
                  {
                    switch (qc.Type)
                    {
                      case QuestConditionType.GATHERPC:
                        Inventory inv = LevelManager.Instance.Player.mInventory;
                        // Params[0] holds the needed count and Params[1] the card type; Parse
                        // throws on a non-numeric count. Example: needing 3 and holding 2 counts
                        // as unmet.
                        Int32 neededPC = Int32.Parse(qc.Params[0]);
                        Int32 currPC = inv.GetNumOfPCType(qc.Params[1]);
                        if (currPC < neededPC)
                          unachieved++;
                        break;
                      case QuestConditionType.TRAVELTONEXUS:
                        // This kind of condition always counts as unmet here, so a node with an
                        // active quest of this kind keeps its quest look.
                        unachieved++;
                        break;
                      case QuestConditionType.TALKTO:
                        if (!LevelManager.Instance.Player.ConversationLogs.HasConversation(qc.Params[0]))
                          unachieved++;
                        break;
                      case QuestConditionType.WINBATTLE:
                        BattleLog log = null;
                        // A battle with no log counts the same as a battle that was not won.
                        if (LevelManager.Instance.Player.BattleLogs.mLogs.ContainsKey(qc.Params[0]))
                          log = LevelManager.Instance.Player.BattleLogs.Get(qc.Params[0]);
                        if (log == null || !log.HasWin)
                          unachieved++;
                        break;
                    }
                  }
              }
              return unachieved > 0;
            }
            else
              return false;
          }
        }

        /// <summary>
        /// Shortcut for accessing mListQuestBegin
        /// </summary>
        public System.Collections.Generic.List<Quest> QuestBegin
        {
          get
          {
            return mListQuestBegin;
          }
        }

        /// <summary>
        /// Is there any beginning quest?
        /// </summary>
        public bool HasQuestBegin
        {
          get
          {
            return mListQuestBegin.Count > 0;
          }
        }

        /// <summary>
        /// Shortcut for accessing mListQuestFinish
        /// </summary>
        public System.Collections.Generic.List<Quest> QuestFinish
        {
          get
          {
            return mListQuestFinish;
          }
        }

        /// <summary>
        /// Is there any finishing quest?
        /// </summary>
        public bool HasQuestFinish
        {
          get
          {
            return mListQuestFinish.Count > 0;
          }
        }

        /// <summary>
        /// Shortcut for accessing mOwner
        /// </summary>
        public Map Owner
        {
          get
          {
            return mOwner;
          }
          set
          {
            mOwner = value;
          }
        }

        /// <summary>
        /// Shortcut for accessing the data's position
        /// </summary>
        public Vector2 Position
        {
          get { return mData.Position; }
        }

        /// <summary>
        /// Shortcut for accessing the data's id
        /// </summary>
        public string Id
        {
          get { return mData.Id; }
        }

        public List<NodeEvent> NodeEvents
        {
          get { return mData.NodeEvents; }
        }

        /// <summary>
        /// Shortcut for accessing mGuardian
        /// </summary>
        public Guardian Guardian
        {
          get
          {
            return mGuardian;
          }
        }
        #endregion
    }
