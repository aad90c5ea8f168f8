/*
 * Drives the store panels on the same GameObject as GUIThings: buying food and seeds against
 * GUIThings.money, selling what GUIThings.sellIndex holds, and the Back/Exit button. ActiveBools
 * holds flags set by index through ToggleBools and ToggleBool: flag 0 shows the sale summary, flag
 * 1 confirms a sale and flag 3 turns the button into Back. ToggleObject swaps which
 * ActivateObjects panel is CurrentUI, and GUIThings hides that panel while the inventory is open.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoreUI : MonoBehaviour
{
    public GUIThings gui;
    public GameObject MoveScenesGUI;
    public GameObject StoreGUI;
    private bool ExitButtonPressed;
    public TextMeshProUGUI MoneyCounter;
    private bool MoveTF;
    [SerializeField] bool BackButton;
    public TextMeshProUGUI SellText;
    public TextMeshProUGUI SellButtonText;
    public TextMeshProUGUI BackExitButtonText;
    [SerializeField] GameObject[] ActivateObjects;
    [SerializeField] bool[] ActiveBools;
    public GameObject CurrentUI;
    private float currentSell;
    void Start()
    {
        GetReferences();
        MoveTF = false;
        // ActivateObjects must have at least one element; panel 0 is the starting and Back-target
        // panel.
        CurrentUI = ActivateObjects[0];
        ActivateObjects[0].SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (BackButton)
        {
            BackExitButtonText.text = "Back";
        }
        else if (!BackButton)
        {
            BackExitButtonText.text = "Exit";
        }
        WorkSell();
        WorkBack();
    }

   
    /// <summary>
    /// CurrentUI must not be null, since the previous panel is hidden before the new one is shown.
    /// </summary>
    public void ToggleObject(GameObject obj)
    {
        CurrentUI.SetActive(false);
        obj.SetActive(true);
        CurrentUI = obj;
    }
    /// <summary>
    /// Out-of-range indices are ignored here, while ToggleBool below has no check and throws on
    /// them.
    /// </summary>
    public void ToggleBools(int index)
    {
        if (index >= 0 && index < ActiveBools.Length)
        {
            ActiveBools[index] = !ActiveBools[index];
        }
    }
    public void ToggleBool(int index)
    {
        ActiveBools[index] = true;
    }

    /// <summary>
    /// Food has no cap; the purchase happens only if money covers its cost.
    /// </summary>
    public void GetFood(Food food)
    {
        if (gui.money >= food.cost)
        {
            gui.WorkFood(food);
            gui.money -= food.cost;
        }
    }
    /// <summary>
    /// A crop already held is bought only while the total stays at or below seedMax. WorkFood has
    /// already added the 200, so the assignment afterwards writes the same total again.
    /// </summary>
    public void GetSeeds(Crops crops)
    {
        if (gui.money >= crops.cost)
        {
            int add = 200;
            if(gui.seeds.ContainsKey(crops))
            {
                // With seedMax 3600, a crop at 3400 gives 3600 and is bought; one at 3500 gives
                // 3700, so nothing is added and no money is taken.
                int count = gui.seeds[crops] + add;
                if(count <= gui.seedMax)
                {
                    gui.WorkFood(crops);
                    gui.money -= crops.cost;
                    gui.seeds[crops] = count;
                }
            }
            else
            {
                gui.WorkFood(crops);
                gui.money -= crops.cost;
            }        
        }
    }
    /// <summary>
    /// While flag 0 is set the summary is rebuilt every frame. For 3 of an item selling at 5 and 2
    /// at 10, the text lists both and the button shows 35.
    /// </summary>
    private void WorkSell()
    {
        if (ActiveBools[0])
        {
            if (gui.sellIndex != null && gui.sellIndex.Count > 0)
            {
                string itemStrings = "Store Items: ";
                float currentSell = 0;

                // Iterate through the dictionary
                foreach (var item in gui.sellIndex)
                {
                    InventoryItems inv = item.Key;
                    int amount = item.Value;

                    itemStrings += string.Format("{0} {1}, ", amount, inv.name);
                    currentSell += inv.SellAmount * amount;
                }

                // Removes the separator left after the last entry.
                itemStrings = itemStrings.TrimEnd(' ', ',');

                SellText.text = itemStrings;
                SellButtonText.text = currentSell.ToString();
                // The sale pays out once, empties sellIndex and clears flag 1, so items queued
                // later wait for their own confirmation.
                if (ActiveBools[1])
                {
                    ActiveBools[1] = false;
                    gui.money += currentSell; // Add the total selling price to the current money amount

                    // Clear the sell index dictionary for the next selling event
                    gui.sellIndex.Clear();
                    SellButtonText.text = "0";
                }
            }
            else
            {
                SellText.text = "You Have Nothing To Sell";
            }
        }
       
    }

    /// <summary>
    /// Once flag 3 is set, BackButton stays true until ExitButton's Back branch clears every flag.
    /// </summary>
    private void WorkBack()
    {
        if (ActiveBools[3])
        {
            BackButton = true;
        }
    }

    /// <summary>
    /// Acts only in the Store scene. In Exit mode it flips GUIThings.MoveSceneActive and hides
    /// StoreGUI while the move-scenes panel is open; in Back mode it returns to panel 0 and clears
    /// all flags, flag 3 included, so the button reads Exit again.
    /// </summary>
    public void ExitButton()
    {
        ExitButtonPressed = true;
        if(ExitButtonPressed == true)
        {
            if(SceneManager.GetActiveScene().name == "Store")
            {
                if (!BackButton)
                {
                    MoveTF = !gui.MoveSceneActive;
                    gui.MoveSceneActive = MoveTF;
                    StoreGUI.SetActive(!MoveTF);

                }
                else if (BackButton)
                {
                    CurrentUI.SetActive(false);
                    CurrentUI = ActivateObjects[0];
                    CurrentUI.SetActive(true);
                    MoveScenesGUI.SetActive(false);
                    for (int i = 0; i < ActiveBools.Count(); i++)
                    {
                        ActiveBools[i] = false;
                    }
                    BackButton = false;
                }
                ExitButtonPressed = false;
               
            }
        }
    }
    private void GetReferences()
    {
        gui = GetComponent<GUIThings>();
    }
}
