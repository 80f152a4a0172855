/*
 * Plays the Animator's opening or reverse state from its first frame on Activate and Desactivate.
 * Releasing the interactable calls the inherited askActivation.
 */
using UnityEngine;

public class AnimationCinematic : Cinematic
{
    public string animationStateName = "Open";
    public string reverseStateName = "Close";

    public Interactable theInteractable;

    public Animator animator;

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

        if (animator != null)
            animator.Play(animationStateName, 0, 0f);
    }

    public override void Desactivate()
    {
        isFinished = false;

        if (animator != null)
            animator.Play(reverseStateName, 0, 0f);
    }

    public override void FinishedState()
    {
        // Normalized time 1 shows the last frame of the opening state, so the opened pose appears
        // with no motion.
        if (animator != null)
            animator.Play(animationStateName, 0, 1f);
    }
}
