/*
 * Snaps this object to the local player camera's position every frame and, when followRotation is
 * on, copies its local rotation either instantly or eased by delaySpeed times frame time.
 */
using UnityEngine;

public class FollowingLocalPlayer : MonoBehaviour
{
    public bool followRotation = true;
    private Transform localPlayerCameraTransform;
    public bool haveDelay;
    public float delaySpeed = 5f;

    private void Start()
    {
        // Start finds the camera once, so the game controller singleton's player must be set up
        // beforehand.
        localPlayerCameraTransform = Gamecontroller.Singleton.player.GetComponent<PlayerMovement>().playerCam.transform;
    }

    private void Update()
    {
        transform.position = localPlayerCameraTransform.position;

        if (followRotation)
        {
            if (!haveDelay)
            {
                transform.localRotation = localPlayerCameraTransform.localRotation;
            }
            else transform.localRotation = Quaternion.Slerp(transform.localRotation, localPlayerCameraTransform.localRotation, delaySpeed * Time.deltaTime);
        }
    }
}
