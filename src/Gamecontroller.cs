using UnityEngine;

public class Gamecontroller : MonoBehaviour
{
    public static Gamecontroller Singleton { get; private set; }

    public GameObject player;
    public Light sceneLight;
    public GameObject loadingScreen;

    public bool multiplayerMode;
    public int money;

    public SuperBiome currentBiome;
    public Vector3 currentRespawnPoint;

    // The scene's own player, set aside while a network player plays.
    private GameObject singlePlayer;

    private void Awake()
    {
        if (Singleton != null && Singleton != this)
        {
            Destroy(this);
        }
        else
        {
            Singleton = this;
        }
    }

    /// <summary>Switches the old biome's lights and sounds off and the new one's on.</summary>
    public void changeBiome(SuperBiome biome)
    {
        if (currentBiome != null)
            SetActivables(currentBiome.biomeActivables, false);

        SetActivables(biome.biomeActivables, true);
        currentBiome = biome;
    }

    private static void SetActivables(SuperBiome.BiomeActivables activables, bool on)
    {
        if (activables.Lights != null)
            foreach (Light light in activables.Lights)
                light.enabled = on;

        if (activables.AudioSources != null)
            foreach (AudioSource audioSource in activables.AudioSources)
            {
                if (on)
                    audioSource.Play();
                else
                    audioSource.Stop();
            }
    }

    public void resetGameState()
    {
        player.transform.position = currentRespawnPoint;
        player.GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
    }

    public void startLoading()
    {
        loadingScreen.SetActive(true);
    }

    public void stopLoading()
    {
        loadingScreen.SetActive(false);
    }

    public void switchMultiplayer(GameObject networkPlayer)
    {
        if (singlePlayer == null)
            singlePlayer = player;

        singlePlayer.SetActive(false);
        player = networkPlayer;
        multiplayerMode = true;
    }

    public void switchSinglePlayer()
    {
        if (singlePlayer != null)
        {
            player = singlePlayer;
            player.SetActive(true);
        }

        multiplayerMode = false;
        SuperMapController.Singleton.RegenerateMap();
    }
}
