/*
 * Asset holding three HDR ambient colors, for sky, equator and ground, that the biome fade trigger
 * blends between.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Ambient Lighting Palette", menuName = "HardClimb/Ambient Lighting Palette")]
public class AmbientLightingPalette : ScriptableObject
{
    [ColorUsage(true, true)] public Color ambientSkyColor;

    [ColorUsage(true, true)] public Color ambientEquatorColor;

    [ColorUsage(true, true)] public Color ambientGroundColor;
}
