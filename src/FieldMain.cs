/*
 * Component that marks a field with a tag string and whether the player owns it.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class FieldMain : MonoBehaviour
{
    public string tags;
    public bool ownField;

   

    
}
