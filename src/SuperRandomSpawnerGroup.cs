/*
 * Hands out the prefabs without repeats: on the first call it copies prefabs into a working list,
 * and each call then removes and returns a random entry. Once the list is empty it logs an error
 * and returns null, and later changes to prefabs are not picked up.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuperRandomSpawnerGroup : MonoBehaviour
{
    public GameObject[] prefabs;
    private List<GameObject> prefabsList;

    public GameObject GetUniqueRandomPrefab()
    {
        if (prefabsList == null)
        {
            prefabsList = new(prefabs);
        }

        if (prefabsList.Count == 0)
        {
            Debug.LogError("No more unique prefabs available.");
            return null;
        }

        // The integer Range excludes Count, so every remaining index is valid.
        int randomIndex = Random.Range(0, prefabsList.Count);
        GameObject selectedPrefab = prefabsList[randomIndex];

        // remove the prefab from the list
        prefabsList.RemoveAt(randomIndex);

        return selectedPrefab;
    }
}
