using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game through the host's command runner, as a player types commands.</summary>
public abstract class HostTest
{
    /// <summary>Runs the given lines; returns what the last one printed.</summary>
    protected static string Play(params string[] lines)
    {
        string output = "";
        foreach (string line in lines) output = FarmHost.Run(line);
        return output.Trim();
    }

    protected static string Get(string obj, string member) => Play("get " + obj + " " + member);
    protected static float Number(string obj, string member) => float.Parse(Get(obj, member), CultureInfo.InvariantCulture);

    /// <summary>A Vector3 member as (x, y, z).</summary>
    protected static float[] Vector(string obj, string member) =>
        Array.ConvertAll(Get(obj, member).Trim('(', ')').Split(", "), s => float.Parse(s, CultureInfo.InvariantCulture));

    /// <summary>An asset the host made, by name.</summary>
    protected static T Asset<T>(string name) where T : Item =>
        (T)((System.Collections.IDictionary)typeof(FarmHost).GetField("assets", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))[name];

    protected static GUIThings Gui => UnityEngine.Object.FindObjectOfType<GUIThings>();

    /// <summary>A text of the inventory tile at that index.</summary>
    protected static string TileText(int index, string child = "Text (TMP)") =>
        Gui.InvenList[index].transform.Find(child).GetComponent<TMPro.TextMeshProUGUI>().text;

    /// <summary>A fresh game at the main menu, then Start Game: the Main scene with money 1000.</summary>
    protected static void StartGame()
    {
        FarmHost.Start(0);
        Play("call Menu StartGame", "wait 1");
    }

    /// <summary>The hover text while KEY is still held after the given seconds; then KEY is let go.</summary>
    protected static string Holding(KeyCode key, float seconds)
    {
        EngineHost.SetKey(key, true);
        Play("wait " + seconds.ToString(CultureInfo.InvariantCulture));
        string text = Get("HoverText", "text");
        EngineHost.SetKey(key, false);
        Play("wait 0.02");
        return text;
    }

    /// <summary>At the auction, bids whenever outbid on the named lots until each is won.</summary>
    protected static void WinLots(params string[] animals)
    {
        for (int i = 0; i < 400 && !animals.All(a => Gui.inventoryAnimals.Exists(x => x.Name == a)); i++)
        {
            string lot = Get("LotName", "text");
            if (animals.Contains(lot) && Get("Canvas", "winningBet") == "False" && Get("LotCost", "text") != "SOLD")
                Play("call Canvas OnButtonPress");
            Play("wait 0.5");
        }
        Assert.All(animals, a => Assert.Contains(Gui.inventoryAnimals, x => x.Name == a));
    }

    /// <summary>Wins the named animals, buys the named food at the store and goes to the animals.</summary>
    protected static void StockAnimals(string[] animals, params string[] food)
    {
        StartGame();
        Play("call Canvas SwitchToAuction", "wait 5");
        WinLots(animals);
        Play("call Canvas SwitchToStore", "wait 5");
        foreach (string item in food) Play("call Canvas GetFood " + item);
        Play("call Canvas SwitchToAnimals", "wait 5");
    }
}

/// <summary>Compares floats within a tolerance.</summary>
public class Near : System.Collections.Generic.IEqualityComparer<float>
{
    readonly float tolerance;
    public Near(float tolerance) { this.tolerance = tolerance; }
    public bool Equals(float a, float b) => Math.Abs(a - b) <= tolerance;
    public int GetHashCode(float f) => 0;
}
