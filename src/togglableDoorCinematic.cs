/*
 * Slides a door between its position at enable time and a target each time a door button is
 * released. PlayEffect disables every button and plays the start sounds. After 2 s it starts the
 * shake and MoveToTarget, which lerps over 12 s to the target if isFinished is true, or back to
 * the start if not. The buttons work again when the move ends, at about 14 s.
 */
using System.Collections;
using UnityEngine;

public class togglableDoorCinematic : Cinematic
{
    public AudioSource audioSourceStart;
    public AudioSource audioSource;
    public AudioSource audioSourceStop;
    public CameraShakeSource cameraShakeSource;
    public GameObject doorGO;
    public GameObject targetPosition;
    private Vector3 startPosition;

    public Interactable[] doorButtons;

    void OnEnable()
    {
        // Captured on each enable, so Desactivate returns the door to wherever it stood at that
        // moment.
        startPosition = doorGO.transform.position;
        foreach (Interactable doorButton in doorButtons)
        {
            doorButton.ClickedUp += askActivation;
        }
    }
    void OnDisable()
    {
        foreach (Interactable doorButton in doorButtons)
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
        doorGO.transform.position = targetPosition.transform.position;
    }

    IEnumerator MoveToTarget(bool activation)
    {
        // t reaches 1 at 12 s, and at 6 s t is 0.5, halfway. A final frame that pushes t past 1 is
        // clamped by Vector3.Lerp.
        Vector3 startPos = doorGO.transform.position;
        Vector3 targetPos = (activation) ? targetPosition.transform.position : startPosition;
        float elapsedTime = 0f;

        while (elapsedTime < 12f)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / 12f;
            doorGO.transform.position = Vector3.Lerp(startPos, targetPos, t);
            yield return null;
        }

        if (isFinished)
        {
            FinishedState();
        }

        foreach (Interactable doorButton in doorButtons)
        {
            doorButton.isUsable = true;
        }
    }

    private IEnumerator PlayEffect()
    {
        foreach (Interactable doorButton in doorButtons)
        {
            doorButton.isUsable = false;
        }

        audioSourceStart.Play();
        audioSource.Play();

        yield return new WaitForSeconds(2);
        cameraShakeSource.Play();
        // isFinished is read after the 2 s wait, so the direction matches the state at that
        // moment.
        StartCoroutine(MoveToTarget(isFinished));

        yield return new WaitForSeconds(10);
        audioSourceStop.Play();

        yield return new WaitForSeconds(1.75f);
        cameraShakeSource.Stop();
    }
}
