using UnityEngine;

public class GameObjectReplacer : MonoBehaviour
{
    public GameObject[] targets;
    public GameObject prefabToUse;

    void Start()
    {
        if (targets.Length == 0 || prefabToUse == null)
        {
            Debug.LogError("Targets array and Prefab fields must be filled.");
            return;
        }

        for (int i = 0; i < targets.Length; i++)
        {
            ReplaceGameObject(targets[i]);
        }
    }

    void ReplaceGameObject(GameObject target)
    {
        // Instantiate the prefab to use
        GameObject newObject = Instantiate(prefabToUse);

        // Copy the position, rotation, and scale from the target GameObject
        newObject.transform.position = target.transform.position;
        newObject.transform.rotation = target.transform.rotation;
        newObject.transform.localScale = target.transform.localScale;

        // Destroy the original target GameObject
        Destroy(target);
    }
}
