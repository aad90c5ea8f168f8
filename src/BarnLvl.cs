/// <summary>
/// Level of a barn Objects asset.
/// </summary>
public enum BarnLvl
{
    One, Two, Three
}
