/*
 * Times a run through a sequence of stories, awards a medal for each story-to-story step from
 * configured thresholds, and keeps best times in a JSON file under the persistent data path.
 * StartTimer resets state and starts counting from SuperMapController's first story. Each NewStep
 * call closes the step from the current story to the given one, updates the save file, appends the
 * step to the in-memory run list and redraws the run's UI.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

public class ProgressionManager : MonoBehaviour
{
    public static ProgressionManager Singleton { get; private set; }

    public TMP_Text timerText;
    [HideInInspector] public float timer = 0f;
    private bool isRunning = false;

    /// <summary>
    /// Steps of the current run only. It is null until ResetTracking runs, so StartTimer must come
    /// before NewStep or RenderProgressionPathUI.
    /// </summary>
    private List<ProgressionPath> progressionPaths;

    private SuperStory currentStory;

    public enum Medal { Gold, Silver, Bronze, None }

    [System.Serializable]
    public class MedalThreshold
    {
        public SuperStory fromStory;
        public SuperStory toStory;
        public float goldTime;
        public float silverTime;
        public float bronzeTime;
    }

    [System.Serializable]
    public class SaveData
    {
        public List<ProgressionPath> savedPaths = new List<ProgressionPath>();
    }

    [Header("Progression Paths (Time in Seconds)")]
    public List<MedalThreshold> medalThresholds;

    [SerializeField] private Transform progressionPathContainer;
    [SerializeField] private GameObject storyNodePrefab;

    private void Awake()
    {
        if (Singleton != null && Singleton != this)
        {
            // When another instance already holds Singleton, only this component is removed, not
            // its GameObject.
            Destroy(this);
            return;
        }
        Singleton = this;
    }

    private void Start()
    {
        UpdateTimerText();
    }

    private void Update()
    {
        if (isRunning)
        {
            // Uses scaled frame time, so a Time.timeScale of zero also stops the count.
            timer += Time.deltaTime;
            UpdateTimerText();
        }
    }

    private string SaveFilePath => Application.persistentDataPath + "/progression.json";

    private SaveData LoadSave()
    {
        if (File.Exists(SaveFilePath))
        {
            string json = File.ReadAllText(SaveFilePath);
            return JsonUtility.FromJson<SaveData>(json);
        }
        return new SaveData();
    }

    private void SaveProgress(SaveData data)
    {
        // Pretty-printed, and the whole file is rewritten on each save.
        string json = JsonUtility.ToJson(data, true);
        File.WriteAllText(SaveFilePath, json);
    }

    public void RenderProgressionPathUI()
    {
        // Mettrer a jour l'UI ici - montrer un panel qui montre la progression de la partie actuelle
        // génerer les story nodes ici
        foreach (Transform child in progressionPathContainer)
        {
            // Destroy takes effect at the end of the frame, so the old nodes are still children
            // while the new ones are added.
            Destroy(child.gameObject);
        }

        foreach (var p in progressionPaths)
        {
            GameObject storyNodeUI = Instantiate(storyNodePrefab, progressionPathContainer);
            storyNodeUI.GetComponent<StoryNodeUI>().Setup(p.previousStoryID, p.nextStoryID, p.timeToComplete, p.earnedMedal);
        }

    }
    
    private Medal EvaluateMedal(SuperStory from, SuperStory to, float time)
    {
        foreach (var threshold in medalThresholds)
        {
            // The first threshold matching both stories decides. The time is checked against gold,
            // then silver, then bronze, inclusive; for example, gold 30, silver 45 and bronze 60
            // with 50 seconds give Bronze.
            if (threshold.fromStory == from && threshold.toStory == to)
            {
                if (time <= threshold.goldTime) return Medal.Gold;
                if (time <= threshold.silverTime) return Medal.Silver;
                if (time <= threshold.bronzeTime) return Medal.Bronze;
                return Medal.None;
            }
        }

        // With no threshold for this pair, the step is still saved and shown, with no medal.
        Debug.LogWarning($"No medal threshold defined for {from.storyName} -> {to.storyName}");
        return Medal.None;
    }

    public void StartTimer()
    {
        // Fonction apppelé au debut de l'arbre d histoire qui permet de se remettre à 0 de possibles chiffres déjà présent dans le timer
        ResetTracking();

        timerText.gameObject.SetActive(true);

        currentStory = SuperMapController.Singleton.superStories[0];

        isRunning = true;
    }

    public void NewStep(SuperStory nextStory)
    {
        // Calcul time
        float previousTimeFromStart = progressionPaths.Count > 0 ? progressionPaths[progressionPaths.Count - 1].timeToCompleteFromStart : 0f;
        // The step time is the total timer minus the previous step's total; for example, a
        // previous step ending at 40 s and a timer of 95 s give 55 s for this step.
        float timeFromPrev = timer - previousTimeFromStart;

        // Medals
        Medal earnedMedal = EvaluateMedal(currentStory, nextStory, timeFromPrev);

        string fromID = currentStory.storyName;
        string toID = nextStory.storyName;

        SaveData save = LoadSave();

        // Cherche les existing paths
        var existing = save.savedPaths.Find(p =>
            p.previousStoryID == fromID && p.nextStoryID == toID);

        if (existing == null)
        {
            // Si aucun story node existe, on le fait ici
            save.savedPaths.Add(new ProgressionPath
            {
                previousStoryID = fromID,
                nextStoryID = toID,
                timeToComplete = timeFromPrev,
                timeToCompleteFromStart = timer,
                earnedMedal = earnedMedal
            });
        }
        else
        {
            // Battre son record
            if (timer < existing.timeToCompleteFromStart)
            {
                // The two records improve independently, and the stored medal becomes this step's
                // medal whenever either one improves.
                existing.timeToCompleteFromStart = timer;
                existing.earnedMedal = earnedMedal;
            }
            if (timeFromPrev < existing.timeToComplete)
            {
                existing.timeToComplete = timeFromPrev;
                existing.earnedMedal = earnedMedal;
            }
        }

        // Save
        SaveProgress(save);

        // Also update current-in-memory progression
        progressionPaths.Add(new ProgressionPath
        {
            previousStoryID = fromID,
            nextStoryID = toID,
            timeToComplete = timeFromPrev,
            timeToCompleteFromStart = timer,
            earnedMedal = earnedMedal
        });

        // Display UI ici le path qui vient d'etre completé
        RenderProgressionPathUI();
        // Advanced last, so the next step is measured from this story.
        currentStory = nextStory;
    }

    public void PauseTimer(bool pause)
    {
        isRunning = !pause;
    }

    public void ResetTracking()
    {
        timer = 0f;
        isRunning = false;
        UpdateTimerText();

        timerText.gameObject.SetActive(false);

        // A fresh list means the first step of a new run is measured from zero.
        progressionPaths = new List<ProgressionPath>();
    }

    private void UpdateTimerText()
    {
        timerText.text = FormatTime(timer);
    }

    public static string FormatTime(float time)
    {
        // Truncates to whole seconds; for example, 3725.9 gives 01:02:05, and hours past 99 print
        // with more digits.
        int hours = (int)(time / 3600);
        int minutes = (int)((time % 3600) / 60);
        int seconds = (int)(time % 60);
        return $"{hours:D2}:{minutes:D2}:{seconds:D2}";
    }
}
