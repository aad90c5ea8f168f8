/// <summary>
/// Area an Employees asset works in.
/// </summary>
public enum Type
{
    Animals, Fields
}
