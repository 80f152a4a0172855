using UnityEngine;
using System.Collections;

/// <summary>
/// Bird agent. It flies at random while steering away from obstacles. After a randomized delay it
/// searches for a perch and flies straight to it. It then sits until the player comes within
/// startledRadius or an auto take-off timer ends.
/// </summary>
public class PerchingBehaviour : MonoBehaviour
{
    [Header("Flying")]
    public float speed = 10f;
    [Space(5)]
    public float rotationSpeed = 20000f;

    public LayerMask obstacleLayer;
    public float randomSteerStrength = 5f;
    public float randomSteerChangeInterval = 10f;
    [Header("Collisions")]

    public float collisionAvoidanceDistance = 10f;
    [Header("Perching")]
    public float flyTime = 12f;
    public float flyTimeRandomizer = 5f;

    [Space(5)]
    public float autoTakeOff = 15f;
    public float autoTakeOffRandomizer = 5f;

    [Space(5)]
    public float perchingSearchDistance = 10f;
    public float startledRadius = 5f;
    [Space(5)]
    public float perchingPointSnapDistance = 1.15f;
    [Header("Animations")]
    public Animator anim;

    private Vector3 velocity;
    private Vector3 randomSteerVector;
    private Vector3 targetRandomSteerVector;
    private float randomSteerTimer;
    private bool isPerching = false;
    private bool isSearching = false;
    private Coroutine autoTakeOffCoroutine;
    private GameObject targetPerchingPoint;
    private Vector3 LandingCoordinates = new Vector3();
    private Rigidbody rb;

    void Start()
    {

        // Time before searching is drawn uniformly from flyTime ± flyTimeRandomizer, which is 7 to
        // 17 seconds with the defaults.
        StartCoroutine(SearchForPerchingTimer(Random.Range(flyTime - flyTimeRandomizer, flyTime + flyTimeRandomizer)));
        anim.SetBool("flying", true);
        rb = GetComponent<Rigidbody>();

        velocity = transform.forward * speed;
        targetRandomSteerVector = GetRandomDirection() * randomSteerStrength;
        randomSteerVector = targetRandomSteerVector;
        randomSteerTimer = randomSteerChangeInterval;
    }

    void Update()
    {
        if (!isPerching)
        {
            // Once a target is chosen, random flight and searching stop and this branch runs every
            // frame until the bird snaps onto LandingCoordinates.
            if (targetPerchingPoint != null)
            {
                
                anim.SetBool("landing", true);
                anim.SetBool("flying", false);
                anim.SetBool("perched", false);
                NavigateToPerchingPoint();
            }
            else
            {
                // isSearching is raised by the timer coroutine and cleared on finding a perch, so
                // the overlap query runs every frame only inside that window.
                if (isSearching)
                {
                    SearchForPerchingPoint();
                    
                }
                FlyRandomly();
            }
        }
        else
        {
            //if the player is near
            if (IsPlayerNearby())
            {
                TakeOff(); // Take off when the player is nearby
            }
        }
    }

    void TakeOff()
    {
        anim.SetBool("flying", true);
        anim.SetBool("landing", false);
        anim.SetBool("perched", false);
        isPerching = false;
        // This perch's take-off timer ends here; the next perch starts its own.
        StopCoroutine(autoTakeOffCoroutine);
        // TakeOff is reached only while perched, and isPerching is only set while a target is
        // held.
        targetPerchingPoint.SetActive(true);
        targetPerchingPoint = null;
        // Restores the collisions that were turned off on landing.
        rb.detectCollisions = true;
        velocity = transform.forward * speed;
        StartCoroutine(SearchForPerchingTimer(Random.Range(flyTime - flyTimeRandomizer, flyTime + flyTimeRandomizer)));
    }

    void FlyRandomly()
    {
        randomSteerTimer -= Time.deltaTime;
        if (randomSteerTimer <= 0)
        {
            targetRandomSteerVector = GetRandomDirection() * randomSteerStrength;
            randomSteerTimer = randomSteerChangeInterval;
        }

        // The steer drifts toward its new target instead of jumping, closing about deltaTime/2 of
        // the remaining angle each frame.
        randomSteerVector = Vector3.Slerp(randomSteerVector, targetRandomSteerVector, Time.deltaTime * 0.5f);

        // Check for obstacles and apply avoidance
        Vector3 avoidanceVector = CollisionAvoidance();
        // The factor is either 0 or 1, so any hit at all cuts forward thrust to 20% and random
        // steering to 10%, with nothing in between.
        float obstacleProximityFactor = avoidanceVector.magnitude > 0 ? 1f : 0f;
        float forwardSpeedFactor = Mathf.Lerp(1f, 0.2f, obstacleProximityFactor);
        float steerStrengthFactor = Mathf.Lerp(1f, 0.1f, obstacleProximityFactor);

        velocity += transform.forward * speed * Time.deltaTime * forwardSpeedFactor;
        velocity += randomSteerVector * Time.deltaTime * steerStrengthFactor;
        velocity += avoidanceVector * Time.deltaTime;

        // Three terms are added every frame, and this keeps the total at or below speed.
        velocity = Vector3.ClampMagnitude(velocity, speed);

        // LookRotation needs a non-zero direction. Slerp clamps t to 1, so at the default
        // rotationSpeed of 20000 the bird faces its velocity at once each frame.
        if (velocity != Vector3.zero)
        {
            // Calculate the target rotation based on the velocity direction
            Quaternion targetRotation = Quaternion.LookRotation(velocity);

            // Smoothly interpolate between the current rotation and the target rotation
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        }

        transform.position += velocity * Time.deltaTime;
    }
    void NavigateToPerchingPoint()
    {
       
        // The approach is a straight line at full speed with no obstacle avoidance.
        Vector3 directionToPerchingPoint = (LandingCoordinates - transform.position).normalized;
        velocity = directionToPerchingPoint * speed;

        if (velocity != Vector3.zero)
        {
            // Calculate the target rotation based on the velocity direction
            Quaternion targetRotation = Quaternion.LookRotation(velocity);

            // Smoothly interpolate between the current rotation and the target rotation
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        }

        transform.position += velocity * Time.deltaTime;

        // Landing needs one frame's step (speed × deltaTime) to be under twice the snap distance.
        // At speed 10 and 1.15 that holds for frames under 0.23 s.
        if (Vector3.Distance(transform.position, LandingCoordinates) < perchingPointSnapDistance)
        {
            // Collisions stay off for the whole perch, and TakeOff turns them back on.
            rb.detectCollisions = false;
            rb.linearVelocity = Vector3.zero;
            anim.SetBool("flying", false);
            anim.SetBool("landing", false);
            isPerching = true;
            isSearching = false;
            // Yaw is random but pitch and roll are zeroed, so the bird stands upright whatever its
            // flight attitude was.
            transform.rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
            transform.position = LandingCoordinates;
            // With the defaults it takes off by itself after 10 to 20 seconds.
            autoTakeOffCoroutine = StartCoroutine(AutoTakeOffTimer(Random.Range(autoTakeOff - autoTakeOffRandomizer, autoTakeOff + autoTakeOffRandomizer)));

        }
    }

    /// <summary>
    /// Rays go forward, right, left, up and down, and each hit pushes away from its hit point. For
    /// hits beyond 0.1 units each push has length (speed / d) × (d / collisionAvoidanceDistance) =
    /// speed / collisionAvoidanceDistance, which is 1 with the defaults. The sum is then rescaled
    /// to speed, so only its direction counts.
    /// </summary>
    Vector3 CollisionAvoidance()
    {
        Vector3 avoidanceVector = Vector3.zero;

        Vector3[] directions = new Vector3[]
        {
        transform.forward,
        transform.right,
        -transform.right,
        transform.up,
        -transform.up
        };

        foreach (Vector3 dir in directions)
        {
            if (Physics.Raycast(transform.position, dir, out RaycastHit hit, collisionAvoidanceDistance, obstacleLayer))
            {
                Debug.DrawRay(transform.position, dir * hit.distance, Color.red / hit.distance); // Visualize the raycast
                float hitDistance = hit.distance;
                float distanceFactor = Mathf.Clamp01(hitDistance / collisionAvoidanceDistance); // Ensure the factor is between 0 and 1
                Vector3 obstacleAvoidance = (transform.position - hit.point).normalized * (speed / Mathf.Max(hitDistance, 0.1f)) * distanceFactor;
                avoidanceVector += obstacleAvoidance;
            }
        }

        if (avoidanceVector != Vector3.zero)
        {
            avoidanceVector = avoidanceVector.normalized * speed;
        }

        return avoidanceVector;
    }

/// <summary>
/// A point in the cube is normalized. A draw near the origin gives Vector3.zero, which means no
/// steering until the next change.
/// </summary>
Vector3 GetRandomDirection()
    {
        return new Vector3(
            Random.Range(-1f, 1f),
            Random.Range(-1f, 1f),
            Random.Range(-1f, 1f)
        ).normalized;
    }

    //the timer to actually start searching for a point
    IEnumerator SearchForPerchingTimer(float randomizedFlyTime)
    {
        yield return new WaitForSeconds(randomizedFlyTime);
       
        // The flag is only raised while still flying. A timer that ends during a perch does
        // nothing.
        if(!isPerching && !isSearching)
        {
            isSearching = true;
        }
    }

    IEnumerator AutoTakeOffTimer(float randomizedTakeOffTime)
    {
        yield return new WaitForSeconds(randomizedTakeOffTime);
        // Take-off happens only if the bird is still perched when the wait ends.
        if (isPerching)
        {
            TakeOff();
        }
    }

    //searches for a valid perching point
    void SearchForPerchingPoint()
    {
        // Any Default-layer collider in range is a candidate. The first one to pass every check
        // wins, so the order OverlapSphere returns decides.
        Collider[] nearbyColliders = Physics.OverlapSphere(transform.position, perchingSearchDistance);

        foreach (Collider collider in nearbyColliders)
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("Default"))
            {
                // Aims at the closest point on the bounding box. The ray must hit this same
                // collider first, so anything in between rejects it.
                Vector3 directionToCollider = (collider.ClosestPointOnBounds(transform.position) - transform.position).normalized;

                //check if the agent can see the point where he wants to land on
                if (Physics.Raycast(transform.position, directionToCollider, out RaycastHit hit, perchingSearchDistance) && hit.collider == collider)
                {
                    Vector3 closestPoint = hit.point;

                    //check if the point is at least 1 unit below the agent
                    //if found a valid point set the perching point to that
                    if (closestPoint.y + 1f < transform.position.y && CheckSlopeNormal(closestPoint) && CheckLandingClearance(closestPoint))
                    {
                        // The bird lands on the hit point, not on the object's pivot.
                        targetPerchingPoint = collider.gameObject;
                        LandingCoordinates = closestPoint;
                        isSearching = false;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Casts 10 cm down from 5 cm above the point and accepts only surfaces within 15 degrees of
    /// flat. Points on side faces usually have nothing beneath them and fail.
    /// </summary>
    bool CheckSlopeNormal(Vector3 point)
    {
        //after finding a perching point check that point if it meets requirements for the landing, check by doing another ray cast in that direction
        if (Physics.Raycast(point + Vector3.up * 0.05f, Vector3.down, out RaycastHit slopeHit, 0.1f))
        {
            float angle = Vector3.Angle(Vector3.up, slopeHit.normal);
            return angle <= 15;
        }
        //no surface found under the point, so it can't be landed on
        return false;

    }

    /// <summary>
    /// Checks seven spheres of radius 0.5. Their centres sit 0.5 above the point and 1 unit out, at
    /// 0°, 30° … 180° of yaw, which sweeps the half ring from +z through +x to -z. The query covers
    /// every layer.
    /// </summary>
    bool CheckLandingClearance(Vector3 point)
    {
        int sphereCount = 6;
        float sphereRadius = 1f;
        Vector3 initialOffset = point + Vector3.up * 0.5f; //this would be the bottom part of the bird sphere

        // Using <= gives sphereCount + 1 checks, so both ends of the half circle are tested.
        for (int i = 0; i <= sphereCount; i++)
        {
            //spreads the checks over a half circle around the point
            float angle = i * (180f / sphereCount);
            Vector3 direction = Quaternion.Euler(0, angle, 0) * Vector3.forward;

            //calculates the position of this check
            Vector3 spherePosition = initialOffset + direction * sphereRadius;

            //if anything overlaps this part of the space the bird needs, it doesn't fit there
            if (Physics.CheckSphere(spherePosition, 0.5f))
            {
                return false;
            }
        }

        return true;
    }

    bool IsPlayerNearby()
    {
        Collider[] nearbyColliders = Physics.OverlapSphere(transform.position, startledRadius);
        foreach (Collider collider in nearbyColliders)
        {
            // Only the tag of the collider itself is checked, not that of its parents.
            if (collider.CompareTag("MainPlayer"))
            {
                return true;
            }
        }
        return false;
    }


    void OnDrawGizmosSelected()
    {
        if (isPerching)
        {
            // Draw the startle reaction radius as a wireframe sphere
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, startledRadius);
        }
        else if(isSearching)
        {
            //neon green
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, perchingSearchDistance);
        }
        
    }
}
