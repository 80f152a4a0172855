/*
 * Switches a set of lights on and blockers off when any of its buttons is released, and switches
 * them back on Desactivate, with a sound after a 0.1 s delay. When networked, activation also asks
 * TimedLightNetworkSync to schedule the turn-off on the server.
 */
using System.Collections;
using UnityEngine;

public class TimedLightCinematic : Cinematic
{
    public TimedLightNetworkSync timedLightNetworkSync;
    public float turnOffDelay = 5;
    public AudioSource audioSource;

    public GameObject[] lights;
    public GameObject[] blockerGOs;

    public Interactable[] lightButtons;

    void OnEnable()
    {
        foreach (var lightButton in lightButtons)
        {
            lightButton.ClickedUp += askActivation;
        }
    }
    void OnDisable()
    {
        foreach (var lightButton in lightButtons)
        {
            lightButton.ClickedUp -= askActivation;
        }
    }

    public override void Activate()
    {
        isFinished = true;
        StartCoroutine(PlayEffect());

        if (cinematicNetworkSync != null)
        {
            timedLightNetworkSync.askTurnOffAfterDelayServerRpc();
        }
    }

    public override void Desactivate()
    {
        isFinished = false;
        StartCoroutine(PlayEffect());
    }
    public override void FinishedState()
    {
        foreach (GameObject blocker in blockerGOs)
        { blocker.SetActive(false); }
        foreach (GameObject light in lights)
        { light.SetActive(true); }
    }

    IEnumerator PlayEffect()
    {
        yield return new WaitForSeconds(0.1f);
        audioSource.Play();
        // isFinished is read after the delay. If Activate and Desactivate both run within 0.1 s,
        // both coroutines apply the later state.
        foreach (GameObject blocker in blockerGOs)
        { blocker.SetActive(!isFinished); }
        foreach (GameObject light in lights)
        { light.SetActive(isFinished); }
    }
}
