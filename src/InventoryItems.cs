/*
 * Item asset for inventory goods, with a category and a sell amount.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewInventoryObject", menuName = "InventoryObject")]
public class InventoryItems : Item
{
    public InvObjects InvObjects;
    
    public float SellAmount;
}
