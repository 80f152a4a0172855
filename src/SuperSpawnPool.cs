/*
 * A reusable asset of weighted prefab entries that hands out one prefab per call. Heavier entries
 * are picked more often, and an entry is retired once it reaches its spawn cap. Spawn counts live
 * on the entries inside the asset, so ResetPool, or the static ResetAllPools over every enabled
 * pool, has to run before the first GetNextPrefab: it zeroes the counts and builds
 * availableEntries, which is null until then.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SuperSpawnEntry
{
    public List<GameObject> prefabVariants;
    public float weight = 1f;
    public int maxSpawns = 0; // 0 = infinite
    public bool mandatory = false;

    public int timesSpawned = 0;

    /// <summary>
    /// A maxSpawns of 0 means no limit; otherwise the entry can spawn while timesSpawned is below
    /// the cap.
    /// </summary>
    public bool CanSpawn =>
        maxSpawns == 0 || timesSpawned < maxSpawns;

    public GameObject GetRandomVariant()
    {
        if (prefabVariants == null || prefabVariants.Count == 0)
            return null;

        return prefabVariants[Random.Range(0, prefabVariants.Count)];
    }
}

[CreateAssetMenu(menuName = "SuperSpawnPool", fileName = "New SuperSpawnPool")]
public class SuperSpawnPool : ScriptableObject
{
    public List<SuperSpawnEntry> entries;
    private List<SuperSpawnEntry> availableEntries;

    // Track all instances
    private static readonly List<SuperSpawnPool> allPools = new();

    private void OnEnable()
    {
        // The Contains check stops the static registry from listing a pool twice when OnEnable
        // runs again.
        if (!allPools.Contains(this))
            allPools.Add(this);
    }

    public static void ResetAllPools()
    {
        foreach (var pool in allPools)
        {
            pool.ResetPool();
        }
    }

    public void ResetPool()
    {
        foreach (var entry in entries)
            entry.timesSpawned = 0;

        availableEntries = new List<SuperSpawnEntry>(entries);
    }

    public GameObject GetNextPrefab()
    {
        // An empty pool is only logged; execution continues and returns null below.
        if (availableEntries.Count == 0)
        {
            UnityEngine.Debug.LogError("POOL IS EMPTY!!!!");
        }
        var candidates = availableEntries
            .FindAll(e => e.CanSpawn && e.prefabVariants.Count > 0);

        if (candidates.Count == 0)
            return null;

        var entry = PickWeightedRandom(candidates);

        if (entry == null)
            return null;

        entry.timesSpawned++;

        // A capped entry is retired once it reaches its limit: with maxSpawns 2 it is removed
        // after its second pick.
        if (!entry.CanSpawn)
            availableEntries.Remove(entry);

        return entry.GetRandomVariant();
    }

    private SuperSpawnEntry PickWeightedRandom(List<SuperSpawnEntry> list)
    {
        float total = 0;
        foreach (var e in list)
            total += e.weight;

        // Example: with weights 1 and 3, total is 4. An r below 1 picks the first entry, and an r
        // from 1 up to 4 picks the second. The float Random.Range can return the maximum itself,
        // and an r equal to total falls through the loop to the last entry.
        float r = Random.Range(0, total);
        float c = 0;

        foreach (var e in list)
        {
            c += e.weight;
            if (r < c)
                return e;
        }

        return list[list.Count - 1]; // safe fallback
    }
}
