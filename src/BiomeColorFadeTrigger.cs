/*
 * Blends ambient lighting and the scene light between a previous biome and this trigger's biome as
 * the player crosses a box trigger, and switches the controller's current biome near either end.
 * The previous biome is whatever Gamecontroller.Singleton.currentBiome holds when initialize runs,
 * on first player entry or when a group forces it. On each frame the player is inside, the
 * player's position along the box's local z axis gives a 0 to 1 blend factor.
 */
using UnityEngine;

public class BiomeColorFadeTrigger : MonoBehaviour
{
    [Header("Biome Settings")] public SuperBiome biome;

    private SuperBiome previousBiome;
    private bool isPlayerInZone;

    private Transform playerTransform;
    private BoxCollider triggerCollider;
    /// <summary>
    /// Public so a group can read it; once true, later entries keep the previous biome captured the
    /// first time.
    /// </summary>
    [HideInInspector] public bool initialized;

    private float initialFogDensity;

    private void Awake()
    {
        // The box's size is the length the blend is measured along.
        triggerCollider = GetComponent<BoxCollider>();

        if (biome == null)
        {
            Debug.LogError("No Biome assigned to BiomeColorFadeTrigger. Occured in : " + gameObject.name);
        }
    }

    private void Update()
    {
        if (isPlayerInZone)
        {
            AdjustLightColor();
        }
    }

    public void initialize()
    {
        previousBiome = Gamecontroller.Singleton.currentBiome;
        initialized = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("MainPlayer"))
        {
            playerTransform = other.transform;

            if (!initialized)
            {
                initialize();
            }

            isPlayerInZone = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("MainPlayer"))
        {
            isPlayerInZone = false;
        }
    }

    private void AdjustLightColor()
    {
        if (playerTransform == null)
            return;

        Vector3 localPosition = transform.InverseTransformPoint(playerTransform.position);

        Vector3 size = triggerCollider.size;
        // Local z spans -size.z/2 to size.z/2; for example, size.z 10 and local z 2.5 give t =
        // (2.5 + 5) / 10 = 0.75.
        float min = -size.z / 2f;
        float max = size.z / 2f;

        float t = (localPosition.z - min) / (max - min); // Distance entre 0 et 1
        t = Mathf.Clamp01(t);

        // Changer de biome
        if (t <= 0.25f && Gamecontroller.Singleton.currentBiome != previousBiome)
        {
            // Switches back only in the first quarter and forward only in the last quarter.
            // Between 0.25 and 0.75 the current biome is left as it was, so small moves near the
            // middle don't flip it.
            Gamecontroller.Singleton.changeBiome(previousBiome);
        }
        else if (t >= 0.75f && Gamecontroller.Singleton.currentBiome != biome)
        {
            Gamecontroller.Singleton.changeBiome(biome);
        }

        // Changer lumiere
        RenderSettings.ambientSkyColor = Color.Lerp(
            previousBiome.ambientLightingPalette.ambientSkyColor,
            biome.ambientLightingPalette.ambientSkyColor,
            t
        );

        RenderSettings.ambientEquatorColor = Color.Lerp(
            previousBiome.ambientLightingPalette.ambientEquatorColor,
            biome.ambientLightingPalette.ambientEquatorColor,
            t
        );

        RenderSettings.ambientGroundColor = Color.Lerp(
            previousBiome.ambientLightingPalette.ambientGroundColor,
            biome.ambientLightingPalette.ambientGroundColor,
            t
        );

        // These global settings are overwritten every frame the player is inside, so with
        // overlapping zones the trigger updated last decides.
        Gamecontroller.Singleton.sceneLight.color = Color.Lerp(previousBiome.biomeLighting, biome.biomeLighting, t);
    }
}
