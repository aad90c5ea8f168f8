using System.Collections.Generic;
using UnityEngine;

public class WorkResetStuff : MonoBehaviour
{
    // List of objects to reset their transform
    public List<Transform> objectsToReset;

    // Dictionary to store the initial positions of objects
    private Dictionary<Transform, Vector3> initialPositions = new Dictionary<Transform, Vector3>();

    void Start()
    {
        StoreInitialPositions();
    }

    void StoreInitialPositions()
    {
        // Store the initial positions of objects
        foreach (var obj in objectsToReset)
        {
            // Only positions are stored, so rotation and scale are never restored.
            initialPositions[obj] = obj.position;
        }
    }

    // Method to reset the positions of objects in the list
    public void ResetAllPositions()
    {
        foreach (var obj in objectsToReset)
        {
            // Objects added to the list after Start have no stored position and are skipped.
            if (initialPositions.ContainsKey(obj))
            {
                obj.position = initialPositions[obj];
            }
        }
    }
}
