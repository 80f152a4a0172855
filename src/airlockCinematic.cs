/*
 * Moves two door objects between their start positions and their targets in a timed sequence with
 * sounds and camera shake, started by releasing any door button. The buttons are made unusable
 * while a sequence runs and usable again when the movement coroutine ends. Returning the doors to
 * their start positions also triggers the linked crystal lights cinematic.
 */
using System.Collections;
using UnityEngine;

public class airlockCinematic : Cinematic
{
    public crystalLightsCinematic crystalLights;
    public AudioSource audioSourceStart;
    public AudioSource audioSource;
    public AudioSource audioSourceStop;
    public CameraShakeSource cameraShakeSource;
    public GameObject doorGO1;
    public GameObject doorGO2;
    public GameObject targetPosition1;
    public GameObject targetPosition2;

    private Vector3 startPosition1;
    private Vector3 startPosition2;
    public Interactable[] doorButtons;

    void OnEnable()
    {
        // Captured on every enable. Desactivate moves the doors back to these positions.
        startPosition1 = doorGO1.transform.position;
        startPosition2 = doorGO2.transform.position;
        foreach (var doorButton in doorButtons)
        {
            doorButton.ClickedUp += askActivation;
        }
    }
    void OnDisable()
    {
        foreach (var doorButton in doorButtons)
        {
            doorButton.ClickedUp -= askActivation;
        }
    }

    public override void Activate()
    {
        isFinished = true;
        StartCoroutine(PlayEffect());
    }

    public override void Desactivate()
    {
        isFinished = false;
        StartCoroutine(PlayEffect());
    }

    public override void FinishedState()
    {
        doorGO1.transform.position = targetPosition1.transform.position;
        doorGO2.transform.position = targetPosition2.transform.position;
    }

    IEnumerator MoveToTarget(bool activation)
    {
        Vector3 A1 = doorGO1.transform.position;
        Vector3 A2 = doorGO2.transform.position;
        Vector3 B1 = activation ? targetPosition1.transform.position : startPosition1;
        Vector3 B2 = activation ? targetPosition2.transform.position : startPosition2;

        float elapsedTime = 0f;

        // The 10.5 s move starts 3.5 s into PlayEffect, so it ends at about 14 s. That is 0.15 s
        // after the shake stops at 13.85 s, and the buttons come back only then.
        while (elapsedTime < 10.5f)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / 10.5f;
            doorGO1.transform.position = Vector3.Lerp(A1, B1, t);
            doorGO2.transform.position = Vector3.Lerp(A2, B2, t);
            yield return null;
        }

        if (isFinished)
        {
            FinishedState();
        }

        // Activate door buttons
        foreach (var doorButton in doorButtons)
        {
            doorButton.isUsable = true;
        }

    }

    IEnumerator PlayEffect()
    {
        // Disable door buttons
        foreach (var doorButton in doorButtons)
        {
            doorButton.isUsable = false;
        }

        if(audioSourceStart != null)
        {
            audioSourceStart.Play();
        }
        if (audioSource != null)
        {
            audioSource.Play();
        }
        yield return new WaitForSeconds(2.5f);

        cameraShakeSource.Play();
        yield return new WaitForSeconds(1f);
        // Passes isFinished as it is now, and MoveToTarget checks it again at its end to decide on
        // the snap.
        StartCoroutine(MoveToTarget(isFinished));

        // The move is not awaited, because this coroutine keeps its own timeline. The stop sound
        // plays at 11.6 s while the doors are still moving.
        yield return new WaitForSeconds(8.1f);
        if(audioSourceStop != null)
        {
            audioSourceStop.Play();
        }

        yield return new WaitForSeconds(2.1f);
        if(audioSource != null)
        {
            audioSource.Stop();
        }

        yield return new WaitForSeconds(0.15f);
        // Reads isFinished at 13.85 s, so the crystal lights follow the state at that point.
        if(!isFinished) // if it is destroy == this is going to start to activate
        {
            crystalLights.Activate();
        }

        cameraShakeSource.Stop();
    }
}
