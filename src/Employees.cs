/*
 * Item asset for an employee, adding a speed value, a level and a type.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewEmployee", menuName = "Employee")]
public class Employees : Item
{
    public int speed;
    public EmployeeLevel EmployeeLevel;
    public Type EmployeeType;

   
}
