/*
 * Mouse look for a first-person camera. Raw mouse axes, scaled by frame time and the static
 * sensitivities, build up yaw and pitch, which are applied to this transform and to orientation.
 * Input is ignored while a GUIThings panel or Select's barn scene move is active, and the cursor
 * is locked and hidden at start.
 */
using UnityEngine;

public class CamLook : MonoBehaviour
{
    GUIThings gui;
    Select select;
    public static float sensX;
    public static float sensY;

    public Transform orientation;

    float xRotation;
    float yRotation;

    // Start is called before the first frame update
    void Start()
    {
        GetReferences();

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (gui.GUIActive == false && select.MoveScenesBarn == false)
        {
            float mouseX = Input.GetAxisRaw("MouseX") * Time.deltaTime * sensX;
            float mouseY = Input.GetAxisRaw("MouseY") * Time.deltaTime * sensY;

            yRotation += mouseX;
            xRotation -= mouseY;

            // Pitch is clamped to ±90 degrees so the view cannot flip over; yaw is unbounded.
            xRotation = Mathf.Clamp(xRotation, -90f, 90f);
        }
        

        // Resets both angles to zero and skips applying them this frame; the zeroed view shows
        // once the condition clears.
        if (select.ReplaceBarnBool && gui.GUIActive)
        {
            xRotation = 0;
            yRotation = 0;
            return;
        }

        transform.rotation = Quaternion.Euler(xRotation, yRotation, 0);
        orientation.rotation = Quaternion.Euler(xRotation, yRotation, 0);
    }
    void GetReferences()
    {
        gui = FindObjectOfType<GUIThings>();
        select = FindObjectOfType<Select>();
    }
}
