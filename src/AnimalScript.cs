/*
 * Runs one placed animal each frame. It wanders to random NavMesh points unless working, turns to
 * face its direction of travel, and advances the clock in time until it reaches the asset's
 * ReadyTime and sets Ready. Outside code sets Fed to add feedBuffLength seconds to a countdown
 * shown on textMesh, and the clock runs twice as fast while that countdown lasts. Setting Worked
 * clears Ready and restarts the clock. The component is kept across scene loads.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;

public class AnimalScript : AnimalBehavior
{
    
    
    public TextMeshPro textMesh; 
    public List<GameObject> Parts;
    public bool Ready;
    public bool Worked;
    public  bool working;

   

    private float WorkTimer;

    public float time;

    public bool Fed;

    private bool BuffActive;

    private float FeedTimeRemaining;


    public Animals animal;

    public float wanderRadius;
    public float wanderTimer;

    private float timer;

    private NavMeshAgent navMeshAgent;
    
   

    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(this);
        Ready = false;
        Fed = false;
        FeedTimeRemaining = 0;
        BuffActive = false;
        navMeshAgent = GetComponent<NavMeshAgent>();

        // A random start staggers the first wander of animals that share the same wanderTimer.
        timer = Random.Range(0f, wanderTimer);
    }
    // Update is called once per frame
    void Update()
    {

        timer += Time.deltaTime;

        if (timer >= wanderTimer && working == false)
        {
            Wander();
            
        }
      

        if (animal.ReadyTime <= time)
        {
            Ready = true;
        }

        if (navMeshAgent.velocity.magnitude > 0.1f)
        {
            transform.rotation = Quaternion.LookRotation(navMeshAgent.velocity.normalized);
        }

        // Fed is consumed on the frame it is seen, so a feed during an active buff adds to the
        // time already left.
        if (Fed == true)
        {
             FeedTimeRemaining += animal.feedBuffLength;
            BuffActive = true;
            Fed = false;
        }

        if (BuffActive == true)
        {
            if (GUIThings.AtAnimalsStatic)
            {
                LookAtPlayer();
            }
          
            FeedTimeRemaining -= Time.deltaTime;

            // The cast truncates toward zero, so 3.7 seconds shows as 3.
            int FTR = (int)FeedTimeRemaining;

            textMesh.text = FTR.ToString();
           // This scaling cancels fast-forward. At timeScale 2, deltaTime is doubled, so halving
           // it keeps the unbuffed clock at real-time speed, and the buff always gives twice real
           // time. Example: a 0.02 s real frame at 2x gives deltaTime 0.04, which adds 0.04 when
           // buffed and 0.02 when not.
           if (Time.timeScale == 2f)
            {
                time += Time.deltaTime * 1f;
            }
            else
            {
                time += Time.deltaTime * 2f;

            }

        }
        else
        {
            if (Time.timeScale == 2f)
            {
                time += Time.deltaTime / 2f;
            }
            else
            {
                time += Time.deltaTime * 1f;
            }

            textMesh.text = string.Empty;
        }

        if (FeedTimeRemaining <= 0)
        {
            
            BuffActive = false;
           
        }

        if (Worked == true)
        {
            Debug.Log("worked");
            Ready = false;
            Worked = false;
           
            time = 0;
        }
    }

    public void LookAtPlayer()
    {
        target = GameObject.FindGameObjectWithTag("Main").transform;
        cam = FindObjectOfType<Camera>();

            textMesh.transform.LookAt(textMesh.transform.position + cam.transform.rotation * Vector3.forward, cam.transform.rotation * Vector3.up); 
        

    }

    void Wander()
    {
        // If no NavMesh point lies within wanderRadius of the random spot, the old destination
        // stays. The timer still resets, so the next try waits a full wanderTimer.
        if (NavMesh.SamplePosition(Random.insideUnitSphere * wanderRadius + transform.position, out NavMeshHit hit, wanderRadius, NavMesh.AllAreas))
        {
            navMeshAgent.SetDestination(hit.position);
        }

        timer = 0;
      
    }
}
