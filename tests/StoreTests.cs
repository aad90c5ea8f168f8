/*
 * Tests the store screens on the shared canvas. Each test starts a game and travels to the store,
 * then calls canvas methods by name. It checks the food list, seed counts, money and which pages
 * are shown. Money starts at 1000, so each cost below is read from the drop in money.
 */
using Xunit;

public class StoreTests : HostTest
{
    /// <summary>
    /// The 5 s wait lets the trip to the store finish before any store call is made.
    /// </summary>
    static void EnterStore()
    {
        StartGame();
        Play("call Canvas SwitchToStore", "wait 5");
    }

    [Fact]
    public void BuyingFoodAddsItAndTakesItsCostWhileMoneyLasts()
    {
        EnterStore();
        Play("call Canvas GetFood Hay");
        // Hay costs 10, so money goes from 1000 to 990 and then to 980.
        Assert.Equal(("1 [Hay]", 990f), (Get("Canvas", "foodList"), Gui.money));
        Play("call Canvas GetFood Hay");
        Assert.Equal(("2 [Hay, Hay]", 980f), (Get("Canvas", "foodList"), Gui.money));
        // With 9 left, which is less than the 10 Hay costs, the purchase is refused and neither
        // the list nor the money changes.
        Play("set Canvas money 9", "call Canvas GetFood Hay");
        Assert.Equal(("2 [Hay, Hay]", 9f), (Get("Canvas", "foodList"), Gui.money));
    }

    [Fact]
    public void BuyingSeedsAdds200OfThatCropUpTo3600()
    {
        EnterStore();
        Play("call Canvas GetSeeds Wheat");
        // One Wheat purchase adds 200 seeds for 50.
        Assert.Equal(("1 [Wheat=200]", 950f), (Get("Canvas", "seeds"), Gui.money));
        for (int i = 0; i < 18; i++) Play("call Canvas GetSeeds Wheat");
        // Nineteen purchases would make 3800, but the count stops at 3600 after 18. Only those 18
        // are charged: 18 × 50 = 900, leaving 100.
        Assert.Equal(("1 [Wheat=3600]", 100f), (Get("Canvas", "seeds"), Gui.money));
        Play("call Canvas GetSeeds Corn");
        // Corn is a separate entry that costs 60, taking 100 down to 40. The second Corn is
        // refused because 40 is less than 60.
        Assert.Equal(("2 [Wheat=3600, Corn=200]", 40f), (Get("Canvas", "seeds"), Gui.money));
        Play("call Canvas GetSeeds Corn");
        Assert.Equal(("2 [Wheat=3600, Corn=200]", 40f), (Get("Canvas", "seeds"), Gui.money));
    }

    [Fact]
    public void TheSellPageListsCollectedItemsAndSellingPaysTheirTotal()
    {
        EnterStore();
        Play("call Canvas ToggleObject SellPage", "call Canvas ToggleBools 0", "wait 0.02");
        Assert.Equal("You Have Nothing To Sell", Get("SellText", "text"));
        Gui.sellIndex.Add(Asset<InventoryItems>("Milk"), 1);
        Gui.sellIndex.Add(Asset<InventoryItems>("Wool"), 2);
        Play("wait 0.02");
        // The sell button shows the total for the listed items, here 105 for one Milk and two
        // Wool.
        Assert.Equal(("Store Items: 1 Milk, 2 Wool", "105"), (Get("SellText", "text"), Get("SellButtonText", "text")));
        Play("call Canvas ToggleBool 1", "wait 0.04");
        // Selling adds the 105 to the 1000, empties sellIndex and brings back the empty-list text.
        Assert.Equal((1105f, 0, "You Have Nothing To Sell"), (Gui.money, Gui.sellIndex.Count, Get("SellText", "text")));
    }

    [Fact]
    public void PagesBackAndExit()
    {
        EnterStore();
        Assert.Equal(("True", "Exit"), (Get("StoreHome", "activeSelf"), Get("BackExitText", "text")));
        Play("call Canvas ToggleObject FoodPage");
        Assert.Equal(("False", "True"), (Get("StoreHome", "activeSelf"), Get("FoodPage", "activeSelf")));
        // With a page open and a flag set, the button reads Back. ExitButton then returns to the
        // store home, clears all four flags and reads Exit again.
        Play("call Canvas ToggleBool 3", "wait 0.04");
        Assert.Equal("Back", Get("BackExitText", "text"));
        Play("call Canvas ExitButton", "wait 0.02");
        Assert.Equal(("True", "False", "Exit"), (Get("StoreHome", "activeSelf"), Get("FoodPage", "activeSelf"), Get("BackExitText", "text")));
        Assert.Equal("4 [False, False, False, False]", Get("Canvas", "ActiveBools"));
        // ExitButton on the store home swaps the store UI for the travel menu, and a second press
        // swaps them back.
        Play("call Canvas ExitButton", "wait 0.02");
        Assert.Equal(("True", "False"), (Get("MoveScenes", "activeSelf"), Get("StoreUI", "activeSelf")));
        Play("call Canvas ExitButton", "wait 0.02");
        Assert.Equal(("False", "True"), (Get("MoveScenes", "activeSelf"), Get("StoreUI", "activeSelf")));
        // Indices 4 and -1 lie outside the four flags and leave them all false.
        Play("call Canvas ToggleBools 4", "call Canvas ToggleBools -1");
        Assert.Equal("4 [False, False, False, False]", Get("Canvas", "ActiveBools"));
        // After leaving and coming back, the store starts with the travel menu closed, so one
        // press of ExitButton opens it again.
        Play("call Canvas ExitButton", "call Canvas SwitchToHome", "wait 5", "call Canvas SwitchToStore", "wait 5");
        Play("call Canvas ExitButton", "wait 0.02");
        Assert.Equal(("True", "False"), (Get("MoveScenes", "activeSelf"), Get("StoreUI", "activeSelf")));
    }
}
