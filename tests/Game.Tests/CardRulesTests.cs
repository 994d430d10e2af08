using System.Xml;
using Xunit;

// The rules of the power cards' data: a card action's effects, the value ranges of their params.
public class CardRulesTests
{
    // An action of two effects, as the power cards' data holds it: a shield and an attack, both loaded and described
    [Fact]
    public void AnActionLoadsEachOfItsEffects()
    {
        StartTests.StartGame();
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<actions name=\"pc_iron_shield_name\" cooldown=\"3\" costRage=\"3\" costAP=\"1\" costHP=\"0\">"
            + "<action id=\"2\" duration=\"2\"><param name=\"VALUE\" value=\"8\"/><param name=\"TYPE\" value=\"ANY\"/></action>"
            + "<action id=\"0\" duration=\"0\"><param name=\"VALUE\" value=\"5|8\"/><param name=\"TYPE\" value=\"FIRE\"/></action></actions>");
        PowerCardAction action = new PowerCardAction();
        action.Load(doc.DocumentElement);

        // The two action elements give two effects in document order: action id 2 loads as a
        // Shield, action id 0 as an Attack.
        Assert.Equal(2, action.Effects.Count);
        Assert.IsType<Shield>(action.Effects[0]);
        Assert.IsType<Attack>(action.Effects[1]);
        Assert.Same(action, action.Effects[1].Action);
        // The description holds one line per effect, joined by newlines.
        Assert.Equal(2, action.Description.Split('\n').Length);
    }

    // "5" is the range 5 to 5: its maximum is 5 and negated it is -5; "5|8" is 5 to 8
    [Fact]
    public void ARangeOfOneValueHasItAsMaximumAndNegatesIt()
    {
        Range one = "5";
        Assert.Equal(5, one.MaxValue);
        one.Negate();
        Assert.Equal(-5, one.Value);
        Assert.Equal(-5, one.MaxValue);

        Range two = "5|8";
        // Negating swaps the bounds, so 5 to 8 becomes -8 to -5 and the minimum stays below the
        // maximum.
        two.Negate();
        Assert.Equal(-8, two.MinValue);
        Assert.Equal(-5, two.MaxValue);
    }
}
