/*
 * Drives a two-role farm vehicle, a planter and a combine, chosen by workString and matched
 * against the selected vehicle in currentTag. Each frame Update toggles child objects by scene,
 * refreshes button labels, moves the vehicle when its role is selected, and then reads the Y/Q/R/Z
 * keys in Switch. The planter casts rays down from UsingParts to place crop holders and takes
 * stock from the shared gui.seeds. The combine picks up an Attach-tagged header and harvests ready
 * crops whose tag matches the header's secondary tag, counting them in gui.sellIndex. UsingParts
 * is rebuilt by GetParts on start, on vehicle switch and on header pickup.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WorkFieldStuff : MonoBehaviour
{
    /// <summary>
    /// Units per second at full vertical input.
    /// </summary>
    public float moveSpeed;
    public float rotationSpeed;
    /// <summary>
    /// Dead zone for both axes; nothing moves unless the absolute vertical input is above it.
    /// </summary>
    public float drivingThreshold;
    public GameObject CombineAttachPoint;
    public GameObject CurrentAttach;
    /// <summary>
    /// Radius of the sphere around CombineAttachPoint that is searched for a header to pick up.
    /// </summary>
    public float PickUpHeaderRadius;
    /// <summary>
    /// Header object whose collider layers and gravity are switched in Update; while a header is
    /// carried, it is set to the Header-tagged object whose secondary tag matches CurrentAttach.
    /// </summary>
    public GameObject currentAttachObject;
    public GameObject ObjectParent;
    public Crops currentSeed;
    /// <summary>
    /// Position in gui.seeds' enumeration order; SetSeedText turns it into currentSeed with
    /// ElementAt.
    /// </summary>
    public int currentSeedNumber;
    public LayerMask groundLayer;
    /// <summary>
    /// Minimum seconds between two seeding rounds.
    /// </summary>
    public float spawnInterval;
    /// <summary>
    /// Radius around a ray hit in which an existing Dirt collider blocks planting.
    /// </summary>
    public float checkRadius;
    public GameObject SeedActivate;
    public Slider slider;
    public TextMeshProUGUI seedName;
    /// <summary>
    /// Objects whose Tags.tagString equals workString; each one is a ray origin for seeding or
    /// harvesting.
    /// </summary>
    List<GameObject> UsingParts = new List<GameObject>();
    bool VehicleOn;
    bool MachineOn;
    bool HeaderOn;
    /// <summary>
    /// Set true on frames where Movement did not try a header pickup, so the Z press that attaches
    /// a header is not also read in Switch as a drop in the same frame.
    /// </summary>
    bool HeaderExtra;
    public bool Disabled;
    /// <summary>
    /// Which vehicle is selected, "Planter" or "Combine"; Y flips it.
    /// </summary>
    string currentTag;
    /// <summary>
    /// Role of this instance; compared with currentTag so that only the selected vehicle moves and
    /// takes input.
    /// </summary>
    public string workString;
    public TextMeshProUGUI guiText;
    public GameObject guiTextObj;
    public GameObject MachineObj;
    public TextMeshProUGUI OnText;
    public TextMeshProUGUI UsingText;
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI HeaderTextPickup;
    private Transform originalTransform;
    private float lastSpawnTime;
    public Camera cam;
    public GUIThings gui;

    void Start()
    {
        originalTransform = gameObject.transform;
        VehicleOn = false;
        HeaderExtra = false;
        HeaderOn = false;
        MachineOn = false;
        // Must run before GetParts and the seed lookup below, because both read gui.
        GetReferences();
        GetParts();
        currentSeedNumber = 0;
        currentTag = "Planter";
        // Clears the header message at start.
        TextTimer(0,string.Empty,HeaderText);
        // Takes the first key in gui.seeds as the starting seed, the same entry ElementAt(0) gives
        // for currentSeedNumber 0; the return ends Start after that one key.
        if (gui.seeds.Count > 0)
        {
            foreach (var seed in gui.seeds.Keys)
            {
                currentSeed = seed;
                return;
            }
        }
    }
    void Update()
    {
        if(gameObject.transform.rotation == new Quaternion(0, -90, 0, 0))
        {
            gameObject.transform.position = originalTransform.position;
            gameObject.transform.rotation = originalTransform.rotation;
        }
        // When Disabled, every step below is skipped, including scene-based child activation.
        if (Disabled)
        {
            return; //turn off the controls
        }
        ActivateNewScene();
        if (VehicleOn)
        {
            OnText.text = "Turn Off";
            // Driving needs both the engine on and this instance's role being the selected
            // vehicle.
            if(workString == currentTag)
            {
                Movement();
            }
        }
        else
        {
            OnText.text = "Turn On";
        }
        // Runs after Movement so that HeaderExtra already reflects this frame's pickup attempt.
        Switch();
        if (workString == "Combine")
        {
            if (HeaderOn)
            {
                HeaderTextPickup.text = "Drop Header";
            }
            else
            {
                HeaderTextPickup.text = "Pickup Header";
            }
        }
        if (MachineOn)
        {
            switch (workString)
            {
                case "Planter":
                    UsingText.text = "Stop Seeding";
                    break;
                case "Combine":
                    UsingText.text = "Header Off";
                    break;
            }
        }
        if (!MachineOn)
        {
            switch (workString)
            {
                case "Planter":
                    UsingText.text = "Start Seeding";
                    break;
                case "Combine":
                    UsingText.text = "Header On";
                    break;
            }
        }
        // The machine's controls are shown only on the selected vehicle.
        if (workString == currentTag)
        {
            MachineObj.SetActive(true);
        }
        else
        {
            MachineObj.SetActive(false);
        }
        switch (workString)
        {

            case "Combine":
                if(currentAttachObject != null)
                {
                    // Bits 3 and 10 give the mask 8 + 1024 = 1032.
                    int layerMask = (1 << 3) | (1 << 10);
                    // While carried or in pickup range, the header ignores these layers and has no
                    // gravity so it can follow the attach point; otherwise it collides with them
                    // and falls.
                    if (HeaderOn || PickUpAbleHeader())
                    {
                        currentAttachObject.GetComponent<MeshCollider>().excludeLayers = layerMask;
                        currentAttachObject.GetComponent<MeshCollider>().includeLayers = 0;
                        CurrentAttach.GetComponent<Rigidbody>().useGravity = false;
                    }
                    else
                    {
                        currentAttachObject.GetComponent<MeshCollider>().includeLayers = layerMask;
                        currentAttachObject.GetComponent<MeshCollider>().excludeLayers = 0;
                        CurrentAttach.GetComponent<Rigidbody>().useGravity = true;
                    }
                }
                // Each frame with a header on, the attached object is snapped to the attach point,
                // and the first Header-tagged object with a matching secondary tag becomes
                // currentAttachObject.
                if (HeaderOn)
                {
                    CurrentAttach.transform.position = CombineAttachPoint.transform.position;
                    CurrentAttach.transform.rotation = CombineAttachPoint.transform.rotation;
                    GameObject[] allHeaders = GameObject.FindGameObjectsWithTag("Header");
                    foreach (GameObject header in allHeaders)
                    {
                        if(header.GetComponent<Tags>().tagStringSecondary == CurrentAttach.GetComponent<Tags>().tagStringSecondary)
                        {
                            currentAttachObject = header;
                            break;
                        }
                    }
                }
                break;
        }
    }
    /// <summary>
    /// For each Dirt-tagged object, sets all children of this object active when the scene's build
    /// index is 4 and inactive otherwise; with no Dirt objects, nothing changes.
    /// </summary>
    public void ActivateNewScene()
    {
        GameObject[] farmPlots = GameObject.FindGameObjectsWithTag("Dirt");
        Scene currentScene = SceneManager.GetActiveScene();
        foreach (GameObject plot in farmPlots)
         {
            if (currentScene.buildIndex == 4) // Build index of the scene where the children are active
            {
                   foreach (Transform child in gameObject.transform) // Activate children
                {
                    child.gameObject.SetActive(true);
                }
            }
            else // Disable if its not the correct scene
            {
                    foreach (Transform child in gameObject.transform) // Disable children
                    {
                    child.gameObject.SetActive(false);
                    }
            }
        }
    }
    void Movement()
    {
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");
        // A pickup is only tried while the combine has no header.
        if (workString == "Combine" && !HeaderOn)
        {
            TryPickUpHeader();
            HeaderExtra = false;
        }
        else
        {
            HeaderExtra = true;
        }
        // Example: with a threshold of 0.1, a vertical input of 0.05 neither moves nor turns the
        // vehicle.
        if (Mathf.Abs(vertical) > drivingThreshold)
        {
            // Move the vehicle forward or backward based on vertical input
            float movement = vertical * moveSpeed * Time.deltaTime;
            // Example: vertical 1, moveSpeed 5 and a 0.02 s frame move it 0.1 units along its
            // forward axis.
            Vector3 moveDirection = transform.forward * movement;
            transform.position += moveDirection;
            if (MachineOn)
            {
                // Example: with an interval of 0.5 and the last spawn at 3.0, a frame at 3.4
                // plants nothing and one at 3.5 plants. Planting only happens while driving
                // forward.
                if (Time.time - lastSpawnTime >= spawnInterval && vertical > 0 && workString == "Planter")
                {
                    SpawnSeeds();
                    lastSpawnTime = Time.time;
                }
                // Harvesting needs forward driving with the header attached and the machine on; Z
                // during it drops the header.
                if (workString == "Combine" && vertical > 0 && HeaderOn)
                {
                    DestroySeeds();
                    if (Input.GetKeyDown(KeyCode.Z))
                    {
                        HeaderOn = false;
                    }
                }
            }

            // Check if moving forward and turning left or right
            if (Mathf.Abs(horizontal) > drivingThreshold && vertical > 0)
            {
                // Rotate the vehicle left or right based on horizontal input
                float rotation = horizontal * rotationSpeed * Time.deltaTime;
                transform.Rotate(Vector3.up, rotation);
            }
            else if (vertical < 0)
            {
                // Reversing turns by the negated horizontal axis and does not check the horizontal
                // threshold.
                float rotation = -horizontal * rotationSpeed * Time.deltaTime;
                transform.Rotate(Vector3.up, rotation);
            }
        }
    }
    /// <summary>
    /// Maps the stock count onto 0..1 as a share of seedMax. For example, with a seedMax of 3600,
    /// 1800 seeds gives 0.5, and 3600 or more gives 1.
    /// </summary>
    void OnSliderValueChanged(float Value)
    {
        slider.value = Mathf.Clamp01(Value / gui.seedMax);
    }
    /// <summary>
    /// For each part, casts a ray down onto groundLayer and plants at the hit point unless a Dirt
    /// collider lies within checkRadius of it.
    /// </summary>
    void SpawnSeeds()
    {
        foreach (GameObject part in UsingParts)
        {
            RaycastHit hit;
            if (Physics.Raycast(part.transform.position, Vector3.down, out hit, Mathf.Infinity, groundLayer) && !IsOverlapping(hit.point) && gui.seeds.Count > 0)
            {
                // Each plant costs one seed of the current type and refreshes the label and
                // slider.
                if (gui.seeds[currentSeed] > 0)
                {
                    gui.seeds[currentSeed] -= 1;
                    SetSeedText();
                    // ObjectParent is the holder carrying CropMain; the first prefab of the seed
                    // is spawned as its child and linked as cropObject.
                    GameObject obj = Instantiate(ObjectParent, hit.point, Quaternion.identity);
                    obj.GetComponent<CropMain>().crop = currentSeed;
                    GameObject seed = Instantiate(currentSeed.Prefabs[0], hit.point, Quaternion.identity);
                    obj.GetComponent<CropMain>().cropObject = seed;
                    seed.transform.SetParent(obj.transform);
                }
                else
                {
                    // With no stock left, the count stays at zero and nothing is planted.
                    gui.seeds[currentSeed] = 0;
                }
            }
        }
    }
    /// <summary>
    /// Finds GrabTheAttach colliders near the attach point and climbs their parents to the first
    /// Attach-tagged ancestor. A Z press on that frame attaches it, records it as CurrentAttach and
    /// rebuilds UsingParts for the header.
    /// </summary>
    private void TryPickUpHeader()
    {
        Collider[] colliders = Physics.OverlapSphere(CombineAttachPoint.transform.position, PickUpHeaderRadius);
        foreach (var col in colliders)
        {
            if (col.CompareTag("GrabTheAttach"))
            {
                Transform colLocation = col.gameObject.transform.parent;
                while (!colLocation.gameObject.CompareTag("Attach"))
                {
                    colLocation = colLocation.gameObject.transform.parent;
                    continue;
                }
                if (colLocation.gameObject.CompareTag("Attach"))
                {
                    if (Input.GetKeyDown(KeyCode.Z))
                    {
                        HeaderOn = true;
                        CurrentAttach = colLocation.gameObject;
                        GetParts();
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Same search as TryPickUpHeader but without input. It only decides the header's physics
    /// state.
    /// </summary>
    private bool PickUpAbleHeader()
    {
        Collider[] colliders = Physics.OverlapSphere(CombineAttachPoint.transform.position, PickUpHeaderRadius);
        foreach (var col in colliders)
        {
            if (col.CompareTag("GrabTheAttach"))
            {
                Transform colLocation = col.gameObject.transform.parent;
                while (!colLocation.gameObject.CompareTag("Attach"))
                {
                    colLocation = colLocation.gameObject.transform.parent;
                    continue;
                }
                if (colLocation.gameObject.CompareTag("Attach"))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Casts a ray down from each part on all layers and harvests Dirt crops. CropMain is looked up
    /// on the hit collider or else on its parents.
    /// </summary>
    void DestroySeeds()
    {
        foreach (GameObject part in UsingParts)
        {
            RaycastHit hit;
            if (Physics.Raycast(part.transform.position, Vector3.down, out hit, Mathf.Infinity))
            {
                if (hit.collider.CompareTag("Dirt"))
                {
                    CropMain crop = hit.collider.GetComponent<CropMain>();
                    if (crop == null)
                    {
                        crop = hit.collider.GetComponentInParent<CropMain>();
                    }
                    // A crop is harvested only when it is ready and its tag equals the header's
                    // secondary tag.
                    if (crop.Ready == true && crop.crop.tag == CurrentAttach.GetComponent<Tags>().tagStringSecondary)
                    {
                        // Destroy takes effect at the end of the frame, so crop.crop is still
                        // readable below. Hiding it now keeps another part's ray from harvesting it
                        // again this frame.
                        crop.gameObject.SetActive(false);
                        Destroy(crop.gameObject);
                        // sellIndex counts harvested items by sellItem; the first harvest of an
                        // item adds it with a count of 1.
                        if (!gui.sellIndex.ContainsKey(crop.crop.sellItem))
                        {
                            gui.sellIndex.Add(crop.crop.sellItem, 1);
                        }
                        else
                        {
                            gui.sellIndex[crop.crop.sellItem] += 1;
                        }
                    }
                    else if (crop.crop.tag != CurrentAttach.GetComponent<Tags>().tagStringSecondary)
                    {
                        TextTimer(0,"Wrong Header",HeaderText);
                    }
                    else if(crop.Ready != true)
                    {
                        TextTimer(0, "Cannot Harvest Yet", HeaderText);
                    }
                }
                else
                {
                    // A ray that hits anything other than Dirt clears the header message.
                    TextTimer(0, null, HeaderText);
                }
            }
        }
    }
    /// <summary>
    /// Reads the vehicle keys each frame. The else-if makes one Y press flip currentTag once, after
    /// which the camera moves to the new vehicle's spot and the parts are rebuilt.
    /// </summary>
    void Switch()
    {
        //Change Vehicles Logic
        if(Input.GetKeyDown(KeyCode.Y) && currentTag != "Planter")
        {
            currentTag = "Planter";
            ResetVehicle();
            GetParts();
        }
        else if (currentTag == "Planter" && Input.GetKeyDown(KeyCode.Y))
        {
            currentTag = "Combine";
            ResetVehicle();
            GetParts();
        }
        //Start
        if(Input.GetKeyDown(KeyCode.Q))
        {
            // Q toggles the engine only when this instance's role is the selected vehicle.
            if (IsActiveRole("Planter"))
            {
                VehicleOn = !VehicleOn;
            }
            else if (IsActiveRole("Combine"))
            {
                VehicleOn = !VehicleOn;
            }
        }
        // R toggles the machine; the combine also needs a header attached.
        if (Input.GetKeyDown(KeyCode.R) && IsActiveRole("Planter"))
        {
            MachineOn = !MachineOn;
        }else if (Input.GetKeyDown(KeyCode.R)&& IsActiveRole("Combine") && HeaderOn)
        {
            MachineOn = !MachineOn;
        }

            //Picking Seeds
            if (currentTag == "Planter")
        {
            SeedActivate.SetActive(true);
        }
        else
        {
            SeedActivate.SetActive(false);
        }
        //Picking seeds for planter
        if (Input.GetKeyDown(KeyCode.Z) && IsActiveRole("Planter"))
        {
            // Z cycles through the seed types and wraps around; with 3 types the index goes 0, 1,
            // 2, 0.
            if (gui.seeds.Count > 0)
            {
                if(currentSeedNumber >= gui.seeds.Count - 1)
                {
                    currentSeedNumber = 0;
                }
                else
                {
                    currentSeedNumber += 1;
                }
                SetSeedText();
            }
        } //Turning header off for combine
        else if(Input.GetKeyDown(KeyCode.Z) && IsActiveRole("Combine") && HeaderOn && HeaderExtra)
        {
            HeaderExtra = false;
            HeaderOn = false;
        }
    }
     
    /// <summary>
    /// True only when both this instance's role and the selected vehicle equal cTag.
    /// </summary>
    bool IsActiveRole(string cTag)
    {
        if(workString == cTag && currentTag == cTag)
        {
            return true;
        }
        return false;
    }
    void SetSeedText()
    {
        // Picks the entry at currentSeedNumber in dictionary order and shows "Name: count",
        // scaling the slider by gui.seedMax.
        currentSeed = gui.seeds.ElementAt(currentSeedNumber).Key;
        seedName.text = currentSeed.Name + ": " + gui.seeds[currentSeed].ToString();
        OnSliderValueChanged(gui.seeds[currentSeed]);
    }
    /// <summary>
    /// Parents the camera to each Respawn spot whose FieldD.tags equals currentTag and zeroes its
    /// local pose; if several match, the last one found wins.
    /// </summary>
    void ResetVehicle()
    {
        GameObject[] spots = GameObject.FindGameObjectsWithTag("Respawn");
        foreach (var spot in spots)
        {
            if (spot.GetComponent<FieldD>().tags == currentTag)
            {
                cam.transform.SetParent(spot.transform);
                cam.transform.localPosition = Vector3.zero;
                cam.transform.localRotation = Quaternion.identity;
            }
        }
    }
    bool IsOverlapping(Vector3 position)
    {
        Collider[] colliders = Physics.OverlapSphere(position, checkRadius);
        foreach (var item in colliders)
        {
            if (item.CompareTag("Dirt"))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Rebuilds UsingParts from every Tags script in the scene. A combine with a header needs both
    /// tagString equal to workString and a matching secondary tag; in every other case, tagString
    /// alone decides. The Contains checks keep each object from being added twice.
    /// </summary>
    void GetParts()
    {
        UsingParts.Clear();
        Tags[] tagScripts = FindObjectsOfType<Tags>();
        foreach (var scripts in tagScripts)
        {
            GameObject obj = scripts.gameObject;
            if (IsActiveRole("Combine") && !UsingParts.Contains(obj) && HeaderOn)
            {
                if (scripts.tagStringSecondary == CurrentAttach.GetComponent<Tags>().tagStringSecondary && scripts.tagString == workString)
                {
                    UsingParts.Add(obj);
                }
            }
            else if (scripts.tagString == workString && !UsingParts.Contains(obj))
            {
                UsingParts.Add(obj);
            }
        }
    }
    /// <summary>
    /// Writes text into the label when one is given; every call here passes 0 for time.
    /// </summary>
    void TextTimer(float time, string text, TextMeshProUGUI textObj)
    {
        if (textObj != null)
        {
            textObj.text = text;
        }
        time += Time.deltaTime;
        if(time >= 1)
        {
            time = 0;
            textObj.text = string.Empty;
        }
    }
    void GetReferences()
    {
        // First GUIThings in the scene; it holds the shared seeds, seedMax and sellIndex.
        gui = FindObjectOfType<GUIThings>();
    }
}
