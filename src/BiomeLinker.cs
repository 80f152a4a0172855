/*
 * Appends this object's lights and audio sources to the activables of the nearest SuperBiome on
 * this object or its parents when it wakes. AddBiomeActivables creates a's lists when they are
 * null and skips b's lists when those are null.
 */
using System.Collections.Generic;
using UnityEngine;

public class BiomeLinker : MonoBehaviour
{
    [Header("Used to link with previous biome in the SuperRandomSpawner")]
    public SuperBiome.BiomeActivables biomeActivables;

    private void Awake()
    {
        AddBiomeActivables(ref GetComponentInParent<SuperBiome>().biomeActivables, biomeActivables);
    }

    public static void AddBiomeActivables(ref SuperBiome.BiomeActivables a, SuperBiome.BiomeActivables b)
    {
        if (a.Lights == null)
        {
            a.Lights = new List<Light>();
        }

        if (b.Lights != null)
        {
            a.Lights.AddRange(b.Lights);
        }

        if (a.AudioSources == null)
        {
            a.AudioSources = new List<AudioSource>();
        }

        if (b.AudioSources != null)
        {
            a.AudioSources.AddRange(b.AudioSources);
        }
    }
}
