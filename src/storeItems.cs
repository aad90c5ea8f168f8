/// <summary>
/// Category of a StoreItem asset.
/// </summary>
public enum storeItems
{
    Food, Seeds
}
