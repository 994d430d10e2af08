// The host's part of the game, and no more: it creates the first scene's objects as the scene holds
// them (GameManager with TransitionManager and Tooltip, the UI camera, the SplashScreen and its
// camera), marks the build as the demo, then runs the player loop for the frames asked and prints the log.
using System.Collections.Generic;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        FirstScene.Create();
        PlayerLoop.Run(frames);

        Debug.Log("Level: " + Application.loadedLevelName);
        Debug.Log("State: " + LevelManager.Instance.CurrentState.GetType().Name + " / " + LevelManager.Instance.CurrentSubState.GetType().Name);
    }
}

public static class FirstScene
{
    public static void Create()
    {
        PlayerLoop.Levels.AddRange(new string[] { "Splash", "Menu" });

        GameObject uiCamera = new GameObject("UICamera");
        uiCamera.AddComponent<AudioSource>();
        uiCamera.AddComponent<SavePopup>();
        uiCamera.AddComponent<AchievementPopup>();
        Object.DontDestroyOnLoad(uiCamera);

        // scene objects are set up before they wake, as the scene file sets their inspector values
        GameObject game = new GameObject("GameManager");
        game.active = false;
        GameManager gameManager = game.AddComponent<GameManager>();
        gameManager.isDemo = true;
        gameManager.UICamera = uiCamera;
        game.AddComponent<TransitionManager>();
        gameManager.Tooltip = game.AddComponent<Tooltip>();
        game.active = true;

        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        GameObject splash = new GameObject("SplashScreen");
        splash.active = false;
        SplashScreen splashScreen = splash.AddComponent<SplashScreen>();
        splashScreen.levelToLoad = "Menu";
        splashScreen.bgImg = new Texture2D(1, 1);
        splashScreen.splashLogo = new List<Texture> { new Texture2D(1, 1) };
        splashScreen.logoPositioning = new List<SplashScreen.LogoPositioning> { SplashScreen.LogoPositioning.ScaledCentered };
        splash.active = true;
    }
}
