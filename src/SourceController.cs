/*
 * Moves a first-person character on a CharacterController. Update reads mouse look and the
 * movement axes, and latches a jump press. FixedUpdate then updates a persistent velocity. It
 * accelerates toward the input direction up to walk, sprint or crouch speed, applies friction when
 * grounded with no input, adds gravity and projects onto slopes. It then moves the controller and
 * sets the animator parameters.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class SourceController : MonoBehaviour
{
    [Header("Movement")]
    public float walkSpeed = 3.25f;
    public float sprintSpeed = 5f;
    public float crouchSpeedModifier = 0.5f;
    public float groundAcceleration = 50f;
    public float airAcceleration = 15f;
    public float friction = 6f;
    public float jumpForce = 6.5f;
    public float gravity = 20f;
    public float stepOffset = 0.3f;

    [Header("Slope Handling")]
    public float maxSlopeAngle = 45f;

    [Header("Look")]
    public Transform playerCam;
    public Transform orientation;
    public float sensitivity = 50f;

    [Header("References")]
    public Animator anim;

    private CharacterController controller;
    private Vector3 velocity;
    private bool grounded;

    private float xRotation;
    private float desiredYRot;
    private float h, v;
    private bool jumpPressed;

    void Start()
    {
        controller = GetComponent<CharacterController>();
        controller.stepOffset = stepOffset;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    void Update()
    {
        Look();
        HandleInput();
    }

    void FixedUpdate()
    {
        HandleMovement();
    }

    void HandleInput()
    {
        h = Input.GetAxisRaw("Horizontal");
        v = Input.GetAxisRaw("Vertical");
        // Read each frame, used at the next physics step
        if (Input.GetKeyDown(KeyCode.Space))
            jumpPressed = true;
    }

    void Look()
    {
        float mouseX = Input.GetAxisRaw("Mouse X") * sensitivity * Time.deltaTime;
        float mouseY = Input.GetAxisRaw("Mouse Y") * sensitivity * Time.deltaTime;

        // Yaw builds up on the camera's own rotation and is copied to orientation, so movement
        // follows the camera's facing. Pitch lives separately in xRotation and is clamped between
        // straight up and straight down.
        float targetYRot = playerCam.transform.localRotation.eulerAngles.y + mouseX;

        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        playerCam.transform.localRotation = Quaternion.Euler(xRotation, targetYRot, 0);
        orientation.transform.localRotation = Quaternion.Euler(0, targetYRot, 0);

    }

    void HandleMovement()
    {
        grounded = controller.isGrounded;
        // A small downward speed keeps the controller pressed into the ground, so isGrounded stays
        // true on the next Move instead of velocity.y growing without limit.
        if (grounded && velocity.y < 0)
            velocity.y = -2f;

        Vector3 inputDir = (orientation.forward * v + orientation.right * h).normalized;
        float currentMaxSpeed = Input.GetKey(KeyCode.LeftShift) ? sprintSpeed : walkSpeed;
        if (Input.GetKey(KeyCode.LeftControl))
            currentMaxSpeed *= crouchSpeedModifier;

        // The latched press is cleared on every physics step, so a press made in the air is
        // dropped and not kept for landing.
        bool jumping = jumpPressed && grounded;
        jumpPressed = false;
        if (jumping)
            velocity.y = jumpForce;

        if (inputDir != Vector3.zero)
        {
            if (grounded)
                Accelerate(inputDir, currentMaxSpeed, groundAcceleration);
            else
                Accelerate(inputDir, currentMaxSpeed, airAcceleration);
        }
        else if (grounded)
        {
            ApplyFriction();
        }

        velocity.y -= gravity * Time.fixedDeltaTime;

        // Slope resolution, but not on the step that jumps off
        if (grounded && !jumping && OnSlope(out RaycastHit hit))
        {
            velocity = Vector3.ProjectOnPlane(velocity, hit.normal);
        }


        controller.Move(velocity * Time.fixedDeltaTime);

        if (anim)
        {
            anim.SetBool("jump", !grounded);
            anim.SetFloat("vertical", Vector3.Dot(velocity, orientation.forward) / currentMaxSpeed);
            anim.SetFloat("horizontal", Vector3.Dot(velocity, orientation.right) / currentMaxSpeed);
        }
    }

    void Accelerate(Vector3 wishDir, float maxSpeed, float accel)
    {
        // Only the speed missing along wishDir is added. At walkSpeed 3.25, moving at 2 along it
        // gives addSpeed 1.25. The step gain of 50 * 0.02 * 3.25 = 3.25 is capped to 1.25, and
        // speed off that axis is left alone.
        float projectedSpeed = Vector3.Dot(velocity, wishDir);
        float addSpeed = maxSpeed - projectedSpeed;
        if (addSpeed <= 0) return;

        float accelSpeed = accel * Time.deltaTime * maxSpeed;
        if (accelSpeed > addSpeed)
            accelSpeed = addSpeed;

        velocity += wishDir * accelSpeed;
    }

    void ApplyFriction()
    {
        Vector3 flatVel = new Vector3(velocity.x, 0, velocity.z);
        float speed = flatVel.magnitude;
        if (speed == 0) return;

        // At 4 m/s, friction 6 and a 0.02 s step, drop is 0.48, which leaves 3.52. Mathf.Max stops
        // the speed at zero instead of reversing it. Only x and z are scaled.
        float drop = speed * friction * Time.deltaTime;
        float newSpeed = Mathf.Max(speed - drop, 0);
        velocity.x *= newSpeed / speed;
        velocity.z *= newSpeed / speed;
    }

    bool OnSlope(out RaycastHit hit)
    {
        // Casts down from the transform to half the controller height plus 0.3. Tilts up to 0.1
        // degree count as flat, and anything steeper than maxSlopeAngle does not count as a slope.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, controller.height / 2 + 0.3f))
        {
            float angle = Vector3.Angle(Vector3.up, hit.normal);
            return angle > 0.1f && angle <= maxSlopeAngle;
        }
        return false;
    }

    void TryPushPhysicsObjects(Vector3 move)
    {
        if (Physics.Raycast(transform.position, move.normalized, out RaycastHit hit, controller.radius + 0.1f))
        {
            Rigidbody rb = hit.collider.attachedRigidbody;
            if (rb != null && !rb.isKinematic)
            {
                Vector3 pushDir = new Vector3(move.x, 0, move.z).normalized;
                rb.AddForce(pushDir * 3f, ForceMode.Impulse);
            }
        }
    }
}
