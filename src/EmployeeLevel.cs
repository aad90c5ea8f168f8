/// <summary>
/// Level of an Employees asset.
/// </summary>
public enum EmployeeLevel
{
    One, Two, Three
}
