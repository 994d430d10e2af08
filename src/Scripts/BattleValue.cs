/*
 * Holds the scene-wide settings for a card battle: anchors, offsets, prefabs, textures, sounds and
 * UI references set in the Inspector, reached through a static Instance that is looked up on first
 * use. Static helpers turn these anchors and offsets into world positions for poker blitz cards,
 * face-up cards, attack buttons and power cards. Those helpers read Instance, so a BattleValue
 * must be in the scene before they are called. Start measures card sizes from renderer bounds, and
 * both the position math and the debug gizmos use them. Text helpers tween a banner between three
 * anchors, slide a copied text mesh along a path, or fade an action label.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ExecuteInEditMode lets Start run in the editor too, so the card sizes used by the gizmo outlines
/// are measured outside play mode.
/// </summary>
[ExecuteInEditMode]
public class BattleValue : MonoBehaviour {

	private static BattleValue sInstance;

	/// <summary>
	/// Number of stacks per player; the x centering in the position helpers and the gizmo loop both
	/// depend on it.
	/// </summary>
	public int PokerBlitzNbStack = 7;
	/// <summary>
	/// Cards with an index at or above this count are laid out with the face-up spacing instead of
	/// PokerBlitzOffset.y.
	/// </summary>
	public int PokerBlitzNbCardsFaceDown = 10;

	public bool DebugMode;
	public GameObject PokerBlitzCard;
	public UnityPosition PokerBlitzPlayer1;
	public UnityPosition PokerBlitzPlayer2;
	public Vector3 PokerBlitzOffset;
	public float PokerBlitzFaceUpCardOffsetY;
	public float PokerBlitzCenterOffsetX;
	public UnityPosition PokerBlitzDistributorP1;
	public UnityPosition PokerBlitzDistributorP2;
	
	public UnityPosition PowerCardsDistributorP1;
	public UnityPosition PowerCardsDistributorP2;

	public UnityPosition InitTextStart;
	public UnityPosition InitTextMid;
	public UnityPosition InitTextEnd;

	public UnityPosition PowerCardPlayer1;
	public UnityPosition PowerCardPlayer2;
	public Vector3 PowerCardOffset;
	public int PowerCardNbCards;
	public GameObject PowercardCard;
	public GameObject EndTurnButton1;
	public GameObject EndTurnButton2;
	public UnityPosition EndTurnPlayer1;
	public UnityPosition EndTurnPlayer2;
	public GameObject AttackHandButton;
	public Vector3 AttackHandButtonOffset;
	public UnityPosition BattleLocationPosition;

	public UnityPosition AvatarPlayer1;
	public UnityPosition AvatarPlayer2;

	public Texture2D AttackButtonIdleTexture;
	public Texture2D AttackButtonClickTexture;
	public Texture2D AttackButtonHoverTexture;

	public Texture2D FumbleButtonIdleTexture;
	public Texture2D FumbleButtonClickTexture;
	public Texture2D FumbleButtonHoverTexture;

	public ScrollingText ScrollingText;
	
	public static BattleValue Instance
   {
  	 	// The found object is cached after the first successful lookup. If none exists, this
  	 	// returns null and searches again on the next call, and the static helpers then throw
  	 	// NullReferenceException when they read its fields.
  	 	get {
			if(sInstance == null) 
				sInstance = FindObjectOfType(typeof(BattleValue)) as BattleValue;
			return sInstance;
		}
   }
	
	
	public bool DistributeCards;
	
	public UserFeedback Player1;
	public UserFeedback Player2;
	public Chest Treasure;
	public UnityPosition TreasurePosition;
	public UnityPosition CenterPokerBoard;
	
	/// <summary>
	/// Filled in Start and zero until then, so positions computed earlier do not subtract half a
	/// card height.
	/// </summary>
	private float PokerBlitzCardWidth;
	private float PokerBlitzCardHeight;
	private float PowercardWidth;
	private float PowercardHeight;
	
	public GameObject InitiativeText;
	public UnityPosition InitiativePosition;

	public TextMesh RoundText;
	public float RoundTextSpeed;
	private bool IsRoundTextMoving = false;
	public UnityPosition RoundsStartPosition;
	public UnityPosition RoundsEndPosition;
	
	public TextMesh ActionTextMesh;
	
	public UnityPosition CenterSelectorPosition;

	public OverTimeIcons Player1IconsManager;
	public OverTimeIcons Player2IconsManager;
	
	public float IconsOffset;
	public Color IconsGlowColor;
	public Color IconsDefaultColor;
	public float IconsGlowTime;
		
	public TextMesh SelectorText;
	
	public Texture2D matSpades;
	public Texture2D matClubs;
	public Texture2D matHearts;
	public Texture2D matDiamonds;
	public BattleConversation battleConversation;
	public GameObject PowercardSize;
	
	public ZoomController zoomController;
	
	public float TimeToPlace;
	public float DelayBetweenCards;
	public ResultScreen resultScreen;
	public UnityPosition treasuresDistributionPosition;
	public UnityPosition treasuresPosition;
	public UnityPosition[] treasuresLine1;
	public GameObject arrowTutorial;
	public Tutorial battleTutorial;
	public Tutorial chestTutorial;
	public Tutorial powercardTutorial;
	
	public UnityPosition minPosition;
	[HideInInspector]
	public Vector3 min;
	public UnityPosition maxPosition;
	[HideInInspector]
	public Vector3 max;
	
	public GameObject Cameras;
	public BoardUserFeedback bordUserFeedback;
	public ForfeitButton forfeitButton;
	public PokerHelpButton pokerHelp;
	public GameObject battleScreenGo;
	
	public AudioSource Player1HitSource;
	public AudioSource Player2HitSource;
	public AudioSource audioSourceAll;
	
	public GameObject selectorCirclePlayer;
	public GameObject selectorCircleEnemy;
	public GameObject propPlayerAvatarHud;
	public GameObject propNpcAvatarHud;
	public TextFieldMesh selectorTextFieldMesh;
	public NewPowercardPopup newPowercardPopup;
	
	void Start()
	{
		// Sizes come from the world-space renderer bounds, so they include the prefab's scale.
		PokerBlitzCardWidth = PokerBlitzCard.renderer.bounds.size.x;
		PokerBlitzCardHeight = PokerBlitzCard.renderer.bounds.size.y;
		PowercardWidth = PowercardSize.renderer.bounds.size.x;
		PowercardHeight = PowercardSize.renderer.bounds.size.y;
	}

	public void SetMinMaxCard(Camera cam)
	{
		// The anchors are projected through the given camera, so this must be called again
		// whenever that camera moves. The z of each result is the distance from the camera.
		min = cam.WorldToScreenPoint(minPosition.Position);
		max = cam.WorldToScreenPoint(maxPosition.Position);
	}
	
	public void StartInitiativeText(string text, string upperText)
	{
		StartScrollingText(text, upperText, Color.white);
	}

	/// <summary>
	/// Shared by the initiative and round banners. The first tween moves to the middle anchor over
	/// 1.5 s. The second starts after a 2 s delay and takes 1 s to reach the end, so the banner
	/// rests at the middle for about 0.5 s.
	/// </summary>
	void StartScrollingText(string text, string upperText, Color color)
	{
		InitiativeText.transform.position = InitTextStart.Position;
		
		// Throws if no InitText is found under InitiativeText.
		InitText init = InitiativeText.GetComponentInChildren<InitText>();
		
		init.mainText.text = text;
		init.mainText.renderer.material.color = color;
		init.upperText.text = upperText;
		
		iTween.moveTo(InitiativeText, 1.5f, 0f, InitTextMid.Position, iTween.EasingType.easeInOutExpo);
		iTween.moveTo(InitiativeText, 1f, 2f, InitTextEnd.Position, iTween.EasingType.easeInOutExpo);		
	}
	
	public IEnumerator ShowTextOnPath(string text, Color color)
	{
		GameObject go = Instantiate(RoundText.gameObject, RoundsStartPosition.Position, Quaternion.Euler(new Vector3(0, 180, 0))) as GameObject;
		
		// The copy takes the template's active state, so it is switched on explicitly.
		go.active = true;
		
		TextMesh roundText = go.GetComponent(typeof (TextMesh)) as TextMesh;		
		
		roundText.renderer.material.color = color;
		roundText.text = text;
		
		float fraction = 0;
      
        	// Each frame adds deltaTime × RoundTextSpeed. With a speed of 0.5 the trip takes about
        	// 2 s. Lerp clamps above 1, so the last step lands on the end anchor. RoundTextSpeed
        	// must be positive for the loop to finish.
        	while ( fraction <= 1 ) 
			{
           		fraction += Time.deltaTime * RoundTextSpeed;
				go.transform.position = Vector3.Lerp(RoundsStartPosition.Position, RoundsEndPosition.Position, fraction);
				yield return 1;
        	}
        	
        	// Each call makes its own copy, and the copy is removed here. Callers must run this
        	// through StartCoroutine.
        	go.gameObject.active = false;
			Destroy(go);
	}
	
	
	/// <summary>
	/// Round banners follow the initiative banner path with an empty upper line.
	/// </summary>
	public void StartRoundText(string text)
	{
		StartScrollingText(text, "", Color.white);
	}
	
	
	public void StartRoundText(string text, Color color)
	{
		StartScrollingText(text, "", color);
	}
	
	
	void OnDrawGizmos()
	{
		if(DebugMode)
		{
		// Outlines every face-down slot and each face-up slot up to AttackHand.MaxCards, for both
		// players.
		for(int stack = 0; stack < PokerBlitzNbStack; stack++)
		{
			for(int index = 0; index < PokerBlitzNbCardsFaceDown; index++)
			{
				DrawWireRect(CalculatePokerBlitzCardPosition(stack, index, true), 
				       PokerBlitzCardWidth, PokerBlitzCardHeight);
				DrawWireRect(CalculatePokerBlitzCardPosition(stack, index, false), 
				       	PokerBlitzCardWidth, PokerBlitzCardHeight);
			}
			
			for(int faceUpIndex = 0; faceUpIndex < AttackHand.MaxCards; faceUpIndex++)
			{
				DrawWireRect(CalculatePokerBlitzCardPositionFaceUp(stack, PokerBlitzNbCardsFaceDown, faceUpIndex, true), PokerBlitzCardWidth, PokerBlitzCardHeight);
				DrawWireRect(CalculatePokerBlitzCardPositionFaceUp(stack, PokerBlitzNbCardsFaceDown, faceUpIndex, false), PokerBlitzCardWidth, PokerBlitzCardHeight);
			}
		}
		
		for(int index = 0; index < PowerCardNbCards; index++)
		{
			DrawWireRect(CalculatePowerCardPosition(index, true), 
			       	PowercardWidth, PowercardHeight);
			DrawWireRect(CalculatePowerCardPosition(index, false), 
			       	PowercardWidth, PowercardHeight);
		}
		}
	}
	
	/// <summary>
	/// Draws an axis-aligned rectangle in the XY plane, centred on pos and at pos.z.
	/// </summary>
	void DrawWireRect(Vector3 pos, float width, float height)
	{
		Vector3 p1;
		
		p1 = pos;
		
		p1.x -= width/2;
		p1.y -= height/2;
		
		Vector3 p2 = p1;
		p2.x += width;
		
		Vector3 p3 = p2;
		p3.y += height;
		
		Vector3 p4 = p1;
		p4.y += height;
		
		Gizmos.DrawLine(p1,p2);
		Gizmos.DrawLine(p2,p3);
		Gizmos.DrawLine(p3,p4);
		Gizmos.DrawLine(p4,p1);
	}
	
	public static Vector3 CalculatePowerCardPosition(int index, bool isPlayer1)
	{
		// Only y and z change with the index. For example, index 2 with an offset of (0, 0.1,
		// -0.01) adds 0.2 to y and -0.02 to z.
		Vector3 position = isPlayer1?Instance.PowerCardPlayer1.Position:Instance.PowerCardPlayer2.Position;
		
		position.y += index * Instance.PowerCardOffset.y;
		position.z += index * Instance.PowerCardOffset.z;
		
		return position;
	}
	
	public static Vector3 CalculateAttackButton(int stack, int nbFaceDown, int indexFaceUp, bool isPlayer1)
	{
		Vector3 position = CalculatePokerBlitzCardPositionFaceUp(stack, nbFaceDown, indexFaceUp, isPlayer1) + Instance.AttackHandButtonOffset;
		// Places the button just behind the face-up card position plus the button offset along z.
		position.z += 0.05f;
		return position;
	}
	
	/// <summary>
	/// y stacks face-down cards at PokerBlitzOffset.y, then continues face-up ones at
	/// PokerBlitzFaceUpCardOffsetY. With 10 face-down cards, 0.1 and 0.3: index 4 gives 0.4, and
	/// index 12 gives 1.0 + 2 × 0.3 = 1.6. Half a card height is then subtracted from either.
	/// </summary>
	public static Vector3 CalculatePokerBlitzCardPosition(int stack, int index, bool isPlayer1)
	{
		// Start at <stack>,<index>
		Vector3 position = isPlayer1?Instance.PokerBlitzPlayer1.Position:Instance.PokerBlitzPlayer2.Position;
			
		// Centres the stacks around the anchor. With 7 stacks and an x offset of 1, stack 0 moves
		// +3, stack 3 moves 0 and stack 6 moves -3.
		position.x += Instance.PokerBlitzCenterOffsetX;

		// Move to center
		position.x += Instance.PokerBlitzOffset.x * (Instance.PokerBlitzNbStack-1) / 2 - (stack * Instance.PokerBlitzOffset.x);
		
		// y is different for faceUP cards and Down cards
		position.y += (index >= Instance.PokerBlitzNbCardsFaceDown?
		               Instance.PokerBlitzNbCardsFaceDown * Instance.PokerBlitzOffset.y + (index - Instance.PokerBlitzNbCardsFaceDown) * Instance.PokerBlitzFaceUpCardOffsetY:
		               			index * Instance.PokerBlitzOffset.y) - Instance.PokerBlitzCardHeight / 2;
		
		// Every further index shifts depth by the same z step, whether the card is face-down or
		// face-up.
		position.z += index * Instance.PokerBlitzOffset.z;
		
		return position;
	}
	
	/// <summary>
	/// Takes the face-down count as an argument. It matches CalculatePokerBlitzCardPosition when
	/// nbFaceDown equals PokerBlitzNbCardsFaceDown and index equals nbFaceDown + indexFaceUp.
	/// </summary>
	public static Vector3 CalculatePokerBlitzCardPositionFaceUp(int stack, int nbFaceDown, int indexFaceUp, bool isPlayer1)
	{
		// Start at <stack>,<index>
		Vector3 position = isPlayer1?Instance.PokerBlitzPlayer1.Position:Instance.PokerBlitzPlayer2.Position;
			
		position.x += Instance.PokerBlitzCenterOffsetX;

		// Move to center
		position.x += Instance.PokerBlitzOffset.x * (Instance.PokerBlitzNbStack-1) / 2 - (stack * Instance.PokerBlitzOffset.x);
		
		// y is different for faceUP cards and Down cards
		position.y += nbFaceDown * Instance.PokerBlitzOffset.y + indexFaceUp * Instance.PokerBlitzFaceUpCardOffsetY - Instance.PokerBlitzCardHeight / 2;
		
		position.z += (nbFaceDown + indexFaceUp) * Instance.PokerBlitzOffset.z;
		
		return position;
	}
	
	public void ShowActionText(string actionName)
	{
		// The fade runs as a coroutine on this component, so it halts if this GameObject is
		// deactivated.
		StartCoroutine(ActionText(actionName));
	}
	
	public IEnumerator ActionText(string actionName)
	{
		Debug.Log("Enter ActionText");
		
		ActionTextMesh.text = actionName;
		ActionTextMesh.gameObject.active = true;
		
		Color c = Color.white;
		c.a = 1f;
		// Alpha starts at 1 and drops by 0.5 per second of deltaTime, so the fade lasts about two
		// seconds. Each call resets the colour to opaque white.
		while(c.a > 0)
		{
			c.a -= Time.deltaTime * 0.5f;
			ActionTextMesh.renderer.material.color = c;
			
			yield return new WaitForFixedUpdate();
		}
		Debug.Log("Enter ActionText 2");
		// The label is cleared to a single space before it is hidden.
		ActionTextMesh.text = " ";
		ActionTextMesh.gameObject.active = false;
	}
	
	public void ShowSelectorText(string text)
	{
		// The object is activated before the text is set.
		selectorTextFieldMesh.gameObject.active = true;
		selectorTextFieldMesh.Text = text;
	}
	
	
	public AudioClip attackHandSound;
	public AudioClip stealSound;
	public AudioClip cardClickSound;
	public AudioClip cardReleaseSound;
	
	public AudioClip threeOAKSound;
	public AudioClip fourOAKSound;
	public AudioClip fiveOAKSound;
	public AudioClip flushSound;
	public AudioClip fullHouseSound;
	public AudioClip pairSound;
	public AudioClip royalFlushSound;
	public AudioClip straightSound;
	public AudioClip straightFlushSound;
	public AudioClip twoPairSound;
	
	public GameObject CameraGroup;
}
