/*
 * Item subtype for buildings that adds no fields of its own.
 */
using UnityEngine;

public class Buildings : Item
{
    
}
