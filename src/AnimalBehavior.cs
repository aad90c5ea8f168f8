/*
 * Base component that holds a target transform and a camera reference for animal subclasses.
 */
using UnityEngine;

public class AnimalBehavior : MonoBehaviour
{
    public Transform target;
    public Camera cam;
}
