/*
 * Plays the UFO's departure with the crystal when the object tagged MainPlayer enters the trigger,
 * locally or through the server via the network sync. The UFO light rises to a hover level and the
 * UFO flies to the first target and hovers. The light then brightens for the scan, and the crystal
 * is revealed and moved to its end position. Finally the light returns to the hover level, the
 * crystal explosion cinematic is activated, and the UFO flies off to the end target.
 */
using UnityEngine;
using System.Collections;

public class UfoEndCinematic : Cinematic
{
    [Header("Movement Settings")]
    public AnimationCurve speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public float hoverWobbleAmount = 0.2f;
    public float hoverWobbleSpeed = 3f;
    public float firstMoveTime = 2f;
    public float endMoveTime = 2f;
    public float hoverDuration = 2f;
    [Header("Light Intensity")]
    public float lightIntensityScan = 10000f;
    public float HoverLightIntensity =50f;

    [Header("References")]
    public CrystalExplosionCinematic crystalExplosionCinematic;
    public GameObject crystalGO;
    public Transform endCrystalPosition;
    public GameObject UfoGO;
    public Transform firstTargetPosition;
    public Transform endTargetPosition;


    public AudioSource audioSourceStart;
    public AudioSource audioSourceFly;
    public AudioSource audioSourceScanning;
    public AudioSource audioSourceLeaving;
    [Header("Effects")]
    public Light ufoLight;
    private bool hovering;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("MainPlayer") && !isFinished)
        {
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
        // ScanLightEffect here only ramps, so the light rises to HoverLightIntensity over 0.5 s
        // and stays there.
        yield return StartCoroutine(ScanLightEffect(1f, HoverLightIntensity));
        audioSourceFly.Play();
        yield return MoveToTarget(UfoGO, firstTargetPosition, firstMoveTime);

        hovering = true;

        yield return new WaitForSeconds(hoverDuration);

        audioSourceScanning.Play();        
        // The hover-level intensity is stored before the scan, so the later call can bring the
        // light back down to it.
        var startIntensity = ufoLight.intensity;
        yield return StartCoroutine(ScanLightEffect(1.5f, lightIntensityScan));
        crystalGO.SetActive(true);
        // The same mover is used for the crystal, which travels to endCrystalPosition over a fixed
        // 3 s.
        yield return MoveToTarget(crystalGO,endCrystalPosition, 3);
        yield return StartCoroutine(ScanLightEffect(1.75f, startIntensity));
        // The explosion runs its own coroutine and reloads the level about 6.65 s later. With the
        // default endMoveTime of 2, the UFO finishes leaving before that reload.
        crystalExplosionCinematic.Activate();

        hovering = false;

        audioSourceLeaving.Play();
        yield return MoveToTarget(UfoGO, endTargetPosition, endMoveTime);
    }

    public override void FinishedState()
    {
        UfoGO.transform.position = endTargetPosition.position;
    }


    /// <summary>
    /// Takes the object to move as a parameter, so both the UFO and the crystal can use it. The
    /// parameter shadows the inherited gameObject property, so every use inside refers to the
    /// passed object.
    /// </summary>
    private IEnumerator MoveToTarget(GameObject gameObject, Transform target, float moveTime)
    {
        Vector3 startPos = gameObject.transform.position;
        Quaternion startRot = gameObject.transform.rotation;

        float elapsed = 0f;
        while (elapsed < moveTime)
        {
            elapsed += Time.deltaTime;
            float t = speedCurve.Evaluate(elapsed / moveTime);
            gameObject.transform.position = Vector3.Lerp(startPos, target.position, t);
            gameObject.transform.rotation = Quaternion.Lerp(startRot, target.rotation, t);
            yield return null;
        }
    }

    /// <summary>
    /// Ramps the light only toward the target and then holds it there. It takes half the given
    /// duration, so 1.5 gives 0.75 s and 1.75 gives 0.875 s. The same call therefore serves both to
    /// brighten and to dim the light.
    /// </summary>
    private IEnumerator ScanLightEffect(float duration, float peakIntensity)
    {
        float halfDuration = duration * 0.5f;
        float startIntensity = ufoLight.intensity;

        float elapsed = 0f;
        while (elapsed < halfDuration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / halfDuration;
            ufoLight.intensity = Mathf.SmoothStep(startIntensity, peakIntensity, t);
            yield return null;
        }

    }

    /// <summary>
    /// While hovering, the UFO is offset by a wobble velocity each frame. This stops once hovering
    /// is cleared after the explosion is triggered.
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
