/*
 * Acts as an electrical socket. A non-trigger collider tagged Plug on layer 10 or 11 that enters
 * while unpowered becomes the plug, is locked in place and powers the linked garage doors, light
 * cinematics and lights. The unplug button reverses this and releases the plug. When networked,
 * the plug object travels through PlugSocketNetworkSync and the state through the inherited
 * cinematic sync. Otherwise the plug is assigned here and Activate or Desactivate run directly.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class plugSocketCinematic : Cinematic
{
    public GameObject plug;
    public AudioSource audioSource;
    public AudioSource audioSourceElectricalLoop;
    public PlugSocketNetworkSync plugSocketNetworkSync;
    public Interactable unPlugButton;
    public GameObject plugPosition;
    public Light electricityLight;
    public ParticleSystem particle;
    public togglableDoorCinematic[] garageDoors;
    public togglableLightCinematic[] lightCinematics;
    public GameObject[] lights;
    public GameObject[] lightBlockers;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Plug"))
        {
            GameObject currentPlug = other.gameObject;
            if (currentPlug && !other.isTrigger)
            {
                if (currentPlug.layer == 10 || currentPlug.layer == 11) // 10 = item ; 11 = tool
                {
                    if (isFinished == false)
                    {
                        if (cinematicNetworkSync != null)
                        {
                            var plugNetworkObject = currentPlug.GetComponent<NetworkObject>();

                            // The collider may sit on a child of the networked object, so the
                            // parent is searched as well.
                            if (plugNetworkObject == null)
                            {
                                plugNetworkObject = currentPlug.GetComponentInParent<NetworkObject>();
                            }

                            // The plug is requested before activation because FinishedState moves,
                            // re-layers and freezes whatever object is held in plug.
                            plugSocketNetworkSync.askPlugServerRpc(plugNetworkObject);

                            cinematicNetworkSync.askActivationServerRpc();
                        }
                        else
                        {
                            plug = currentPlug;
                            Activate();
                        }
                    }
                }
            }
        }
    }

    void OnEnable()
    {
        // Matches usability to the current state on each enable, since FinishedState and UnPlug
        // change it only on transitions.
        unPlugButton.isUsable = isFinished;
        unPlugButton.ClickedUp += askUnPlug;
        foreach (var garageDoor in garageDoors)
            garageDoor.isActivable = isFinished;
        foreach (var light in lightCinematics)
            light.isActivable = isFinished;
    }
    void OnDisable()
    {
        unPlugButton.ClickedUp -= askUnPlug;
    }

    void askUnPlug()
    {
        if (cinematicNetworkSync != null)
        {
            cinematicNetworkSync.askDesactivationServerRpc();
            plugSocketNetworkSync.askUnPlugServerRpc();
        }
        else
        {
            Desactivate();
        }
    }

    public override void Activate()
    {
        isFinished = true;
        FinishedState();
    }

    public override void Desactivate()
    {
        isFinished = false;
        UnPlug();
    }

    public override void FinishedState()
    {
        electricityLight.color = Color.green;
        audioSourceElectricalLoop.Play();
        // Layer 0 fails the layer check in OnTriggerEnter, so the seated plug cannot trigger the
        // socket again.
        plug.layer = 0;
        unPlugButton.isUsable = true;
        audioSource.Play();
        particle.Play();

        //Enable the garages doors
        foreach (var garageDoor in garageDoors)
            garageDoor.isActivable = true;

        //Enable the light cinematics
        foreach (var light in lightCinematics)
        {
            light.isActivable = true;
            // Light cinematics that were already on reapply their finished state once power
            // returns.
            if (light.isFinished)
            {
                light.FinishedState();
            }
        }

        //Enable the lights
        foreach (var light in lights)
            light.SetActive(true);

        //Disable the lights blockers
        foreach (var blocker in lightBlockers)
            blocker.SetActive(false);

        plug.transform.position = plugPosition.transform.position;
        plug.transform.rotation = plugPosition.transform.rotation;
        plug.GetComponent<Rigidbody>().isKinematic = true;

    }

    /// <summary>
    /// Reverses FinishedState, except that lights that were on are turned off rather than reset,
    /// and the plug is dropped instead of seated.
    /// </summary>
    void UnPlug()
    {
        electricityLight.color = Color.red;
        audioSourceElectricalLoop.Stop();
        unPlugButton.isUsable = false;
        audioSource.Play();
        particle.Play();

        //Disable the garages doors
        foreach (var garageDoor in garageDoors)
            garageDoor.isActivable = false;

        //Disable the light cinematics
        foreach (var light in lightCinematics)
        {
            light.isActivable = false;
            if (light.isFinished)
            {
                light.TurnOff();
            }
        }

        //Disable the lights
        foreach (var light in lights)
            light.SetActive(false);

        //Enable the lights blockers
        foreach (var blocker in lightBlockers)
            blocker.SetActive(true);

        // The coroutine waits one second before touching plug, so the Rigidbody lines below still
        // find it set.
        StartCoroutine(PlayEffect());

        // Going non-kinematic with zero velocity lets the plug fall from the socket without
        // keeping any earlier motion.
        plug.GetComponent<Rigidbody>().isKinematic = false;
        plug.GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
    }

    IEnumerator PlayEffect()
    {
        // During this second the plug stays on layer 0, which the trigger check rejects.
        // Afterwards it returns to layer 10 and plug is cleared.
        yield return new WaitForSeconds(1);
        plug.layer = 10;
        plug = null;
    }
}
