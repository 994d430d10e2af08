/*
 * Exercises the UI widgets on bare GameObjects after a full game start in the constructor. Each
 * test drives a widget by direct calls or by invoking its Unity mouse handlers through reflection.
 * The Slider, Thumb and Send helpers build the minimal object trees and deliver those messages.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// J14: the UI kit's widgets as their callers use them: the paged slider, the scroll thumb, the rich-text field and the button.
public class WidgetTests
{
    public WidgetTests()
    {
        StartTests.StartGame();
    }

    [Fact]
    public void TheSlideMasterIsDestroyedEmptyAndTakesACategoryAgainAfterRemoveAll()
    {
        // A SlideMaster that was never initialised must be destroyable without errors.
        Slider().DestroyScript();

        SlideMaster slides = Slider();
        slides.Init(2, new Rect(0, 0, 10, 10), 1, false);
        slides.AddGameObjects(new GameObject("old"), "main");
        // After RemoveAllGO, adding to the same "main" category works again, and the new card is
        // parented under the slider's "main" child.
        slides.RemoveAllGO();
        GameObject card = new GameObject("new");
        slides.AddGameObjects(card, "main");
        Assert.Same(card, Assert.Single(slides.GetCurrentGOList()));
        Assert.Same(slides.slider.transform.Find("main"), card.transform.parent);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void TheThumbKeepsItsPlaceInARangeUnderAnOffsetTrack()
    {
        GameObject track = new GameObject("Track");
        track.transform.position = new Vector3(10, 10, 0);
        // The track sits at (10,10), so the thumb's local y of 0.5 against a 0 to 1 range must
        // read 0.5 and not be thrown off by the offset.
        Thumb vertical = Thumb(track, new Vector3(0, 0.5f, 0));
        vertical.verticalFree = true;
        vertical.SetVerticalRange(0, 1);
        Assert.Equal(0.5f, vertical.GetPercent(), 3);

        Thumb horizontal = Thumb(track, new Vector3(0.25f, 0, 0));
        // With the range given as (1, 0), a local x of 0.25 still reads 0.25, and the world
        // position 10.25 shows that setting the range did not move the thumb.
        horizontal.SetHorizontalRange(1, 0);
        Assert.Equal(0.25f, horizontal.GetPercent(), 3);
        Assert.Equal(new Vector3(10.25f, 10, 0), horizontal.transform.position);
    }

    [Fact]
    public void TheTextFieldShowsItsFirstPageOfLines()
    {
        GameObject line = PlayerLoop.CreatePrefab("WidgetTextLine");
        line.AddComponent<TextMesh>().gameObject.AddComponent<MeshRenderer>();
        TextFieldMesh field = new GameObject("Field").AddComponent<TextFieldMesh>();
        field.prefabText = line;
        field.maxLines = 2;
        // The three lines split at "<BR/>"; with maxLines 2, the lines "one" and "two" are active,
        // "three" is hidden, and HasNext reports a further page.
        field.Text = "one<BR/>two<BR/>three";

        Assert.Equal(3, field.NbLines);
        foreach (TextMesh text in field.GetComponentsInChildren<TextMesh>(true))
            Assert.Equal(text.text != "three", text.gameObject.active);
        Assert.True(field.HasNext());
    }

    [Fact]
    public void AButtonPressReleasedOffTheButtonIsNoClick()
    {
        int clicks = 0;
        GUIButton button = NexusTests.Child<GUIButton>(new GameObject("Panel"), "Button");
        button.buttonClicked = () => clicks++;
        // Leaving the button before the release cancels the press, so no click is counted; a press
        // and release inside gives exactly one click.
        Send(button, "OnMouseEnter");
        Send(button, "OnMouseDown");
        Send(button, "OnMouseExit");
        Send(button, "OnMouseUp");
        Assert.Equal(0, clicks);
        Send(button, "OnMouseEnter");
        Send(button, "OnMouseDown");
        Send(button, "OnMouseUp");
        Assert.Equal(1, clicks);

        GUIRadioButton tab = NexusTests.Child<GUIRadioButton>(button.gameObject, "Tab");
        // A tab pressed and then left before the release must not become selected; the private
        // isSelected field is read through reflection.
        Send(tab, "OnMouseDown");
        Send(tab, "OnMouseExit");
        Send(tab, "OnMouseUp");
        Assert.False((bool)typeof(GUIRadioButton).GetField("isSelected", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tab));
        Assert.Empty(PlayerLoop.Exceptions);
    }

    static SlideMaster Slider()
    {
        SlideMaster slides = new GameObject("SlideMaster").AddComponent<SlideMaster>();
        slides.slider = new GameObject("Slider");
        slides.slider.transform.parent = slides.transform;
        return slides;
    }

    static Thumb Thumb(GameObject track, Vector3 local)
    {
        Thumb thumb = NexusTests.Child<Thumb>(track, "Thumb");
        thumb.transform.localPosition = local;
        return thumb;
    }

    static void Send(Component script, string message)
    {
        // The handler is looked up by name, including non-public methods, and is called with no
        // arguments, so only parameterless handlers can be sent.
        script.GetType().GetMethod(message, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(script, null);
    }
}
