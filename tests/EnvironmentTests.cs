/*
 * Checks the HUD, notifications, day clock, biome colour triggers, neon flicker, object replacer
 * and bounds gizmos. Each fact resets the engine with Engine.Fresh or Engine.Start and builds only
 * the level parts it needs. It then advances simulated time with EngineLoop.Run or Frame and
 * asserts on objects found by name or on the shared singletons. Because the engine and its
 * singletons are static, these facts depend on the assembly-wide rule that tests never run in
 * parallel.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class EnvironmentTests
{
    /// <summary>
    /// Reads the TextMeshPro text of the scene object with that name. A missing object makes
    /// GameObject.Find return null, so the call throws; absence is therefore checked with
    /// GameObject.Find directly, as for Fps.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;

    [Fact]
    public void Job13_HudShowsMoneyFrameRateAndSpeedWhenTheSettingsTurnThemOn()
    {
        Engine.Fresh();
        // The speed counter preference is set before MainScene.Build so the HUD sees it when it
        // first starts. The frame-rate preference stays off, so the Fps text must be absent.
        PlayerPrefs.SetInt("SpeedCounter", 1);
        MainScene scene = MainScene.Build();
        EngineLoop.Run(0.3f);
        Gamecontroller.Singleton.money = 12;
        scene.player.GetComponent<Rigidbody>().isKinematic = true;
        // Making the body kinematic keeps physics from changing this velocity. Its magnitude is
        // about 5.16 (the square root of 9 plus 17.64), and the Speed text is expected to show it
        // as 5.
        scene.player.GetComponent<Rigidbody>().linearVelocity = new Vector3(3f, 0f, 4.2f);
        EngineLoop.Run(0.2f);
        Assert.Equal(("12", "5"), (Text("Money"), Text("Speed")));
        Assert.Null(GameObject.Find("Fps"));

        PlayerPrefs.SetInt("FpsCounter", 1);
        var ui = scene.hud.GetComponent<UIController>();
        // Turning the controller off and on makes it read the FpsCounter preference again without
        // rebuilding the scene.
        ui.enabled = false;
        ui.enabled = true;
        EngineLoop.Run(0.2f);
        Assert.Equal("50", Text("Fps"));
    }

    [Fact]
    public void Job14_NotificationsShowForTheirTimeAndBigOnesFadeWithASound()
    {
        MainScene scene = Engine.Start(5f);
        var notifications = NotificationManager.Singleton;
        AudioSource sound = notifications.GetComponent<AudioSource>();
        notifications.ShowSmallNotification("Saved");
        // A small notification lasts about four seconds: it is still shown at 3.9 s and hidden by
        // 4.1 s.
        EngineLoop.Run(3.9f);
        Assert.True(notifications.smallNotificationBackground.gameObject.activeSelf);
        Assert.Equal("Saved", notifications.smallNotificationText.text);
        EngineLoop.Run(0.2f);
        Assert.False(notifications.smallNotificationBackground.gameObject.activeSelf);

        int played = sound.oneShotCount;
        notifications.ShowBigNotification("Welcome", null);
        // Each call plays one one-shot, including the call with a null clip, so the count rises by
        // two. The second call's text replaces the first.
        notifications.ShowBigNotification("Welcome back", AudioClip.Create("Horn", 100, 1, 100, false));
        Assert.Equal(played + 2, sound.oneShotCount);
        EngineLoop.Run(0.4f);
        // At 0.4 s the text is partway through its fade in. By 3.4 s it is fully opaque, and by
        // 6.9 s the text is cleared and its background hidden.
        Assert.InRange(notifications.bigNotificationText.color.a, 0.3f, 0.8f);
        EngineLoop.Run(3f);
        Assert.Equal(1f, notifications.bigNotificationText.color.a);
        Assert.Equal("Welcome back", notifications.bigNotificationText.text);
        EngineLoop.Run(3.5f);
        Assert.Equal("", notifications.bigNotificationText.text);
        Assert.False(notifications.bigNotificationBackground.gameObject.activeSelf);

        notifications.ShowBigNotification("Again", null);
        EngineLoop.Run(5f);
        notifications.ShowBigNotification("Once more", null); // while "Again" fades out
        EngineLoop.Run(2f);
        // A big notification that arrives during a fade out must return to full opacity rather
        // than keep fading.
        Assert.Equal(1f, notifications.bigNotificationText.color.a);
    }

    [Fact]
    public void Job39_TheClockTurnsTheSunByDayAndHidesItByNight()
    {
        MainScene scene = Engine.Start();
        var time = TimeController.Singleton;
        Light sun = GameObject.Find("Sun").GetComponent<Light>();
        time.currentTime = time.currentTime.Date.AddHours(12);
        EngineLoop.Run(36f); // 3600 s of game time at 100 times
        Assert.Equal("13:00", Text("Time of day")); // half way from sunrise at 6 to sunset at 20
        // At 13:00 the sun points straight down, with intensity 2 and a colour temperature of
        // 6500.
        Assert.True(Vector3.Distance(Vector3.down, sun.transform.forward) < 1e-3f);
        Assert.Equal(2f, sun.intensity, 2);
        Assert.Equal(6500f, sun.colorTemperature, 0);

        time.currentTime = time.currentTime.Date.AddHours(23);
        // One frame is enough for the sun to follow a jump to 23:00: it then points upward, with
        // intensity 0 and temperature 1500.
        EngineLoop.Frame();
        Assert.True(sun.transform.forward.y > 0f);
        Assert.Equal((0f, 1500f), (sun.intensity, sun.colorTemperature));
    }

    [Fact]
    public void Job41_BiomeTriggersBlendColoursAndSwitchBiomesAlongTheBox()
    {
        MainScene scene = Engine.Start();
        // Builds an inactive biome and fills its palette, lighting colour and light list. A
        // BiomeLinker child with its own audio source is added before the biome wakes, so every
        // reference is set when the biome starts.
        SuperBiome Biome(string name, Color colour)
        {
            GameObject go = Engine.Part(name);
            var biome = go.AddComponent<SuperBiome>();
            biome.ambientLightingPalette = ScriptableObject.CreateInstance<AmbientLightingPalette>();
            biome.ambientLightingPalette.ambientSkyColor = biome.biomeLighting = colour;
            biome.biomeActivables.Lights = new System.Collections.Generic.List<Light> { Engine.Add<Light>(name + " lamp", go) };
            var linker = Engine.Add<BiomeLinker>(name + " linked", go);
            linker.biomeActivables.AudioSources = new System.Collections.Generic.List<AudioSource> { linker.gameObject.AddComponent<AudioSource>() };
            go.SetActive(true);
            return biome;
        }
        SuperBiome cave = Biome("Cave", Color.black), meadow = Biome("Meadow", Color.white);
        // The linker's audio source should appear in the meadow's own activables once the biome
        // has woken.
        Assert.Single(meadow.biomeActivables.AudioSources);
        Gamecontroller.Singleton.changeBiome(cave);
        BiomeColorFadeTrigger Trigger(string name, float z)
        {
            GameObject go = Engine.Part(name);
            // Each trigger is 10 deep along z. The entry at z 0 spans -5 to 5, and the exit at z
            // 30 spans 25 to 35.
            Engine.Box(go, new Vector3(-40f, 0f, z), new Vector3(4f, 4f, 10f), trigger: true);
            var trigger = go.AddComponent<BiomeColorFadeTrigger>();
            trigger.biome = meadow;
            go.SetActive(true);
            return trigger;
        }
        BiomeColorFadeTrigger entry = Trigger("Meadow entry", 0f), exit = Trigger("Meadow exit", 30f);
        var changer = Engine.Part("Changer");
        var groupComponent = changer.AddComponent<BiomeColorChangerGroup>();
        // biomeTriggers is filled before the changer wakes, as on a loaded prefab.
        MainScene.Set(groupComponent, "biomeTriggers", new System.Collections.Generic.List<BiomeColorFadeTrigger> { entry, exit });
        changer.SetActive(true);
        EngineLoop.Frame();

        Rigidbody player = scene.player.GetComponent<Rigidbody>();
        player.isKinematic = true;
        void At(float z) { player.transform.position = new Vector3(-40f, 0f, z); EngineLoop.Run(0.06f); }
        At(0f);
        // z 0 lies halfway through the entry box, since (0 + 5) / 10 = 0.5. So the sky and the
        // scene light's green sit halfway between the black cave and the white meadow.
        Assert.Equal(0.5f, RenderSettings.ambientSkyColor.r, 2);
        Assert.Equal(0.5f, Gamecontroller.Singleton.sceneLight.color.g, 2);
        Assert.True(exit.initialized);
        // At the halfway point the biome is still the cave. At z 3 it becomes the meadow, whose
        // light and audio turn on while the cave's turn off.
        Assert.Same(cave, Gamecontroller.Singleton.currentBiome);
        At(3f);
        Assert.Same(meadow, Gamecontroller.Singleton.currentBiome);
        Assert.True(meadow.biomeActivables.Lights[0].enabled && !cave.biomeActivables.Lights[0].enabled);
        Assert.True(meadow.biomeActivables.AudioSources[0].isPlaying && !cave.biomeActivables.AudioSources[0].isPlaying);
        At(-3f);
        Assert.Same(cave, Gamecontroller.Singleton.currentBiome);
        // At z -3 the fraction is (-3 + 5) / 10 = 0.2, and the biome is the cave again, so the
        // blend runs both ways along the box.
        Assert.Equal(0.2f, RenderSettings.ambientSkyColor.r, 2);
    }

    [Fact]
    public void Job42_ColorFadeTriggerBlendsFromTheFirstEntryColoursToItsTargets()
    {
        MainScene scene = Engine.Start();
        RenderSettings.ambientSkyColor = Color.black;
        GameObject go = Engine.Part("Sunset");
        Engine.Box(go, new Vector3(-40f, 0f, 0f), new Vector3(4f, 4f, 10f), trigger: true);
        var fade = go.AddComponent<ColorFadeTrigger>();
        // Only the target sky and sun colours are set. The blend starts from the colours in place
        // at first entry, here a black sky.
        fade.skyColor = fade.sunColor = Color.red;
        go.SetActive(true);
        Rigidbody player = scene.player.GetComponent<Rigidbody>();
        player.isKinematic = true;
        player.transform.position = new Vector3(-40f, 0f, 2.5f);
        EngineLoop.Run(0.06f);
        // At z 2.5 in a box spanning -5 to 5, the fraction is 0.75. Sky red goes from 0 to 0.75,
        // and the light goes from white to (1, 0.25, 0.25).
        Assert.Equal(0.75f, RenderSettings.ambientSkyColor.r, 2);
        Assert.Equal(new Color(1f, 0.25f, 0.25f), Gamecontroller.Singleton.sceneLight.color);
    }

    [Fact]
    public void Job43_NeonFlickersWithSoundsWhileOnAndFallsSilentWhenOff()
    {
        Engine.Fresh();
        GameObject go = Engine.Part("Neon");
        Light light = go.AddComponent<Light>();
        light.intensity = 2f;
        var neon = go.AddComponent<NeonLightFlicker>();
        neon.buzzSource = Engine.Add<AudioSource>("Buzz", go);
        neon.flickerSource = Engine.Add<AudioSource>("Flicker", go);
        neon.flickerClips = new[] { AudioClip.Create("Zap", 100, 1, 100, false) };
        go.SetActive(true);
        EngineLoop.Frame();
        // The buzz starts on the first frame. Frames are then stepped until the flicker source
        // plays a clip, which marks a burst.
        Assert.True(neon.buzzSource.isPlaying);
        while (neon.flickerSource.oneShotCount == 0) EngineLoop.Frame(); // a flicker burst starts
        Assert.True(light.intensity < 2f);
        light.enabled = false; // during the burst
        // Disabling the light mid-burst must silence the buzz within 0.4 s, and enabling it again
        // must restart the buzz a frame later.
        EngineLoop.Run(0.4f);
        Assert.False(neon.buzzSource.isPlaying);
        light.enabled = true;
        EngineLoop.Frame();
        Assert.True(neon.buzzSource.isPlaying);
    }

    [Fact]
    public void Job46_GameObjectReplacerPutsThePrefabInPlaceOfEachTarget()
    {
        Engine.Fresh();
        GameObject target = Engine.Part("Old lamp", active: true);
        target.transform.position = new Vector3(1f, 2f, 3f);
        target.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
        target.transform.localScale = new Vector3(2f, 2f, 2f);
        var replacer = Engine.Add<GameObjectReplacer>("Replacer");
        // The first replacer has a target and a prefab. The second has an empty target list and no
        // prefab, so it takes the error path.
        replacer.targets = new[] { target };
        replacer.prefabToUse = EngineLoop.Prefab("New lamp");
        var empty = Engine.Add<GameObjectReplacer>("Empty replacer");
        empty.targets = new GameObject[0];
        // Console output is captured for one frame and then returned to standard output, so the
        // replacer's error line can be checked.
        var log = new StringWriter();
        System.Console.SetOut(log);
        EngineLoop.Frame();
        System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });

        Assert.Null(GameObject.Find("Old lamp"));
        Transform lamp = GameObject.Find("New lamp(Clone)").transform;
        // The clone should take the target's position, rotation and scale, and the old object
        // should be gone.
        Assert.Equal((target.transform.position, target.transform.rotation, target.transform.localScale), (lamp.position, lamp.rotation, lamp.localScale));
        Assert.Contains("[error] Targets array and Prefab fields must be filled.", log.ToString());
    }

    [Fact]
    public void Job48_ProceduralBoundsGizmosAreTheEditorsAndDrawNothingHere()
    {
        Engine.Fresh();
        // Gizmos.color is set to black first; if it is unchanged afterwards, no gizmo drawing
        // touched it.
        Gizmos.color = Color.black;
        Engine.Add<ProceduralBoundsVisualizer>("Bounds");
        EngineLoop.Run(0.1f);
        Assert.Equal(Color.black, Gizmos.color);
    }
}
