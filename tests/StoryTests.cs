/*
 * Drives story endings and progression tracking on a started scene. Helpers register a second
 * story, "The Forest", with medal thresholds for the leg from the current story, assemble the
 * sounds, glow, camera shake and reloader an ending cinematic needs through reflection, and read
 * the saved progression JSON from the data path. Ending tests run frames for fixed spans and check
 * the entered biome, the big notification, the camera and the saved leg; the rest check the
 * ProgressionManager timer and medals, the progression menu and the unique prefab picker.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

public class StoryTests
{
    /// <summary>
    /// Endings are checked through this text, which reads "You entered : " followed by the story
    /// name.
    /// </summary>
    static string Big() => NotificationManager.Singleton.bigNotificationText.text;
    /// <summary>
    /// Reads the file afresh on each call, so it reflects the latest save.
    /// </summary>
    static ProgressionManager.SaveData Saved() =>
        JsonUtility.FromJson<ProgressionManager.SaveData>(File.ReadAllText(Path.Combine(Engine.DataPath, "progression.json")));

    static SuperStory SecondStory(MainScene scene)
    {
        var next = ScriptableObject.CreateInstance<SuperStory>();
        next.storyName = "The Forest";
        next.startingBiomePrefab = MainScene.BiomePrefab("Forest");
        // The current story sits at index 0 and the forest at 1, so a reloader story id of 1 leads
        // to the forest and 0 leads back.
        SuperMapController.Singleton.superStories = new[] { scene.story, next };
        // A leg from the current story to the forest earns gold under 10 seconds, silver under 20
        // and bronze under 30.
        ProgressionManager.Singleton.medalThresholds.Add(new ProgressionManager.MedalThreshold { fromStory = scene.story, toStory = next, goldTime = 10f, silverTime = 20f, bronzeTime = 30f });
        return next;
    }

    /// <summary>The parts every story-ending cinematic shares: sounds, glow, shake, reloader.</summary>
    static T Ending<T>(GameObject part, int nextStory) where T : Cinematic
    {
        T cinematic = part.AddComponent<T>();
        var sound = part.AddComponent<AudioSource>();
        // Every public AudioSource field of the cinematic gets the same source.
        foreach (var field in typeof(T).GetFields().Where(f => f.FieldType == typeof(AudioSource))) field.SetValue(cinematic, sound);
        var glow = part.AddComponent<GlowEffect>();
        glow.lightGo = part.AddComponent<Light>();
        glow.glowRenderer = part.AddComponent<MeshRenderer>();
        // The null-conditional sets glower and superLevelReloader only when the type declares
        // them; cameraShakeSource has no such guard, so a type without it makes SetValue throw.
        typeof(T).GetField("glower")?.SetValue(cinematic, glow);
        typeof(T).GetField("cameraShakeSource").SetValue(cinematic, part.AddComponent<CameraShakeSource>());
        var reloader = part.AddComponent<SuperLevelReloader>();
        reloader.newStoryId = nextStory;
        typeof(T).GetField("superLevelReloader")?.SetValue(cinematic, reloader);
        return cinematic;
    }

    [Fact]
    public void Job2_CrystalExplosionMakesTheNextStorysMapAndRecordsTheLeg()
    {
        MainScene scene = Engine.Start();
        SecondStory(scene);
        Transform cam = scene.player.GetComponent<PlayerMovement>().playerCam.transform;
        Vector3 rest = cam.localPosition;
        GameObject part = Engine.Part("Crystal");
        Engine.Box(part, new Vector3(-30f, 5f, 0f), new Vector3(3f, 3f, 3f), trigger: true);
        var crystal = Ending<CrystalExplosionCinematic>(part, 1);
        part.transform.SetParent(GameObject.Find("Map container").transform);
        part.SetActive(true);
        // A kinematic player placed inside the trigger box stays there while the ending runs.
        scene.player.GetComponent<Rigidbody>().isKinematic = true;
        scene.player.transform.position = part.transform.position;
        EngineLoop.Run(1f);
        Assert.True(crystal.isFinished && crystal.audioSourceHum.isPlaying);
        Assert.Equal(400f, part.GetComponent<Light>().intensity);
        // After a second the camera is expected to be shaken away from its rest position.
        Assert.NotEqual(rest, cam.localPosition);
        EngineLoop.Run(5.2f);
        Assert.True(part.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor").r > 1f);
        EngineLoop.Run(1f);

        Assert.Equal("Forest", Gamecontroller.Singleton.currentBiome.Name);
        Assert.Equal("You entered : The Forest", Big());
        // After about 7.2 seconds the forest is entered and the camera is back at rest.
        Assert.Equal(rest, cam.localPosition);
        ProgressionPath leg = Saved().savedPaths.Single(p => p.nextStoryID == "The Forest");
        Assert.Equal("The Quarry", leg.previousStoryID);
        // The leg takes about the 7.2 seconds run, which is under the 10-second gold threshold.
        Assert.InRange(leg.timeToComplete, 6.5f, 8f);
        Assert.Equal(ProgressionManager.Medal.Gold, leg.earnedMedal);
    }

    [Fact]
    public void Job2_WarehouseExplosionAndFlatDebugAlsoEndInTheirStory()
    {
        MainScene scene = Engine.Start();
        SecondStory(scene);
        GameObject warehouse = Engine.Part("Warehouse");
        var alarm = Ending<WarehouseCrystalExplosionCinematic>(warehouse, 1);
        alarm.superButton = Engine.Add<Interactable>("Big button", warehouse);
        alarm.redLights = new[] { Engine.Add<Light>("Red light", warehouse) };
        warehouse.SetActive(true);
        Engine.Click(alarm.superButton);
        // The button is expected to lock as soon as it is pressed.
        Assert.False(alarm.superButton.isUsable);
        EngineLoop.Run(14f);
        Assert.Equal("You entered : The Forest", Big());

        GameObject flat = Engine.Part("Flat");
        // Story id 0 leads back to the current story, "The Quarry".
        var debug = Ending<FlatDebugCinematic>(flat, 0);
        debug.motionBlurSource = flat.AddComponent<MotionBlurSource>();
        debug.motionBlurSource.volume = flat.AddComponent<Volume>();
        debug.objectToMove = Engine.Part("Mover", flat);
        debug.targetPosition = Engine.Part("Mover target", flat);
        flat.SetActive(true);
        EngineLoop.Run(45f);
        Assert.Equal("You entered : The Quarry", Big());
        // The flat ending is expected to leave time running at a multiplier of 100.
        Assert.Equal(100f, TimeController.Singleton.timeMultiplier);
    }

    [Fact]
    public void Job3_EndingShowsTheRunsTimeThenStartsANewGame()
    {
        MainScene scene = Engine.Start();
        // Money and story id are set to non-zero values so the reset to a new game can be seen.
        Gamecontroller.Singleton.money = 40;
        SuperMapController.Singleton.storyId = 1;
        SecondStory(scene);
        // ToArray copies the codes, so the later comparison is against the old values.
        int[] codes = BigMysteriesCodeController.Singleton.GetMysteryCode("Crystal").ToArray();
        GameObject part = Engine.Part("Ending");
        var ending = Ending<EndingCinematic>(part, 0);
        ending.motionBlurSource = part.AddComponent<MotionBlurSource>();
        ending.motionBlurSource.volume = part.AddComponent<Volume>();
        ending.noGravZone = Engine.Part("No gravity", part);
        ending.particles = new ParticleSystem[0];
        ending.glowers = new System.Collections.Generic.List<GlowEffect> { part.GetComponent<GlowEffect>() };
        ending.objectsToMove = ending.targetPositions = new System.Collections.Generic.List<GameObject>();
        // Texts start fully transparent so their alpha shows which ones the ending has faded in or
        // out.
        TMP_Text Text(string name) { var t = Engine.Add<TextMeshProUGUI>(name, part); t.color = Color.clear; return t; }
        (ending.ThankYouForText, ending.HardclimbText, ending.FinishedInText, ending.TimerText, ending.SeeYouText) =
            (Text("Thanks"), Text("Title"), Text("Finished in"), Text("Run time"), Text("See you"));
        // The run time is formatted before the ending starts, and the timer text is expected to
        // match it.
        string runTime = ProgressionManager.FormatTime(ProgressionManager.Singleton.timer);
        part.SetActive(true);

        EngineLoop.Run(93.5f);
        Assert.Equal(1f, ending.ThankYouForText.color.a);
        EngineLoop.Run(19.5f);
        Assert.Equal(0f, ending.ThankYouForText.color.a);
        Assert.Equal(1f, ending.TimerText.color.a);
        Assert.Equal(runTime, ending.TimerText.text);
        EngineLoop.Run(37.5f);
        Assert.Equal(0f, ending.SeeYouText.color.a);
        // By about 150 seconds a new game has begun, with money and story id back to 0, new
        // mystery codes, a restarted timer and the clock at hour 8.
        Assert.Equal((0, 0), (Gamecontroller.Singleton.money, SuperMapController.Singleton.storyId));
        Assert.NotEqual(codes, BigMysteriesCodeController.Singleton.GetMysteryCode("Crystal"));
        Assert.InRange(ProgressionManager.Singleton.timer, 0f, 3f);
        Assert.Equal(8, TimeController.Singleton.currentTime.Hour);
        Assert.Equal("You entered : The Quarry", Big());
    }

    [Fact]
    public void Job4_ProgressionManagerTimesLegsGivesMedalsAndKeepsTheBest()
    {
        MainScene scene = Engine.Start();
        var progression = ProgressionManager.Singleton;
        // Deleting the save file makes the first step the first recorded leg.
        File.Delete(Path.Combine(Engine.DataPath, "progression.json"));
        progression.StartTimer();
        // Sets the timer directly, then records a step to the same story.
        void Step(float time)
        {
            progression.timer = time;
            progression.NewStep(scene.story);
        }
        Step(50f);
        Assert.Equal((50f, 50f, ProgressionManager.Medal.Gold), (Saved().savedPaths[0].timeToComplete, Saved().savedPaths[0].timeToCompleteFromStart, Saved().savedPaths[0].earnedMedal));
        foreach (float t in new[] { 150f, 400f, 800f }) Step(t);
        // The first leg keeps its 50-second record through the slower steps that follow.
        Assert.Equal(50f, Saved().savedPaths[0].timeToComplete);
        EngineLoop.Frame();
        var medals = GameObject.Find("Progression path").GetComponentsInChildren<StoryNodeUI>().Select(n => n.medalText.text);
        // The four steps are expected to show Gold, Silver and Bronze, and no medal for the last.
        Assert.Equal(new[] { "Gold", "Silver", "Bronze", "" }, medals);

        progression.StartTimer();
        Step(40f);
        // After a restart, a faster 40-second leg replaces the 50-second record in both times.
        Assert.Equal((40f, 40f), (Saved().savedPaths[0].timeToComplete, Saved().savedPaths[0].timeToCompleteFromStart));
        progression.PauseTimer(true);
        EngineLoop.Run(1f);
        Assert.Equal(40f, progression.timer);
        progression.PauseTimer(false);
        EngineLoop.Run(1f);
        // Paused, the timer holds at 40; resumed, it gains the one second run.
        Assert.Equal(41f, progression.timer, 3);
        // 3725.9 seconds is 1 hour, 2 minutes and 5.9 seconds; the fraction is dropped.
        Assert.Equal("01:02:05", ProgressionManager.FormatTime(3725.9f));
    }

    [Fact]
    public void Job5_SavedProgressionMenuShowsRecordsOrQuestionMarksAndResets()
    {
        MainScene scene = Engine.Start();
        SecondStory(scene);
        string Nodes()
        {
            var menu = scene.hud.GetComponentInChildren<SavedProgressionMenu>();
            return string.Join(" | ", menu.GetComponentsInChildren<StoryNodeUI>().Select(n => n.storyANameText.text + ">" + n.storyBNameText.text + " " + n.medalText.text));
        }
        Program.Run(scene, new[] { "progress" });
        // The recorded leg shows its names and medal, and the leg not yet reached shows "???" with
        // no medal.
        Assert.Equal("The Quarry>The Quarry Gold | ???>??? ", Nodes());
        Program.Run(scene, new[] { "reset-progress" });
        Assert.Equal("???>???  | ???>??? ", Nodes());
        // Resetting blanks every node and deletes the save file.
        Assert.False(File.Exists(Path.Combine(Engine.DataPath, "progression.json")));
    }

    [Fact]
    public void Job6_SuperRandomSpawnerGroupNeverPicksAPrefabTwice()
    {
        Engine.Fresh();
        var group = Engine.Add<SuperRandomSpawnerGroup>("Group");
        group.prefabs = new[] { EngineLoop.Prefab("A"), EngineLoop.Prefab("B"), EngineLoop.Prefab("C") };
        // Three picks from three prefabs are expected to all differ.
        var picks = Enumerable.Range(0, 3).Select(_ => group.GetUniqueRandomPrefab()).ToList();
        Assert.Equal(3, picks.Distinct().Count());
        // Once every prefab has been picked, a further pick returns null.
        Assert.Null(group.GetUniqueRandomPrefab());
    }
}
