using System.Collections;
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
    public Light lightGo;
    public Renderer glowRenderer;
    [ColorUsage(true, true)] public Color glowColor = Color.white;
    public float maxGlowIntensity = 5f;
    public float minGlowIntensity = 0f;
    public float glowDuration = 1f;

    private Coroutine glowCoroutine;
    private float wakeLightIntensity;

    void Awake()
    {
        if (lightGo != null)
            wakeLightIntensity = lightGo.intensity;
    }

    /// <summary>
    /// (Re)starts one pulse: the emission falls from maxGlowIntensity to minGlowIntensity and the
    /// light from the larger of its intensity on waking and at the start to 0.
    /// </summary>
    public void StartGlow()
    {
        if (glowCoroutine != null)
            StopCoroutine(glowCoroutine);

        glowCoroutine = StartCoroutine(Glow());
    }

    private IEnumerator Glow()
    {
        float startLightIntensity = lightGo != null ? Mathf.Max(wakeLightIntensity, lightGo.intensity) : 0f;
        float elapsed = 0f;

        while (elapsed < glowDuration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / glowDuration;
            SetGlow(Mathf.Lerp(maxGlowIntensity, minGlowIntensity, t), Mathf.Lerp(startLightIntensity, 0f, t));
            yield return null;
        }

        SetGlow(minGlowIntensity, 0f);
    }

    private void SetGlow(float emission, float lightIntensity)
    {
        if (glowRenderer != null)
            glowRenderer.material.SetColor("_EmissionColor", glowColor * emission);
        if (lightGo != null)
            lightGo.intensity = lightIntensity;
    }
}
