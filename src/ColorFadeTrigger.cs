/*
 * Fades the scene light and the three ambient colors by the player's position along the box
 * trigger's local z axis. The fade runs from the values they held when the player first entered to
 * the colors set on this component. The starting values are captured only once, so later entries
 * blend from those same values rather than from the current ones.
 */
using UnityEngine;

public class ColorFadeTrigger : MonoBehaviour
{
    [Header("Biome Settings")] private Light sceneLight;

    private bool isPlayerInZone;


    public Color sunColor;

    public Color skyColor;
    public Color equatorColor;
    public Color groundColor;

    private Color initialSunColor;

    private Color initialSkyColor;
    private Color initialEquatorColor;
    private Color initialGroundColor;

    private Transform playerTransform;
    private BoxCollider triggerCollider;
    private bool initialized;


    private void Awake()
    {
        // Gamecontroller.Singleton is read here, so it must already be set when this object wakes.
        sceneLight = Gamecontroller.Singleton.sceneLight;

        triggerCollider = GetComponent<BoxCollider>();
    }

    private void Update()
    {
        if (isPlayerInZone)
        {
            AdjustLightColor();
        }
    }


    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("MainPlayer"))
        {
            playerTransform = other.transform;


            if (!initialized)
            {
                initialized = true;
                initialSunColor = sceneLight.color;

                initialSkyColor = RenderSettings.ambientSkyColor;
                initialEquatorColor = RenderSettings.ambientEquatorColor;
                initialGroundColor = RenderSettings.ambientGroundColor;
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
        float min = -size.z / 2f;
        float max = size.z / 2f;

        // t is 0 at the box's local -z face and 1 at its +z face; for example, size.z 4 and local
        // z 0 give t 0.5, a halfway blend.
        float t = (localPosition.z - min) / (max - min); // Distance entre 0 et 1
        t = Mathf.Clamp01(t);

        RenderSettings.ambientSkyColor = Color.Lerp(initialSkyColor, skyColor, t);
        RenderSettings.ambientEquatorColor = Color.Lerp(initialEquatorColor, equatorColor, t);
        RenderSettings.ambientGroundColor = Color.Lerp(initialGroundColor, groundColor, t);
        sceneLight.color = Color.Lerp(initialSunColor, sunColor, t);
    }
}
