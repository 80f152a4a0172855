/*
 * Shows the saved best result for each medal threshold pair in ProgressionManager, one node per
 * pair, and can delete the save file. It reads the same progression.json path that
 * ProgressionManager writes. Pairs with no saved entry show placeholder names and a zero time.
 */
using System.IO;
using UnityEngine;

public class SavedProgressionMenu : MonoBehaviour
{
    [SerializeField] private Transform container;
    [SerializeField] private GameObject savedPathNodePrefab;

    private void OnEnable()
    {
        // If no manager exists yet when this is enabled, the menu keeps its old nodes until
        // ShowMenu is called.
        if (ProgressionManager.Singleton != null)
            ShowMenu();
    }

    public void ShowMenu()
    {
        ClearContainer();

        ProgressionManager.SaveData saveData = LoadSaveData();

        foreach (var threshold in ProgressionManager.Singleton.medalThresholds)
        {
            string fromID = threshold.fromStory.storyName;
            string toID = threshold.toStory.storyName;

            ProgressionPath saved = saveData.savedPaths.Find(p =>
                p.previousStoryID == fromID && p.nextStoryID == toID);

            GameObject nodeGo = Instantiate(savedPathNodePrefab, container);
            StoryNodeUI nodeUI = nodeGo.GetComponent<StoryNodeUI>();

            if (saved != null)
            {
                // Shows the best step time, not the time from the start of the run.
                nodeUI.Setup(fromID, toID, saved.timeToComplete, saved.earnedMedal);
            }
            else
            {
                nodeUI.Setup("???", "???", 0f, ProgressionManager.Medal.None);
            }
        }
    }
    private void ClearContainer()
    {
        foreach (Transform child in container)
        {
            Destroy(child.gameObject);
        }
    }

    private ProgressionManager.SaveData LoadSaveData()
    {
        string path = Application.persistentDataPath + "/progression.json";
        if (File.Exists(path))
        {
            string json = File.ReadAllText(path);
            return JsonUtility.FromJson<ProgressionManager.SaveData>(json);
        }
        return new ProgressionManager.SaveData();
    }

    public void ResetProgression()
    {
        string path = Application.persistentDataPath + "/progression.json";
        if (File.Exists(path))
        {
            File.Delete(path);
            Debug.Log("Progression reset: Save file deleted.");
        }
        else
        {
            Debug.Log("No progression file found to delete.");
        }

        // Rebuilt after deletion, so every node falls back to the placeholder.
        ShowMenu();
    }

}
