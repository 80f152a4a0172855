/*
 * Leans this object from the player's rigidbody velocity while movement is not paused, and
 * otherwise eases it back to the rotation it had at Start, which Start caches along with the
 * movement component.
 */
using UnityEngine;

public class CameraLean : MonoBehaviour
{
    public Transform player;
    public float leanAmount = 10f;
    public float returnSpeed = 2f;
    public float smoothness = 0.1f;

    private PlayerMovement playerMovement;

    private Quaternion originalRotation;

    void Start()
    {
        playerMovement = player.GetComponent<PlayerMovement>();
        originalRotation = transform.localRotation;
    }

    void Update()
    {
        if (playerMovement != null && !playerMovement.Paused)
        {
            Vector3 playerVelocity = playerMovement.GetComponent<Rigidbody>().linearVelocity;

            // get rotation based on velocity
            float xRotation = -playerVelocity.z * leanAmount; 
            float zRotation = playerVelocity.x * leanAmount;  


            // Forward speed along z sets the pitch and sideways speed along x sets the roll; e.g.
            // velocity (1, 0, 2) with leanAmount 10 gives pitch -20 and roll 10 degrees.
            Quaternion targetRotation = Quaternion.Euler(xRotation, 0, zRotation);
            // The lean is applied on top of the starting rotation, and each frame covers the
            // fraction smoothness of the remaining angle.
            transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation * originalRotation, smoothness);
        }
        else
        {
            transform.localRotation = Quaternion.Slerp(transform.localRotation, originalRotation, returnSpeed * Time.deltaTime);
        }
    }
}
