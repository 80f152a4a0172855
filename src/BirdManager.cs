/*
 * Spawns a batch of bird prefabs around a zone's centre, each with a random position, yaw and
 * size, and parents them all under one new container object. The serializable zone only holds
 * settings, which the static spawn method reads without changing. It returns the container so the
 * caller can move or remove the whole flock as one object.
 */
using UnityEngine;

public class BirdManager : MonoBehaviour
{
    [System.Serializable]
    public class BirdZone
    {
        public GameObject[] birdPrefabs;
        public Vector3 spawnPoint;
        public int numberOfBirds = 10;
        public float minRandomSize = 0.8f;
        public float maxRandomSize = 1.2f;
        public Vector3 spawnBounds = new Vector3(10, 10, 10);
    }

    public static GameObject SpawnBirds(BirdZone birdZone)
    {
        GameObject birdsContainer = new GameObject("Birds container");

        for (int i = 0; i < birdZone.numberOfBirds; i++)
        {
            // Each axis is drawn uniformly within spawnBounds on either side of spawnPoint, so
            // spawnBounds is a half-extent: bounds (10,10,10) around (0,5,0) give y between -5 and
            // 15.
            Vector3 spawnPos = new Vector3(
                Random.Range(-birdZone.spawnBounds.x + birdZone.spawnPoint.x, birdZone.spawnBounds.x + birdZone.spawnPoint.x),
                Random.Range(-birdZone.spawnBounds.y + birdZone.spawnPoint.y, birdZone.spawnBounds.y + birdZone.spawnPoint.y),
                Random.Range(-birdZone.spawnBounds.z + birdZone.spawnPoint.z, birdZone.spawnBounds.z + birdZone.spawnPoint.z)
            );
            // The integer overload of Random.Range excludes its upper bound, so yaw is a whole
            // degree from 0 to 359, and pitch and roll stay 0.
            Quaternion spawnRandomRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);

            // Each bird picks a prefab uniformly from the array, so an empty birdPrefabs array
            // throws here whenever numberOfBirds is above zero.
            GameObject bird = Instantiate(birdZone.birdPrefabs[Random.Range(0, birdZone.birdPrefabs.Length)], spawnPos, spawnRandomRotation);
            bird.transform.SetParent(birdsContainer.transform);
            // This multiplies the prefab's own scale rather than replacing it, so a prefab at
            // scale 2 with a factor of 1.2 ends at 2.4.
            bird.transform.localScale *= Random.Range(birdZone.minRandomSize, birdZone.maxRandomSize);
        }

        return birdsContainer;
    }
}
