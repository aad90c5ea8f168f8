/*
 * Item asset type for animal food, listed in Animals.PossibleFoods; it adds no fields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewFood", menuName = "Food")]
public class Food : Item
{
    
}
