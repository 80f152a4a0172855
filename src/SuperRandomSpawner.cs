/*
 * Spawns at most one prefab as a child of this object when SuperMapController walks a biome. A
 * chance roll may skip the spawn; otherwise the prefab comes from spawnPool if one is set, or at
 * random from prefabs. An optional random yaw is applied. Null is returned when nothing spawns,
 * which ends that branch of map generation.
 */
using Unity.Netcode;
using UnityEngine;

public class SuperRandomSpawner : MonoBehaviour
{
    [Range(0, 100)]
    public int chanceToSpawn = 100;

    [Header("Naive mode: direct prefab list")]
    public GameObject[] prefabs;

    [Header("Smart mode: use spawn pool")]
    public SuperSpawnPool spawnPool;

    [Header("Spawn behavior")]
    public bool randomOrientation = false;
    public float maxRandomOrientation = 360f;

    [Header("Biome to link the biomeLinker to (Leave null if don't need to sync BiomeActivables in this prefab with the previous biome)")]
    public SuperBiome previousBiome;

    [Header("BiomeLinker to link the previous biomeLinker to (Leave null if don't need to sync BiomeActivables in this prefab with the previous biomeLinker)")]
    public BiomeLinker previousBiomeLinker;

    [Header("platformPointLinker (Leave null if don't need to link the previous biome with a platform path)")]
    public GameObject platformPathLinkerStart;

    public GameObject SpawnRandom()
    {
        //check the chance
        if (chanceToSpawn != 100 && Random.Range(0, 100) >= chanceToSpawn)
        {
            return null;
        }

        // Choose prefab
        GameObject prefabToSpawn = null;

        // The pool, when set, takes precedence over the prefabs array.
        if (spawnPool != null)
        {
            prefabToSpawn = spawnPool.GetNextPrefab();
        }
        else if (prefabs != null && prefabs.Length > 0)
        {
            // The integer Range excludes its upper bound, so every prefab index can be chosen.
            prefabToSpawn = prefabs[Random.Range(0, prefabs.Length)];
        }

        if (prefabToSpawn == null)
        {
            return null;
        }

        // Instantiate
        GameObject spawnedObject;

        if (randomOrientation)
        {
            // Placed at the spawner's world position with a random yaw from 0 to
            // maxRandomOrientation degrees, 360 giving a full turn.
            spawnedObject = Instantiate(prefabToSpawn, transform.position, Quaternion.Euler(0, Random.Range(0, maxRandomOrientation), 0), gameObject.transform);
        }
        else
        {
            // Without the yaw, the prefab's own transform is applied relative to the spawner.
            spawnedObject = Instantiate(prefabToSpawn, gameObject.transform);
        }
        return spawnedObject;
    }
}
