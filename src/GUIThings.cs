/*
 * Keeps a persistent UI controller that tracks money, the Tab inventory panel, bought food and
 * seeds, and which of five areas the player is in, using static flags that every instance shares.
 * Each frame Update refreshes the money text, toggles the inventory, keeps the point-of-view fade
 * going, closes the move-scenes panel on a key press, and enables StoreUI or Auction to match the
 * active scene name. A SwitchTo method clears all area flags through SetStuffFalse, then
 * ChangeScenes blocks the inventory and runs ChangeScenesWait, which fades to black, loads the
 * target build index additively, fades back and unloads the old scene. OnSceneLoaded then resets
 * input state, shows animal parts only in the Animals scene and rebuilds the inventory grid
 * position from InvenList.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GUIThings : MonoBehaviour
{
    [Header("UI State Flags")]
    private bool InventoryOpen;
    /// <summary>
    /// FilterInventory sets this back to false each time it places an entry.
    /// </summary>
    public bool AddToInventory;
    /// <summary>
    /// Also true while the inventory is open, so Select's per-frame resets don't let the player
    /// walk or look around behind the panel.
    /// </summary>
    public bool GUIActive { get => guiActive || InventoryOpen; set => guiActive = value; }
    bool guiActive;
    /// <summary>
    /// While true, ResetPOV keeps the black fade running; FadeInAndOut and FadeNewScene clear it.
    /// </summary>
    public bool ResetPOVBool;
    /// <summary>
    /// Set by ChangeScenes and cleared near the end of ChangeScenesWait, once the new scene has
    /// faded in.
    /// </summary>
    public bool ResetPOVScene;

    [Header("Static Scene Flags")]
    public static bool AtHomeStatic = true;
    public static bool AtAuctionStatic = false;
    public static bool AtAnimalsStatic = false;
    public static bool AtStoreStatic = false;
    public static bool AtFieldsStatic = false;
    /// <summary>
    /// False until the first Auction load; every later Auction load calls auction.StartAgain
    /// instead of only enabling it.
    /// </summary>
    private static bool ResetAuction = false;
    public static bool changeScenes = true;
    /// <summary>
    /// True from ChangeScenes until late in ChangeScenesWait; while set, Tab is ignored and
    /// OpenInventory hides the panel every frame.
    /// </summary>
    public static bool noInventory = false;

    [Header("UI Layout Parameters")]
    private float CurrentMoveOnX;
    private float MoveY;
    private float CurrentMoveOnY;
    private Vector3 CurrentMove;
    private GameObject currentUI;
    

    [Header("UI Elements")]
    [SerializeField] TextMeshProUGUI MoneyCounter;
    [SerializeField] List<GameObject> InventoryCounterAr;
    public GameObject MoveScenesGUI;
    [SerializeField] GameObject FadeStartObjects;
    /// <summary>
    /// Maps each item to the amount queued for sale; StoreUI.WorkSell totals it and clears it when
    /// a sale is confirmed.
    /// </summary>
    public Dictionary<InventoryItems, int> sellIndex = new Dictionary<InventoryItems, int>();
    /// <summary>
    /// Each purchase adds 200 through WorkFood(Crops).
    /// </summary>
    public Dictionary<Crops, int> seeds = new Dictionary<Crops, int>();
    /// <summary>
    /// Seed cap per crop, checked by StoreUI.GetSeeds and used as the full mark of the planter's
    /// seed slider.
    /// </summary>
    public int seedMax = 3600;
    /// <summary>
    /// Copied onto MoveScenesGUI's active state every frame in Update.
    /// </summary>
    public bool MoveSceneActive;

    [SerializeField] GameObject InventoryBackground;
    [SerializeField] Transform PlaceUI;
    [SerializeField] GameObject Prefab;
    [SerializeField] GameObject BlackScreen;
    public List<Animals> inventoryAnimals;
    public List<Animals> Animals;
    public List<GameObject> InvenList;
    public List<StoreItem> StoreItem;
    public List<Food> foodList;
    public Employees[] Employees;
    public GameObject Inven;
    [SerializeField] Canvas canvas;
   
    public GameObject ExitButtonObject;
    /// <summary>
    /// Added to money once in Start, as the starting amount.
    /// </summary>
    public float SetMoney;
    public float money;

    [Header("Other References")]
    public Auction auction;
    public Select select;
    public StoreUI store;
    ExtraUIStuff extra;
    WorkMenu menu;

    [SerializeField] GameObject AuctionActiveObject;
    [SerializeField] GameObject StoreActiveObject;

    void Start()
    {
        changeScenes = true;
        GetReferences();
        InventoryBackground.SetActive(false);
        GUIActive = false;
        ResetPOVBool = false;
        // Uses += so any amount already in money is kept.
        money += SetMoney;
    }

    private void Update()
    {
        UpdateMoneyCounter();
        OpenInventory();
        ResetPOV();
        WorkGUI();
        // Because the panel follows MoveSceneActive every frame, code that wants it shown or
        // hidden must set the flag rather than the GameObject.
        MoveScenesGUI.SetActive(MoveSceneActive);

        // Chooses the same way OnSceneLoaded does, but re-applies it every frame, so another
        // script that toggles these components is overridden.
        if (SceneManager.GetActiveScene().name == "Store")
        {
            store.enabled = true;
            auction.enabled = false;   
        }
        else if (SceneManager.GetActiveScene().name == "Auction")
        {
            store.enabled = false;
            auction.enabled = true;
        }
        else
        {
            store.enabled = false;
            auction.enabled = false;
        }
    }
    /// <summary>
    /// Build indices 3 and 5 are the ones SwitchToAuction and SwitchToStore load, so the cursor is
    /// free and visible there and locked and hidden in every other scene.
    /// </summary>
    public void WorkMouseStartStuff()
    {
        int currentIndex = SceneManager.GetActiveScene().buildIndex;

        switch (currentIndex)
        {
            case 3:
            case 5:
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                break;
            default:
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                break;
        }

    }
    private void WorkGUI()
    {
        // Closes the panel on any key or button pressed this frame, except while the left mouse
        // button is held, so clicking a panel button does not close it.
        if (MoveSceneActive && select.MoveScenesBarn == false && Input.anyKeyDown && Input.GetKey(KeyCode.Mouse0) == false)
        {
            MoveSceneActive = false;
            GUIActive = false;
            select.MoveScenesBarn = false;
            WorkMouseStartStuff();
        }
    }

    private void UpdateMoneyCounter()
    {
        MoneyCounter.text = money.ToString();
    }
    /// <summary>
    /// Tab opens and closes the panel; the store's current panel is hidden while the inventory is
    /// open and shown again when it closes, so the two do not overlap.
    /// </summary>
    private void OpenInventory()
    {
        if (Input.GetKeyDown(KeyCode.Tab) && !InventoryOpen && !noInventory)
        {
            InventoryBackground.SetActive(true);
            InventoryOpen = true;
            GUIActive = true;

            if (AtStoreStatic && store.CurrentUI != null)
            {
                store.CurrentUI.SetActive(false);
            }
        }
        else if (Input.GetKeyDown(KeyCode.Tab) && InventoryOpen && !noInventory)
        {
            InventoryBackground.SetActive(false);
            InventoryOpen = false;
            GUIActive = false;

            if (AtStoreStatic && store.CurrentUI != null)
            {
                store.CurrentUI.SetActive(true);
            }
        }
        else if (noInventory)
        {
            InventoryBackground.SetActive(false);
        }
    }

    
    public void FilterInventory(Animals currentAnimal)
    {
        // The new entry's position is PlaceUI's position plus the grid offsets.
        CurrentMove = new Vector3(PlaceUI.transform.position.x + CurrentMoveOnX, PlaceUI.transform.position.y + CurrentMoveOnY, PlaceUI.transform.position.z);
        currentUI = Instantiate(Prefab, canvas.transform);
        currentUI.transform.position = CurrentMove;
        // Reparenting keeps the world position already set, and because the entry sits under
        // InventoryBackground it is hidden and shown with the panel.
        currentUI.transform.SetParent(InventoryBackground.transform);
        InventoryCounterAr.Add(currentUI);
        // Labels are filled only in the Auction area; the child names must match the prefab, or
        // Find returns null and the GetComponent call throws.
        if(AtAuctionStatic)
        {
            currentUI.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>().text = currentAnimal.Name;
            currentUI.transform.Find("Icon").GetComponent<Image>().sprite = currentAnimal.Icon;
            currentUI.transform.Find("Text (TMP) (1)").GetComponent<TextMeshProUGUI>().text = "Lvl: " + currentAnimal.Level.ToString();
        }
        
        currentAnimal.InventoryObject = currentUI;
        // The entry goes into both InventoryCounterAr and InvenList; OnSceneLoaded counts
        // InvenList to rebuild the grid cursor.
        workInvetoryList(currentUI);
        // Five entries per row, 190 apart, rows 180 lower. Entries one to five get X 0, 190, 380,
        // 570 and 760; the fifth makes MoveY 5, so the sixth starts at X 0, Y -180.
        CurrentMoveOnX += 190;
        MoveY++;
        AddToInventory = false;

        if (MoveY >= 5)
        {
            CurrentMoveOnY -= 180;
            MoveY = 0;
            CurrentMoveOnX = 0;
        }
    }
    
   /// <summary>
   /// Runs every frame while ResetPOVBool is true, and FadeInAndOut only clears it after roughly
   /// three seconds, so the fade is started only when none is running.
   /// </summary>
   private void ResetPOV()
    {
       if (ResetPOVBool)
       {
            if (!fadeRunning) StartCoroutine(FadeInAndOut());
            // Set every frame while the fade runs, so per-frame resets elsewhere do not free the
            // player.
            GUIActive = true;
       }
    }
    /// <summary>
    /// True while FadeInAndOut runs; it is cleared before the coroutine's final four-second wait,
    /// so a new fade can start during that wait.
    /// </summary>
    bool fadeRunning;
    /*Scene Changing Things*/
    public void SwitchToHome()
    {
        if (!AtHomeStatic)
        {
            Debug.Log("Home");
            SetStuffFalse();
            ChangeScenes(1);
            AtHomeStatic = true;
            // The exit button is shown only in the Auction and Store areas.
            ExitButtonObject.SetActive(false);
        }
    }
    public void SwitchToAnimals()
    {
        if (!AtAnimalsStatic)
        {
            SetStuffFalse();
            ChangeScenes(2);
            AtAnimalsStatic = true;
            ExitButtonObject.SetActive(false);
        }
    }
    public void SwitchToAuction()
    {
        if (!AtAuctionStatic)
        {
            SetStuffFalse();
            ChangeScenes(3);
            AtAuctionStatic = true;
            ExitButtonObject.SetActive(true);
            // ChangeScenes has just hidden both area objects, so this turns back on only the one
            // for the target area.
            StoreActiveObject.SetActive(false);
            AuctionActiveObject.SetActive(true);
        }
    }
    public void SwitchToFields()
    {
        if (!AtFieldsStatic)
        {
            SetStuffFalse();
            ChangeScenes(4);
            ExitButtonObject.SetActive(false);
            AtFieldsStatic = true;
        }
    }
    public void SwitchToStore()
    {
        if (!AtStoreStatic)
        {
            SetStuffFalse();
            ChangeScenes(5);
            AtStoreStatic = true;
            ExitButtonObject.SetActive(true);
            StoreActiveObject.SetActive(true);
            AuctionActiveObject.SetActive(false);
        }
        
    }
    private void KeepGUIActiveDuringSceneChange()
    {
        if (ResetPOVScene)
        {
          GUIActive = true;
        }
    }
    /// <summary>
    /// Closes the inventory and resets the grid cursor to zero; OnSceneLoaded rebuilds the cursor
    /// from InvenList once the new scene loads.
    /// </summary>
    private void ChangeScenes(int scene)
    {
        noInventory = true;
        ResetPOVScene = true;
        StoreActiveObject.SetActive(false);
        AuctionActiveObject.SetActive(false);
        InventoryOpen = false;
        InventoryBackground.SetActive(false);
        CurrentMoveOnX = 0;
        MoveY = 0;
        CurrentMoveOnY = 0;
        StartCoroutine(ChangeScenesWait(scene)); 
    }
    /// <summary>
    /// Opens the move-scenes panel and blocks player input; WorkGUI closes it on the next suitable
    /// key press.
    /// </summary>
    public void WeirdThings()
    {
        MoveSceneActive = true;
        GUIActive = true;
    }
    /// <summary>
    /// menu.ResetStuff unpauses the game and closes the pause menu so a scene change never starts
    /// paused. select.MoveScenesBarn is cleared only when leaving Home.
    /// </summary>
    private void SetStuffFalse()
    {
        menu.ResetStuff();

        if (AtHomeStatic == true)
        {
            select.MoveScenesBarn = false;
        }
        

        AtStoreStatic = false;
        AtFieldsStatic = false;
        AtAnimalsStatic = false;
        AtAuctionStatic = false;
        AtHomeStatic = false;
    }

    /// <summary>
    /// Auction, StoreUI and WorkMenu must sit on this GameObject; Select and ExtraUIStuff are
    /// searched for in the loaded scenes, which is why ChangeScenesWait calls this again.
    /// </summary>
    private void GetReferences()
    {
        auction = GetComponent<Auction>();
        select = FindObjectOfType<Select>();
        store = GetComponent<StoreUI>();
        extra = FindObjectOfType<ExtraUIStuff>();
        menu = GetComponent<WorkMenu>();
    }
    private void LoadScene(int scene, LoadSceneMode mode)
    {
        SceneManager.LoadScene(scene, mode);
    }
    public void WorkFood(Food food)
    {
        foodList.Add(food);
    }
    /// <summary>
    /// Adds 200 seeds per call; the cap against seedMax is checked by StoreUI.GetSeeds, not here.
    /// </summary>
    public void WorkFood(Crops crops)
    {
        if (seeds.ContainsKey(crops))
        {
            seeds[crops] += 200;
        }
        else
        {
            seeds.Add(crops, 200);
        }

    }
    public void workInvetoryList(GameObject gameObjects)
    {
        InvenList.Add(gameObjects);
    }
    /*IEnumerators*/
    IEnumerator FadeInAndOut()
    {
        fadeRunning = true;
        CanvasGroup canvasGroup = BlackScreen.GetComponent<CanvasGroup>();
        float duration = 1.0f; // Fading duration
        float targetAlpha = 1.0f; // Target alpha for fading to black
        float currentTime = 0f;
        
        bool firstDone = false;
        while (currentTime < duration)
        {
            // With duration 1, at currentTime 0.25 the alpha is 0.25; both fades advance by
            // Time.deltaTime and stall while timeScale is 0.
            float lerpedAlpha = Mathf.Lerp(0f, targetAlpha, currentTime / duration);
            canvasGroup.alpha = lerpedAlpha;
            currentTime += Time.deltaTime;
            yield return null;
        }
        firstDone = true;
        yield return new WaitForSeconds(1);


        currentTime = 0f;
        while (currentTime < duration)
        {
            // Interpolate alpha from target to 0 (fully transparent)
            float lerpedAlpha = Mathf.Lerp(targetAlpha, 0f, currentTime / duration);
            canvasGroup.alpha = lerpedAlpha;
            currentTime += Time.deltaTime;
            // Lerp reaches exactly 0 only when t is 1, which the loop condition excludes, so this
            // early exit seldom fires; GUIActive is cleared after the loop instead.
            if (Mathf.Approximately(lerpedAlpha, 0) && firstDone == true){GUIActive = false;break;}
            yield return null;
        }

        GUIActive = false;
        ResetPOVBool = false;
        fadeRunning = false;

        yield return new WaitForSeconds(4);      
    }
    /// <summary>
    /// Hides FadeStartObjects, waits three seconds of scaled time, fades them in over one second,
    /// then clears ResetPOVBool and GUIActive.
    /// </summary>
    IEnumerator FadeNewScene()
    {
        CanvasGroup canvasGroup = FadeStartObjects.GetComponent<CanvasGroup>();
        float duration = 1.0f; // Fading duration
        float targetAlpha = 1.0f; // Target alpha for fading to black
        float currentTime = 0f;

        canvasGroup.alpha = 0f; 

        yield return new WaitForSeconds(3);

        while (currentTime < duration)
        {
            float lerpedAlpha = Mathf.Lerp(0f, targetAlpha, currentTime / duration);
            canvasGroup.alpha = lerpedAlpha;
            currentTime += Time.deltaTime;
            yield return null;
        }
        ResetPOVBool = false;
        GUIActive = false;
    }
    IEnumerator ChangeScenesWait(int scene)
    {
        // Captured first because an additive load leaves this scene active, and it is the one
        // unloaded at the end.
        Scene currentScene = SceneManager.GetActiveScene();
        StartCoroutine(FadeNewScene());
        GetReferences();
        // ShutDownList objects are turned off before the fade, ShutDownListDos at full black and
        // ShutDownListTres after the fade back.
        foreach (var item in extra.ShutDownList)
        {
            item.SetActive(false);
        }

        CanvasGroup canvasGroup = BlackScreen.GetComponent<CanvasGroup>();
        float duration = 1.0f; // Fading duration
        float targetAlpha = 1.0f; // Target alpha for fading to black
        float currentTime = 0f;
        bool firstDone = false;
        while (currentTime < duration)
        {
            float lerpedAlpha = Mathf.Lerp(0f, targetAlpha, currentTime / duration);
            canvasGroup.alpha = lerpedAlpha;
            currentTime += Time.deltaTime;
            yield return null;
        }
        firstDone = true;
        foreach (var item in extra.ShutDownListDos)
        {
            item.SetActive(false);
        }

        // The additive load triggers sceneLoaded, so OnSceneLoaded runs for the new scene while
        // the old one is still loaded.
        LoadScene(scene, LoadSceneMode.Additive);
        yield return new WaitForSeconds(2);
        // Leaving the Auction destroys every object tagged "Auction" still found after the new
        // scene has loaded.
        if(currentScene.name == "Auction")
        {
            var objs = GameObject.FindGameObjectsWithTag("Auction");
            foreach (var obs in objs)
            {
                Destroy(obs);
            }
        }

        currentTime = 0f;
        while (currentTime < duration)
        {
            float lerpedAlpha = Mathf.Lerp(targetAlpha, 0f, currentTime / duration);
            canvasGroup.alpha = lerpedAlpha;
            currentTime += Time.deltaTime;
            if (Mathf.Approximately(lerpedAlpha, 0) && firstDone == true) { GUIActive = false; break; }
            yield return null;
        }


        foreach (var item in extra.ShutDownListTres)
        {
            item.SetActive(false);
        }
        // Inventory and scene-change guards are lifted before the old scene unloads.
        ResetPOVScene = false;
        noInventory = false;
        // The old scene stays active until its unload is done, so the cursor is set after it.
        yield return SceneManager.UnloadSceneAsync(currentScene);
        GameObject otherCanvas = GameObject.FindGameObjectWithTag("Canvas");
        // If the object tagged Canvas is not this one and the player is at Home, it is
        // deactivated.
        if (otherCanvas != this.gameObject)
        {
            if (AtHomeStatic == true)
            {
                otherCanvas.SetActive(false);
            }
        }
        WorkMouseStartStuff();

    }
    /// <summary>
    /// Subscribed and unsubscribed in pairs so a disabled instance gets no load callbacks.
    /// </summary>
    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Runs for every load, including the additive ones from ChangeScenesWait; timeScale is reset
    /// so a load never starts paused.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Time.timeScale = 1;
        select.MoveScenesBarn = false;
        GUIActive = false;
        MoveSceneActive = false;
        if (scene.name == "Store")
        {
            store.enabled = true;
            auction.enabled = false;
        }
        else if (scene.name == "Auction")
        {
            if (ResetAuction == false)
            {
                store.enabled = false;
                auction.enabled = true;
                ResetAuction = true;
            }
            else
            {
                store.enabled = false;
                auction.enabled = true;
                auction.StartAgain();
            }

        }
        else
        {
            store.enabled = false;
            auction.enabled = false;
        }


        
        // Parts of every animal in Animals are shown only in the Animals scene and hidden
        // everywhere else; each AnimalObject must carry an AnimalScript.
        if (scene.name == "Animals")
        {
            if (Animals.Count > 0)
            {
                foreach (var animal in Animals)
                {
                    foreach (var item in animal.AnimalObject.GetComponent<AnimalScript>().Parts)
                    {
                        item.SetActive(true);
                    }
                }
            }
        }
        else
        {
            if (Animals.Count > 0)
            {
                foreach (var animal in Animals)
                {
                    foreach (var item in animal.AnimalObject.GetComponent<AnimalScript>().Parts)
                    {
                        item.SetActive(false);
                    }
                }
            }

        }

        // Replays the grid steps once per InvenList entry. With seven entries the loop ends at X
        // 380, Y -180, MoveY 2, so the next entry lands in the third column of the second row.
        CurrentMoveOnX = 0;
        MoveY = 0;
        CurrentMoveOnY = 0;
        foreach (var gameObj in InvenList)
        {
            CurrentMoveOnX += 190;
            MoveY++;
            if (MoveY >= 5)
            {
                CurrentMoveOnY -= 180;
                MoveY = 0;
                CurrentMoveOnX = 0;
            }
        }
    }

}
