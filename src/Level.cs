/// <summary>
/// Level of an animal, shown in the inventory and at the auction.
/// </summary>
public enum Level
{
    One, Two, Three
}
