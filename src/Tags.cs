/*
 * Component that carries a primary and a secondary tag string for its object.
 */
using UnityEngine;

public class Tags : MonoBehaviour
{

    public string tagString;
    public string tagStringSecondary;
}
