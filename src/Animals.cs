/*
 * ScriptableObject asset that describes an animal species: allowed pens and foods, UI messages,
 * prefabs for field, auction and inventory, timings and prices. AnimalScript reads ReadyTime and
 * feedBuffLength from it, and Auction reads AuctionPrefab, cost and Level.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewAnimal", menuName = "Animal")]
public class Animals : Item
{
    public List<GameObject> PossiblePens = new List<GameObject>();
    public List<Food> PossibleFoods = new List<Food>();
    public string WorkMessage;
    public string BeforeWorkMessage;
    public string BeforeFeedMessage;
    public string FeedMessage;
    /// <summary>
    /// Seconds added to an AnimalScript's feed countdown for each feeding.
    /// </summary>
    public int feedBuffLength;
    public GameObject AnimalObject;
    public GameObject AuctionPrefab;
    public GameObject InventoryObject;
    public float ReadyTime;
    public float WorkTime;
    public int SellPrice;
    public InventoryItems WorkItem;
    public Animal Animal;
    public Level Level;
    public AnimalType Type;


   

    
}
