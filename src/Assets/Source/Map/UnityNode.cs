/*
 * A clickable map node that binds a scene object to its node data, records the best neighbour for
 * each movement direction and redraws its look every frame from game state. Awake looks up the
 * node data and registers it with the map. AddPath runs as paths are attached, sorts each path's
 * leaving angle into directions through AddDirection, and GoToDirection reads the result. Update
 * spawns a guardian effect, runs the node's always-checked events, then applies the hide state,
 * hover colour and a texture chosen by guardian, quest, battle or nexus status. Helpers cache the
 * last texture, nexus id or flag they applied, so per-frame calls change the object only when the
 * state changes.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(GUIButton))]
public class UnityNode : BaseUnityNode
{	
	// Variaveis nao exportadas para o inspector
	const float UpAngleLimit 		= 15f;
	/// <summary>
	/// Together with UpAngleLimit, these bounds split the 0–180° range that Vector3.Angle returns
	/// into up, up-diagonal, side, down-diagonal and down bands, measured from straight up.
	/// </summary>
	const float UpLRAngleLimit 		= 75f;
	const float LRAngleLimit 		= 105f;
	const float DownLRAngleLimit 	= 165f;
	const float DownAngleLimit 		= 180f;
	
	// Variaveis exportadas para o inspector
	[HideInInspector] public string	dataId;
	
	// Variaveis normais
	private Node node;
	/// <summary>
	/// Best neighbour per direction, paired with the angle of the path that reaches it;
	/// AddDirection fills it and GoToDirection reads it.
	/// </summary>
	private FailSafeDictionary<Direction, Pair<BaseUnityNode, float>> mPathsDirection = new FailSafeDictionary<Direction, Pair<BaseUnityNode, float>>();
	public UnityNode tunnelNode;
	/// <summary>
	/// This node's time on the map's camera rail, used as a lerp end when the camera follows the
	/// icon or closes up on it.
	/// </summary>
	public float percent;
	bool inside;
	GUIButton button;
	GUIGraphic questIcon;
	bool hidden;
	GUIGraphic exclamationMark;
	/// <summary>
	/// Layer restored when a hidden node is shown again.
	/// </summary>
	int lastLayer;
	GameObject mParticlePrefab;
	/// <summary>
	/// Last nexus id whose assets were applied, so ManageNexusNodeAsset reruns only when the id
	/// changes.
	/// </summary>
	string NexusID;
	/// <summary>
	/// Edge flag, so the respawn effect plays at most once for each guardian appearance.
	/// </summary>
	bool hadGuardian;
	/// <summary>
	/// Last texture given to the button by SetNodeTexture.
	/// </summary>
	Texture textureBuffer;
	
	public Node Node
	{
		get
		{
			return node;
		}
	}
	
	public bool HasTunnel
	{
		get
		{
			return tunnelNode != null;
		}
	}
	
	private void Awake()
	{
		hadGuardian = false;
		lastLayer = gameObject.layer;
		button = GetComponent<GUIButton>();
		button.isPlaySound = false;
		mPathsDirection = new FailSafeDictionary<Direction, Pair<BaseUnityNode, float>>();
		button.SetButtonClickedDelegate( OnButtonClick );
		
		// The data lookup needs a non-empty dataId, loaded node data and a node that is not a
		// tunnel; otherwise node stays null and the per-frame logic skips this node.
		if (string.IsNullOrEmpty (dataId) == false && 
		    Manager<NodeData, NodeManager>.Instance.DataDictionary.Count > 0 && 
		    tunnelNode == null)
		{
			node = Manager<NodeData, NodeManager>.Instance.Get( dataId );
			UnityMap.Instance.nodes.Add( node, this );
		}
		
		// Non-tunnel nodes get a box collider if they lack one, since Unity's mouse enter and exit
		// events need a collider.
		if (!HasTunnel && collider == null)
		{
			gameObject.AddComponent<BoxCollider>();
		}
	}
	
	private void Start()
	{
		if (node != null)
		{
			// Applies the nexus look at startup when the nexus id differs from the cached NexusID.
			bool isNexus = node.Data.HasNodeType(NodeAction.NodeAction_Type.NEXUS);
			if (isNexus)
			{
				NodeEvent nodeNexus;
				node.Data.HasNodeType(NodeAction.NodeAction_Type.NEXUS, out nodeNexus);
				if (nodeNexus.mNodeAction.Params[0] != NexusID)
				{
					NexusID = nodeNexus.mNodeAction.Params[0];
					ManageNexusNodeAsset();
				}
			}
		}
	}
	
	public BaseUnityNode GoToDirection( Direction dir )
	{
		// Returns null when no neighbour was recorded for dir.
		if( mPathsDirection.ContainsKey( dir ) )
		{
			return mPathsDirection[ dir ].First;
		}
		else
		{
			return null;
		}
	}
	
	// Events
	/// <summary>
	/// Mouses the down. When the node is clicked.
	/// </summary>
	void OnButtonClick () 
	{
		Debug.Log("Setting destination");
		// Clicks are ignored while a popup is open, a transition is running, the tutorial is
		// active or the node has no data. Otherwise the icon's Destination is set, and the moving
		// state routes to it.
		if (LevelManager.Instance.HasPopUp == false && TransitionManager.Instance.isDone && LevelManager.Instance.isInTutorial == false 
		    && this.Node != null)
		{
			SoundManager.Instance.PlaySound("Map/Map_Screen_Node_Mouseclick", false);
			UnityMap.Instance.icon.Destination = this;
			LevelManager.Instance.Player.isTutorialMap = true;
		}
	}
	#region Inspector Methods
	private void Hide()
	{
		renderer.enabled = false;
		if (questIcon != null)
		{
			questIcon.renderer.enabled = false;
		}
		foreach (UnityPath path in mPaths.Values)
		{
			path.Hide();
		}
	}
	
	private void UnHide()
	{
		renderer.enabled = true;
		if (questIcon != null)
		{
			questIcon.renderer.enabled = true;
		}
		foreach (UnityPath path in mPaths.Values)
		{
			path.UnHide();
		}
	}
	
	public override bool IsVisible ()
	{
		// A node without data always counts as visible.
		return node == null || !node.IsHidden;
	}
	
	private void OnDrawGizmosSelected()
	{
		Gizmos.DrawLine( this.transform.position, UnityMap.Instance.rail.GetPointAtTime(percent) );
	}
	#endregion
	
	#region Custom Methods
	/// <summary>
	/// When dir already has a neighbour, keeps whichever one's angle is nearer that direction's
	/// ideal angle: 0° for Up, 180° for Down, 90° for the sides, and 45° or 135° for the diagonals.
	/// Ties keep the old one; for example, an Up neighbour held at 40° is replaced by a new path at
	/// 10°.
	/// </summary>
	public void AddDirection( Direction dir, Pair<BaseUnityNode, float> node )
	{
		if( mPathsDirection.ContainsKey( dir ) )
		{
			float oldf = mPathsDirection[ dir ].Second;
			float newf = node.Second;
			
			switch( dir )
			{
			case Direction.Up:			
				if( Mathf.Abs( newf - 0 ) < Mathf.Abs( oldf - 0 ) )
				{
					mPathsDirection[ dir ] = node;
				}
				
				break;
				
			case Direction.Down:
				
				if( Mathf.Abs( newf - DownAngleLimit ) < Mathf.Abs( oldf - DownAngleLimit ) )
				{
					mPathsDirection[ dir ] = node;
				}
				
				break;				
				
			case Direction.Left:
			case Direction.Right:
				
				if( Mathf.Abs( newf - 90 ) < Mathf.Abs( oldf - 90 ) )
				{
					mPathsDirection[ dir ] = node;
				}
				
				break;	
				
			case Direction.Up_Left:
			case Direction.Up_Right:				

				if( Mathf.Abs( newf - 45 ) < Mathf.Abs( oldf - 45 ) )
				{
					mPathsDirection[ dir ] = node;
				}
				break;
				
			case Direction.Down_Left:
			case Direction.Down_Right:				

				if( Mathf.Abs( newf - 135 ) < Mathf.Abs( oldf - 135 ) )
				{
					mPathsDirection[ dir ] = node;
				}
				break;					
			}
		}
		else
		{
			mPathsDirection.Add( dir, node );
		}
	}
	
	/// <summary>
	/// Uses the same banding as AddPath but returns one direction for the path to the given
	/// neighbour. A negative x component maps to the Right variants and a non-negative one to the
	/// Left variants.
	/// </summary>
	public Direction GetDirection( UnityNode node )
	{
		UnityPath path = mPaths [node] as UnityPath;
		
		Vector2 dirVec;
		float angle = 0;
		
		// The direction vector runs from this node to its adjacent bezier waypoint: the second one
		// or the second-to-last, depending on which end of the path this node sits.
		if (path.Nodes [0] == this)
		{
			dirVec = path.bezierPath.waypoints [1].Position - GetPosition ();
		}
		else
		{
			dirVec = path.bezierPath.waypoints [path.bezierPath.waypoints.Length - 2].Position - GetPosition ();
		}
		
		Vector2 upDownVector = new Vector2 (0, 1);
		
		angle = Vector3.Angle (dirVec, upDownVector);
		
		if (angle < UpAngleLimit)
		{
			return Direction.Up;
		}
		else if (angle < UpLRAngleLimit)
		{
			if (dirVec.x < 0)
			{
				return Direction.Up_Right;
			}
			else
			{
				return Direction.Up_Left;
			}
		}
		else if (angle < LRAngleLimit)
		{
			if (dirVec.x < 0)
			{
				return Direction.Right;
			}
			else
			{
				return Direction.Left;
			}
		}
		else if (angle < DownLRAngleLimit)
		{			
			if (dirVec.x < 0)
			{
				return Direction.Down_Right;
			}
			else
			{
				return Direction.Down_Left;
			}
		}
		else
		{
			return Direction.Down;
		}
	}
	
	public override void AddPath( BaseUnityPath path )
	{
		base.AddPath( path );
		
		// Tunnel nodes record no directions, and paths whose neighbour is not a UnityNode are
		// skipped. A path in a diagonal band is also offered to the vertical direction and to its
		// side. For example, 30° with non-negative x is offered to Up, Up_Left and Left, and
		// AddDirection keeps it in each only while no closer candidate exists.
		if( !HasTunnel )
		{	
			UnityNode neighbor = path.GetNeighbor( this ) as UnityNode;
			
			if( neighbor == null )
			{
				return;
			}
			
			UnityPath nodePath = path as UnityPath;			

			float f = 0;
			Vector2 dirVec;
			
			if (path.Nodes [0] == this)
			{
				dirVec = nodePath.bezierPath.waypoints [1].Position - GetPosition ();
			}
			else
			{
				dirVec = nodePath.bezierPath.waypoints [nodePath.bezierPath.waypoints.Length - 2].Position - GetPosition ();
			}			
			
			Vector2 upDownVector = new Vector2 (0, 1);
			
			f = Vector3.Angle (dirVec, upDownVector);
			
			if (f < UpAngleLimit)
			{
				AddDirection (Direction.Up, new Pair<BaseUnityNode, float> (neighbor, f));
			}
			else if (f < UpLRAngleLimit)
			{
				AddDirection (Direction.Up, new Pair<BaseUnityNode, float> (neighbor, f));
				
				if (dirVec.x < 0)
				{
					AddDirection ( Direction.Up_Right, new Pair<BaseUnityNode, float> (neighbor, f));
					AddDirection ( Direction.Right, new Pair<BaseUnityNode, float> (neighbor, f));
				}
				else
				{
					AddDirection ( Direction.Up_Left, new Pair<BaseUnityNode, float> (neighbor, f));
					AddDirection ( Direction.Left, new Pair<BaseUnityNode, float> (neighbor, f));
				}
			}
			else if (f < LRAngleLimit)
			{
				if (dirVec.x < 0)
				{
					AddDirection ( Direction.Right, new Pair<BaseUnityNode, float> (neighbor, f));
				}
				else
				{
					AddDirection ( Direction.Left, new Pair<BaseUnityNode, float> (neighbor, f));
				}
			}
			else if (f < DownLRAngleLimit)
			{
				AddDirection (Direction.Down, new Pair<BaseUnityNode, float> (neighbor, f));
				
				if (dirVec.x < 0)
				{
					AddDirection ( Direction.Down_Right, new Pair<BaseUnityNode, float> (neighbor, f));
					AddDirection ( Direction.Right, new Pair<BaseUnityNode, float> (neighbor, f));
				}
				else
				{
					AddDirection ( Direction.Down_Left, new Pair<BaseUnityNode, float> (neighbor, f));
					AddDirection ( Direction.Left, new Pair<BaseUnityNode, float> (neighbor, f));
				}
			}
			else
			{
				AddDirection ( Direction.Down, new Pair<BaseUnityNode, float> (neighbor, f));
			}
		}
	}
	
	/// <summary>
	/// Sets the hover flag that Update turns into white colouring. It also shows a tooltip for the
	/// first matching type, checked in the order guardian, battle, nexus.
	/// </summary>
	public void OnMouseEnter()
	{		
		SoundManager.Instance.PlaySound("Map/Map_Screen_Node_Mouseover", false);
		inside = true;
		if (node != null && LevelManager.Instance.Player != null)
		{
			string text;
			if (node.Data.HasNodeType(NodeAction.NodeAction_Type.GUARDIANMONSTER, out text))
			{
				GameManager.Instance.Tooltip.New(text, Color.black, false);			
			}
			else if (node.Data.HasNodeType(NodeAction.NodeAction_Type.STARTBATTLE, out text))
			{
				GameManager.Instance.Tooltip.New(text, Color.black, false);			
			}
			else if (node.Data.HasNodeType(NodeAction.NodeAction_Type.NEXUS, out text))
			{
				GameManager.Instance.Tooltip.New(text, Color.black, false);		
			}
		}
	}
	
	public void OnMouseExit()
	{
		inside = false;
		if (LevelManager.Instance.Player != null)
		{
			GameManager.Instance.Tooltip.Remove();		
		}
		
	}
	#endregion
	
	#region Update
	private void Update()
	{		
		// ManageMonsterSpawn runs every frame; the rest needs a player, a finished transition and
		// node data.
		ManageMonsterSpawn();
		
		if (LevelManager.Instance.Player != null && TransitionManager.Instance.isDone && node != null && LevelManager.Instance.Player != null)
		{
			node.Data.CheckEvents( Event_CheckType.ALWAYS );

			// On a frame where the hidden state changes, only hide or unhide is applied, and only
			// if the node has a collider. Layer 2 is Unity's Ignore Raycast layer, so a hidden
			// node takes no clicks.
			if (node.IsHidden != hidden)
			{
				hidden = node.IsHidden;
				
				if (collider != null)
				{
					if (hidden)
					{
						Hide();
						gameObject.layer = 2;
					}
					else
					{
						UnHide();
						gameObject.layer = lastLayer;
					}
				}
			}
			else
			{
				// Hovering only whitens the node; textures and marks are updated only while it is
				// not hovered, in the priority guardian, quest, battle, then plain or nexus.
				if (inside)
				{
					SetColor(Color.white);
				}
				else
				{
					SetColor(Color.grey);

					if (node.Guardian != null)
					{
						Texture2D guardianTexture = node.Guardian.mTexture;
						Vector3 guardianNodeScale = new Vector3(2, 2, 1);
						SetNodeTexture(guardianTexture, guardianNodeScale);
						SetQuestMark(false, null);
					}
					else
					{
						bool nexusNode = node.Data.HasNodeType(NodeAction.NodeAction_Type.NEXUS);
						if (node.HasQuestObjective || node.HasConversationOnceWTQuestMark())
						{
							if (nexusNode == false)
							{
								SetNodeTexture(Node.mTextureNodeQuest, Vector3.one);
							}
							else
							{
								NodeEvent nodeNexus;
								node.Data.HasNodeType(NodeAction.NodeAction_Type.NEXUS, out nodeNexus);
								if (nodeNexus.mNodeAction.Params[0] != NexusID)
								{
									NexusID = nodeNexus.mNodeAction.Params[0];
									ManageNexusNodeAsset();
								}
							}
							
							SetQuestIcon(nexusNode);
						}
						else
						{
							if (questIcon != null)
							{
								Destroy (questIcon.gameObject);
								questIcon = null;
							}
							
							// A battle node clears the mark and returns early, so the quest-finish
							// check below never runs for it.
							if (node.Data.HasNodeType(NodeAction.NodeAction_Type.STARTBATTLE))
							{
								Texture2D battleTexture = Node.mTextureEnemy;
								Vector3 battleNodeScale = new Vector3(1.5f, 1.5f, 1f);
								SetNodeTexture(battleTexture, battleNodeScale);
								SetQuestMark(false, null);
								return;
							}
							else
							{
								if (nexusNode == false)
								{
									SetNodeTexture(Node.mTextureNode, Vector3.one);
								}
								else
								{
									NodeEvent nodeNexus;
									node.Data.HasNodeType(NodeAction.NodeAction_Type.NEXUS, out nodeNexus);
									if (nodeNexus.mNodeAction.Params[0] != NexusID)
									{
										NexusID = nodeNexus.mNodeAction.Params[0];
										ManageNexusNodeAsset();
									}
								}
							}
						}
						
						// A finished quest shows the completion mark; a quest start leaves the
						// mark as it is.
						if (node.HasQuestFinish)
						{
							SetQuestMark(true, UnityHelper.GetTexture("QuestCompleteIcon"));
						}
						else if (node.HasQuestBegin)
						{
							// do nothing at the moment
						}
						else
						{
							SetQuestMark(false, null);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Looks up the nexus named by the node's first nexus parameter, then picks a particle effect
	/// and node texture from its Location string. Some locations remove any existing particle
	/// instead of adding one, and the last branch covers every other location. The texture is
	/// assigned only when it differs from the current one.
	/// </summary>
	private void ManageNexusNodeAsset()
	{
		NodeEvent nodeNexus;
		node.Data.HasNodeType(NodeAction.NodeAction_Type.NEXUS, out nodeNexus);
		Nexus nexus = Manager<NexusData, NexusManager>.Instance.Get(nodeNexus.mNodeAction.Params[0]);
		if (nexus.Data.Location == "Location01")
		{   
			Debug.Log ("DeepWalker Camp");
			SetNodeParticle((GameObject.Instantiate(Resources.Load("VFX_Node_DeepWalker")) as GameObject));
			
			Texture nodeTexture = Resources.Load("IconNexus01") as Texture;
			if (renderer.material.mainTexture != nodeTexture)
			{
				renderer.material.mainTexture = nodeTexture;
			}
		}
		else if (nexus.Data.Location == "Location02")
		{   
			Debug.Log ("Scarred Gate");
			SetNodeParticle((GameObject.Instantiate(Resources.Load("VFX_Node_ScarredGate_Storm")) as GameObject));
			
			Texture nodeTexture = Resources.Load("IconNexus02_storm") as Texture;
			if (renderer.material.mainTexture != nodeTexture)
			{
				renderer.material.mainTexture = nodeTexture;
			}
		}
		else if (nexus.Data.Location == "Location03")
		{   
			Debug.Log ("Scarred Gate without Storm");
			if (mParticlePrefab != null)
			{
				Destroy(mParticlePrefab);
			}
			
			Texture nodeTexture = Resources.Load("IconNexus02") as Texture;
			if (renderer.material.mainTexture != nodeTexture)
			{
				renderer.material.mainTexture = nodeTexture;
			}
		}
		else if (nexus.Data.Location == "Location04")
		{   
			Debug.Log ("Deepwalker Siege");
			SetNodeParticle((GameObject.Instantiate(Resources.Load("VFX_Node_DeepWalker_Siege")) as GameObject));
			
			Texture nodeTexture = Resources.Load("IconNexus01_Deepwalker Siege") as Texture;
			if (renderer.material.mainTexture != nodeTexture)
			{
				renderer.material.mainTexture = nodeTexture;
			}
		}
		else if (nexus.Data.Location == "Location05")
		{   
			Debug.Log ("Skullgrim");
			if (mParticlePrefab != null)
			{
				Destroy(mParticlePrefab);
			}
			
			Texture nodeTexture = Resources.Load("IconNexus03_SkullGrim") as Texture;
			if (renderer.material.mainTexture != nodeTexture)
			{
				renderer.material.mainTexture = nodeTexture;
			}
		}
		else
		{
			Debug.Log ("_flagMA");
			if (mParticlePrefab != null)
			{
				Destroy(mParticlePrefab);
			}
			
			Texture nodeTexture = Resources.Load("_flagMA") as Texture;
			if (renderer.material.mainTexture != nodeTexture)
			{
				renderer.material.mainTexture = nodeTexture;
			}
		}
		
	}
	
	/// <summary>
	/// Plays a respawn effect at the node when a guardian appears while no transition is running. A
	/// guardian that appears during a transition is marked as seen with no effect. Clearing the
	/// flag once the guardian is gone lets the next one trigger again.
	/// </summary>
	private void ManageMonsterSpawn()
	{
		if (node != null)
		{
			if (node.Guardian != null && hadGuardian == false)
			{
				// Spawn monster
				if (TransitionManager.Instance.isDone)
				{
					hadGuardian = true;
					GameObject prefab = Instantiate(Resources.Load("VFX_EnemyRespawn")) as GameObject;
					prefab.transform.position = base.transform.position;
				}
				else
				{
					hadGuardian = true;
				}
			}
			
			if (node.Guardian == null && hadGuardian == true)
			{
				hadGuardian = false;
			}
		}
	}

	/// <summary>
	/// Destroys any current particle object and attaches the new one at the node's local origin.
	/// </summary>
	void SetNodeParticle( GameObject particlePrefab )
	{
		if (mParticlePrefab != null)
		{
			Destroy(mParticlePrefab);
		}
		
		mParticlePrefab = particlePrefab;
		mParticlePrefab.transform.parent = this.transform;
		mParticlePrefab.transform.localPosition = new Vector3(0f, 0f, 0f);
	}
	
	/// <summary>
	/// Creates the quest icon once, and the nexus flag picks its prefab only at that point. Later
	/// calls just match its active state to the node's visibility.
	/// </summary>
	void SetQuestIcon(bool isNexus)
	{		
		if (questIcon == null)
		{
			if (isNexus == false)
			{
				questIcon = (GameObject.Instantiate(UnityMap.Instance.questIconNode) as GameObject).GetComponent<GUIGraphic>();
			}
			else
			{
				questIcon = (GameObject.Instantiate(UnityMap.Instance.questIconNexus) as GameObject).GetComponent<GUIGraphic>();
			}
			questIcon.gameObject.transform.parent = gameObject.transform;
			questIcon.gameObject.transform.localPosition = new Vector3(0.01f, -0.01f, 0.01f);
			
			questIcon.gameObject.active = !node.IsHidden;
		}
		else
		{
			questIcon.gameObject.active = !node.IsHidden;
		}
	}
	
	/// <summary>
	/// Does nothing when the texture is unchanged, so the scale is applied only together with a
	/// texture change.
	/// </summary>
	void SetNodeTexture(Texture2D texture, Vector3 scale)
	{
		if (texture != textureBuffer)
		{
			button.Texture = texture;
			textureBuffer = texture;
			if (this.transform.localScale != scale)
			{
				this.transform.localScale = scale;
			}
		}
	}
	
	/// <summary>
	/// The mark object is created on first show; asking to hide it before it exists does nothing.
	/// </summary>
	void SetQuestMark(bool visible, Texture2D texture)
	{
		if (exclamationMark == null)
		{
			if (visible == false)
			{
				return;
			}

			exclamationMark = (GameObject.Instantiate(Resources.Load("MapExclamationMark")) as GameObject).GetComponent<GUIGraphic>();
			exclamationMark.gameObject.transform.parent = gameObject.transform;
			exclamationMark.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		}

		if (visible)
		{
			exclamationMark.gameObject.active = true;
			exclamationMark.Texture = texture;
		}
		else
		{
			exclamationMark.gameObject.active = false;
		}
	}
	
	/// <summary>
	/// Skips re-applying an unchanged colour, which Update would otherwise do every frame.
	/// </summary>
	void SetColor(Color color)
	{
		if (color != button.color)
		{
			button.SetColor(color);
		}
	}
	
	/// <summary>
	/// Returns true as soon as one event's condition holds and its action reports activated, and
	/// false when no event qualifies.
	/// </summary>
	public bool HasActionToActivate()
	{
		bool result = false;
		foreach (NodeEvent nodeEvent in node.NodeEvents)
		{
			if (nodeEvent.mNodeCondition.CheckCondition() && nodeEvent.mNodeAction.isActivated())
			{
				Debug.Log ("Has Node To Activate 0");
				result = true;
				break;
			}
		}
		return result;
	}
	#endregion
}
