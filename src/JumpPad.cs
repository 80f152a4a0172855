using UnityEngine;

public class JumpPad : MonoBehaviour
{
    // A cinematic turns the pad on.
    public bool isActive = false;
    public float jumpForce = 40f;

    private void OnTriggerEnter(Collider other)
    {
        if (!isActive || !other.CompareTag("MainPlayer"))
            return;

        // As PlayerMovement.Jump: the vertical speed is dropped, then one burst upward.
        Rigidbody rb = other.attachedRigidbody;
        rb.linearVelocity = new Vector3(rb.linearVelocity.x, 0f, rb.linearVelocity.z);
        rb.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
    }
}
