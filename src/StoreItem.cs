/*
 * Item asset for a shop entry, tagged with a storeItems category.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewStoreItem", menuName = "StoreItem")]
public class StoreItem : Item
{
    public storeItems storeObjects;
}
