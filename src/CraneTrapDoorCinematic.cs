/*
 * Runs a timed trap-door sequence when its interactable is released. Steam plays at 0.5 s. At 8.5
 * s the opening animation starts with rumble, pistons, camera shake and motion blur. A clonk plays
 * at 15.35 s, and shake and blur stop at 18.55 s. Desactivate only plays the closing state, and
 * FinishedState snaps to the opened pose.
 */
using System.Collections;
using UnityEngine;

public class CraneTrapDoorCinematic : Cinematic
{
    public string animationStateName = "Open";
    public string reverseStateName = "Close";

    public Interactable theInteractable;

    public Animator animator;

    public CameraShakeSource cameraShakeSource;
    public MotionBlurSource motionBlurSource;
    public float endShakeIntensity;

    public AudioSource audioSourceSteam;
    public AudioSource audioSourceRocksRumble;
    public AudioSource audioSourcePistons;
    public AudioSource audioSourceClonkEnd;
    public AudioSource audioSourceSteamEnd;


    void OnEnable()
    {
        theInteractable.ClickedUp += askActivation;
    }
    void OnDisable()
    {
        theInteractable.ClickedUp -= askActivation;
    }
    public override void Activate()
    {
        isFinished = true;
        // isFinished is set before the coroutine starts, so it reads true for the whole sequence.
        StartCoroutine(PlayEffect());
    }

    public override void Desactivate()
    {
        isFinished = false;
        animator.Play(reverseStateName, 0, 0f);
    }

    public override void FinishedState()
    {
        animator.Play(animationStateName, 0, 1f);
    }

    private IEnumerator PlayEffect()
    {
        yield return new WaitForSeconds(0.5f);
        audioSourceSteam.Play();

        yield return new WaitForSeconds(8);

        animator.Play(animationStateName, 0, 0f);
        audioSourceRocksRumble.Play();
        audioSourcePistons.Play();
        cameraShakeSource.Play();
        motionBlurSource.Play();

        yield return new WaitForSeconds(6.85f);

        audioSourceClonkEnd.Play();

        yield return new WaitForSeconds(3.1f);

        // For the last 0.1 s before Stop, the shake runs at endShakeIntensity.
        cameraShakeSource.magnitude = endShakeIntensity;
        audioSourcePistons.Stop();
        audioSourceSteamEnd.Play();

        yield return new WaitForSeconds(0.1f);
        cameraShakeSource.Stop();
        motionBlurSource.Stop();
    }
}
