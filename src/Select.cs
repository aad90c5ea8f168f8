/*
 * Runs first-person interaction every frame by casting a ray from the screen centre to find what
 * the player faces. Holding E or Q adds to one shared hold timer and slider until an action
 * completes. At home, facing the barn offers a paid upgrade; WorkBarnAndGUIStuff then swaps the
 * barn prefab after a one-second delay and resets the view. Facing the exit opens a scene-move
 * menu. In the animal area the player can place inventory animals, collect work items, or feed
 * animals. Money, inventory, food and sell counts live on the gui reference.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.UI;
using DG.Tweening;

public class Select : MonoBehaviour
{
    public Camera cam;

    [SerializeField] LayerMask SelectBarnLayer;
    [SerializeField] LayerMask InsertLayer;
    [SerializeField] LayerMask MoveSceneLayer;

    public float pickupRange;

    /// <summary>
    /// Static, so the barn level is shared by every Select instance and survives scene reloads. It
    /// indexes CurrentBarn and must stay below its length.
    /// </summary>
    [SerializeField] static int CurrentBarnLevel;
    [SerializeField] GameObject CurrentBarnObj;
    /// <summary>
    /// Update refreshes this from CurrentBarn each frame while at home, so its cost is the price of
    /// upgrading from the current level.
    /// </summary>
    [SerializeField] Objects CurrentBarnObject;

    GameObject currentAnimal;
    Animals currentAnimalObject;

    public GameObject Prefab;

    public GameObject holdSlider;
    public Slider slider;

    public float holdTimeRequired;
    /// <summary>
    /// One timer is shared by the barn upgrade, animal insert, work, feed and the post-upgrade
    /// delay. Each completed or abandoned action resets it to zero, so progress doesn't carry from
    /// one action to another.
    /// </summary>
    private float holdTimer = 0f;

    /// <summary>
    /// True while E or Q is held. Several branches clear the slider and hold state only when this
    /// is false, so a hold isn't cut short when the ray briefly leaves its target.
    /// </summary>
    private bool doingStuff;

    public GameObject CameraObj;
    public Transform ResetPOVPosition;

    [SerializeField] GameObject MainObject;

    private int randomNumber;

    public GameObject PlaceUI;
    public GameObject Inventory;

    bool DeleteBarn = false;
    /// <summary>
    /// Set when the upgrade hold completes; WorkBarnAndGUIStuff then waits one second before
    /// swapping the barn.
    /// </summary>
    bool ReplaceBarn = false;
    public bool ReplaceBarnBool = false;

    /// <summary>
    /// Guards the exit prompt so that releasing E opens the move-scene menu only once, until the
    /// menu is closed again.
    /// </summary>
    public bool MoveScenesBarn = false;

    private bool spawnStuff;
    
    [SerializeField] Objects[] CurrentBarn;

    public TextMeshProUGUI HoverText;

    public GameObject MainBarn;

    public GUIThings gui;

    private AnimalScript behavior;

    public bool InsertObj;

    void Start()
    {
        // Paired with the removal in OnDestroy, so a destroyed Select isn't called on later loads.
        SceneManager.sceneLoaded += OnSceneLoaded;

        if (GUIThings.AtHomeStatic == false)
        {
            // Removes the barn assigned in the inspector when the player starts away from home.
            Destroy(CurrentBarnObj);
        }

        holdSlider.SetActive(false);

        ReplaceBarnBool = false;
        MoveScenesBarn = false;

        // A new barn is made for the saved level whatever the home flag says; Update destroys it
        // on the next frame if the player isn't at home.
        CurrentBarnObj = Instantiate(CurrentBarn[CurrentBarnLevel].Prefab,
            MainBarn.transform.position, MainBarn.transform.rotation);
        // Kept across scene loads. OnSceneLoaded and Update remove it whenever the home flag is
        // off.
        DontDestroyOnLoad(CurrentBarnObj);

        // Every object tagged BarnFirst except the first one the search returns is destroyed,
        // leaving a single one.
        var OtherBarn = GameObject.FindGameObjectsWithTag("BarnFirst");
        if (OtherBarn.Length > 1)
        {
            for (int i = 1; i < OtherBarn.Length; i++)
            {
                Destroy(OtherBarn[i]);
            }
        }
    }


    void Update()
    {
        // Selecting is skipped while ResetPOVBool is set, which is how a finished upgrade blocks
        // input during its one-second delay.
        if (gui.ResetPOVBool == false)
        {
            Selecting();
        }

        else if (doingStuff == false)
        {
            // With selection paused, the slider and text are cleared only if no E or Q hold was in
            // progress. doingStuff keeps its last value because only Selecting updates it.
            holdSlider.SetActive(false);
            HoverText.text = string.Empty;
        }

        GetReferences();

        // Runs every frame, even while Selecting is paused, so the upgrade delay keeps counting.
        WorkBarnAndGUIStuff();

        if (GUIThings.AtHomeStatic == false)
        {       
            Destroy(CurrentBarnObj);
        }

        else
        {
            // Keeps the cost check in Selecting tied to the current level.
            CurrentBarnObject = CurrentBarn[CurrentBarnLevel];
        }
        
        int buildIndex = SceneManager.GetActiveScene().buildIndex;

        // Hover text is always blank in build indices 3 and 5. This runs after Selecting, so it
        // overrides any prompt set this frame.
        if (buildIndex == 3 || buildIndex == 5)
        {
            HoverText.text = string.Empty;
        }

    }

    void OnSliderValueChanged(float Value)
    {
        // Progress is the elapsed hold time divided by the required time, clamped to 0..1. For
        // example, 1.5 s held against a 3 s requirement gives 0.5.
        slider.value = Mathf.Clamp01(holdTimer / Value);
    }

    void WorkBarnAndGUIStuff()
    {
        // Entered after a paid upgrade. ResetPOVBool was set alongside ReplaceBarn, so Selecting
        // no longer touches holdTimer and the timer measures a one-second delay here.
        if (ReplaceBarn == true)
        {
            holdTimer += Time.deltaTime;

            if (holdTimer >= 1)
            {
                ReplaceBarnBool = true;

                holdTimer = 0f;

                Destroy(CurrentBarnObj);
                // Reads CurrentBarnLevel + 1 before the increment; the upgrade prompt only appears
                // when that index exists.
                CurrentBarnObj = Instantiate(CurrentBarn[CurrentBarnLevel + 1].Prefab,
                    MainBarn.transform.position, CurrentBarn[CurrentBarnLevel + 1].Prefab.transform.rotation);
                CurrentBarnLevel++;

                // After the swap, the player body and the camera are placed at ResetPOVPosition.
                MainObject.transform.position = ResetPOVPosition.position;
                MainObject.transform.rotation = ResetPOVPosition.rotation;
                CameraObj.transform.rotation = ResetPOVPosition.rotation;

                // Cleared so the swap happens only once; ReplaceBarnBool stays set.
                ReplaceBarn = false;
                return;
            }
        }
    }

    void Selecting()
    {
        if (Input.GetKey(KeyCode.E) || Input.GetKey(KeyCode.Q))
        {
            doingStuff = true;
        }
        else
        {
            doingStuff = false;
        }

        if (cam == null)
        {
            // Falls back to any camera in the scene when none is assigned or the assigned one has
            // been destroyed.
            cam = FindObjectOfType<Camera>();
        }

        // Casts the ray from the screen centre; integer division picks the centre pixel.
        Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2));

        if (gui.MoveSceneActive == true)
        {
            // While the move-scene menu is open, any key press other than the left mouse button
            // closes it and calls gui.WorkMouseStartStuff.
            if (Input.anyKeyDown && !Input.GetKey(KeyCode.Mouse0))
            {
                gui.WorkMouseStartStuff();

                gui.MoveSceneActive = false;
                gui.GUIActive = false;
                MoveScenesBarn = false;
            }
        }
        
        // The last level has no next one to upgrade to.
        if (Physics.Raycast(ray, out RaycastHit hit, pickupRange, SelectBarnLayer)
            && GUIThings.AtHomeStatic == true && CurrentBarnLevel + 1 < CurrentBarn.Length)
        {
            // The cost is that of the current level, read from CurrentBarnObject, which Update
            // refreshes.
            if(gui.money >= CurrentBarnObject.cost)
            {
                HoverText.text = "Upgrade Barn: E";

                if (Input.GetKey(KeyCode.E))
                {
                    CurrentBarnObject = CurrentBarn[CurrentBarnLevel];

                    holdSlider.SetActive(true);
                    gui.GUIActive = true;

                    holdTimer += Time.deltaTime;
                    // Both the slider and the completion check use the first level's BuildTime,
                    // whatever the current level is.
                    OnSliderValueChanged(CurrentBarn[0].BuildTime);

                    HoverText.text = "Upgrading Barn";

                    if (holdTimer >= CurrentBarn[0].BuildTime)
                    {
                        holdTimer = 0f;

                        // Money is deducted only when the hold completes, so releasing E early
                        // costs nothing.
                        gui.money -= CurrentBarnObject.cost;

                        ReplaceBarn = true;
                        // Setting ResetPOVBool stops Update from calling Selecting, which hands
                        // control to WorkBarnAndGUIStuff.
                        gui.ResetPOVBool = true;
                    }
                }

                else
                {
                    // Releasing E resets progress, so an upgrade needs one continuous press.
                    holdTimer = 0f;
                    holdSlider.gameObject.SetActive(false);
                    gui.GUIActive = false;
                }
            }

            else if (Input.GetKey(KeyCode.E))
            {
                // Shown only while E is held; the slider and timer are left as they are.
                HoverText.text = "Not Enough Money";
               
            }

            else
            {
                holdTimer = 0f;
                holdSlider.gameObject.SetActive(false);
                gui.GUIActive = false;

                HoverText.text = string.Empty;

            }
        }

        else if (Physics.Raycast(ray, out _, pickupRange, MoveSceneLayer))
        {
            HoverText.text = "Exit: E";

            // GetKeyUp fires once on release, so a held E doesn't re-trigger the menu every frame.
            if (Input.GetKeyUp(KeyCode.E))
            {
                if (MoveScenesBarn == false)
                {
                    // Frees and shows the cursor so the player can click in the menu.
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;

                    gui.MoveSceneActive = true;
                    gui.GUIActive = true;

                    MoveScenesBarn = true;
                }
            }
        }

        else if (GUIThings.AtAnimalsStatic == false)
        {
            // Outside the animal area, facing nothing interactive clears any hold in progress.
            holdTimer = 0f;
            holdSlider.gameObject.SetActive(false);
            gui.GUIActive = false;

            HoverText.text = string.Empty;
            
        }

        if (GUIThings.AtAnimalsStatic == true)
        {
            string WorkStatus = string.Empty;
            string FeedStatus = string.Empty;

            string InsertStatus = string.Empty;

            // Both the insert check below and the placed-animal check further down read this
            // single hit.
            if (Physics.Raycast(ray, out RaycastHit hit3, pickupRange, InsertLayer)
            && GUIThings.AtAnimalsStatic == true)
            {
                // Colliders tagged Cow, Sheep or Chicken accept an inventory animal with the same
                // tag, and only when the inventory isn't empty.
                if ((hit3.collider.CompareTag("Cow") || hit3.collider.CompareTag("Sheep")
                   || hit3.collider.CompareTag("Chicken")) && gui.inventoryAnimals.Count > 0)
                {
                    Animals AnimalTarget = null;
                    List<Animals> TempList = new List<Animals>() { };

                    // Collects inventory animals whose tag matches the hit collider, and the first
                    // match is the one inserted. For example, with an inventory of Sheep, Cow,
                    // Cow, a Cow hit picks the first Cow.
                    foreach (Animals i in gui.inventoryAnimals)
                    {
                        if (i.tag == hit3.collider.tag)
                        {
                            TempList.Add(i);
                        }
                    }

                    if (TempList.Count > 0)
                    {
                        AnimalTarget = TempList[0];
                    }

                    if (AnimalTarget != null && AnimalTarget.tag == hit3.collider.tag && TempList.Count > 0)
                    {
                        InsertStatus = "Insert Animal: E";

                        if (Input.GetKey(KeyCode.E))
                        {
                            holdSlider.SetActive(true);
                            gui.GUIActive = true;

                            holdTimer += Time.deltaTime;
                            OnSliderValueChanged(holdTimeRequired);

                            InsertStatus = "Inserting Animal";

                            if (holdTimer >= holdTimeRequired)
                            {
                                // randomNumber falls in 1..4 because the int upper bound of
                                // Random.Range is exclusive. PossiblePens therefore needs at least
                                // five entries, and index 0 is never chosen.
                                GetRandomNumber();

                                currentAnimal = Instantiate(AnimalTarget.Prefab, AnimalTarget.PossiblePens[randomNumber].transform.position
                                                        , Quaternion.identity);
                                // Links the spawned object back to its data so later work and feed
                                // checks can read it through the collider's parent.
                                AnimalScript CheckScript = currentAnimal.GetComponent<AnimalScript>();

                                if(CheckScript != null)
                                {
                                    CheckScript.animal = AnimalTarget;
                                }

                                AnimalTarget.AnimalObject = currentAnimal;

                                // Moves the animal from the inventory to the placed list; removing
                                // by reference takes out that exact entry.
                                gui.Animals.Add(AnimalTarget);
                                gui.inventoryAnimals.Remove(AnimalTarget);

                                holdTimer = 0;

                                // Rebuilds the inventory panel so the inserted animal disappears
                                // from it.
                                WorkInventory();
                            }
                        }

                        else
                        {
                            holdTimer = 0;
                            gui.GUIActive = false;
                            holdSlider.SetActive(false);
                        }
                    }

                    else if (Input.GetKey(KeyCode.E))
                    {
                        // Reached when E is held and no inventory animal matches the tag.
                        InsertStatus = "You don't have this animal";
                    }

                    else
                    {
                        InsertStatus = string.Empty;
                    }
                }

                else if (doingStuff == false)
                {
                    // Facing an insert-layer object that isn't an insert target clears the hold
                    // only when no key is held, so a work or feed hold isn't interrupted.
                    holdTimer = 0f;
                    holdSlider.gameObject.SetActive(false);
                    gui.GUIActive = false;
                }

                else
                {
                    InsertStatus = string.Empty;
                }

                if (hit3.collider.CompareTag("AnimalCow") || hit3.collider.CompareTag("AnimalSheep")
                    || hit3.collider.CompareTag("AnimalChicken"))
                {
                    // Placed animals carry their AnimalScript on the collider's parent.
                    AnimalScript CheckScript = hit3.collider.transform.parent.GetComponent<AnimalScript>();

                    Food foodTarget = null;
                    List<Food> TempList = new List<Food>() { };

                    // Gathers the player's foods that this animal can eat. Every matching pair is
                    // added, so a food listed twice in foodList appears twice here.
                    foreach(Food i in CheckScript.animal.PossibleFoods)
                    {
                        foreach(Food j in gui.foodList)
                        {
                            if(i == j)
                            {
                                TempList.Add(j);
                            }
                        }
                    }

                    if (CheckScript != null)
                    {
                        if (CheckScript.Ready == true)
                        {
                            // Prompt texts and timings come from the animal's data, so each
                            // species can differ.
                            WorkStatus = CheckScript.animal.BeforeWorkMessage;

                            if (Input.GetKey(KeyCode.E))
                            {
                                gui.GUIActive = true;
                                // working stays true while E or Q is held and is cleared further
                                // down once both keys are released.
                                CheckScript.working = true;

                                holdSlider.SetActive(true);

                                holdTimer += Time.deltaTime;

                                OnSliderValueChanged(CheckScript.animal.WorkTime);

                                WorkStatus = CheckScript.animal.WorkMessage;

                                // On completion, one WorkItem is added to the sell counts, and the
                                // entry starts at 1 if it doesn't exist yet.
                                if (holdTimer >= CheckScript.animal.WorkTime)
                                {
                                    CheckScript.Worked = true;

                                    if(gui.sellIndex.ContainsKey(CheckScript.animal.WorkItem))
                                    {
                                        gui.sellIndex[CheckScript.animal.WorkItem]++;
                                    }

                                    else
                                    {
                                        gui.sellIndex.Add(CheckScript.animal.WorkItem, 1);
                                    }

                                    // Zeroes the animal's elapsed time, which the not-ready
                                    // message measures against ReadyTime.
                                    CheckScript.time = 0f;
                                    holdTimer = 0f;
                                    holdSlider.gameObject.SetActive(false);
                                }
                            }

                            else if (doingStuff == false)
                            {
                                holdTimer = 0f;
                                holdSlider.gameObject.SetActive(false);
                                gui.GUIActive = false;
                            }
                        }

                        else if (Input.GetKey(KeyCode.E))

                        {
                            // Remaining seconds are truncated: ReadyTime 30 and time 12.7 give
                            // 17.3, shown as 17.
                            WorkStatus = "Not Ready Yet: " + ((int)(CheckScript.animal.ReadyTime - CheckScript.time)).ToString();

                            holdTimer = 0f;
                            holdSlider.gameObject.SetActive(false);
                            gui.GUIActive = false;

                        }

                        else
                        {
                            WorkStatus = string.Empty;
                        }

                        if(TempList.Count > 0)
                        {
                            // Feeding always uses the first matching food.
                            foodTarget = TempList[0];
                        }

                        if(TempList.Count > 0)
                        {
                            FeedStatus = CheckScript.animal.BeforeFeedMessage;

                            if (Input.GetKey(KeyCode.Q))
                            {
                                gui.GUIActive = true;
                                CheckScript.working = true;

                                holdSlider.SetActive(true);

                                holdTimer += Time.deltaTime;

                                // Feeding is also timed with WorkTime and shares holdTimer with
                                // the work hold, so holding E and Q together on a ready animal
                                // advances the timer twice per frame.
                                OnSliderValueChanged(CheckScript.animal.WorkTime);

                                FeedStatus = CheckScript.animal.FeedMessage;

                                if (holdTimer >= CheckScript.animal.WorkTime)
                                {
                                    CheckScript.Fed = true;
                                    // Consumes one food; List.Remove drops the first entry equal
                                    // to foodTarget.
                                    gui.foodList.Remove(foodTarget);
                                    CheckScript.time = 0f;
                                    holdTimer = 0f;
                                    holdSlider.gameObject.SetActive(false);
                                }
                            }

                            else if (doingStuff == false)
                            {
                                holdTimer = 0f;
                                holdSlider.gameObject.SetActive(false);
                                gui.GUIActive = false;
                            }
                        }

                        else if (Input.GetKey(KeyCode.Q))
                        {
                            FeedStatus = "You don't have this type of food";

                            holdTimer = 0f;
                            holdSlider.gameObject.SetActive(false);
                            gui.GUIActive = false;

                        }

                        else
                        {
                            FeedStatus = string.Empty;
                        }

                        // The working flag is dropped as soon as neither key is held.
                        if (doingStuff == false)
                        {
                            CheckScript.working = false;
                        }
                    }
                }
                
                else if (doingStuff == false)
                {
                    holdTimer = 0f;
                    holdSlider.gameObject.SetActive(false);
                    gui.GUIActive = false;
                }

                else
                {
                    WorkStatus = string.Empty;
                    FeedStatus = string.Empty;
                }

                // An insert prompt takes priority while the insert layer is still under the ray.
                // Otherwise the work and feed prompts share the text, one per line when both are
                // present.
                if (InsertStatus != string.Empty &&
                    Physics.Raycast(ray, out _, pickupRange, InsertLayer))
                {
                    HoverText.text = InsertStatus;
                }

                else if (WorkStatus != string.Empty && FeedStatus != string.Empty)
                {
                    HoverText.text = WorkStatus + "\n" + FeedStatus;
                }

                else if (WorkStatus != string.Empty && FeedStatus == string.Empty)
                {
                    HoverText.text = WorkStatus;
                }

                else if (FeedStatus != string.Empty && WorkStatus == string.Empty)
                {
                    HoverText.text = FeedStatus;
                }

                else if (FeedStatus == string.Empty && WorkStatus == string.Empty &&
                    InsertStatus == string.Empty)
                {
                    HoverText.text = string.Empty;
                }
            }

            else
            {
                if (GUIThings.AtAnimalsStatic == true)
                {
                    // Not facing the insert layer clears any hold. The text is kept while the exit
                    // is in view, so its prompt set earlier in this method stays.
                    holdTimer = 0f;
                    holdSlider.gameObject.SetActive(false);
                    gui.GUIActive = false;

                    if (!Physics.Raycast(ray, out _, pickupRange, MoveSceneLayer))
                    {
                        HoverText.text = string.Empty;
                    }
                }

                else
                {
                    WorkStatus = string.Empty;
                    FeedStatus = string.Empty;
                    InsertStatus = string.Empty;
                }
            }

        }

        else
        {
            if (GUIThings.AtAnimalsStatic == true &&
               !Physics.Raycast(ray, out _, pickupRange, MoveSceneLayer))
            {
                holdTimer = 0f;
                holdSlider.gameObject.SetActive(false);
                gui.GUIActive = false;

                HoverText.text = string.Empty;

            }

            else if (GUIThings.AtAnimalsStatic == false &&
               doingStuff == false)
            {
                // Outside the animal area, hold state is cleared whenever neither key is held.
                holdTimer = 0f;
                holdSlider.gameObject.SetActive(false);
                gui.GUIActive = false;
            }
        }

    }

    void WorkInventory()
    {
        // Slots are laid out from PlaceUI's position, 190 units right per item, five per row, then
        // 180 units down. The sixth item lands at offset (0, -180).
        float x = 0f;
        float y = 0f;
        float Placement = 0f;

        // Old slot objects are destroyed and the list is emptied before rebuilding, so no slot is
        // duplicated.
        foreach (GameObject i in gui.InvenList)
        {
            Destroy(i);
        }

        gui.InvenList.Clear();

        foreach (Animals i in gui.inventoryAnimals)
        {
            Vector3 PlacementLocation = new Vector3(PlaceUI.transform.position.x + x, PlaceUI.transform.position.y + y, PlaceUI.transform.position.z);

            GameObject UI = Instantiate(Prefab);
            UI.transform.position = PlacementLocation;
            UI.transform.SetParent(Inventory.transform);

            // Find matches the prefab's child names exactly as written here.
            UI.transform.Find("Text (TMP)").GetComponent<TextMeshProUGUI>().text = i.Name;

            UI.transform.Find("Icon").GetComponent<Image>().sprite = i.Icon;

            UI.transform.Find("Text (TMP) (1)").GetComponent<TextMeshProUGUI>().text = "Lvl: " + i.Level.ToString();

            gui.InvenList.Add(UI);

            x += 190;
            Placement++;

            if (Placement >= 5)
            {
                y -= 180;
                Placement = 0;
                x = 0;
            }
        }
    }

    void GetRandomNumber()
    {
        randomNumber = Random.Range(1, 5);
    }

    void GetReferences()
    {
        // Called from Update, so this searches the scene for an AnimalScript every frame.
        behavior = FindObjectOfType<AnimalScript>();
    }

    private void OnDestroy()
    {
        // Unsubscribes so the static sceneLoaded event no longer refers to this destroyed object.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // The barn is DontDestroyOnLoad, so without this, leaving home would carry it into the new
        // scene.
        if (GUIThings.AtHomeStatic == false)
        {
            Destroy(CurrentBarnObj);
        }
    }
}
