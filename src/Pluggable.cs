/*
 * A socket cinematic. A plug with a matching type name that enters its trigger is animated into
 * place in two phases and destroyed, and the socket becomes finished. That unlocks the linked
 * cinematics and the unplug button and sets the indicator to the activated colour. An unplug click
 * reverses this and drops a new plug at unplugPosition. When a network sync is present, both
 * plugging and unplugging go through PluggableNetworkSync server RPCs; otherwise the local
 * coroutine and Desactivate run directly. FinishedState and UnPlug set the two states of locks and
 * visuals, and Activate and Desactivate add sound and particles.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;

public class Pluggable : Cinematic
{
    /// <summary>
    /// OnTriggerEnter counts a collider as a plug only when it is on one of these two layers.
    /// </summary>
    private const int plugLayer = 10;
    private const int multiPlugLayer = 11;

    [Header("Requiered")]
    public PluggableNetworkSync pluggableNetworkSync;
    
    public GameObject singlePlug;
    public GameObject multiPlug;
    public string PlugTypeName;

    public GameObject unplugPosition;
    public Interactable unPlugButton;

    [Space(5)]
    public Renderer indicatorRenderer;
    public Color activatedLightColor = Color.green;
    public Color desactivatedLightColor = Color.red;
    public Light indicatorLight;

    [Header("Optionnals")]
    public AudioSource audioSource;
    public ParticleSystem particles;

    [Header("Animation")]
    public GameObject plugPosition;
    public GameObject slidePosition;
    public float approachAnimDuration = 0.3f;
    public float slideAnimDuration = 1f;

    [Header("Activated")]
    public Cinematic[] activatedCinematics;

    private void OnTriggerEnter(Collider other)
    {
        // Only the plug's non-trigger collider can start a plug-in, so the plug's own trigger
        // colliders are ignored.
        if (other.gameObject.CompareTag("Plug") && !other.isTrigger)
        {
            if (other.gameObject.layer == plugLayer || other.gameObject.layer == multiPlugLayer)
            {
                var plugReceved = other.gameObject.GetComponent<PlugType>();

                // A plug with no PlugType, or with a different name, is ignored; the comparison is
                // ordinal, so "USB" and "usb" do not match.
                if (plugReceved == null || plugReceved.PlugTypeName != this.PlugTypeName)
                {
                    return;
                }
                
                if (!isFinished)
                {
                    if (cinematicNetworkSync != null)
                    {
                        // The NetworkObject may sit on a parent of the collider's object, so the
                        // parent chain is searched when the object itself has none.
                        NetworkObject plugNetworkObject = other.gameObject.GetComponent<NetworkObject>();
                        if (plugNetworkObject == null)
                        {
                            plugNetworkObject = other.gameObject.GetComponentInParent<NetworkObject>();
                        }

                        pluggableNetworkSync.askPlugServerRpc(new NetworkObjectReference(plugNetworkObject));
                        
                    }
                    else
                    {
                        StartCoroutine(SlideAndDestroyPlug(other.gameObject.transform));
                    }
                }
            } 
        }
    }

    void OnEnable()
    {
        // The unplug button and the linked cinematics are set to match isFinished at enable time.
        unPlugButton.isUsable = isFinished;
        foreach (var cinematic in activatedCinematics)
        {
            cinematic.isActivable = isFinished;
        }
        unPlugButton.ClickedUp += askUnPlug;
    }
    void OnDisable()
    {
        unPlugButton.ClickedUp -= askUnPlug;
    }
    private void askUnPlug()
    {
        if (cinematicNetworkSync != null)
        {
            pluggableNetworkSync.askUnPlugServerRpc();
        }
        else
        {
            Desactivate();
            // The offline path drops singlePlug, while the networked path in PluggableNetworkSync
            // spawns multiPlug.
            Instantiate(singlePlug, unplugPosition.transform.position, unplugPosition.transform.rotation);
        }
    }

    public override void Activate()
    {
        isFinished = true;
        // isFinished is set before the visuals so the state is already finished when FinishedState
        // runs.
        FinishedState();
        if (audioSource != null)
        {
            audioSource.Play();
        }
        if (particles != null)
        {
            particles.Play();
        }
    }

    public override void Desactivate()
    {
        isFinished = false;
        UnPlug();
        if (audioSource != null)
        {
            audioSource.Play();
        }
        if (particles != null)
        {
            particles.Play();
        }
    }

    public override void FinishedState()
    {
        foreach (var cinematic in activatedCinematics)
        {
            // This always unlocks, whatever the current isFinished, so FinishedState can also
            // restore a finished socket.
            cinematic.isActivable = true;
        }
        unPlugButton.isUsable = true;
        if (indicatorRenderer != null)
        {
            // Setting a colour through Renderer.material gives this renderer its own material
            // instance, so other objects sharing the material keep their colour.
            indicatorRenderer.material.SetColor("_EmissionColor", activatedLightColor);
        }
        if (indicatorLight != null)
        {
            indicatorLight.color = activatedLightColor;
        }
    }

    private void UnPlug()
    {
        foreach (var cinematic in activatedCinematics)
        {
            cinematic.isActivable = false;
        }
        unPlugButton.isUsable = false;
        if (indicatorRenderer != null)
        {
            indicatorRenderer.material.SetColor("_EmissionColor", desactivatedLightColor);
        }
        if (indicatorLight != null)
        {
            indicatorLight.color = desactivatedLightColor;
        }
    }

    public IEnumerator SlideAndDestroyPlug(Transform plugObject)
    {

        // Untagging first makes the "Plug" check in OnTriggerEnter fail for this object while it
        // slides, so it cannot start a second coroutine.
        plugObject.tag = "Untagged";

        Vector3 startPosition = plugObject.transform.position;
        Quaternion startRotation = plugObject.transform.rotation;

        // Mid position
        Transform plugPositionTransform = plugPosition.transform;
        Vector3 midPosition = plugPositionTransform.position;
        Quaternion midRotation = plugPositionTransform.rotation;

        float elapsed = 0f;

        // Phase 1: start → mid
        while (elapsed < approachAnimDuration)
        {
            // t is the fraction of the phase elapsed, but the last frame stops short of 1, which
            // is why the exact target is set after the loop. A duration of 0 or less skips the
            // loop and snaps straight to the target.
            float t = elapsed / approachAnimDuration;
            plugObject.transform.position = Vector3.Lerp(startPosition, midPosition, t);
            plugObject.transform.rotation = Quaternion.Slerp(startRotation, midRotation, t);
            elapsed += Time.deltaTime;
            yield return null;
        }
        plugObject.transform.position = midPosition;
        plugObject.transform.rotation = midRotation;

        // End position
        Transform slidePositionTransform = slidePosition.transform;
        Vector3 endPosition = slidePositionTransform.position;
        Quaternion endRotation = slidePositionTransform.rotation;

        // Phase 2: mid → end
        elapsed = 0f;
        while (elapsed < slideAnimDuration)
        {
            float t = elapsed / slideAnimDuration;
            plugObject.transform.position = Vector3.Lerp(midPosition, endPosition, t);
            plugObject.transform.rotation = Quaternion.Slerp(midRotation, endRotation, t);
            elapsed += Time.deltaTime;
            yield return null;
        }
        plugObject.transform.position = endPosition;
        plugObject.transform.rotation = endRotation;

        yield return null; // wait until next frame for smoother visuals

        // Activate runs before the plug is destroyed, after it has visibly reached the slot.
        Activate();

        Destroy(plugObject.gameObject);
    }

}
