/// <summary>
/// Kind of animal an Animals asset describes.
/// </summary>
public enum Animal
{
    Cow, Sheep, Chicken
}
