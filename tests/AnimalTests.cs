/*
 * Checks placing, wandering, ageing, harvesting and feeding of animals at the pens by driving the
 * game with host commands. Each test first calls StockAnimals, which wins the named animals at
 * auction, optionally buys food and then switches to the animals scene. The tests then aim the
 * crosshair with mouse-axis commands or Face, and check the hover text, the Canvas fields and the
 * placed animal's script.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AnimalTests : HostTest
{
    /// <summary>
    /// Looked up again on each access, so it reflects the current first placed animal; it is valid
    /// only after at least one animal has been placed.
    /// </summary>
    static AnimalScript Cow => Gui.Animals[0].AnimalObject.GetComponent<AnimalScript>();

    /// <summary>Turns the view with the mouse until it faces the point (animals wander).</summary>
    static void Face(Vector3 at)
    {
        Vector3 eye = Camera.main.transform.position, forward = Camera.main.transform.forward;
        // Computes the yaw, in degrees, between the direction to the target and the current
        // forward, both flattened to the XZ plane with Atan2(x, z). For example, from the origin
        // facing (0,0,1) toward a target at (1,0,1) this gives atan2(1,1) - atan2(0,1) = 45.
        float turn = (System.MathF.Atan2(at.x - eye.x, at.z - eye.z) - System.MathF.Atan2(forward.x, forward.z)) * 180 / System.MathF.PI;
        // The raw difference lies in (-360, 360), so adding 540 keeps it positive before the
        // modulo and the result lands in [-180, 180). For example, 350 gives 890 % 360 - 180 =
        // -10, the shorter turn the other way.
        turn = (turn + 540) % 360 - 180;
        // The axis value is formatted with the invariant culture so the command parses with a '.'
        // decimal in any locale. The divisor 20 is paired with the 0.2 second duration, so
        // changing either changes how far the view turns.
        Play("axis MouseX " + (turn / 20).ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0.2");
    }

    [Fact]
    public void HoldingEAtAPenPlacesTheFirstStockedAnimalOfItsKind()
    {
        StockAnimals(new[] { "Cow", "Sheep" });
        Assert.Equal("Insert Animal: E", Get("HoverText", "text"));
        Play("hold E 1.5");
        Animals cow = Gui.Animals.Single();
        // Placing consumes only the first stocked Cow and leaves the Sheep in the inventory, which
        // the Canvas reports as a count followed by the names.
        Assert.Equal(("Cow", "Cow", "1 [Sheep]"), (cow.Name, Get("Cow(Clone)", "animal"), Get("Canvas", "inventoryAnimals")));
        // The placed cow must stand at the x and z of one of its possible pens after the first,
        // compared exactly.
        Assert.Contains(cow.PossiblePens.Skip(1), pen => pen.transform.position.x == Cow.transform.position.x && pen.transform.position.z == Cow.transform.position.z);
        Assert.Single(Gui.InvenList);
        Assert.Equal("Sheep", TileText(0));
        // Turning away points the crosshair at another pen; with no Cow left in stock, holding E
        // there gives the refusal and places nothing.
        Play("axis MouseX -1 0.45");
        Assert.Equal("You don't have this animal", Holding(KeyCode.E, 1.5f));
        Assert.Single(Gui.Animals);
    }

    [Fact]
    public void ThePromptIsClearedOnceNothingIsUnderTheCrosshair()
    {
        StockAnimals(new[] { "Cow", "Sheep" });
        Assert.Equal("Insert Animal: E", Get("HoverText", "text"));
        // The short wait after turning lets the hover text update before it is read.
        Play("axis MouseX 1 0.9", "wait 0.1");
        Assert.Equal("", Get("HoverText", "text"));
        Play("hold E 1.5");
        // Holding E with nothing targeted neither shows a prompt nor places an animal.
        Assert.Equal(("", 0), (Get("HoverText", "text"), Gui.Animals.Count));
    }

    [Fact]
    public void APlacedAnimalWandersAgesAndIsHiddenAwayFromTheAnimals()
    {
        StockAnimals(new[] { "Cow" });
        Play("hold E 1.5");
        Vector3 start = Cow.transform.position;
        float time = Cow.time;
        bool walked = false;
        // Samples 100 times at 0.1 s, which is 10 s in total; the time and readiness checks below
        // rely on that span.
        for (int i = 0; i < 100; i++)
        {
            Play("wait 0.1");
            Vector3 velocity = Cow.GetComponent<UnityEngine.AI.NavMeshAgent>().velocity;
            if (velocity.magnitude > 0.1f)
            {
                walked = true;
                Vector3 facing = Cow.transform.forward, heading = velocity.normalized;
                // A dot product above 0.99 means the cow faces within about 8 degrees of its
                // walking direction.
                Assert.True(facing.x * heading.x + facing.y * heading.y + facing.z * heading.z > 0.99f);
            }
            Assert.Equal(0, Cow.transform.position.y);
        }
        Assert.True(walked);
        Assert.True((Cow.transform.position - start).magnitude <= 4 * Cow.wanderRadius);
        // Ten seconds of waiting must advance the animal's time by 10, to one decimal place.
        Assert.Equal(time + 10, Cow.time, 1);
        Assert.False(Cow.Ready);
        Play("wait 10.5");
        Assert.True(Cow.Ready);
        Play("call Canvas SwitchToHome", "wait 5");
        // Leaving the animals scene must hide the animal's first part, and returning must show it
        // again.
        Assert.False(Cow.Parts[0].activeSelf);
        Play("call Canvas SwitchToAnimals", "wait 5");
        Assert.True(Cow.Parts[0].activeSelf);
    }

    [Fact]
    public void HoldingEAtAReadyAnimalCollectsItsProduceAndRestartsItsTime()
    {
        StockAnimals(new[] { "Cow" });
        Play("hold E 1.5");
        while (Cow.time < 3.7f) Play("wait 0.02");
        Assert.Equal("Not Ready Yet: 16", Holding(KeyCode.E, 0.02f));
        Play("wait 17");
        Face(Cow.transform.position);
        Assert.Equal("Milk: E", Get("HoverText", "text"));
        Play("hold E 2.5");
        // Collecting adds one Milk entry to the sell list and clears readiness; time restarts near
        // zero, which leaves room for the 2.5 s hold.
        Assert.Equal(("1 [Milk=1]", false), (Get("Canvas", "sellIndex"), Cow.Ready));
        Assert.True(Cow.time < 0.6f);
        Play("wait 20");
        Face(Cow.transform.position);
        Play("hold E 2.5");
        // A second collection raises the same entry's amount to 2 rather than adding a new entry.
        Assert.Equal("1 [Milk=2]", Get("Canvas", "sellIndex"));
    }

    [Fact]
    public void HoldingQFeedsMatchingFoodAndDoublesTheAgingWhileTheBuffLasts()
    {
        StockAnimals(new[] { "Cow", "Chicken" });
        Play("hold E 1.5");
        Assert.Equal("You don't have this type of food", Holding(KeyCode.Q, 0.1f));
        // Two Hay are bought so that, after one feeding, Hay is still in the food list.
        Play("call Canvas SwitchToStore", "wait 5", "call Canvas GetFood Hay", "call Canvas GetFood Hay", "call Canvas SwitchToAnimals", "wait 5");
        while (!Cow.Ready) Play("wait 0.5");
        Face(Cow.transform.position);
        Assert.Equal("Milk: E\nFeed: Q", Get("HoverText", "text"));
        Play("hold Q 2.5");
        // After feeding, the label above the cow shows the buff's remaining seconds.
        Assert.Equal(("1 [Hay]", "9"), (Get("Canvas", "foodList"), Cow.textMesh.text));
        // The label turns to face the camera, checked on the x of the forward vector to three
        // decimals.
        Assert.Equal(Camera.main.transform.forward.x, Cow.textMesh.transform.forward.x, 3);
        float time = Cow.time;
        Play("wait 1");
        // During the buff, one second of waiting takes the label from 9 to 8 and adds 2 to the
        // animal's time.
        Assert.Equal(("8", time + 2), (Cow.textMesh.text, Cow.time), new TupleNear());
        // Aims at another pen to place the Chicken; Hay does not match a chicken, so feeding it is
        // refused.
        Face(new Vector3(-7, 1, 7));
        Play("hold E 1.5");
        Face(Gui.Animals[1].AnimalObject.transform.position);
        Assert.Equal("You don't have this type of food", Holding(KeyCode.Q, 0.1f));
    }
}

/// <summary>Compares (text, number) pairs with the number to two decimals.</summary>
class TupleNear : System.Collections.Generic.IEqualityComparer<(string, float)>
{
    /// <summary>
    /// Text must match exactly, and numbers within 0.01.
    /// </summary>
    public bool Equals((string, float) a, (string, float) b) => a.Item1 == b.Item1 && System.Math.Abs(a.Item2 - b.Item2) < 0.01f;
    /// <summary>
    /// Every pair returns the same hash, because near-equal numbers could not otherwise be given
    /// consistent hash codes.
    /// </summary>
    public int GetHashCode((string, float) t) => 0;
}
