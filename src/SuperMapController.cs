/*
 * Builds the level by seeded procedural generation and can rebuild it. Start registers the
 * singleton, loads the platform settings index, draws a random seed, starts the progression timer
 * and launches GenerateMap. GenerateMap seeds Random, instantiates the current story's starting
 * biome under a fresh container, sets the respawn point, current biome and skybox, and then walks
 * the spawners with GenerateBiomeRecursive, which collects start and end points as PlatformPaths.
 * It then reseeds and asks PlatformGenerator to build platforms along each path, parented under
 * that path's biome. If any path fails, it draws a new seed and regenerates. RegenerateMap
 * destroys the old container first and runs only after a generation has finished.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class SuperMapController : MonoBehaviour
{
    /// <summary>
    /// A platform route; positions are copied when the path is collected, and the biome supplies
    /// the prefabs and the parent.
    /// </summary>
    private struct PlatformPath
    {
        public Vector3 start;
        public Vector3 end;
        public SuperBiome biome;
    }

    [HideInInspector]
    public int gameSeed;
    public int storyId = 0;
    public SuperStory[] superStories; // liste des histoires du jeu sans dossier "levels"
    public PlatformGenerator.Settings[] platformsSettings;
    /// <summary>
    /// Index into platformsSettings, saved to PlayerPrefs only after a successful generation.
    /// </summary>
    public int platformSettingsId;
    GameObject mapContainer;

    List<PlatformPath> platformPaths;

    [HideInInspector]
    public bool isMapGenerated = false;

    PlatformGenerator platformGenerator;

    //singleton:

    public static SuperMapController Singleton
    {
        get; private set;
    }

    void Start()
    {
        // Check if an instance already exists
        if (Singleton != null && Singleton != this)
        {
            // A second controller removes its own component, and the first one registered stays as
            // Singleton.
            Destroy(this);
        }
        else
        {
            Singleton = this;
        }
        // Defaults to settings 0 when nothing has been saved.
        platformSettingsId = PlayerPrefs.GetInt("platformSettingsId", 0);
        platformGenerator = GetComponent<PlatformGenerator>();

        // The integer Range excludes int.MaxValue, so any other int can be the seed.
        gameSeed = Random.Range(int.MinValue, int.MaxValue);

        ProgressionManager.Singleton.StartTimer();

        StartCoroutine(GenerateMap());
    }

    public void resetAndRegenerateNewGame(){
        storyId = 0;
        Gamecontroller.Singleton.money = 0;
        // Money is reset locally and, when a network controller exists, through the server as
        // well.
        if(NetworkGameController.Singleton != null) NetworkGameController.Singleton.resetMoneyServerRpc();
        BigMysteriesCodeController.Singleton.GenerateCodes();
        ProgressionManager.Singleton.StartTimer();
        // The clock restarts at startHour today with a speed factor of 100.
        TimeController.Singleton.currentTime = System.DateTime.Now.Date + System.TimeSpan.FromHours(TimeController.Singleton.startHour);
        TimeController.Singleton.timeMultiplier = 100;
        RegenerateMap();
    }

    public void RegenerateMap(){
        // StartCoroutine runs GenerateMap up to its first yield, which clears this flag, so a
        // second call cannot start another generation.
        if (!isMapGenerated) return;
        // In story 0 the seed moves up by one, giving a new layout; other stories reuse the seed.
        if (storyId == 0) gameSeed++;
        Destroy(mapContainer);
        StartCoroutine(GenerateMap());
    }

    /// <summary>
    /// Handles one spawned biome: its own PlatformPathLinker adds a path from the previous biome's
    /// start point to this biome's point, and each PlatformPathSuper under it adds an inner path.
    /// Each SuperRandomSpawner then spawns a prefab, which is handled the same way with that
    /// spawner's platformPathLinkerStart. A null object, from a failed chance roll or no prefab,
    /// ends that branch.
    /// </summary>
    void GenerateBiomeRecursive(GameObject biomeGO, GameObject platformPathLinkerStart)
    {
        if (biomeGO == null)
        {
            return;
        }

        SuperBiome biome = biomeGO.GetComponent<SuperBiome>();
        PlatformPathLinker endLinkerBiome = biomeGO.GetComponent<PlatformPathLinker>();

        // Generate platform paths
        if (endLinkerBiome != null)
        {
            if (platformPathLinkerStart == null)
            {
                Debug.LogError("platformPath have a linker but no point from previous biome. Occured in : " + biome.Name);
            }
            if (biome == null)
            {
                Debug.LogError("Need to have biome component to generate platform path. Occured in : " + biomeGO.name);
            }
            AddPlatformPath(biome, platformPathLinkerStart, endLinkerBiome.point);
        }
        foreach (PlatformPathSuper platformPathSuper in biomeGO.GetComponentsInChildren<PlatformPathSuper>())
        {

            AddPlatformPath(biome, platformPathSuper.start, platformPathSuper.end);
        }

        // Generate spawners recursively
        foreach (SuperRandomSpawner superRandom in biomeGO.GetComponentsInChildren<SuperRandomSpawner>())
        {
            GenerateBiomeRecursive(superRandom.SpawnRandom(), superRandom.platformPathLinkerStart);
        }
    }

    IEnumerator GenerateMap()
    {
        this.isMapGenerated = false;
        Gamecontroller.Singleton.startLoading();

        // wait a frame to make sure every is destoyed and reseted and all
        yield return null;

        //random init
        Random.InitState(gameSeed);

        // Everything generated goes under this container, so RegenerateMap can remove it with one
        // Destroy.
        mapContainer = new GameObject("Map container");
        platformPaths = new List<PlatformPath>();

        // biomes and objects
        GameObject startingBiome = Instantiate(this.superStories[this.storyId].startingBiomePrefab, mapContainer.transform);
        Gamecontroller.Singleton.currentRespawnPoint = startingBiome.GetComponent<SuperBiome>().respawnPoint.transform.position;
        Gamecontroller.Singleton.currentBiome = startingBiome.GetComponent<SuperBiome>();
        RenderSettings.skybox = this.superStories[this.storyId].skybox;

        // Pools are reset before spawning, so each generation starts its draws from the same pool
        // state.
        SuperSpawnPool.ResetAllPools();
        
        GenerateBiomeRecursive(startingBiome, null);

        Gamecontroller.Singleton.resetGameState();

        // platformPaths
        yield return null;
        // Reseeded so platform generation begins from the same random state for a seed, however
        // many numbers the spawning used.
        Random.InitState(gameSeed);
        platformGenerator.SetSettings(platformsSettings[platformSettingsId]);
        if (!GeneratePlatforms()){
            NotificationManager.Singleton.ShowSmallNotification("Seed is cursed, retrying with new seed");
            gameSeed = Random.Range(int.MinValue, int.MaxValue);
            // Set true only so RegenerateMap's guard lets the retry through.
            this.isMapGenerated = true;
            RegenerateMap();
            yield break;
        }

        // Init navmesh and mystery puzzles after the map is done.
        NetworkInitializerController.Singleton.Initialize();



        // The settings index is saved only once the platforms have all generated.
        PlayerPrefs.SetInt("platformSettingsId", platformSettingsId);
        Gamecontroller.Singleton.stopLoading();
        this.isMapGenerated = true;

        // The story's progression step and its big notification start only after loading ends.
        ProgressionManager.Singleton.NewStep(this.superStories[this.storyId]);
        NotificationManager.Singleton.ShowBigNotification("You entered : " + this.superStories[this.storyId].storyName, null);
    }
    /// <summary>
    /// Both start and end must be non-null; only their current world positions are stored.
    /// </summary>
    public void AddPlatformPath(SuperBiome biome, GameObject start, GameObject end)
    {
        platformPaths.Add(new PlatformPath
        {
            start = start.transform.position,
            end = end.transform.position,
            biome = biome
        });
    }

    /// <summary>
    /// Stops at the first path that fails; platforms already made stay under their biomes and are
    /// removed with the container on regeneration.
    /// </summary>
    bool GeneratePlatforms(){
        foreach (PlatformPath path in platformPaths)
        {
            GameObject generatedPaths = platformGenerator.GeneratePlatforms(path.start, path.end, path.biome.PlatformPrefabs);
            if(generatedPaths == null){
                Debug.LogWarning("Major error with platform generator. newPlatformPath ran out of recursive tries. Occured in : " + path.biome.Name);
                return false;
            }
            // Each set of platforms is parented to its biome, so it sits inside the map container.
            generatedPaths.transform.SetParent(path.biome.gameObject.transform);
        }
        return true;
    }
}
