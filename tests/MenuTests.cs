/*
 * Checks the main menu's options toggle, the sensitivity slider and game start, the host's stop
 * after Exit, and the in-game pause menu. The exit test feeds commands to the host's Main through
 * redirected console input and captures its output.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests : HostTest
{
    [Fact]
    public void MainMenuTogglesOptionsSetsSensitivityAndStartsTheGame()
    {
        FarmHost.Start(0);
        Play("call Menu Options");
        Assert.Equal(("True", "False"), (Get("OptionsMenu", "activeSelf"), Get("MainMenu", "activeSelf")));
        Play("call Menu Options");
        // The same call toggles back, so the options and main panels always swap visibility.
        Assert.Equal(("False", "True"), (Get("OptionsMenu", "activeSelf"), Get("MainMenu", "activeSelf")));
        Play("set SensSlider value 3", "wait 0.02");
        // One slider sets both the horizontal and vertical sensitivity.
        Assert.Equal((3f, 3f), (CamLook.sensX, CamLook.sensY));
        Assert.StartsWith("scene: Main\nMoneyCounter: 1000\n", Play("call Menu StartGame", "wait 1", "screen"));
    }

    [Fact]
    public void ExitQuitsAndTheHostRunsNoFurtherCommand()
    {
        TextReader input = Console.In;
        TextWriter output = Console.Out;
        var printed = new StringWriter();
        Console.SetIn(new StringReader("call Menu Exit\nscreen\n"));
        Console.SetOut(printed);
        // The finally block restores the console even if Main throws, so later tests print
        // normally.
        try { FarmHost.Main(); }
        finally
        {
            Console.SetIn(input);
            Console.SetOut(output);
        }
        Assert.True(FarmHost.Quit);
        // Nothing is printed, so the screen command after Exit never ran.
        Assert.Equal("", printed.ToString());
    }

    [Fact]
    public void EscapePausesTimeFreesTheCursorAndASecondEscapeResumes()
    {
        StartGame();
        Play("press Escape");
        Assert.Equal("True", Get("PauseMenu", "activeSelf"));
        // Pausing stops time and frees and shows the cursor.
        Assert.Equal((0f, CursorLockMode.None, true), (Time.timeScale, Cursor.lockState, Cursor.visible));
        string light = Get("Sun", "intensity"), place = Get("Player", "position");
        Play("axis Vertical 1 1", "wait 5");
        // With time at zero, neither the sun nor the player changes while paused.
        Assert.Equal((light, place), (Get("Sun", "intensity"), Get("Player", "position")));
        Play("call Canvas Options");
        Assert.Equal(("True", "False"), (Get("PauseOptions", "activeSelf"), Get("PauseButtons", "activeSelf")));
        Play("press Escape");
        // Escape from the options sub-panel closes the whole pause menu and resets the sub-panels
        // to show the buttons.
        Assert.Equal(("False", "False", "True"), (Get("PauseMenu", "activeSelf"), Get("PauseOptions", "activeSelf"), Get("PauseButtons", "activeSelf")));
        Assert.Equal((1f, CursorLockMode.Locked, false), (Time.timeScale, Cursor.lockState, Cursor.visible));
    }
}
