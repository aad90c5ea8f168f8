/*
 * Tests travel between areas: the exit door's prompt and the keys that open and close the travel
 * menu, a full round of trips through every area, and the inventory tiles for animals won at
 * auction. Each trip is a canvas SwitchTo call followed by a wait for the fade. The checks then
 * read scene, cursor and UI state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TravelTests : HostTest
{
    [Fact]
    public void ExitDoorPromptOpensTheTravelMenuAndAnotherKeyClosesIt()
    {
        StartGame();
        // Facing -X puts the exit door in view, so the hover prompt appears.
        Play("axis MouseX -1 0.9");
        Assert.Equal("Exit: E", Get("HoverText", "text"));
        Play("press E", "wait 0.02");
        Assert.Equal("True", Get("MoveScenes", "activeSelf"));
        // While the travel menu is open the cursor is free and visible, and mouse movement no
        // longer turns the camera.
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        string view = Get("Camera", "rotation");
        Play("axis MouseX 1 0.5");
        Assert.Equal(view, Get("Camera", "rotation"));
        // Q, a key other than E, closes the menu and locks and hides the cursor again.
        Play("press Q", "wait 0.02");
        Assert.Equal("False", Get("MoveScenes", "activeSelf"));
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        Play("call Canvas WeirdThings", "wait 0.02");
        Assert.Equal("True", Get("MoveScenes", "activeSelf"));
    }

    [Fact]
    public void EachTripFadesToTheAreaAndKeepsTheCanvasMoneyAndOneBarn()
    {
        StartGame();
        // The canvas is captured once so that each trip can check the same instance is still in
        // use after its scene loads.
        GUIThings canvas = Gui;
        // Travel starts from the pause menu, and Tab is pressed during the fade. Afterwards time
        // runs at normal speed and neither the pause menu nor the inventory is open.
        Play("press Escape", "call Canvas SwitchToAnimals", "wait 0.5", "press Tab");
        Assert.Equal((1f, "False", "False"), (Time.timeScale, Get("PauseMenu", "activeSelf"), Get("Inventory", "activeSelf")));
        // Home maps to the scene named Main, and every other area shares its scene's name.
        foreach ((string area, string scene) in new[] { ("Animals", "Animals"), ("Auction", "Auction"), ("Fields", "Fields"), ("Store", "Store"), ("Home", "Main") })
        {
            Play("call Canvas SwitchTo" + area, "wait 5");
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.Same(canvas, Gui);
            Assert.Equal(1000f, canvas.money);
            Assert.True(Number("BlackScreen", "alpha") < 0.01f);
            bool clicking = scene == "Auction" || scene == "Store";
            // The exit button and cursor are shown only in Auction and Store, the two areas that
            // are used by clicking.
            Assert.Equal((clicking, clicking), (Get("ExitButton", "activeSelf") == "True", Cursor.visible));
            Assert.Equal((scene == "Store", scene == "Auction"), (Get("StoreUI", "activeSelf") == "True", Get("AuctionUI", "activeSelf") == "True"));
            // The Sun exists only in Main, and exactly once there.
            Assert.Equal(scene == "Main" ? 1 : 0, EngineHost.AllObjects().Count(o => o.name == "Sun"));
        }
        // After every area has been visited there is exactly one active top-level BarnFirst
        // object, Barn1(Clone).
        Assert.Equal(new[] { "Barn1(Clone)" }, EngineHost.AllObjects().Where(o => o.tag == "BarnFirst" && o.activeSelf && o.transform.parent == null).Select(o => o.name));
        // A trip to Home while already home must still end with the screen clear and noInventory
        // false.
        Play("call Canvas SwitchToHome", "wait 0.5");
        Assert.True(Number("BlackScreen", "alpha") < 0.01f);
        Assert.False(GUIThings.noInventory);
    }

    [Fact]
    public void InventoryTilesShowWonAnimals190ApartAndHideTheStorePage()
    {
        StartGame();
        Play("press Tab");
        Assert.Equal("True", Get("Inventory", "activeSelf"));
        Play("press Tab");
        Assert.Equal("False", Get("Inventory", "activeSelf"));
        Play("call Canvas SwitchToAuction", "wait 5");
        // Two won lots give two inventory tiles, in the same order as inventoryAnimals.
        WinLots("Cow", "Sheep");
        Assert.Equal(2, Gui.InvenList.Count);
        for (int i = 0; i < 2; i++)
        {
            Transform tile = Gui.InvenList[i].transform;
            Animals animal = Gui.inventoryAnimals[i];
            // The second text child shows the level and the first shows the name. Each tile sits
            // 190 further along x than the one before, measured from the first tile.
            Assert.Equal(("Lvl: " + animal.Level, animal.Name), (TileText(i, "Text (TMP) (1)"), TileText(i)));
            Assert.Same(animal.Icon, tile.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite);
            Assert.Equal(i * 190f, tile.position.x - Gui.InvenList[0].transform.position.x);
        }
        // In the store, opening the inventory hides the store home page, and closing it shows the
        // page again.
        Play("call Canvas SwitchToStore", "wait 5", "press Tab");
        Assert.Equal(("True", "False"), (Get("Inventory", "activeSelf"), Get("StoreHome", "activeSelf")));
        Play("press Tab");
        Assert.Equal(("False", "True"), (Get("Inventory", "activeSelf"), Get("StoreHome", "activeSelf")));
    }
}
