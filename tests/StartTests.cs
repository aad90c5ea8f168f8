using Xunit;

public class StartTests : HostTest
{
    [Fact]
    public void StartGameFromTheMainMenuOpensMainWithMoney1000()
    {
        FarmHost.Start(0);
        Assert.Equal("scene: Menu", Play("screen"));
        Assert.Equal("scene: Main\nMoneyCounter: 1000", Play("call Menu StartGame", "wait 1", "screen"));
    }
}
