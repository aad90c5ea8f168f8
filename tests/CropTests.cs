/*
 * Checks the planter and the combine on the fields: sowing rows, switching seeds, crop growth
 * through its stages and harvesting with the right header. Fields starts a game, buys the named
 * seeds and switches to the fields. It then sends Q and R to turn on the planter's engine and
 * seeder. Crops gathers the scene's planted crops again on each call, so counts reflect the
 * current state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CropTests : HostTest
{
    /// <summary>
    /// A fresh search each call, so the result includes crops planted or removed since the last
    /// call.
    /// </summary>
    static List<CropMain> Crops() => Object.FindObjectsOfType<CropMain>().ToList();

    /// <summary>Seeds bought at the store, then the fields with the planter's engine and seeder on.</summary>
    static void Fields(params string[] seeds)
    {
        StartGame();
        Play("call Canvas SwitchToStore", "wait 5");
        foreach (string seed in seeds) Play("call Canvas GetSeeds " + seed);
        Play("call Canvas SwitchToFields", "wait 5", "press Q", "press R");
    }

    [Fact]
    public void PlanterSowsThreeSpacedRowsBehindItAndSwitchesSeeds()
    {
        Fields("Wheat", "Corn");
        Assert.Equal(("Turn Off", "Stop Seeding"), (Get("PlanterOnText", "text"), Get("PlanterUsingText", "text")));
        // Drives forward for 3 seconds, which takes the planter to a z between 14 and 16.
        Play("axis Vertical 1 3");
        Assert.InRange(Vector("Planter", "position")[2], 14, 16);
        List<CropMain> crops = Crops();
        int left = Gui.seeds[Asset<Crops>("Wheat")];
        // Each purchase gives 200 seeds, so every seed used must have produced exactly one crop.
        Assert.Equal(200 - left, crops.Count);
        // Each new crop is tagged Dirt, shows its stage-0 model and sits on the ground.
        Assert.All(crops, c => Assert.Equal(("Dirt", "Wheat", "Wheat0(Clone)", 0f), (c.tag, c.crop.Name, c.cropObject.name, c.transform.position.y)));
        // Crops form exactly three rows, at x = -1, 0 and 1.
        Assert.Equal(new[] { -1f, 0f, 1f }, crops.Select(c => c.transform.position.x).Distinct().OrderBy(x => x));
        // Every pair of crops must be at least 0.6 apart, which is checked over all pairs.
        Assert.All(crops, c => Assert.All(crops.Where(o => o != c), o => Assert.True((o.transform.position - c.transform.position).magnitude >= 0.6f)));
        // The slider shows the remaining seeds out of 3600; for example, 3500 left gives about
        // 0.97.
        Assert.Equal(("Wheat: " + left, left / 3600f), (Get("SeedName", "text"), Number("SeedSlider", "value")));
        Play("press Z");
        Assert.Equal("Corn: 200", Get("SeedName", "text"));
        Play("press Z");
        // Z cycles through the owned seed kinds and returns to Wheat with its count unchanged.
        Assert.Equal("Wheat: " + left, Get("SeedName", "text"));
        Play("axis Horizontal 1", "axis Vertical 1 1", "axis Horizontal 0");
        // Steering right while driving turns the planter toward +x.
        Assert.True(Vector("Planter", "forward")[0] > 0.5f);
    }

    [Fact]
    public void NothingIsPlantedWithTheSeederOffInReverseOrWithoutSeeds()
    {
        Fields("Wheat");
        // Seeder off while going forward, then seeder on while reversing: neither plants anything.
        Play("press R", "axis Vertical 1 1", "press R", "axis Vertical -1 1");
        Assert.Empty(Crops());
        Gui.seeds[Asset<Crops>("Wheat")] = 2;
        Play("axis Vertical 1 1");
        // Planting stops when the seeds run out, with no crop beyond the last seed.
        Assert.Equal((2, 0), (Crops().Count, Gui.seeds[Asset<Crops>("Wheat")]));
    }

    [Fact]
    public void PlantedCropGrowsOneStageEachGrowTimeAndIsReadyOnlyAtTheFourthStageEvenAwayFromTheFields()
    {
        Fields("Wheat");
        Play("axis Vertical 1 0.1", "wait 0.04");
        CropMain crop = Crops()[0];
        Assert.Equal("Wheat0(Clone)", crop.cropObject.name);
        // Growth must continue after leaving the fields.
        Play("call Canvas SwitchToHome");
        for (int stage = 1; stage <= 3; stage++)
        {
            Assert.False(crop.Ready);
            Play("wait 5");
            // Every 5 s the crop swaps to the next stage model and keeps exactly one child.
            Assert.Equal(("Wheat" + stage + "(Clone)", 1), (crop.cropObject.name, crop.transform.Cast<Transform>().Count()));
        }
        Assert.True(crop.Ready);
        Play("wait 10");
        // Stage 3 is the last; further waiting does not change the model.
        Assert.Equal("Wheat3(Clone)", crop.cropObject.name);
        Assert.Equal("Main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CombinePicksUpTheHeaderAndHarvestsOnlyReadyCropsOfTheHeadersKind()
    {
        Fields("Wheat", "Corn");
        // Plants ready wheat, then corn, waits past three growth stages, then plants fresh,
        // unready wheat, so the field holds all three cases.
        Play("axis Vertical 1 1", "press Z", "axis Vertical 1 1", "press R", "wait 16", "press Z", "press R", "axis Vertical 1 1");
        int readyWheat = Crops().Count(c => c.crop.Name == "Wheat" && c.Ready), corn = Crops().Count(c => c.crop.Name == "Corn");
        Play("press Y");
        // Switching to the combine moves the camera to its seat, shows the reel and hides the
        // planter's seeder and seed panel.
        Assert.Equal((Get("CombineSeat", "position"), "True", "False", "False"), (Get("FieldCamera", "position"), Get("Reel", "activeSelf"), Get("Seeder", "activeSelf"), Get("SeedPanel", "activeSelf")));
        Play("press R", "press Q", "press R");
        Assert.Equal("Header On", Get("CombineUsingText", "text"));
        Play("press Z", "press R");
        Assert.Equal(("Drop Header", "Header Off"), (Get("HeaderPickupText", "text"), Get("CombineUsingText", "text")));
        var texts = new HashSet<string>();
        for (int i = 0; i < 60; i++)
        {
            Play("axis Vertical 1 0.1");
            // The picked-up header must follow the attach point at every step.
            Assert.Equal(Get("AttachPoint", "position"), Get("WheatHeader", "position"));
            texts.Add(Get("HeaderText", "text"));
        }
        Assert.Equal(0, Crops().Count(c => c.crop.Name == "Wheat" && c.Ready));
        Assert.Equal($"1 [Wheat={readyWheat}]", Get("Canvas", "sellIndex"));
        Assert.Equal(corn, Crops().Count(c => c.crop.Name == "Corn"));
        // The collected texts must include both refusals: corn under a wheat header, and wheat
        // that is not ready.
        Assert.Contains("Wrong Header", texts);
        Assert.Contains("Cannot Harvest Yet", texts);
        Play("press Z", "axis Vertical 1 1");
        // After dropping, the header no longer follows the attach point.
        Assert.NotEqual(Get("AttachPoint", "position"), Get("WheatHeader", "position"));
        Play("press Y");
        Assert.Equal((Get("PlanterSeat", "position"), "False", "True"), (Get("FieldCamera", "position"), Get("Reel", "activeSelf"), Get("Seeder", "activeSelf")));
    }
}
