/*
 * Component that holds a serialized Buildings asset reference and nothing else.
 */
using UnityEngine;

public class ScriptableFind : MonoBehaviour
{
  
    [SerializeField]
    Buildings buildingObject;


}
