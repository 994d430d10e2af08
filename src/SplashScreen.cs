/*
 * Plays a sequence of splash logos over a full-screen background with IMGUI and loads the next
 * level around them. Start measures each logo's rectangle and, for the two load-first modes, keeps
 * the splash objects alive across the load. Update moves alpha up or down according to the fade
 * state. OnGUI draws the current logo and, when alpha passes 1 or 0, switches state, moves to the
 * next logo, starts the level load or removes the cameras. splashType sets whether the load
 * happens after the first fade-in, after the last fade-out, or at once with logos held back until
 * the Menu level is up. Once Menu is loaded, Update restarts the fade, applies the profile's saved
 * resolution and quality outside macOS, and recomputes the rectangles for the new screen size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{		
    public int guiDepth = 0;
	
    /// <summary>
    /// Async loading applies only in builds; in the editor LoadNextLevel always loads
    /// synchronously.
    /// </summary>
    public bool async = false;

	public bool useFade = false;
	public bool waitForInput = false;

	public string levelToLoad = "";
	public Texture bgImg;

	public float fadeSpeed = 0.3f;
	/// <summary>
	/// Seconds a fully faded-in logo stays up before fading out, unless waitForInput is set.
	/// </summary>
	public float waitTime = 0.5f;
	public bool startAutomatically = true;
	
	private FadeStatus status = FadeStatus.FadeIn;
	/// <summary>
	/// Time at which the current logo reached full alpha; the waitTime countdown starts from here.
	/// </summary>
	private float timeFadingInFinished = 0;
	private int currentSplash = 0;	
	
	public SplashType splashType;
	public enum SplashType {LoadNextLevelThenFadeOut, FadeOutThenLoadNextLevel, LoadNextLevelThenFadeIn} ;
	private float alpha;
	public enum LogoPositioning {Centered, Stretched, ScaledCentered};
	public List<LogoPositioning> logoPositioning;
	private List<Rect> splashLogoPos = new List<Rect>();	
	public List<Texture> splashLogo;
	
	public GameObject loadingImg;
	private bool loadingNextLevel;

	private Camera oldCam;
	private Camera[] AllCams;
	private bool levelLoaded;
	private AsyncOperation loader;
	/// <summary>
	/// Set once the level named Menu is detected, so the post-load setup in Update runs a single
	/// time.
	/// </summary>
	private bool menuLoaded;

	void Start()
	{
		loader = null;
		loadingImg = Instantiate(Resources.Load("UI/Loading/loading_screen")) as GameObject;
		loadingImg.SetActiveRecursively(true);
		currentSplash = 0;
		menuLoaded = false;

		// Without fading, alpha starts at 1, so the first logo appears fully opaque.
		if(useFade){
			alpha = 0.0f;
		}else{
			alpha = 1.0f;
		}
		// A count mismatch is only logged; the loop below reads logoPositioning at every logo
		// index.
		if (logoPositioning.Count != splashLogo.Count)
		{
			Debug.Log("Splash Logo Count must be same as LogoPositioning Count");
		}

		if(startAutomatically){
			status = FadeStatus.FadeIn;
		}else{
			status = FadeStatus.Paused;
		}
		oldCam = Camera.main;
		AllCams = Camera.allCameras;
		
		for (int i = 0; i < splashLogo.Count; i++)
		{
			Rect r = new Rect(0,0,0,0);
			switch (logoPositioning[i])
			{
			case LogoPositioning.Centered:		
				r.width = splashLogo[i].width;
				r.height = splashLogo[i].height;
				// Centered keeps the logo's pixel size around the screen middle; a 512x256 logo on
				// 1920x1080 lands at x = 960 - 256 = 704 and y = 540 - 128 = 412.
				r.x = (Screen.width >> 1) - (r.width / 2);
				r.y = (Screen.height >> 1) - (r.height / 2);
				break;
			
			case LogoPositioning.Stretched:
				r.x = 0; r.y = 0;
				r.width = Screen.width;
				r.height = Screen.height;	
				break;			
			
			default:
			case LogoPositioning.ScaledCentered:
				// The logo is scaled by screen height over 1200, then by 0.7, and the first part
				// is integer math: a 1000-wide logo at height 1080 gives 1000 * 1080 / 1200 = 900,
				// then 900 * 0.7 = 630.
				r.width = (splashLogo[i].width * Screen.height / 1200) * 0.7f;
				r.height = (splashLogo[i].height * Screen.height / 1200) * 0.7f;
				r.x = (Screen.width >> 1) - (r.width / 2);
				r.y = (Screen.height >> 1) - (r.height / 2);
				break;			
			}
			splashLogoPos.Add(r);			
			if(splashLogo[i] is MovieTexture){
				(splashLogo[i] as MovieTexture).Play();
			}
		}

		if (splashType == SplashType.LoadNextLevelThenFadeOut || splashType == SplashType.LoadNextLevelThenFadeIn)
		{
			// The load-first modes keep this component, the cameras and the loading image alive
			// through the level change, so the splash can keep drawing after the new level
			// arrives.
			DontDestroyOnLoad(this);
			for (int i = 0; i < Camera.allCameras.Length; i++)
			{
				DontDestroyOnLoad(Camera.allCameras[i]);
			}
			DontDestroyOnLoad(loadingImg);
		}

		// A bad level setting is only logged here; LoadNextLevel checks again before loading.
		if(Application.levelCount <= 1 || levelToLoad == "")
		{
			Debug.Log("Invalid levelToLoad value.");
		}

		if (splashType == SplashType.LoadNextLevelThenFadeIn)
		{
			// In this mode loading starts at once; OnGUI draws nothing until menuLoaded, and
			// Update then resets alpha so the logo fades in.
			alpha = 1.0f;
			LoadNextLevel();			
		}
	}

	public void StartSplash()
	{
		status = FadeStatus.FadeIn;
	}

	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// Escape skips to the next logo only after the level load has started, which empties
			// levelToLoad, and only when the logo is not fading in or paused; skipping past the
			// last logo removes the splash.
			if (levelToLoad == ""
			 && status != FadeStatus.FadeIn
			 && status != FadeStatus.Paused)
			{
				alpha = 0;
				status = FadeStatus.FadeIn;
				currentSplash++;
				if(currentSplash >= splashLogo.Count){
					Debug.Log("DestroyCam");
					for (int i = 0; i < AllCams.Length; i++)
					{
						Destroy(AllCams[i].gameObject);
					}
					Destroy(this);
				}
			}
		}
		// Runs once, when Menu becomes the loaded level, and restarts the current logo's fade-in.
		if (!menuLoaded && Application.loadedLevelName == "Menu")
		{
			menuLoaded = true;						
			Debug.Log("LOADING IS DONE");
			alpha = 0;
			status = FadeStatus.FadeIn;
			// Outside macOS, a current profile with a save gets its stored resolution, fullscreen
			// state and quality applied here.
			if(Application.platform != RuntimePlatform.OSXPlayer)
			{
				if (GameManager.Instance.Profiles.Current != null)
				{
					if (GameManager.Instance.Profiles.Current.HasSave == true)
					{
                        Screen.SetResolution(GameManager.Instance.Profiles.Current.Options.rezWidth, GameManager.Instance.Profiles.Current.Options.rezHeight, GameManager.Instance.Profiles.Current.Options.fullscreen);
						QualitySettings.currentLevel = GameManager.Instance.Profiles.Current.Options.quality;
					}
				}
			}
			
			// The screen size may have changed, so the logo rectangles are rebuilt with the same
			// rules as in Start.
			splashLogoPos.Clear();
			for (int i = 0; i < splashLogo.Count; i++)
			{
				Rect r = new Rect(0,0,0,0);
				switch (logoPositioning[i])
				{
				case LogoPositioning.Centered:		
					r.width = splashLogo[i].width;
					r.height = splashLogo[i].height;
					r.x = (Screen.width >> 1) - (r.width / 2);
					r.y = (Screen.height >> 1) - (r.height / 2);
					break;
				
				case LogoPositioning.Stretched:
					r.x = 0; r.y = 0;
					r.width = Screen.width;
					r.height = Screen.height;	
					break;			
				
				default:
				case LogoPositioning.ScaledCentered:
					r.width = (splashLogo[i].width * Screen.height / 1200) * 0.7f;
					r.height = (splashLogo[i].height * Screen.height / 1200) * 0.7f;
					r.x = (Screen.width >> 1) - (r.width / 2);
					r.y = (Screen.height >> 1) - (r.height / 2);
					break;			
				}
				splashLogoPos.Add(r);		
				if(splashLogo[i] is MovieTexture){
					(splashLogo[i] as MovieTexture).Play();
				}
			}
		}
		
		switch (status)
		{
		case FadeStatus.FadeIn:
			alpha += fadeSpeed * Time.deltaTime;
			break;
			
		case FadeStatus.FadeWaiting:
			// && binds before ||: without waitForInput the logo leaves after waitTime, and with it
			// any held key ends the wait.
			if (!waitForInput && Time.time >= timeFadingInFinished + waitTime
			 || waitForInput && Input.anyKey)
			{
				status = FadeStatus.FadeOut;
			}
			break;
			
		case FadeStatus.FadeOut:	
			alpha += -fadeSpeed * Time.deltaTime;
			break;			
		}		
	}
	
	private enum FadeStatus {Paused, FadeIn, FadeWaiting, FadeOut};

	void OnGUI()
	{	
		// Remove the loading image when the level has loaded.
		if (loader != null && loader.isDone)
		{
			// Only async loads set loader; synchronous loads remove the image inside
			// LoadNextLevel.
			loader = null;
			Destroy(loadingImg);
		}
		// Don't render new splash images until the new level has loaded.
		if (splashType == SplashType.LoadNextLevelThenFadeIn && !menuLoaded)
            return;

		GUI.depth = guiDepth;
		
		// Render the splash image.
		if (currentSplash < splashLogo.Count)
		{
			// The background is drawn fully opaque and the logo with the clamped alpha, and both
			// keep the current tint colour.
			Color tcolor = GUI.color;
			tcolor = new Color(tcolor.r, GUI.color.g, GUI.color.b, 1);			
			GUI.color = tcolor;	

			Rect bgPos = new Rect(0, 0, Screen.width, Screen.height);
			GUI.DrawTexture(bgPos, bgImg);
			tcolor = GUI.color;
			tcolor = new Color(tcolor.r, GUI.color.g, GUI.color.b, Mathf.Clamp(alpha,0.0f,1.0f));			
			GUI.color = tcolor;			
			GUI.DrawTexture(splashLogoPos[currentSplash], splashLogo[currentSplash]);
			
			
				
			// Passing 1 ends the fade-in: alpha is clamped and the wait timer starts. In
			// LoadNextLevelThenFadeOut mode, the old camera is also pushed below the others and
			// the level load begins.
			if (alpha > 1.0f)
			{
				status = FadeStatus.FadeWaiting;
				timeFadingInFinished = Time.time;
				alpha = 1;
				if (splashType == SplashType.LoadNextLevelThenFadeOut)
				{
					Debug.Log("Loading level 200");
					oldCam.depth = -1000;
					loadingNextLevel = true;
					LoadNextLevel();
				}
			}			
			// Dropping below 0 ends the fade-out. The next logo then fades in; after the last one,
			// the level loads in FadeOutThenLoadNextLevel mode, and otherwise the cameras and this
			// component are destroyed.
			if (alpha < 0.0f)
			{
				alpha = 0;
				currentSplash ++;
				if(currentSplash < splashLogo.Count){
					status = FadeStatus.FadeIn;
					Debug.Log("FadeIn!");
				}else if (splashType == SplashType.FadeOutThenLoadNextLevel)
				{
					Debug.Log("loading level!!!");
					LoadNextLevel();
				}else{
					Debug.Log("DestroyCam");
					for (int i = 0; i < AllCams.Length; i++)
					{
						Destroy(AllCams[i].gameObject);
					}
					Destroy(this);
				}				
			}
		}
	}
	
	private void OnLevelWasLoaded(int lvlIdx)
	{
		Debug.Log("OnLevelWasLoaded");
		levelLoaded = true;
		// When the load came from the fade-out mode, the old camera loses its AudioListener and
		// GUILayer components in the new level.
		if (loadingNextLevel)
		{
			Destroy(oldCam.GetComponent<AudioListener>());
			Destroy(oldCam.GetComponent<GUILayer>());
		}	
		// If the last logo has already faded out by the time the level arrives, the splash removes
		// itself here instead of in OnGUI.
		if(alpha <= 0 && currentSplash >= splashLogo.Count){
			Debug.Log("DestroyCam");
			for (int i = 0; i < AllCams.Length; i++)
			{
				Destroy(AllCams[i].gameObject);
			}
			Destroy(this);
		}
	}
	private void LoadNextLevel()
	{
		
		if ( Application.levelCount >= 1 && levelToLoad != "")
		{	
			Debug.Log("LOADING LEVEL GOOD!");
			// The editor always loads synchronously; builds load asynchronously when async is set,
			// and OnGUI polls loader until it is done.
			if (Application.isEditor || !async)
			{
				Application.LoadLevel(levelToLoad);
				Destroy(loadingImg);
			}
			else
			{
				loader = Application.LoadLevelAsync(levelToLoad);
			}
			
			// Clearing levelToLoad makes later calls do nothing and enables the Escape skip in
			// Update.
			levelToLoad = "";
		}
	}
	
}
