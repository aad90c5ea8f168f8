/// <summary>
/// Category of an InventoryItems asset.
/// </summary>
public enum InvObjects
{
    Milk, Wool, Egg, Crop
}
