using System;
using System.Globalization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game through the host's command runner, as a player types commands.</summary>
public abstract class HostTest
{
    /// <summary>Starts at the main menu and runs the given lines; returns what the last one printed.</summary>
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

    /// <summary>A fresh game at the main menu, then Start Game: the Main scene with money 1000.</summary>
    protected static void StartGame()
    {
        FarmHost.Start(0);
        Play("call Menu StartGame", "wait 1");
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
