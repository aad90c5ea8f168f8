/*
 * Checks the auction: bidding, winning or losing lots, the countdown, roster refills, fast
 * forward, the exit confirmation and bids made without enough money. ArriveAtAuction starts a
 * game, switches to the auction and polls until the first lot, Cow, is shown. The tests then call
 * Canvas button handlers and read the lot labels and Canvas fields.
 */
using UnityEngine;
using Xunit;

public class AuctionTests : HostTest
{
    static void ArriveAtAuction()
    {
        StartGame();
        Play("call Canvas SwitchToAuction");
        // Polls for up to 300 × 0.02 s = 6 s, stopping as soon as the Cow lot is shown.
        for (int i = 0; i < 300 && Get("LotName", "text") != "Cow"; i++) Play("wait 0.02");
    }

    [Fact]
    public void LotsAreBidOnWonOrLostAndTheRosterRefillsWhenEmpty()
    {
        ArriveAtAuction();
        Play("set Canvas maxAuctionRosterSize 4");
        Assert.Equal(("Cow", "Current Level: One", "Cost: 100"), (Get("LotName", "text"), Get("LotLevel", "text"), Get("LotCost", "text")));
        Play("wait 6");
        // With no bid placed by the player, the price still climbs above the starting 100 within 6
        // seconds.
        Assert.True(Number("Canvas", "currentAnimalCost") > 100);
        float cost = Number("Canvas", "currentAnimalCost");
        Play("call Canvas OnButtonPress", "wait 0.02");
        // A single bid raises the cost by exactly 10 and marks the player as the current winner.
        Assert.Equal((cost + 10, "True", "True"), (Number("Canvas", "currentAnimalCost"), Get("HaveBet", "activeSelf"), Get("Canvas", "winningBet")));
        WinLots("Cow");
        Assert.Equal(("SOLD", "1 [Cow]"), (Get("LotCost", "text"), Get("Canvas", "inventoryAnimals")));
        Assert.Equal("Cow", TileText(0));
        // The money paid is the final cost at the time of the win, taken from the starting 1000.
        Assert.Equal(1000 - Number("Canvas", "currentAnimalCost"), Gui.money);
        float money = Gui.money;
        Play("wait 2");
        Assert.Equal("Sheep", Get("LotName", "text"));
        bool counted = false;
        for (int i = 0; i < 400 && !Get("Canvas", "auctionRoster").StartsWith("1 "); i++)
        {
            Play("wait 0.5");
            string left = Get("LotCountdown", "text");
            if (left == "") continue;
            counted = true;
            // The countdown shows whole seconds left out of 8. The added 0.02 absorbs float error;
            // for example, a timer of 3.5 gives floor(4.52) = 4.
            Assert.Equal(int.Parse(left), Mathf.FloorToInt(8 - Number("Canvas", "timer") + 0.02f));
        }
        Assert.True(counted);
        // Lots that the player does not bid on cost nothing.
        Assert.Equal(money, Gui.money);
        for (int i = 0; i < 400 && !Get("Canvas", "auctionRoster").StartsWith("3 "); i++) Play("wait 0.5");
        // The roster returns to 3 lots after emptying, while the inventory still holds only the
        // one won Cow.
        Assert.Equal(("3", 1), (Get("Canvas", "auctionRoster").Substring(0, 1), Gui.inventoryAnimals.Count));
        Assert.Equal(money, Gui.money);
    }

    [Fact]
    public void FastForwardExitAndTooLittleMoneyForABid()
    {
        ArriveAtAuction();
        Play("call Canvas OnFFButtonPress", "wait 0.02");
        Assert.Equal(("Speed: 2x", 2f), (Get("SpeedText", "text"), Time.timeScale));
        Play("call Canvas OnFFButtonPress", "wait 0.02");
        Assert.Equal(("Speed: 1x", 1f), (Get("SpeedText", "text"), Time.timeScale));
        // Pressing bid right after turning fast forward on leaves the speed at 1x.
        Play("call Canvas OnFFButtonPress", "call Canvas OnButtonPress", "wait 0.02");
        Assert.Equal(("Speed: 1x", 1f), (Get("SpeedText", "text"), Time.timeScale));
        Play("call Canvas OnExitButtonPressed", "wait 0.02");
        Assert.Equal("True", Get("MoveScenes", "activeSelf"));
        // A second press of the exit button closes the confirmation panel that the first press
        // opened.
        Play("call Canvas OnExitButtonPressed", "wait 0.02");
        Assert.Equal("False", Get("MoveScenes", "activeSelf"));
        Play("call Canvas OnExitButtonPressed", "call Canvas SwitchToHome", "wait 5");
        // Leaving the auction clears the current lot without touching the money.
        Assert.Equal(("null", 1000f), (Get("Canvas", "currentAnimalObject"), Gui.money));
        Play("set Canvas money 50", "call Canvas SwitchToAuction", "wait 5");
        Assert.Equal("CowLot(Clone)", Get("Canvas", "currentAnimalObject"));
        float cost = Number("Canvas", "currentAnimalCost");
        Play("call Canvas OnButtonPress", "wait 0.02");
        // With only 50 money, a bid changes neither the cost nor the bet marker.
        Assert.Equal((cost, "False"), (Number("Canvas", "currentAnimalCost"), Get("HaveBet", "activeSelf")));
    }
}
