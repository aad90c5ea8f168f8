using Xunit;

public class CropTests : HostTest
{
    [Fact]
    public void PlantedCropGrowsOneStageEachGrowTimeAndIsReadyOnlyAtTheFourthStage()
    {
        StartGame();
        Play("call Canvas SwitchToStore", "wait 5", "call Canvas GetSeeds Wheat", "call Canvas SwitchToFields", "wait 5",
            "press Q", "press R", "axis Vertical 1 0.1", "wait 0.04");
        Assert.Equal("Wheat0(Clone)", Get("Crop(Clone)", "cropObject"));
        for (int stage = 1; stage <= 3; stage++)
        {
            Assert.Equal("False", Get("Crop(Clone)", "Ready"));
            Play("wait 5");
            Assert.Equal("Wheat" + stage + "(Clone)", Get("Crop(Clone)", "cropObject"));
        }
        Assert.Equal("True", Get("Crop(Clone)", "Ready"));
        Play("wait 10");
        Assert.Equal("Wheat3(Clone)", Get("Crop(Clone)", "cropObject"));
    }
}
