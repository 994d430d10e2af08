using System;
using UnityEngine;
using Xunit;

// The pages of a tutorial (TutorialEvent) as a scene holds them, one without a confirmation popup, and a confirmation with one button
public class TutorialTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test here starts from a fresh game.
    /// </summary>
    public TutorialTests()
    {
        StartTests.StartGame();
    }

    public void Dispose()
    {
        // This flag is cleared so that a tutorial left open does not carry into the next test.
        LevelManager.Instance.isInTutorial = false;
    }

    [Fact]
    public void PagesWithoutAConfirmationPopupGoOnWithReturnAndEscapeEndsTheTutorial()
    {
        Tutorial tutorial = Tutorial(2);
        tutorial.StartTutorial();
        PlayerLoop.Run(60);
        Assert.True(tutorial.list[0].gameObject.active);
        ChestTests.Press(KeyCode.Return);
        PlayerLoop.Run(60);
        Assert.False(tutorial.list[0].gameObject.active);
        Assert.True(tutorial.list[1].gameObject.active);

        // Escape ends the whole tutorial from any page, not just from the last one.
        tutorial.Escape();
        PlayerLoop.Run(60);
        Assert.False(tutorial.list[1].gameObject.active);
        Assert.False(LevelManager.Instance.isInTutorial);

        // a page that stays open until the tutorial closes it: Return takes its continue button away
        TutorialEvent page = tutorial.list[0];
        tutorial.StartCoroutine(page.ActivateButNotClose());
        PlayerLoop.Run(60);
        Assert.True(page.popUp.yesButton.gameObject.active);
        ChestTests.Press(KeyCode.Return);
        Assert.False(page.popUp.yesButton.gameObject.active);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AConfirmationWithOnlyItsYesButtonTakesReturn()
    {
        // This confirmation has no no-button, so Return must still accept it.
        ConfirmPopUp confirm = new GameObject("Confirm").AddComponent<ConfirmPopUp>();
        confirm.yesButton = BattleTests.Child<GUIButton>(confirm.gameObject, "Yes");
        bool yes = false;
        confirm.acceptDelegate = delegate { yes = true; };
        // These two frames let the popup run its start before the key is pressed.
        PlayerLoop.Run(2);
        ChestTests.Press(KeyCode.Return);
        Assert.True(yes);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    // A tutorial with its pages, each a popup with its continue button
    static Tutorial Tutorial(int pages)
    {
        GameObject go = new GameObject("Tutorial");
        for (int i = 0; i < pages; i++)
        {
            TutorialEvent page = BattleTests.Child<TutorialEvent>(go, "Page" + i);
            page.popUp = BattleTests.Child<MeshRenderer>(page.gameObject, "PopUp").gameObject.AddComponent<YesNoPopup>();
            page.popUp.yesButton = BattleTests.Child<GUIButton>(page.popUp.gameObject, "Yes");
        }
        Tutorial tutorial = go.AddComponent<Tutorial>();
        // Every page starts hidden, so only StartTutorial makes the first one visible.
        tutorial.list.ForEach(e => e.gameObject.SetActiveRecursively(false));
        return tutorial;
    }
}
