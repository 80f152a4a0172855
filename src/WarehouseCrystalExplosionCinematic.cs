/*
 * Runs a one-shot explosion sequence from the super button. The alarm and pulsing red lights start
 * at 2 s. Shake, riser, hum, clonk and a glow light at intensity 25 start at 7 s. A stronger
 * shake, the glow and the explosion come at 13 s, and the level reloads at 13.65 s after the
 * player's Rigidbody velocity is zeroed.
 */
using System.Collections;
using UnityEngine;

public class WarehouseCrystalExplosionCinematic : Cinematic
{
    public SuperLevelReloader superLevelReloader;
    public AudioSource audioSourceAlarm;
    public AudioSource audioSourceStart;
    public AudioSource audioSourceClonk;
    public AudioSource audioSourceHum;
    public AudioSource audioSourceExplode;
    public AudioSource audioSourceScifiRiser;
    public CameraShakeSource cameraShakeSource;

    public Interactable superButton;
    private GlowEffect glow;

    [Header("Lighting")]
    public Light[] redLights;
    public float pulseSpeed = 2f;
    public float minIntensity;
    public float maxIntensity = 1.5f;

    void OnEnable()
    {
        glow = GetComponent<GlowEffect>();
        superButton.ClickedUp += askActivation;
    }

    void OnDisable()
    {
        superButton.ClickedUp -= askActivation;
    }

    public override void Activate()
    {
        // Once the sequence has begun, repeated activations return here and do nothing.
        if (isFinished)
            return;

        superButton.Desactivate();
        isFinished = true;
        StartCoroutine(PlayEffect());
    }

    public override void FinishedState()
    {
        Gamecontroller.Singleton.player.GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
        superLevelReloader.LevelReload();
    }

    IEnumerator PlayEffect()
    {
        audioSourceStart.Play();

        yield return new WaitForSeconds(2);
        audioSourceAlarm.Play();

        // Started without waiting, so the 12 s pulse overlaps the later steps.
        StartCoroutine(PulseCoroutine(12f));


        yield return new WaitForSeconds(5);
        cameraShakeSource.Play();
        audioSourceScifiRiser.Play();
        audioSourceHum.Play();
        audioSourceClonk.Play();
        glow.lightGo.intensity = 25;

        yield return new WaitForSeconds(6);
        cameraShakeSource.magnitude = 1f;
        glow.StartGlow();
        audioSourceExplode.Play();

        yield return new WaitForSeconds(0.65f);
        FinishedState();
    }

    private IEnumerator PulseCoroutine(float duration)
    {
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            // PingPong bounces between 0 and maxIntensity - minIntensity. With min 0, max 1.5 and
            // pulseSpeed 2, the intensity climbs to 1.5 in 0.75 s and falls back. Its phase comes
            // from Time.time, not from when the pulse started.
            float intensity = Mathf.PingPong(Time.time * pulseSpeed, maxIntensity - minIntensity) + minIntensity;
            foreach (Light light in redLights)
            {
                light.intensity = intensity;
            }

            elapsedTime += Time.deltaTime;
            yield return null;
        }

        foreach(Light light in redLights)
        {
            light.intensity = minIntensity;
        }
    }
}
