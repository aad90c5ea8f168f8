/*
 * Base ScriptableObject for game assets: name, prefab, cost, two tags and an icon.
 */
using UnityEngine;

public class Item : ScriptableObject
{
    public string Name;
    public GameObject Prefab;
    public float cost;
    public new string tag;
    public string secondaryTag;
    public Sprite Icon;
}
