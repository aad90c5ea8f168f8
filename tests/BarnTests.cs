/*
 * Checks the barn upgrade done by holding E: the progress slider, payment at completion,
 * replacement by the next barn level, and the player reset behind a black fade. It also checks
 * early release, too little money and the final level, which offers no upgrade.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BarnTests : HostTest
{
    [Fact]
    public void HoldingEAtTheBarnPaysAndReplacesItWithTheNextLevelBehindAFade()
    {
        StartGame();
        Assert.Equal("Upgrade Barn: E", Get("HoverText", "text"));
        // Moving the player off the start first makes the later check meaningful, since the
        // upgrade must put the player back at the origin.
        Play("axis MouseX 1 0.2", "axis Vertical 1 0.5", "axis MouseX -1 0.2", "wait 1");
        // The key is held through SetKey rather than a hold command, so the slider and text can be
        // read mid-hold.
        EngineHost.SetKey(KeyCode.E, true);
        Play("wait 1");
        Assert.Equal(("True", "Upgrading Barn"), (Get("HoldSlider", "activeSelf"), Get("HoverText", "text")));
        // About half full after 1 s, so a full hold takes about 2 s.
        Assert.InRange(Number("HoldSlider", "value"), 0.4f, 0.6f);
        Play("wait 1.02");
        Assert.Equal(900f, Gui.money);
        // The 100 is charged at completion, while Barn1 is still the current barn.
        Assert.Equal("Barn1(Clone)", Get("Player", "CurrentBarnObj"));
        Play("wait 1");
        EngineHost.SetKey(KeyCode.E, false);
        Assert.Equal("Barn2(Clone)", Get("Player", "CurrentBarnObj"));
        Assert.Equal("(0.00, 0.00, 10.00)", Get("Barn2(Clone)", "position"));
        Assert.DoesNotContain(EngineHost.AllObjects(), o => o.name == "Barn1(Clone)");
        Assert.Equal(("(0.00, 0.00, 0.00)", "(0.00, 0.00, 1.00)"), (Get("Player", "position"), Get("Camera", "forward")));
        // The screen is still dark right after the swap, and the movement command below must not
        // move the player until it fades.
        Assert.True(Number("BlackScreen", "alpha") > 0.9f);
        Play("axis Vertical 1 1");
        Assert.Equal("(0.00, 0.00, 0.00)", Get("Player", "position"));
        Play("wait 2");
        Assert.True(Number("BlackScreen", "alpha") < 0.01f);
        Play("axis Vertical 1 0.5");
        Assert.NotEqual("(0.00, 0.00, 0.00)", Get("Player", "position"));
        Play("call Canvas SwitchToAnimals", "wait 5", "call Canvas SwitchToHome", "wait 5");
        // After a scene round trip, exactly one root object tagged BarnFirst, the upgraded barn,
        // exists.
        Assert.Equal(new[] { "Barn2(Clone)" }, EngineHost.AllObjects().Where(o => o.tag == "BarnFirst" && o.transform.parent == null).Select(o => o.name));
    }

    [Fact]
    public void LettingGoEarlyChargesNothingTooLittleMoneyShowsNotEnoughMoneyAndTheLastLevelHasNoUpgrade()
    {
        StartGame();
        Play("hold E 1.5");
        // A 1.5 s hold is shorter than the full hold, so nothing is charged and the slider is
        // hidden again after release.
        Assert.Equal(("1000", "False", "Barn1(Clone)"), (Get("Canvas", "money"), Get("HoldSlider", "activeSelf"), Get("Player", "CurrentBarnObj")));
        Play("set Canvas money 50");
        Assert.Equal("Not Enough Money", Holding(KeyCode.E, 3));
        Play("set Canvas money 200000", "hold E 2.5", "wait 4", "hold E 3.5", "wait 4");
        // Two upgrades from 200000 cost 400 in total; 100 of that was the first level seen above.
        Assert.Equal(("199600", "Barn3(Clone)"), (Get("Canvas", "money"), Get("Player", "CurrentBarnObj")));
        Assert.Equal("", Holding(KeyCode.E, 3));
        // At Barn3, holding E shows no prompt and changes neither the money nor the barn.
        Assert.Equal(("199600", "Barn3(Clone)"), (Get("Canvas", "money"), Get("Player", "CurrentBarnObj")));
    }
}
