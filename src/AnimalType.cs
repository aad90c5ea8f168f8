/// <summary>
/// Group an Animals asset belongs to.
/// </summary>
public enum AnimalType
{
    Livestock, Poultry
}
