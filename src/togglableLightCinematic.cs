/*
 * Toggles a set of light objects and their blockers when a light button is released. After 0.1 s,
 * PlayEffect plays the sound, then shows the lights and hides the blockers if isFinished is true,
 * or the reverse if it is false. FinishedState and TurnOff set the on and off layouts directly,
 * with no sound or delay.
 */
using System.Collections;
using UnityEngine;

public class togglableLightCinematic : Cinematic
{
    public AudioSource audioSource;
    public GameObject[] blockerGOs;
    public GameObject[] lights;
    public Interactable[] lightButtons;

    void OnEnable()
    {
        foreach (Interactable interactable in lightButtons)
        {
            interactable.ClickedUp += askActivation;
        }
    }
    void OnDisable()
    {
        foreach (Interactable interactable in lightButtons)
        {
            interactable.ClickedUp -= askActivation;
        }
    }
    public override void Activate()
    {
        isFinished = true;
        StartCoroutine(PlayEffect());
    }

    public override void Desactivate()
    {
        // isFinished is set before the delay, so PlayEffect reads the new state.
        isFinished = false;
        StartCoroutine(PlayEffect());
    }

    public override void FinishedState()
    {
        foreach(GameObject blockerGO in blockerGOs)
        {
            blockerGO.SetActive(false);
        }
        foreach (GameObject light in lights)
        {
            light.SetActive(true);
        }
    }

    public void TurnOff()
    {
        foreach (GameObject blockerGO in blockerGOs)
        {
            blockerGO.SetActive(true);
        }
        foreach (GameObject light in lights)
        {
            light.SetActive(false);
        }
    }

    private IEnumerator PlayEffect()
    {
        yield return new WaitForSeconds(0.1f);
        audioSource.Play();
        foreach (GameObject blockerGO in blockerGOs)
        {
            // Each blocker gets the opposite of the lights' state, so isFinished alone decides
            // both sets.
            blockerGO.SetActive(!isFinished);
        }
        foreach (GameObject light in lights)
        {
            light.SetActive(isFinished);
        }
    }
}
