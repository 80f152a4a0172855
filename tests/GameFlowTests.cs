/*
 * Checks how a run starts and how the map depends on its seed. The first fact wires extra parts
 * into the built scene before any time passes: a spawner, a forest biome with a path linker, a
 * spawn pool and a crate meant for multiplayer. It then checks the generated biomes, their
 * platform paths, the respawn point, the notification, the save file and the timer. The second
 * fact regenerates the map with other seeds and compares platform positions.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameFlowTests
{
    /// <summary>
    /// Returns every spawned platform's position in instance-ID order, so two maps can be compared
    /// element by element.
    /// </summary>
    static Vector3[] Platforms() =>
        Object.FindObjectsByType<Transform>(FindObjectsSortMode.InstanceID).Where(t => t.name == "Platform(Clone)").Select(t => t.position).ToArray();

    [Fact]
    public void Job1_NewGameMakesTheFirstStorysMapAndStartsTheRun()
    {
        Engine.Fresh();
        MainScene scene = MainScene.Build();
        var spawner = MainScene.Child(scene.biomePrefab, "Spawner").AddComponent<SuperRandomSpawner>();
        // The spawner sits at x 40 under the start biome, and its linker start sits at local (6,
        // 1, 0).
        spawner.transform.localPosition = new Vector3(40f, 0f, 0f);
        spawner.platformPathLinkerStart = MainScene.Child(scene.biomePrefab, "Path to the forest");
        spawner.platformPathLinkerStart.transform.localPosition = new Vector3(6f, 1f, 0f);
        GameObject forest = MainScene.BiomePrefab("Forest");
        var linker = forest.AddComponent<PlatformPathLinker>();
        linker.point = MainScene.Child(forest, "Path end");
        linker.point.transform.localPosition = new Vector3(-7f, 1f, 0f);
        spawner.spawnPool = ScriptableObject.CreateInstance<SuperSpawnPool>();
        // A single entry with maxSpawns 1 makes the forest the only biome spawned after the
        // quarry.
        spawner.spawnPool.entries = new System.Collections.Generic.List<SuperSpawnEntry> { new SuperSpawnEntry { prefabVariants = new() { forest }, maxSpawns = 1 } };
        var shared = MainScene.Child(forest, "Shared crate").AddComponent<NetworkInitializer>();
        shared.multiPrefab = EngineLoop.Prefab("Crate");
        shared.multiPrefab.AddComponent<Unity.Netcode.NetworkObject>();
        // Outside multiplayer, the crate should appear without its NetworkObject and with physics
        // on.
        shared.multiPrefab.AddComponent<Rigidbody>().isKinematic = true;
        EngineLoop.Run(1f);

        var biomes = Object.FindObjectsByType<SuperBiome>(FindObjectsSortMode.InstanceID);
        Assert.Equal(new[] { "Quarry", "Forest" }, biomes.Select(b => b.Name));
        // Each biome's last child is its platform path: more than three platforms, starting and
        // ending on its PlatformPathSuper ends.
        foreach (SuperBiome biome in biomes)
        {
            var path = biome.GetComponentInChildren<PlatformPathSuper>();
            Transform platforms = biome.transform.GetChild(biome.transform.childCount - 1);
            Assert.Equal("Platform Path", platforms.name);
            Assert.True(platforms.childCount > 3);
            Assert.Equal(path.start.transform.position, platforms.GetChild(0).position);
            Assert.Equal(path.end.transform.position, platforms.GetChild(platforms.childCount - 1).position);
        }

        // The forest's second-to-last child holds the linking path. It runs from the quarry linker
        // at (6, 1, 0) to the forest's path end at 40 - 7 = 33 on x.
        Transform linked = biomes[1].transform.GetChild(biomes[1].transform.childCount - 2);
        Assert.Equal(new Vector3(6f, 1f, 0f), linked.GetChild(0).position);
        Assert.Equal(new Vector3(33f, 1f, 0f), linked.GetChild(linked.childCount - 1).position);
        Transform crate = GameObject.Find("Crate(Clone)").transform;
        Assert.Null(crate.GetComponent<Unity.Netcode.NetworkObject>());
        Assert.False(crate.GetComponent<Rigidbody>().isKinematic);

        // The player stands at the respawn point's x and z, at height 1.
        Vector3 respawn = biomes[0].respawnPoint.transform.position, player = scene.player.transform.position;
        Assert.Equal(respawn, Gamecontroller.Singleton.currentRespawnPoint);
        Assert.Equal((respawn.x, respawn.z), (player.x, player.z));
        Assert.Equal(1f, player.y, 2);
        Assert.Equal("You entered : The Quarry", scene.game.GetComponent<NotificationManager>().bigNotificationText.text);
        Assert.True(File.Exists(Path.Combine(Engine.DataPath, "progression.json")));
        float timer = ProgressionManager.Singleton.timer;
        EngineLoop.Run(1f);
        // The progression timer follows simulated time, so one more second reads 00:00:01.
        Assert.Equal(timer + 1f, ProgressionManager.Singleton.timer, 2);
        Assert.Equal("00:00:01", scene.game.GetComponent<ProgressionManager>().timerText.text);
    }

    [Fact]
    public void Job1_TheSameSeedMakesTheSameMap()
    {
        MainScene scene = Engine.Start(1f);
        var map = SuperMapController.Singleton;
        Vector3[] first = Platforms();
        int seed = map.gameSeed;

        // A different seed must give a different map.
        map.gameSeed = seed + 7;
        map.RegenerateMap();
        EngineLoop.Run(1f);
        Assert.NotEqual(first, Platforms());

        map.gameSeed = seed - 1; // the first story adds one before it makes the map
        map.RegenerateMap();
        EngineLoop.Run(1f);
        // Regenerating from seed - 1 ends on the first seed and must rebuild the same platforms.
        Assert.Equal(seed, map.gameSeed);
        Assert.Equal(first, Platforms());
    }
}
