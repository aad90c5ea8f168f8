using UnityEngine;

/// <summary>
/// Snaps the camera to camPosition each frame.
/// </summary>
public class MoveCamera : MonoBehaviour
{
    public Transform camPosition;

    // Update is called once per frame
    void Update()
    {
        transform.position = camPosition.position;
    }
}
