/*
 * Item asset for a buildable object: build time, three status strings and a barn level.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewObject", menuName = "Object")]
public class Objects : Item
{
    public float BuildTime;
    public string BeforeBuildString;
    public string BuildingString;
    public string FailBuildString;
    public BarnLvl BarnLvl;
}
