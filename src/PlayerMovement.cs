using UnityEngine;
using UnityEngine.InputSystem;
using JetBrains.Annotations;

/// <summary>
/// Rigidbody controller. Input and look run in Update and forces in FixedUpdate. Walking moves
/// relative to orientation. Flying and climbing move relative to the camera, so pitch can lift the
/// player.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    public float walkSpeed = 3.25f;
    public float sprintSpeed = 5f;
    public float groundDrag = 2;
    public float floatingDrag = 1;

    public float addGravity = 30f;
    public float jumpForce = 20f;
    public float jumpCooldown = 0.25f;
    public float airMultiplier = 0.55f;
    [Header("Movement")]
    private float moveSpeed;
    private bool readyToJump;

    [Header("Crouching")]
    public float crouchSpeedModifier = 0.5f;

    [Header("Keybinds")]
    private InputAction moveAction;
    private InputAction lookAction;
    private InputAction jumpAction;
    private InputAction sprintAction;
    private InputAction crouchAction;

    [Header("Ground Check")]
    public float groundCheckRadius = 0.45f;
    public float groundCheckDistance = 0.2f;
    bool grounded;

    [Header("Slopes")]
    public float maxSlopeAngle = 40f;
    public float minSlopeAngle = 10f;
    RaycastHit slopeRaycastHit;

    float horizontalInput;
    float verticalInput;
    Vector3 moveDirection;

    Rigidbody rb;

    public bool Paused;

    [Header("Animations")]
    public Animator anim;

    public float sensitivity = 1f;
    [Header("Look")]
    public GameObject playerCam;
    public Transform orientation;
    float xRotation;
    float desiredX;

    public enum State
    {
        walking,
        flying,
        climbing
    }

    public State state;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        // These names must exist in the project-wide actions asset. FindAction returns null
        // otherwise, and UserInputs would then throw.
        moveAction = InputSystem.actions.FindAction("Move");
        lookAction = InputSystem.actions.FindAction("Look");
        jumpAction = InputSystem.actions.FindAction("Jump");
        sprintAction = InputSystem.actions.FindAction("Sprint");
        crouchAction = InputSystem.actions.FindAction("Crouch");

        // With rotation frozen physics never tips the body, and facing comes from orientation
        // alone.
        rb.freezeRotation = true;
        readyToJump = true;
    }

    void Update()
    {
        // While paused the inputs are not re-read, so FixedUpdate keeps applying the last move
        // values.
        if (!Paused)
        {
            Look();
            UserInputs();
        }
    }

    private void FixedUpdate()
    {
        // Runs first so this step's forces and drag use the current grounded value.
        GroundCheck();

        switch (state)
        {
            case State.walking:
                Walking();
                break;
            case State.flying:
                Flying();
                break;
            case State.climbing:
                Climbing();
                break;
        }
    }

    private void Walking()
    {
        anim.SetBool("jump", !grounded);
        // Velocity along the facing is divided by 15, so walking at 3.25 gives about 0.22.
        anim.SetFloat("vertical", Vector3.Dot(rb.linearVelocity, orientation.forward) / 15);
        anim.SetFloat("horizontal", Vector3.Dot(rb.linearVelocity, orientation.right) / 15);

        MovePlayer();
        if (grounded)
        {
            rb.linearDamping = groundDrag;
        }
        else
        {
            rb.linearDamping = floatingDrag;
        }
    }

    private void Flying()
    {
        anim.SetBool("jump", !grounded);
        anim.SetFloat("vertical", Vector3.Dot(rb.linearVelocity, orientation.forward) / 15);
        anim.SetFloat("horizontal", Vector3.Dot(rb.linearVelocity, orientation.right) / 15);

        FlyPlayer();
        rb.linearDamping = floatingDrag;
    }

    public void StartClimbing()
    {
        rb.useGravity = false;
        anim.SetBool("jump", true);
        // Gravity stays off until StopClimbing, and climbing moves relative to the camera with
        // ground drag.
        state = State.climbing;
    }
    public void StopClimbing()
    {
        rb.useGravity = true;
        state = State.walking;
    }
    private void Climbing()
    {
        anim.SetBool("jump", !grounded);
        anim.SetFloat("vertical", Vector3.Dot(rb.linearVelocity, orientation.forward) / 15);
        anim.SetFloat("horizontal", Vector3.Dot(rb.linearVelocity, orientation.right) / 15);

        FlyPlayer();
        rb.linearDamping = groundDrag;
    }

    private void UserInputs()
    {
        //movement keys
        Vector2 moveInput = moveAction.ReadValue<Vector2>();
        horizontalInput = moveInput.x;
        verticalInput = moveInput.y;

        //is it sprintin?!!?? wwooww
        if (sprintAction.IsPressed())
        {
            moveSpeed = sprintSpeed;
        }
        else
        {
            moveSpeed = walkSpeed;
        }

        //if ur crouching
        if (crouchAction.IsPressed())
        {
            moveSpeed *= crouchSpeedModifier; //crouching is slower
        }


        //just started crouching... make your hitbox smaller :OO
        if (crouchAction.triggered)
        {
            // Only the Y scale halves, on the press frame. GroundCheck reads this scale, so its
            // cast length drops from 0.7 to 0.45 with the defaults.
            transform.localScale = new Vector3(transform.localScale.x, 0.5f, transform.localScale.z);

            if (grounded)
            {
                rb.AddForce(Vector3.down * 0.002f, ForceMode.Impulse);
            }
        }

        //ur not crouching anymore D: make your hitbox normal..
        if (!crouchAction.IsPressed())
        {
            // Full height is restored on every frame the key is up.
            transform.localScale = new Vector3(transform.localScale.x, 1f, transform.localScale.z);
        }


        //if you are ready to jump (have NOT jumped yet, since it has a cooldown), and you press the space key. Jump!!!! WHEEEEEE
        if (jumpAction.triggered && readyToJump && grounded)
        {
            readyToJump = false;

            Jump();

            // readyToJump stays false for jumpCooldown seconds after each jump.
            Invoke(nameof(ResetJump), jumpCooldown); //start the jump cooldown
        }
    }

    private void Look()
    {
        Vector2 lookInput = lookAction.ReadValue<Vector2>();

        // Sensitivity is scaled down by 100, so a delta of 50 at sensitivity 1 turns 0.5 degrees.
        float mouseX = lookInput.x * (sensitivity / 100f);
        float mouseY = lookInput.y * (sensitivity / 100f);

        //clamp so looking above 90 degrees doesnt happen
        desiredX += mouseX;
        xRotation -= mouseY;
        // Only pitch is clamped, and yaw accumulates without bound.
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        playerCam.transform.localRotation = Quaternion.Euler(xRotation, desiredX, 0);
        // orientation takes yaw only, so walking stays horizontal while the camera pitches.
        orientation.transform.localRotation = Quaternion.Euler(0, desiredX, 0);
    }

    private void MovePlayer()
    {
        //calculate the movement direction by the orientation forward direction times the vertical input, plus the side to side direction and the horizontal input. Use Vector3.normalized so dividing the vertical and horizontal input (if applicable)
        moveDirection = (orientation.forward * verticalInput + orientation.right * horizontalInput).normalized;

        // This downward force is added on top of Rigidbody gravity and halved on slopes.
        // ForceMode.Force makes it depend on mass.
        float gravity = addGravity;

        //on slope
        if (OnSlope())
        {
            // Pushing along the slope plane makes input climb or descend the surface instead of
            // pressing into it.
            rb.AddForce(GetSlopeMoveDirection() * moveSpeed * 10, ForceMode.Acceleration);
            gravity = addGravity / 2;
        }

        //on ground movement
        else if (grounded)
        {
            rb.AddForce(moveDirection * moveSpeed * 10, ForceMode.Acceleration); //the x10 is just to make it move faster. The actual movemezzzzz
        }

        //in air movement
        else
        {
            rb.AddForce(moveDirection * moveSpeed * 10 * airMultiplier, ForceMode.Acceleration); //the x10 is just to make it move faster. The actual movemezzzzz
        }

        rb.AddForce(Vector3.down * gravity, ForceMode.Force); //gravity

        //if you are on a slope, dont add gravity on the plater since using gravity on a slope would make the player slide down
        rb.useGravity = !OnSlope();
    }

    private void FlyPlayer()
    {
        //calculate the movement direction by the orientation forward direction times the vertical input, plus the side to side direction and the horizontal input. Use Vector3.normalized so dividing the vertical and horizontal input (if applicable)
        moveDirection = (playerCam.transform.forward * verticalInput + playerCam.transform.right * horizontalInput).normalized;

        //on ground movement
        if (grounded)
        {
            rb.AddForce(moveDirection * moveSpeed * 10, ForceMode.Acceleration); //the x10 is just to make it move faster. The actual movemezzzzz
        }

        //in air movement
        else
        {
            rb.AddForce(moveDirection * moveSpeed * 10 * airMultiplier, ForceMode.Acceleration); //the x10 is just to make it move faster. The actual movemezzzzz
        }
    }

    private void Jump() //wahhh just jump :(
    {
        //reset the Y axis velocity. Why? you know how when you jump when falling your jumps lower than when you jump when you arent falling? this is why.
        rb.linearVelocity = new Vector3(rb.linearVelocity.x, 0f, rb.linearVelocity.z);

        //add the force upward by the jump force times the transform.up (make the player jump on the local Y!!!!) :OO and also Impulse make the force a one time burst
        rb.AddForce(transform.up * jumpForce, ForceMode.Impulse); //on peut sauter!
    }

    private void ResetJump()
    {
        readyToJump = true;
    }

    private bool OnSlope()
    {
        //cast downwards in a line (shooting a laser downwards) and see if he hit something
        if (Physics.Raycast(transform.position, Vector3.down, out slopeRaycastHit, 1.15f, -1, QueryTriggerInteraction.Ignore))
        {
            float angle = Vector3.Angle(Vector3.up, slopeRaycastHit.normal);
            return angle > minSlopeAngle && angle < maxSlopeAngle;
        }

        return false;
    }

    private Vector3 GetSlopeMoveDirection()
    {
        //projecting the movement direction on the slope
        return Vector3.ProjectOnPlane(moveDirection, slopeRaycastHit.normal).normalized;
    }
    private void GroundCheck()
    {
        float playerHeight = transform.localScale.y; //to get the height of the player;
        Vector3 origin = transform.position + Vector3.up * 0.01f; // + Vector3.up * 0.01f because the sphere might NOT detect if the player is EXACTLY on the ground, so we make the sphere raycast a little bit above the player [this part is usually fixed with very small decimal places]

        float sphereCheckDistance = (playerHeight / 2) + groundCheckDistance; //the distance that the sphere will go down. we usually want the ground check to be just a little bit below the player, so we use the player's size plus an offset, which is our ground check distance variable (small)

        //finally actually do the raycast
        grounded = Physics.SphereCast(origin, groundCheckRadius, Vector3.down, out RaycastHit hit, sphereCheckDistance, ~0, QueryTriggerInteraction.Ignore);
    }

    void OnDrawGizmosSelected()
    {
        float playerHeight = transform.localScale.y; //to get the height of the player;
        Vector3 origin = transform.position + Vector3.up * 0.01f; // + Vector3.up * 0.01f because the sphere might NOT detect if the player is EXACTLY on the ground, so we make the sphere raycast a little bit above the player [this part is usually fixed with very small decimal places]

        float sphereCheckDistance = (playerHeight / 2) + groundCheckDistance; //the distance that the sphere will go down. we usually want the ground check to be just a little bit below the player, so we use the player's size plus an offset, which is our ground check distance variable (small)


        // visualize the ground check sphere
        Gizmos.color = grounded ? Color.green : Color.red;
        // Must mirror GroundCheck to show the right sphere.
        Gizmos.DrawWireSphere(origin + Vector3.down * sphereCheckDistance, groundCheckRadius);
    }
}
