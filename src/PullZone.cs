/*
 * Each physics step, pulls the player toward this object while their distance lies strictly
 * between minRadius and maxRadius. The force grows linearly from zero at the inner radius to
 * pullStrength at the outer one. The player is looked up only once, in Start, so if no player
 * exists then the zone never acts.
 */
using UnityEngine;

public class PullZone : MonoBehaviour
{
    public float minRadius = 2f;
    public float maxRadius = 5f;
    public float pullStrength = 10f;

    private Transform playerTransform;
    private Rigidbody playerRigidbody;

    void OnDrawGizmosSelected()
    {
        // Wire spheres show the band in the editor when the object is selected.
        Gizmos.color = new Color(1f, 0f, 0f, 0.5f); // Red for min radius
        Gizmos.DrawWireSphere(transform.position, minRadius);

        Gizmos.color = new Color(0f, 1f, 0f, 0.5f); // Green for max radius
        Gizmos.DrawWireSphere(transform.position, maxRadius);
    }
    void Start()
    {
        if (Gamecontroller.Singleton.player!=null)
        {
            playerTransform = Gamecontroller.Singleton.player.transform;
            playerRigidbody = Gamecontroller.Singleton.player.GetComponent<Rigidbody>();
        }
    }

    void FixedUpdate()
    {
        if (playerTransform == null || playerRigidbody == null)
            return;

        Vector3 directionToCenter = transform.position - playerTransform.position;
        float distance = directionToCenter.magnitude;

        if (distance > minRadius && distance < maxRadius)
        {
            Vector3 forceDirection = directionToCenter.normalized;
            // For example, with min 2, max 5, strength 10 and distance 3.5, the force is 10 × 1.5
            // / 3 = 5. Exactly on either radius, or outside the band, no force is added.
            float strength = pullStrength * (distance - minRadius) / (maxRadius - minRadius);
            playerRigidbody.AddForce(forceDirection * strength, ForceMode.Force);
        }
    }
}
