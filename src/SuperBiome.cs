using System.Collections.Generic;
using UnityEngine;

public class SuperBiome : MonoBehaviour
{
    [System.Serializable]
    public struct BiomeActivables
    {
        public List<Light> Lights;
        public List<AudioSource> AudioSources;
    }

    public string Name;
    public GameObject respawnPoint;
    public GameObject[] PlatformPrefabs;

    [Header("Lighting")]
    public AmbientLightingPalette ambientLightingPalette;
    public Color biomeLighting;

    [Header("Switched on while the player is in this biome")]
    public BiomeActivables biomeActivables;
}
