/*
 * Swings a door between its rest rotation and a target object's rotation over one second when its
 * button is released, through the inherited askActivation path. Activate and Desactivate cancel
 * any swing in progress and start a new one from the current rotation, so a reversal mid-swing
 * continues from where the door is.
 */
using System.Collections;
using UnityEngine;

public class DoorCinematic : Cinematic
{
    public AudioSource audioSourceClose;
    public GameObject targetRotation;
    private Quaternion originalRotation;
    public Interactable doorButton;
    private Coroutine rotateCoroutine;

    void OnEnable()
    {
        // Recorded on every enable, so the rest rotation is whatever rotation the door has at that
        // moment.
        originalRotation = transform.rotation;
        doorButton.ClickedUp += askActivation;
    }
    void OnDisable()
    {
        doorButton.ClickedUp -= askActivation;
    }

    public override void Activate()
    {
        isFinished = true;
        if (rotateCoroutine != null)
        {
            StopCoroutine(rotateCoroutine);
        }
        rotateCoroutine = StartCoroutine(RotateToTarget(isFinished));
    }

    public override void Desactivate()
    {
        isFinished = false;
        if (rotateCoroutine != null)
        {
            StopCoroutine(rotateCoroutine);
        }
        rotateCoroutine = StartCoroutine(RotateToTarget(isFinished));
    }

    public override void FinishedState()
    {
        transform.rotation = targetRotation.transform.rotation;
    }

    IEnumerator RotateToTarget(bool activation)
    {
        Quaternion startRotation = transform.rotation;
        Quaternion endRotation = activation ? targetRotation.transform.rotation : originalRotation;
        float elapsedTime = 0f;
        float duration = 1f;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / duration;
            // Quaternion.Lerp clamps t, so the last frame cannot overshoot, and the assignment
            // after the loop snaps to the exact end.
            transform.rotation = Quaternion.Lerp(startRotation, endRotation, t);
            yield return null;
        }
        transform.rotation = endRotation;

        if (isFinished)
        {
            FinishedState();
        }
        else
        {
            // The close sound plays only once the door has arrived back at rest.
            audioSourceClose.Play();
        }
    }

}
