/*
 * Item asset for a crop: stage prefabs and per-stage grow time used by CropMain, planting range,
 * sell item and genes.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCrop", menuName = "Crop")]
public class Crops : Item
{
    public List<GameObject> Prefabs;

    public float GrowTime;

    public int maxPlant;

    public int minPlant;

    public InventoryItems sellItem;

    public Genes Genes;
}
