/*
 * Moves a Rigidbody player relative to the camera's heading. Update reads raw horizontal and
 * vertical axes and raycasts 0.5 units down against Ground to pick the drag. FixedUpdate, unless a
 * GUIThings panel or Select's barn scene move is active, pushes the body along the flattened
 * camera forward and right and caps horizontal speed at MoveSpeed.
 */
using UnityEngine;

public class Movement : MonoBehaviour
{
    GUIThings gui;
    Select select;
    public float MoveSpeed;

    public LayerMask Ground;

    public float groundDrag;

    private float horizontalInput;
    private float verticalInput;

    private Vector3 moveDirection;

    Rigidbody rb;

    private bool Grounded;

    // Start is called before the first frame update
    void Start()
    {
        GetReferences();
        // Freezing rotation keeps physics torque from tipping the player over.
        rb.freezeRotation = true;
    }

    // Update is called once per frame
    void Update()
    {
        inputs();
        CheckGrounded();
    }
    private void FixedUpdate()
    {
        if (!gui.GUIActive && !select.MoveScenesBarn)
        {
            MovePlayer();
        }

    }
    void CheckGrounded()
    {
        Grounded = Physics.Raycast(transform.position, Vector3.down, 0.5f, Ground);

        if (Grounded)
        {
            rb.drag = groundDrag;

        }
        else
        {
            rb.drag = 5;

        }

    }

    void inputs()
    {
        horizontalInput = Input.GetAxisRaw("Horizontal");
        verticalInput = Input.GetAxisRaw("Vertical");



    }

    private void MovePlayer()
    {

        Vector3 cameraForward = Camera.main.transform.forward;

        // Dropping the vertical part removes camera pitch, so looking down does not slow forward
        // movement.
        cameraForward.y = 0;
        cameraForward.Normalize();

        moveDirection = cameraForward * verticalInput + Camera.main.transform.right * horizontalInput;
        rb.AddForce(moveDirection.normalized * MoveSpeed  * 10, ForceMode.Force);

        Vector3 flatVelocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);

        // Example: MoveSpeed 5 and flat velocity (6, 0, 8) of magnitude 10 are cut to (3, 0, 4);
        // the vertical velocity is kept.
        if (flatVelocity.magnitude > MoveSpeed)
        {
            Vector3 limitedVelocity = flatVelocity.normalized * MoveSpeed;
            rb.velocity = new Vector3(limitedVelocity.x, rb.velocity.y, limitedVelocity.z);
        }
    }

    void GetReferences()
    {
        rb = GetComponent<Rigidbody>();
        gui = FindObjectOfType<GUIThings>();
        select = FindObjectOfType<Select>();
    }
    
 
}
