/*
 * Drives the game through a simulated player loop and checks the state that results. StartGame
 * builds the first scene and runs 120 frames, and each test then inspects the level manager, the
 * scene loads, the state events or the popups. The tests share static singletons and one loop, so
 * parallel runs are turned off for the whole assembly. Only the first start, which loads the
 * game's data, has its error output captured in LoadErrors; later starts write to the usual error
 * stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// J1-J3: the start as the example sets it up, state navigation, the popup queue.
public class StartTests
{
    // what the first start, which loads the game's data, wrote to the error log
    public static readonly StringWriter LoadErrors = new StringWriter();
    /// <summary>
    /// False until the first StartGame finishes creating the scene; it decides whether errors are
    /// captured and whether a stale popup flag must be cleared.
    /// </summary>
    private static bool sStarted;

    public static void StartGame()
    {
        PlayerLoop.Reset();
        // a popup that a former test left waiting to show died with its scene
        if (sStarted) LevelManager.Instance.mNewWindowComming = false;
        // The current error writer is saved and put back after the scene is created, so only the
        // first creation's output lands in LoadErrors.
        TextWriter errors = Console.Error;
        if (!sStarted) Console.SetError(LoadErrors);
        FirstScene.Create();
        sStarted = true;
        Console.SetError(errors);
        // 120 frames give the splash scene time to load the menu, which the first test asserts.
        PlayerLoop.Run(120);
    }

    [Fact]
    public void SplashLoadsTheMenuWithTheMenuStateAndIdle()
    {
        StartGame();

        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.True(GameManager.Instance.isDemo);
        Assert.IsType<LevelManager_State_Menu>(LevelManager.Instance.CurrentState);
        Assert.IsType<LevelManager_SubState_Idle>(LevelManager.Instance.CurrentSubState);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ChangeStateRaisesItsEventsAndGoToLastSceneReloadsTheMenu()
    {
        StartGame();
        // Gives the DefaultTransition prefab the renderer, the camera-bound GUIGraphic and the two
        // named animation clips the transition plays.
        GameObject transition = PlayerLoop.CreatePrefab("DefaultTransition");
        transition.AddComponent<MeshRenderer>();
        transition.AddComponent<GUIGraphic>().renderCamera = Camera.main;
        transition.AddComponent<Animation>();
        transition.animation.AddClip(new AnimationClip(), "OnOpenTransition");
        transition.animation.AddClip(new AnimationClip(), "OnCloseTransition");
        transition.AddComponent<DefaultTransition>();
        List<string> events = new List<string>();
        LevelManager.Instance.ExitState += (s, e) => events.Add("exit " + e.Info.Name);
        LevelManager.Instance.EnterState += (s, e) => events.Add("enter " + e.Info.Name);
        List<string> loaded = new List<string>();
        PlayerLoop.LevelLoading += loaded.Add;
        // no state gone through yet, as in the first scene
        typeof(LevelManager).GetField("mQueueState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(LevelManager.Instance, new Stack<Type>());

        // Leaving Menu for Loading fires exit before enter and records Menu as the scene to go
        // back to.
        LevelManager.Instance.ChangeState(typeof(LevelManager_State_Loading));
        Assert.Equal(new[] { "exit LevelManager_State_Menu", "enter LevelManager_State_Loading" }, events);
        Assert.Equal(typeof(LevelManager_State_Menu), LevelManager.Instance.LastSceneType);

        LevelManager.Instance.GoToLastScene();
        // The frames let the transition run and the menu load before the load list is checked.
        PlayerLoop.Run(120);
        Assert.Equal(new[] { "Menu" }, loaded);
        // again: the menu, the only scene left to go back to, is the last scene
        LevelManager.Instance.GoToLastScene();
        PlayerLoop.Run(120);
        PlayerLoop.LevelLoading -= loaded.Add;

        Assert.IsType<LevelManager_State_Menu>(LevelManager.Instance.CurrentState);
        Assert.Equal(new[] { "Menu", "Menu" }, loaded);
        Assert.True(TransitionManager.Instance.isDone);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheSecondPopupShowsWhenTheFirstCloses()
    {
        StartGame();
        GameObject prefab = PlayerLoop.CreatePrefab("OkPopup");
        OkPopup ok = prefab.AddComponent<OkPopup>();
        GameObject button = new GameObject("Ok Button");
        button.transform.parent = prefab.transform;
        ok.okButton = button.AddComponent<GUIButton>();

        // Two popups created back to back: the first becomes the current window and the second
        // waits in the queue.
        OkPopup first = IPopUp.Create<OkPopup>();
        OkPopup second = IPopUp.Create<OkPopup>();
        PlayerLoop.Run(2);
        Assert.Same(first, LevelManager.Instance.CurrentWindow);
        Assert.True(LevelManager.Instance.HasPopUpQueued);

        // Return is held for one frame and then released, so the first popup sees a single key
        // press.
        Input.SetKey(KeyCode.Return, true);
        PlayerLoop.Frame();
        Input.SetKey(KeyCode.Return, false);
        PlayerLoop.Run(2);

        // Unity's overloaded equality reports a destroyed object as null, which a plain
        // Assert.Null on the reference would not see.
        Assert.True(first == null);
        Assert.Same(second, LevelManager.Instance.CurrentWindow);
        Assert.True(second.Visible);
        Assert.True(LevelManager.Instance.HasPopUp);
        // The second popup is closed through its OK handler directly, and with the queue empty no
        // window is left current.
        second.OnOkClicked();
        PlayerLoop.Run(2);
        Assert.Null(LevelManager.Instance.CurrentWindow);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
