/*
 * Plays a UFO arrival when the object tagged MainPlayer enters the trigger, either locally or
 * through the server via the network sync. PlayEffect chains steps by yielding nested coroutines.
 * The UFO moves to the first target and hovers with a wobble that Update applies while hovering is
 * true. It then sweeps its spotlight toward the player while pulsing the intensity, flies to the
 * second target and lands at the end target. On landing, the main light is raised and a landing
 * sound plays. FinishedState snaps the UFO to the end position.
 */
using UnityEngine;
using System.Collections;

public class Ufo2Cinematic : Cinematic
{
    [Header("Movement Settings")]
    public AnimationCurve speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public float hoverWobbleAmount = 0.2f;
    public float hoverWobbleSpeed = 3f;
    public float firstMoveTime = 2f;
    public float secondMoveTime = 2f;
    public float LandingTime = 3f;
    public float hoverDuration = 2f;

    [Header("Light Intensity")]
    public float lightIntensityScan = 10000f;
    [Header("References")]
    public GameObject UfoGO;
    public Transform firstTargetPosition;
    public Transform secondTargetPosition;
    public Transform endTargetPosition;

    public AudioSource audioSourceStart;
    public AudioSource audioSourceScanning;
    public AudioSource audioSourceLanded;
    [Header("Effects")]
    public Light ufoSpotlight;
    public Light ufoLight;
    private bool hovering;

    /// <summary>
    /// Filled in only by the trigger. ScanLightEffect aims the spotlight at this object, so it must
    /// be set before the scan starts.
    /// </summary>
    private GameObject player;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("MainPlayer") && !isFinished)
        {
            player = other.transform.gameObject;
            if (cinematicNetworkSync!=null)
            {
                    cinematicNetworkSync.askActivationServerRpc();
            }else
            {
                    Activate();
            }
        }
    }
    
    public override void Activate()
    {
        isFinished = true;
        StartCoroutine(PlayEffect());
    }
    

    private IEnumerator PlayEffect()
    {
        isFinished = true;
        yield return new WaitForSeconds(0.5f);
        audioSourceStart.Play();
        // Yielding the IEnumerator runs MoveToTarget as a nested coroutine, and the sequence waits
        // until the move completes.
        yield return MoveToTarget(firstTargetPosition, firstMoveTime);

        // The wobble stays on through the hover wait and the whole scan.
        hovering = true;

        yield return new WaitForSeconds(hoverDuration);

        audioSourceScanning.Play();
        yield return StartCoroutine(ScanLightEffect(3f, lightIntensityScan));

        // The wobble is switched off before the next move, so it cannot fight the interpolated
        // position.
        hovering = false;
        audioSourceStart.Play();
        yield return MoveToTarget(secondTargetPosition, secondMoveTime);

        yield return MoveToTarget(endTargetPosition, LandingTime);

        ufoLight.intensity = 5000;
        audioSourceLanded.Play();
    }

    public override void FinishedState()
    {
        UfoGO.transform.position = endTargetPosition.position;
    }


    /// <summary>
    /// speedCurve maps linear progress to eased progress. With the default ease-in-out curve and
    /// moveTime 2, progress is 0.5 at 1 s and the motion is slowest at both ends. The start pose is
    /// captured once, so any drift from the wobble is absorbed into the path.
    /// </summary>
    private IEnumerator MoveToTarget(Transform target, float moveTime)
    {
        Vector3 startPos = UfoGO.transform.position;
        Quaternion startRot = UfoGO.transform.rotation;

        float elapsed = 0f;
        while (elapsed < moveTime)
        {
            elapsed += Time.deltaTime;
            float t = speedCurve.Evaluate(elapsed / moveTime);
            UfoGO.transform.position = Vector3.Lerp(startPos, target.position, t);
            UfoGO.transform.rotation = Quaternion.Lerp(startRot, target.rotation, t);
            yield return null;
        }
    }

    /// <summary>
    /// For the first half of the duration, the spotlight turns from its original rotation toward
    /// the player while the intensity eases up to the peak. For the second half, the intensity
    /// eases back down. For example, a duration of 3 gives 1.5 s per half. The direction is
    /// recomputed each frame to follow a moving player, and the spotlight object is destroyed at
    /// the end, so this can run only once.
    /// </summary>
    private IEnumerator ScanLightEffect(float duration, float peakIntensity)
    {
        float halfDuration = duration * 0.5f;
        float startIntensity = ufoSpotlight.intensity;
        Quaternion originalRotation = ufoSpotlight.transform.rotation;

        float elapsed = 0f;
        while (elapsed < halfDuration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / halfDuration;
            Vector3 directionToPlayer = (player.transform.position - ufoSpotlight.transform.position).normalized;
            Quaternion targetRotation = Quaternion.LookRotation(directionToPlayer);
            ufoSpotlight.transform.rotation = Quaternion.Slerp(originalRotation, targetRotation, t);
            ufoSpotlight.intensity = Mathf.SmoothStep(startIntensity, peakIntensity, t);
            yield return null;
        }

        elapsed = 0f;
        while (elapsed < halfDuration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / halfDuration;
            ufoSpotlight.intensity = Mathf.SmoothStep(peakIntensity, startIntensity, t);
            yield return null;
        }
        Destroy(ufoSpotlight.gameObject);
    }

    /// <summary>
    /// The wobble is added to the position every frame as a velocity scaled by deltaTime. Its
    /// components have different frequencies, so the path does not repeat as a simple circle.
    /// Because it accumulates, the UFO can drift slightly from the hover point.
    /// </summary>
    void Update()
    {
        if (hovering)
        {
            Vector3 wobble = new Vector3(
                Mathf.Sin(Time.time * hoverWobbleSpeed) * hoverWobbleAmount,
                Mathf.Cos(Time.time * hoverWobbleSpeed * 0.5f) * hoverWobbleAmount,
                Mathf.Sin(Time.time * hoverWobbleSpeed * 0.7f) * hoverWobbleAmount
            );
            UfoGO.transform.position += wobble * Time.deltaTime;
        }
    }
}
