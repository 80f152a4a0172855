/*
 * Animates a three-second post-processing intro on a URP Volume, swelling lens distortion and
 * raising post-exposure, then zeroing both. Start fetches both overrides and launches it; pressing
 * T replays it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class TimeWarpIntro : MonoBehaviour
{
    public Volume volume;
    private LensDistortion lensDistortion;
    private ColorAdjustments colorAdjustments;

    void Start()
    {
        // Short-circuiting means a missing lens distortion leaves colorAdjustments unfetched and
        // null.
        if (volume.profile.TryGet(out lensDistortion) && volume.profile.TryGet(out colorAdjustments))
        {
            StartCoroutine(PlayIntroEffect());
        }
        else
        {
            Debug.LogError("LensDistortion or ColorAdjustments not found in Volume!");
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            StartCoroutine(PlayIntroEffect());
        }
    }

    IEnumerator PlayIntroEffect()
    {
        float duration = 3.0f;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;

            // These checks let a T-key replay run even when Start found an override missing.
            if (lensDistortion != null)
            {
                // Half a sine wave: 0 at t=0, -0.8 at t=0.5, near 0 at t=1.
                float distortionIntensity = Mathf.Sin(t * Mathf.PI) * -0.8f;
                lensDistortion.intensity.Override(distortionIntensity);
            }

            if (colorAdjustments != null)
            {
                // Unity's SmoothStep eases from 0.7 to 1.0, so exposure climbs from 2.1 to 3;
                // t=0.5 gives 0.85, lerped to 2.55.
                float brightness = Mathf.Lerp(0f, 3f, Mathf.SmoothStep(0.7f, 1.0f, t)); // Full Brightness
                colorAdjustments.postExposure.Override(brightness);
            }

            yield return null;
        }

        // Ensure exact values at the end
        if (lensDistortion != null)
            lensDistortion.intensity.Override(0f);
        if (colorAdjustments != null)
            colorAdjustments.postExposure.Override(0f);
    }
}
