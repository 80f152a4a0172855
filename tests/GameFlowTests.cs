using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameFlowTests
{
    static Vector3[] Platforms() =>
        Object.FindObjectsByType<Transform>(FindObjectsSortMode.InstanceID).Where(t => t.name == "Platform(Clone)").Select(t => t.position).ToArray();

    [Fact]
    public void Job1_NewGameMakesTheFirstStorysMapAndStartsTheRun()
    {
        Engine.Fresh();
        MainScene scene = MainScene.Build();
        var spawner = MainScene.Child(scene.biomePrefab, "Spawner").AddComponent<SuperRandomSpawner>();
        spawner.transform.localPosition = new Vector3(40f, 0f, 0f);
        spawner.prefabs = new[] { MainScene.BiomePrefab("Forest") };
        EngineLoop.Run(1f);

        var biomes = Object.FindObjectsByType<SuperBiome>(FindObjectsSortMode.InstanceID);
        Assert.Equal(new[] { "Quarry", "Forest" }, biomes.Select(b => b.Name));
        foreach (SuperBiome biome in biomes)
        {
            var path = biome.GetComponentInChildren<PlatformPathSuper>();
            Transform platforms = biome.transform.GetChild(biome.transform.childCount - 1);
            Assert.Equal("Platform Path", platforms.name);
            Assert.True(platforms.childCount > 3);
            Assert.Equal(path.start.transform.position, platforms.GetChild(0).position);
            Assert.Equal(path.end.transform.position, platforms.GetChild(platforms.childCount - 1).position);
        }

        Vector3 respawn = biomes[0].respawnPoint.transform.position, player = scene.player.transform.position;
        Assert.Equal(respawn, Gamecontroller.Singleton.currentRespawnPoint);
        Assert.Equal((respawn.x, respawn.z), (player.x, player.z));
        Assert.Equal(1f, player.y, 2);
        Assert.Equal("You entered : The Quarry", scene.game.GetComponent<NotificationManager>().bigNotificationText.text);
        Assert.True(File.Exists(Path.Combine(Engine.DataPath, "progression.json")));
        float timer = ProgressionManager.Singleton.timer;
        EngineLoop.Run(1f);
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

        map.gameSeed = seed + 7;
        map.RegenerateMap();
        EngineLoop.Run(1f);
        Assert.NotEqual(first, Platforms());

        map.gameSeed = seed - 1; // the first story adds one before it makes the map
        map.RegenerateMap();
        EngineLoop.Run(1f);
        Assert.Equal(seed, map.gameSeed);
        Assert.Equal(first, Platforms());
    }
}
