/*
 * Checks the tutorial's stage stepping and bounds, the sun's change over the day, the position
 * reset and the dropdown sample's button. Each test starts the host at a scene, sends commands and
 * checks visible text, transforms or light values.
 */
using UnityEngine;
using Xunit;

public class MiscTests : HostTest
{
    [Fact]
    public void TutorialStepsStagesWithEAndQWithinItsBoundsAndGoesHome()
    {
        FarmHost.Start(6);
        // Q at the first stage does not step below it.
        Play("press Q");
        Assert.Equal("Welcome to the farm", Get("TutorialText", "text"));
        Play("press E");
        var tutorial = Object.FindObjectOfType<WorkTutorial>();
        // Each stage moves the camera to its stage marker's position and rotation.
        Assert.Equal(("This is the planter", Get("Stage1", "position"), Get("Stage1", "rotation")), (Get("TutorialText", "text"), Get("Camera", "position"), Get("Camera", "rotation")));
        // Only the current stage's entry is active.
        Assert.Equal(new[] { false, true, false, false }, tutorial.Actives);
        Play("press E", "press E", "press E");
        Assert.Equal((tutorial.TextStages[3], Get("Stage3", "position")), (Get("TutorialText", "text"), Get("Camera", "position")));
        Play("press Q", "press Q", "press Q", "press Q");
        // Four Q presses from stage 3 reach stage 0 and go no further.
        Assert.Equal((tutorial.TextStages[0], Get("Stage0", "position")), (Get("TutorialText", "text"), Get("Camera", "position")));
        Play("press Escape");
        Assert.Equal("True", Get("TutorialMenu", "activeSelf"));
        Play("press Escape");
        // Escape toggles the tutorial menu open and closed.
        Assert.Equal("False", Get("TutorialMenu", "activeSelf"));
        // GoHome loads the Menu scene.
        Assert.Equal("scene: Menu", Play("call Tutorial GoHome", "wait 0.02", "screen"));
    }

    [Fact]
    public void TheSunRisesInIntensityColourAndAngleOverTheDayAndStaysAtItsEnd()
    {
        StartGame();
        Play("wait 59");
        Assert.Equal(0.55f, Number("Sun", "intensity"), 2);
        Assert.Equal("RGBA(0.500, 0.000, 0.500, 1.000)", Get("Sun", "color"));
        // Midway through, the sun points along -z, within 0.02 on each component.
        Assert.Equal(new[] { 0f, 0f, -1f }, Vector("Sun", "forward"), new Near(0.02f));
        Play("wait 70");
        Assert.Equal(("1", "RGBA(1.000, 0.000, 0.000, 1.000)"), (Get("Sun", "intensity"), Get("Sun", "color")));
        // At the end, the intensity is 1, the colour is full red and the sun points along +z.
        Assert.Equal(new[] { 0f, 0f, 1f }, Vector("Sun", "forward"), new Near(0.001f));
        Play("wait 30");
        // A further 30 seconds change nothing, so the sun holds its final state.
        Assert.Equal(new[] { 0f, 0f, 1f }, Vector("Sun", "forward"), new Near(0.001f));
    }

    [Fact]
    public void ResetPutsThePlayerBackWhereTheSceneStartedIt()
    {
        StartGame();
        Play("axis Vertical 1 2");
        Assert.NotEqual("(0.00, 0.00, 0.00)", Get("Player", "position"));
        // The reset returns the player exactly to the origin where the scene began.
        Assert.Equal("(0.00, 0.00, 0.00)", Play("call Resetter ResetAllPositions", "get Player position"));
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrAsksForASelection()
    {
        FarmHost.Start(0);
        // Pressing the button with no selection shows the error.
        Assert.Equal("Error: Please make a selection", Play("call Dropdowns OnButtonClick", "get Selection text"));
        // After a selection, the text lists both dropdown values with a dash between them.
        Assert.Equal("Selected values:\n0 - 2", Play("set DropdownPlaceholder value 2", "call Dropdowns OnButtonClick", "get Selection text"));
    }
}
