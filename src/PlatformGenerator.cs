/*
 * Builds a chain of randomly chosen platform prefabs from a start point to an end point under a
 * new "Platform Path" object. Each step heads toward the end with random spread, is clamped to
 * maxXZDifference sideways and maxYDifference vertically, and is kept only if a capsule around it
 * hits nothing on blockingLayers. A run that stalls is destroyed, and GeneratePlatforms retries up
 * to maxRetries times, returning null if no run reaches the end.
 */
using UnityEngine;

public class PlatformGenerator : MonoBehaviour
{
    private float maxYDifference = 1.55f;
    
    private float maxXZDifference = 3.75f;
    
    private float checkRadius = 2;

    public LayerMask blockingLayers;
    
    public int maxAttempts = 750;
    public int maxRetries = 10;
    
    [System.Serializable]
    public struct Settings
    {
        public float maxYDifference;
        public float maxXZDifference;
        public float checkRadius;
    }

    /// <summary>
    /// Replaces the step limits and clearance radius, which affects only paths generated after the
    /// call.
    /// </summary>
    public void SetSettings(Settings settings)
    {
        maxYDifference = settings.maxYDifference;
        maxXZDifference = settings.maxXZDifference;
        checkRadius = settings.checkRadius;
    }

    public GameObject GeneratePlatforms(Vector3 start, Vector3 end, GameObject[] platformPrefabs)
    {
        for (int retry = 0; retry < maxRetries; retry++)
        {
            GameObject path = GeneratePath(start, end, platformPrefabs);
            if (path != null)
                return path;
        }
        Debug.LogWarning("Platform generation failed after multiple retries.");
        return null;
    }
    
    private GameObject GeneratePath(Vector3 start, Vector3 end, GameObject[] platformPrefabs)
    {
        Vector3 current = start;
        GameObject parent = new("Platform Path");
        
        int attempts = maxAttempts;
        int count = 0;
        
        // Spawn the first platform at the start position
        SpawnPlatform(platformPrefabs, current, parent.transform);

        // The post-decrement lets the loop run exactly maxAttempts times, and a rejected position
        // still uses up an attempt.
        while (Vector3.Distance(current, end) > 1f && attempts-- > 0)
        {
            Vector3 next = GetNextPosition(current, end);
            
            // Within half a step of the goal (1.875 with the default 3.75), the last platform is
            // placed exactly on end without the clearance test.
            if (Vector3.Distance(next, end) < maxXZDifference*0.5)
            {
                SpawnPlatform(platformPrefabs, end, parent.transform);
                return parent;
            }
            
            if (IsPositionValid(next, count))
            {
                current = next;
                count++;
                SpawnPlatform(platformPrefabs, next, parent.transform);
            }
        }

        if (Vector3.Distance(current, end) <= 1f)
            return parent;
        
        // Retry only if generation fails
        DestroyImmediate(parent);
        return null;
    }

    private Vector3 GetNextPosition(Vector3 current, Vector3 end)
    {
        Vector3 direction = (end - current).normalized;
        Vector3 randomOffset = new
        (
            Random.Range(-maxXZDifference, maxXZDifference),
            Random.Range(-maxYDifference, maxYDifference),
            Random.Range(-maxXZDifference, maxXZDifference)
        );

        // With the defaults, heading along +x from the origin, x spans 3.75 ± 5.625 before
        // clamping and ends in −1.875 to 3.75. y spreads ±2.325 and is clamped to ±1.55.
        Vector3 next = current + direction * maxXZDifference + randomOffset*1.5f;
        next.x = Mathf.Clamp(next.x, current.x - maxXZDifference, current.x + maxXZDifference);
        next.y = Mathf.Clamp(next.y, current.y - maxYDifference, current.y + maxYDifference);
        next.z = Mathf.Clamp(next.z, current.z - maxXZDifference, current.z + maxXZDifference);

        return next;
    }

    private bool IsPositionValid(Vector3 position, int count)
    {
        Vector3 topPoint = position + Vector3.up * 3;
        // For the first two accepted steps, only the space above the point is tested.
        Vector3 bottomPoint = count < 2 ? position : position + Vector3.down * 3;

        Collider[] colliders = Physics.OverlapCapsule(topPoint, bottomPoint, checkRadius, blockingLayers);
        return colliders.Length == 0;
    }

    private void SpawnPlatform(GameObject[] prefabs, Vector3 position, Transform parent)
    {
        Quaternion randomRotation = Quaternion.Euler(Random.Range(-3f, 3f), Random.Range(0f, 360f), Random.Range(-3f, 3f));
        Instantiate(prefabs[Random.Range(0, prefabs.Length)], position, randomRotation, parent);
    }
}
