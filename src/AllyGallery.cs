/*
 * Builds a gallery of eight ally slates in a SlideMaster, two per page, showing owned allies with
 * their portrait and the rest with a shared locked title and the unknown portrait. Init must run
 * once before use: it stores the owning InventoryWindow, wires the four buttons, fills the "main"
 * category in a fixed order and lays the slates out. Update then shows or hides the arrow buttons
 * each frame from the slider's position. Both close buttons destroy the gallery's parent object,
 * and Quit also forwards to a quit handler further up the owner chain.
 */
using UnityEngine;

public class AllyGallery : IPopUp
{
	#region Const
	private const int MAX_ALLY = 8;
	#endregion

	#region Public Variables
	public GUIButton quitButton;
	public GUIButton	inventoryButton;
	public GUIButton rightButton;
	public GUIButton leftButton;
	public SlideMaster slideMaster;
	#endregion
	
	#region Private Variables
	/// <summary>
	/// Set by Init; OnQuitClicked reaches through it to call QuitHandler on that window's own
	/// owner.
	/// </summary>
	private InventoryWindow mOwner;
	#endregion

	#region MonoBehaviour
	/// <summary>
	/// Polls the slider each frame rather than reacting to clicks, so the arrows also stay correct
	/// while a slide is running. With 8 slates and 2 per screen the index is 0, 2, 4 or 6: at 0
	/// left is hidden (0-2 &lt; 0), and at 6 right is hidden (6+2 &lt; 8 fails).
	/// </summary>
	void Update()
	{
		leftButton.gameObject.active = slideMaster.isSlidePossible(SlideMode.LEFT);
		rightButton.gameObject.active = slideMaster.isSlidePossible(SlideMode.RIGHT);
	}
	#endregion	
	/// <summary>
	/// Checks the input.
	/// </summary>
	public override void	PopUpCheckInput()
	{
	}	
	/// <summary>
	/// Empty, so nothing is set up until the owner calls Init.
	/// </summary>
	protected override void	Start(){}

	/// <summary>
	/// Initialize and sets up the data of the Ally Gallery.
	/// </summary>
	/// <param name="owner">InventoryWindow reference</param>
	public void	Init(InventoryWindow owner)
	{
		mOwner = owner;

		leftButton.SetButtonClickedDelegate(OnLeftClicked);
		rightButton.SetButtonClickedDelegate(OnRightClicked);
		inventoryButton.SetButtonClickedDelegate(OnReturnToInvent);
		quitButton.SetButtonClickedDelegate(OnQuitClicked);
		
		// Two slates per screen, each 550 wide with a gap of 10, so one page slide moves
		// (550+10)*2 = 1120 units, with easing over the last half of that distance.
		slideMaster.Init(2, new Rect(0,0,550,750), 10, true);
		
		// Reused for every ally block below; each block overwrites all three before use.
		GameObject slate = null;
		Material mat = null;
		AllySlate slateScript = null;
		
		#region List of allies
		// Brinbarrow
		slate = Instantiate(Resources.Load("UI/AllyGallery/AllySlate") as GameObject) as GameObject;
		// The AllySlate component may sit on a child of the prefab root, so it is searched for in
		// children.
		slateScript = slate.GetComponentInChildren<AllySlate>();
		// Ownership is an exact match of this card id against the player's Ally inventory. The
		// owned branch instantiates its own copy of the portrait material, so changing its shader
		// leaves the loaded asset untouched.
		if(AllyInInventory("8a7e65cee84a744dc7b567bf701b0d0b") == true)
		{
			slateScript.SetTitle("fadf18dc71c7da7c1302720e08063990");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("38d998c69dd503bc6fada0c0bea8732a"));
			mat = Instantiate(Resources.Load("portrait_brinbarrow") as Material) as Material;
			mat.shader = Shader.Find("Transparent/Masked Vertex Colored");
			slateScript.SetAvatarPicture(mat);
		}
		else
		{
			// Every locked slate shares this title key; only the description key differs per ally.
			// The unknown portrait is used as loaded, without a copy or shader change.
			slateScript.SetTitle("9d5503173d78510a45e6380911c48802");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("e645c389984af88c1b49c7e8e5534767"));
			slateScript.SetAvatarPicture(Resources.Load("portrait_unknown") as Material);
		}
		// The first add creates the "main" category and makes it current; the order of these adds
		// is the left-to-right order of the slates.
		slideMaster.AddGameObjects(slate ,"main");
		
		// Bellbreaker
		slate = Instantiate(Resources.Load("UI/AllyGallery/AllySlate") as GameObject) as GameObject;
		slateScript = slate.GetComponentInChildren<AllySlate>();
		
		if(AllyInInventory("ed20ed3f648c81d1c67c8482da160826") == true)
		{
			slateScript.SetTitle("88c03fc224d3e9414e5e2358a5934375");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("7bad7e98f4b135a6c4d18f5cf47ea341"));
			mat = Instantiate(Resources.Load("portrait_bellbreaker") as Material) as Material;
			mat.shader = Shader.Find("Transparent/Masked Vertex Colored");
			slateScript.SetAvatarPicture(mat);
		}
		else
		{
			slateScript.SetTitle("9d5503173d78510a45e6380911c48802");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("0196c1070ed7073fe37dffcd4454544a"));
			slateScript.SetAvatarPicture(Resources.Load("portrait_unknown") as Material);
		}
		slideMaster.AddGameObjects(slate ,"main");
		
		// Ashhob
		slate = Instantiate(Resources.Load("UI/AllyGallery/AllySlate") as GameObject) as GameObject;
		slateScript = slate.GetComponentInChildren<AllySlate>();
		
		if(AllyInInventory("c8b75422f6289eb09253e0f5c806eb1c") == true)
		{
			slateScript.SetTitle("0123fcd3173a4687ebdd124b2fca4a51");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("e1b5811acab4b14607e7bc17e9d5a17b"));
			mat = Instantiate(Resources.Load("portrait_ashhob") as Material) as Material;
			mat.shader = Shader.Find("Transparent/Masked Vertex Colored");
			slateScript.SetAvatarPicture(mat);
		}
		else
		{
			slateScript.SetTitle("9d5503173d78510a45e6380911c48802");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("a767d7b7452f200718fbb8905b1c12e7"));
			slateScript.SetAvatarPicture(Resources.Load("portrait_unknown") as Material);
		}
		slideMaster.AddGameObjects(slate ,"main");
		
		// Cloudborn
		slate = Instantiate(Resources.Load("UI/AllyGallery/AllySlate") as GameObject) as GameObject;
		slateScript = slate.GetComponentInChildren<AllySlate>();
		
		if(AllyInInventory("79fc34e29ecf7d9d33aec0af329f681c") == true)
		{
			slateScript.SetTitle("8eabdd0aef4cafdd4f8de4df152a3e56");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("39ca2080171c6beee5278bdca29d7146"));
			mat = Instantiate(Resources.Load("portrait_cloudborn") as Material) as Material;
			mat.shader = Shader.Find("Transparent/Masked Vertex Colored");
			slateScript.SetAvatarPicture(mat);
		}
		else
		{
			slateScript.SetTitle("9d5503173d78510a45e6380911c48802");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("f273c8d47cb1a72fabc75e2cbf5791db"));
			slateScript.SetAvatarPicture(Resources.Load("portrait_unknown") as Material);
		}
		slideMaster.AddGameObjects(slate ,"main");
		
		// Varangian
		slate = Instantiate(Resources.Load("UI/AllyGallery/AllySlate") as GameObject) as GameObject;
		slateScript = slate.GetComponentInChildren<AllySlate>();
		
		if(AllyInInventory("a03d56e03f9c1d70a88e86fbf4eb9292") == true)
		{
			slateScript.SetTitle("6039ecfd977a0682267caad263a53510");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("15e4334a3f162975e755b296ba025d99"));
			mat = Instantiate(Resources.Load("portrait_varangian") as Material) as Material;
			mat.shader = Shader.Find("Transparent/Masked Vertex Colored");
			slateScript.SetAvatarPicture(mat);
		}
		else
		{
			slateScript.SetTitle("9d5503173d78510a45e6380911c48802");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("1d1eccde031c3ed2e2fdbd7823810e34"));
			slateScript.SetAvatarPicture(Resources.Load("portrait_unknown") as Material);
		}
		slideMaster.AddGameObjects(slate ,"main");
		
		// Wolfpriest
		slate = Instantiate(Resources.Load("UI/AllyGallery/AllySlate") as GameObject) as GameObject;
		slateScript = slate.GetComponentInChildren<AllySlate>();
		
		if(AllyInInventory("513a310a5236052bf3c61512fd1cc683") == true)
		{
			slateScript.SetTitle("13b5f0935ef7a5614cd3c42cece4c4ca");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("c933a44ace3a62dfd641d3737fedc329"));
			mat = Instantiate(Resources.Load("portrait_wolfpriest") as Material) as Material;
			mat.shader = Shader.Find("Transparent/Masked Vertex Colored");
			slateScript.SetAvatarPicture(mat);
		}
		else
		{
			slateScript.SetTitle("9d5503173d78510a45e6380911c48802");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("2bc269f803073c2804a39de804a7c6d7"));
			slateScript.SetAvatarPicture(Resources.Load("portrait_unknown") as Material);
		}
		slideMaster.AddGameObjects(slate ,"main");
		
		// Berendur
		slate = Instantiate(Resources.Load("UI/AllyGallery/AllySlate") as GameObject) as GameObject;
		slateScript = slate.GetComponentInChildren<AllySlate>();
		
		if(AllyInInventory("61ace78c9d5c9617e06f4a9e28ee9ec7") == true)
		{
			slateScript.SetTitle("0eab49c2d5c27ed5f32662c2825447a5");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("bfed2ddf59dc2553fff7709197c35c45"));
			mat = Instantiate(Resources.Load("portrait_berendur") as Material) as Material;
			mat.shader = Shader.Find("Transparent/Masked Vertex Colored");
			slateScript.SetAvatarPicture(mat);
		}
		else
		{
			slateScript.SetTitle("9d5503173d78510a45e6380911c48802");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("36b2dbc678366732d6444349d98b037f"));
			slateScript.SetAvatarPicture(Resources.Load("portrait_unknown") as Material);
		}
		slideMaster.AddGameObjects(slate ,"main");
		
		// Warghul
		slate = Instantiate(Resources.Load("UI/AllyGallery/AllySlate") as GameObject) as GameObject;
		slateScript = slate.GetComponentInChildren<AllySlate>();
		// Set before the ownership check, unlike the other blocks; the locked branch then
		// overwrites it with the shared locked title.
		slateScript.SetTitle("7b8686cb851e9b0e06ed28d39f003c9b");
		if(AllyInInventory("af5717ef4cca35d0a19f98217bf8d1a4") == true)
		{
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("b21304729c66b029b7bd28b80affc70d"));
			mat = Instantiate(Resources.Load("Portrait_Warghul") as Material) as Material;
			mat.shader = Shader.Find("Transparent/Masked Vertex Colored");
			slateScript.SetAvatarPicture(mat);
		}
		else
		{
			slateScript.SetTitle("9d5503173d78510a45e6380911c48802");
			slateScript.SetDescription(StringTable.Instance.GetStringWithTags("54f53db0142da975f6b52788d12241b9"));
			slateScript.SetAvatarPicture(Resources.Load("portrait_unknown") as Material);
		}
		slideMaster.AddGameObjects(slate ,"main");
		#endregion
		
		// Has to come after all slates are added: it places slate n at x = 560*n and activates
		// only indexes 0 and 1, so the first page shows and the rest stay hidden until slid to.
		slideMaster.SetupLayers(false);
	}
	
	/// <summary>
	/// Linear scan of the player's Ally cards comparing cardId by string equality; returns false
	/// when the list is empty.
	/// </summary>
	private bool AllyInInventory(string id)
	{
		foreach (InventoryItems ally in LevelManager.Instance.Player.mInventory.mCurrentItems[PowerCardType.Ally])
		{
			if (ally.cardId == id)
				return true;
		}
		
		return false;
	}
	
	#region Functions for buttons
	/// <summary>
	/// Slides left the slide obect
	/// </summary>
	public void OnLeftClicked()
	{
		// Slides at 2000 units per second rather than snapping. SlideMaster ignores the call while
		// a slide is in progress and logs and returns if no page exists that way.
		slideMaster.SlideGObjects(SlideMode.LEFT,2000,false);
	}
	/// <summary>
	/// Slides right the slide object
	/// </summary>
	public void OnRightClicked()
	{
		slideMaster.SlideGObjects(SlideMode.RIGHT,2000,false);
	}
	/// <summary>
	/// Returns to the inventory.
	/// </summary>	
	public void	OnReturnToInvent()
	{	
		// Destroying the parent removes the whole popup hierarchy, including this component and
		// the slider.
		Destroy(gameObject.transform.parent.gameObject);
	}
	/// <summary>
	/// Triggered when the Quit button is pressed in the sub menu.
	/// </summary>
	public void OnQuitClicked()
	{
		// Unity defers Destroy to the end of the frame, so mOwner is still reachable on the next
		// line.
		Destroy(gameObject.transform.parent.gameObject);
		mOwner.mOwner.QuitHandler();	
	}
	#endregion
	
}
