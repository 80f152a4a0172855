/*
 * Makes a Light flicker at random intervals while it is enabled, with a looping buzz. Update
 * starts FlickerLoop when the light turns on, and stops it and the buzz when the light turns off;
 * flickerCoroutine also serves as the running flag. Each loop waits a random interval.
 * FlickerBurst then plays a random clip and jitters the intensity for flickerDuration seconds,
 * pausing the buzz during deep dips.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Light))]
public class NeonLightFlicker : MonoBehaviour
{
    public AudioSource buzzSource;
    public AudioSource flickerSource;
    public AudioClip[] flickerClips;

    [Range(0f, 1f)]
    public float minIntensityPercent = 0.1f; // Light dip value during flicker (e.g. 10%)
    public float flickerDuration = 0.3f; // Duration of intensity flicker
    public float minFlickerInterval = 1f; // How often flickering happens
    public float maxFlickerInterval = 5f;

    private Light neonLight;
    private float normalIntensity;
    private Coroutine flickerCoroutine;

    void Start()
    {
        neonLight = GetComponent<Light>();
        normalIntensity = neonLight.intensity;

        if (buzzSource != null)
        {
            buzzSource.loop = true;
            if(neonLight.enabled)
                buzzSource.Play();
        }

        if (neonLight.enabled)
            flickerCoroutine = StartCoroutine(FlickerLoop());
    }

    void Update()
    {
        // Start may already have launched the loop, so the null check keeps Update from starting a
        // second one.
        if (neonLight.enabled && flickerCoroutine == null)
        {
            flickerCoroutine = StartCoroutine(FlickerLoop());

            // Resume buzz sound if it's paused or stopped
            if (buzzSource != null && !buzzSource.isPlaying)
            {
                buzzSource.Play();
            }
        }
        else if (!neonLight.enabled && flickerCoroutine != null)
        {
            StopCoroutine(flickerCoroutine);
            flickerCoroutine = null;

            if (buzzSource != null)
            {
                buzzSource.Stop();
            }
        }
    }

    private IEnumerator FlickerLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(minFlickerInterval, maxFlickerInterval));
            if (neonLight.enabled)
                yield return StartCoroutine(FlickerBurst());
        }
    }

    private IEnumerator FlickerBurst()
    {
        // Play a random flicker sound
        if (flickerClips.Length > 0 && flickerSource != null)
        {
            AudioClip clip = flickerClips[Random.Range(0, flickerClips.Length)];
            flickerSource.PlayOneShot(clip);
        }

        float elapsed = 0f;
        // With normalIntensity 2 and minIntensityPercent 0.1, the intensity jitters between 0.2
        // and 2.
        float minIntensity = normalIntensity * minIntensityPercent;

        while (elapsed < flickerDuration && neonLight.enabled)
        {
            float flickerValue = Random.Range(minIntensity, normalIntensity);
            neonLight.intensity = flickerValue;

            if (buzzSource != null)
            {
                // Below 20% of normal, which is under 0.4 for intensity 2, the buzz pauses; a
                // brighter step later resumes it. With minIntensityPercent at or above 0.2 this
                // branch is never taken.
                if (flickerValue < normalIntensity * 0.2f)
                {
                    buzzSource.Pause();
                }
                else
                {
                    if (!buzzSource.isPlaying)
                    {
                        buzzSource.UnPause();
                    }
                        
                }
            }

            // Each step lasts 10 to 50 ms, so a 0.3 s burst takes roughly 6 to 30 steps. elapsed
            // counts the requested delays, not the real time that passed.
            float delay = Random.Range(0.01f, 0.05f);
            elapsed += delay;
            yield return new WaitForSeconds(delay);
        }

        if (neonLight.enabled)
        {
            neonLight.intensity = normalIntensity;
        }

        // Ensure buzz is still playing
        if (buzzSource != null && !buzzSource.isPlaying)
        {
            buzzSource.UnPause();
        }
    }
}
