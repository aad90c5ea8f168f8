/*
 * Runs a timed auction of animals, one lot at a time, taken from the head of auctionRoster. The
 * player (OnButtonPress) and a looping AutoBetCoroutine each raise the price by 10 and restart an
 * 8-second timer, and the last bidder wins when the timer runs out. A won lot is paid for from
 * GUIThings and added to its inventory; a lost one is discarded. Either way the roster head is
 * removed and StartAgainCoroutine shows the next lot 2 seconds later, refilling the roster when it
 * empties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Auction : MonoBehaviour

{
    public GUIThings gui;
    ExtraUIStuff extra;
    /// <summary>
    /// Lots in order: index 0 is the lot on show and is removed when it closes, whether won or
    /// lost.
    /// </summary>
    [SerializeField] private List<Animals> auctionRoster;
    /// <summary>
    /// Pool that FillAuctionRoster draws from. A duplicate counts once toward the fill size but
    /// makes that animal likelier in each pick.
    /// </summary>
    [SerializeField] private List<Animals> possibleAuctionRoster;
    bool StartAuctions;
    bool winningBet;
    bool over;
    [SerializeField] bool beforeStart;
    bool beforeStartStarts;

    [SerializeField] bool startBetting;
    Quaternion Rotation;

    public GameObject HaveBetImage;
    public GameObject currentAnimalObject;

    bool spawnAnimal;
    bool FastForward;

    /// <summary>
    /// Price of the lot on show. It starts at the asset's cost, rises 10 per bid, and is taken from
    /// gui.money on a win.
    /// </summary>
    [SerializeField] float currentAnimalCost;
    [SerializeField] float animalRotateSpeed;
    public Animals currentAnimal;

    bool newAnimal;

    /// <summary>
    /// Scaled seconds since the last bid or close; the lot closes when this reaches 8.
    /// </summary>
    float timer;
    [SerializeField] TextMeshProUGUI nameText;
    [SerializeField] Image icon;
    [SerializeField] TextMeshProUGUI levelText;
    [SerializeField] TextMeshProUGUI costText;
    [SerializeField] TextMeshProUGUI lastText;
    [SerializeField] TextMeshProUGUI FFText;

    public GameObject MoveScenesGUI;

    bool getAnimal;
    bool loseAnimal;

    /// <summary>
    /// Set by OnButtonPress and turned into a 10 price rise by WorkAuction while the lot is open.
    /// </summary>
    bool betAnimal;
    public int maxAuctionRosterSize = 10;


    // Start is called before the first frame update
    void Start()
    {
        FastForward = false;
        // StartAuction spawns only while StartAuctions is false and spawnAnimal is true, then
        // clears spawnAnimal. The first lot therefore appears once, whether Update or
        // InitializeAuction reaches it first.
        StartCoroutine(InitializeAuction());
        spawnAnimal = true;
        
    }

    /// <summary>
    /// Spawns the roster head and resets every lot flag the way StartAuction does, but without its
    /// guard, and starts another AutoBetCoroutine.
    /// </summary>
    public void StartAgain()
    {
        currentAnimal = auctionRoster[0];
        currentAnimalObject = Instantiate(currentAnimal.AuctionPrefab, new Vector3(0 ,1.5f, 0), currentAnimal.AuctionPrefab.transform.rotation);
        DontDestroyOnLoad(currentAnimalObject);
        spawnAnimal = false;
        currentAnimalCost = currentAnimal != null? currentAnimal.cost : 0;
        loseAnimal = false;
        getAnimal = false;
        FastForward = false;
        winningBet = false;
        over = false;
        newAnimal = false;
        startBetting = true;
        GetReferences();
        StartAuctions = true;
        StartCoroutine(AutoBetCoroutine());
    }

    IEnumerator InitializeAuction()
    {
        yield return null;
       
        StartAuctions = false;
        
        StartAuction();
    }
    void StartAuction()
    {
        if (!StartAuctions && spawnAnimal)
        {
            currentAnimal = auctionRoster[0];
            currentAnimalObject = Instantiate(currentAnimal.AuctionPrefab, new Vector3(0, 1.5f, 0), currentAnimal.Prefab.transform.rotation);
            DontDestroyOnLoad(currentAnimalObject);

            spawnAnimal = false;
            currentAnimalCost = currentAnimal != null ? currentAnimal.cost : 0;
            loseAnimal = false;
            getAnimal = false;
            winningBet = false;
            over = false;
            newAnimal = false;
            startBetting = true;
            GetReferences();
            StartAuctions = true;
            StartCoroutine(AutoBetCoroutine());
        }


    }
    // Update is called once per frame
    void Update()
    {
        StartAuction();
              
        
        WorkAuction();
        timer += Time.deltaTime;
    }

    void WorkAuction()
    {
        WorkGUI();
        WorkRotateAnimal();

        // Every bid resets the timer, so a lot closes only after 8 seconds without a bid. The
        // timer uses scaled time, so fast-forward halves the real wait.
        if (timer >= 8)
        {
            over = true;
            startBetting = false;
            timer = 0;
           
        }
        
        
        
        // Bot bids clear winningBet, so the player wins only if their bid was the last one before
        // the close.
        if (winningBet && over == true)
        {
            getAnimal = true;
        }
        else if (!winningBet && over == true)
        {
            loseAnimal = true;
        }

        if (getAnimal)
        {
            Destroy(currentAnimalObject);
            gui.inventoryAnimals.Add(currentAnimal);
            gui.FilterInventory(currentAnimal);
            gui.money -= currentAnimalCost;
            auctionRoster.Remove(auctionRoster[0]);
            newAnimal = true;
            getAnimal = false;
        }
        if (loseAnimal)
        {
            Destroy(currentAnimalObject);
            auctionRoster.Remove(auctionRoster[0]);
            newAnimal = true;
            gui.AddToInventory = false;
            loseAnimal = false;
            
        }

        if (betAnimal && over == false)
        {
            currentAnimalCost += 10;
            betAnimal = false;
        }
        // newAnimal stays true until StartAgainCoroutine spawns the next lot, so this branch runs
        // on every frame of the 2-second gap. Only the first coroutine to wake finds newAnimal
        // still true and spawns the lot.
        if (auctionRoster.Count > 0 && newAnimal == true)
        {
            StartCoroutine(StartAgainCoroutine());
            
            return;
        }
        else if (auctionRoster.Count <= 0 && newAnimal == true)
        {
            FillAuctionRoster();
            // The next lot starts now, or the closed lot would be settled again next frame.
            StartCoroutine(StartAgainCoroutine());
        }
        
    }
    void WorkRotateAnimal()
    {
        if (over == false && startBetting == true && currentAnimalObject != null && FastForward == false)
        {
            // Spins the lot by animalRotateSpeed degrees per frame about Y while it is open, and
            // twice that under fast-forward.
            currentAnimalObject.transform.rotation *= Quaternion.Euler(0, animalRotateSpeed, 0);
        }
        else if (over == false && startBetting == true && currentAnimalObject != null && FastForward == true)
        {
            currentAnimalObject.transform.rotation *= Quaternion.Euler(0, animalRotateSpeed * 2, 0);
        }
        
    }

   
    /// <summary>
    /// Fills up to maxAuctionRosterSize, taking only animals that are not already in the roster,
    /// so it stops at the number of distinct possible animals.
    /// </summary>
    void FillAuctionRoster()
    {
        // Example: maxAuctionRosterSize 10 with 4 distinct possible animals gives size 4. An empty
        // pool gives 0 and adds nothing.
        int size = Mathf.Min(maxAuctionRosterSize, new HashSet<Animals>(possibleAuctionRoster).Count);
        while (auctionRoster.Count < size)
        {
            auctionRoster.Add(GetRandomAnimal());
        }
    }
    Animals GetRandomAnimal()
    {
        List<Animals> availableAnimals = new List<Animals>();

        
        foreach (Animals animal in possibleAuctionRoster)
        {
            if (!auctionRoster.Contains(animal))
            {
                availableAnimals.Add(animal);
            }
        }

        if (availableAnimals.Count == 0)
        {
            auctionRoster.Clear();

            FillAuctionRoster();

            return GetRandomAnimal();
        }

        availableAnimals.Sort((a, b) => a.Level.CompareTo(b.Level));

        return availableAnimals[Random.Range(0, availableAnimals.Count)];
    }
    void WorkGUI()
    {
        if (!startBetting)
        {
            // Shown after every close, won or lost; the other fields keep the closed lot's values.
            costText.text = "SOLD";
        }
        else
        {
            icon.sprite = currentAnimal.Icon;
            nameText.text = currentAnimal.Name;
            costText.text = "Cost: " + currentAnimalCost.ToString();
            levelText.text = "Current Level: " + currentAnimal.Level.ToString();
        }
        

        // While the player leads, FastForward is cleared and OnFFButtonPress is called. That
        // method cannot toggle during a lead, so every frame it sets timeScale to 1 and the label
        // to 1x.
        if (winningBet)
        {
            HaveBetImage.SetActive(true);
            FastForward = false;
            OnFFButtonPress();
        }
        else
        {
            HaveBetImage.SetActive(false);
        }

        // Counts down over the last 4 seconds: timer 4.0 shows 4, 6.3 shows 1, 7.5 shows 0.
        if (timer >= 4f && timer > 0)
        {
            lastText.text = Mathf.FloorToInt(-timer + 8).ToString();
        }
        else
        {
            lastText.text = string.Empty;
        }
      


        
    }

    public void OnButtonPress()
    {
        

        // Example: money 100 and price 90 allows a bid, since 100 ≥ 90 + 10. The lead and the
        // timer reset take effect at once; the price rise waits for the next WorkAuction.
        if (gui.money >= currentAnimalCost + 10f && startBetting)
        {
            betAnimal = true;
            winningBet = true;
            
            timer = 0;
        }
        
    }
    public void OnFFButtonPress()
    {
        if (winningBet == false)
        {
            // Toggling is blocked while the player leads, but the time scale below is applied on
            // every call either way.
            FastForward = !FastForward;
        }

        if (FastForward)
        {
            // Time.timeScale is global, so it also speeds this auction's timer and the
            // WaitForSeconds delays in both coroutines.
            Time.timeScale = 2f;
            FFText.text = "Speed: 2x";
           

        }
        else
        {
            Time.timeScale = 1f;
            FFText.text = "Speed: 1x";
           
        }
    }
    public void OnExitButtonPressed()
    {
        if (SceneManager.GetActiveScene().name == "Auction")
        {
            // The return stops the next check from undoing the toggle in the same call.
            if (gui.MoveSceneActive == false)
            {
                gui.MoveSceneActive = true;
                return;
            }
            if (gui.MoveSceneActive == true)
            {
                gui.MoveSceneActive = false;
            }
        }


        
        
    }

    IEnumerator AutoBetCoroutine()
    {
        

        while (true)
        {
            float randomTimeBeforeInitialBet = Random.Range(1f, 5f);
            yield return new WaitForSeconds(randomTimeBeforeInitialBet);    
            
            if (startBetting)
            {
                GameObject lot = currentAnimalObject;
                // Up to 40 over the base cost they bid after 1 to 5 seconds; up to 100 over, after
                // a further 2 to 10 seconds. A later bid is dropped once that lot has closed.
                if (currentAnimalCost <= currentAnimal.cost + 40)
                {
                    currentAnimalCost += 10;
                    // A bot bid takes the lead from the player and restarts the close timer.
                    winningBet = false;
                    timer = 0;

                    

                    
                }
                else if (currentAnimalCost <= currentAnimal.cost + 100)
                {

                    float randomTimeAfterInitialBet = Random.Range(2f, 10f);
                    yield return new WaitForSeconds(randomTimeAfterInitialBet);
                    if (!startBetting || lot != currentAnimalObject) continue;
                    currentAnimalCost += 10;
                    winningBet = false;
                    timer = 0;


                }
                else if (currentAnimalCost <= currentAnimal.cost + (currentAnimalCost * 2))
                {
                    float randomTimeAfterInitialBet = Random.Range(5f, 20f);
                    yield return new WaitForSeconds(randomTimeAfterInitialBet);
                    if (!startBetting || lot != currentAnimalObject) continue;
                    currentAnimalCost += 10;
                    winningBet = false;
                    timer = 0;

                }
            }
        }
    }

    public IEnumerator StartAgainCoroutine()
    {
        // The resets before the first yield run inside the StartCoroutine call, so over is already
        // false before WorkAuction could settle the closed lot again.
        while (newAnimal == true)
        {
            currentAnimal = auctionRoster[0];
            loseAnimal = false;
            getAnimal = false;
            over = false;
            // The timer is not reset here; it restarted at the close. A new lot therefore opens
            // with about 2 seconds already counted and closes after about 6 more unless someone
            // bids.
            yield return new WaitForSeconds(2);
            if (newAnimal == true)
            {
                currentAnimal = auctionRoster[0];
                currentAnimalObject = Instantiate(currentAnimal.AuctionPrefab, new Vector3(0, 1.5f, 0), currentAnimal.AuctionPrefab.transform.rotation);
                currentAnimalCost = currentAnimal.cost;
                startBetting = true;
                winningBet = false;
                newAnimal = false;

            }
        }
       
    }

    void GetReferences()
    {
        // GUIThings must sit on this same GameObject for inventory and money updates to work.
        gui = GetComponent<GUIThings>();
    }
}
