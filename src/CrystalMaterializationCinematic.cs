/*
 * Plays a timed two-stage crystal sequence when the main player enters its trigger, with sounds,
 * glows and two jump pads switched on in turn. Entry goes through the network sync's server RPC
 * when one is set, and otherwise straight to Activate. Activate marks the cinematic finished
 * before the coroutine starts, so a later trigger entry does not replay it. FinishedState sets the
 * end result at once without running the timeline.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrystalMaterializationCinematic : Cinematic
{
    public AudioSource audioSourceFirstImpact;
    public AudioSource audioSourceExplode;
    public AudioSource audioSourceScifiRiser;
    public AudioSource audioSourceRumble;
    public GlowEffect glow;
    public GlowEffect secondGlow;
    
    public GameObject secondGlowGo;

    public JumpPad jumpPad;
    public JumpPad secondJumpPad;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("MainPlayer") && !isFinished)
        {
            if (cinematicNetworkSync != null)
            {
                cinematicNetworkSync.askActivationServerRpc();
            }
            else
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

    public override void FinishedState()
    {
        // This restores the state after the sequence without sounds or waits: the second glow
        // object is shown and both pads are active.
        secondGlowGo.SetActive(true);
        jumpPad.isActive = true;
        secondJumpPad.isActive = true;
    }

    IEnumerator PlayEffect()
    {
        audioSourceFirstImpact.Play();
        yield return new WaitForSeconds(1.5f);
        audioSourceScifiRiser.Play();
        audioSourceRumble.Play();
        glow.lightGo.intensity = 25; // for very nice effect
        // Cumulative timeline: first impact at 0 s, riser and rumble at 1.5 s, first glow and
        // first pad at 7.5 s, second riser at 17.5 s, second glow and second pad at 23.5 s.
        yield return new WaitForSeconds(6f);
        glow.StartGlow();
        audioSourceExplode.Play();
        jumpPad.isActive = true;

        yield return new WaitForSeconds(10f); // second animation
        audioSourceScifiRiser.Play();
        yield return new WaitForSeconds(6f);
        secondGlowGo.SetActive(true);
        secondJumpPad.isActive = true;
        secondGlow.StartGlow();
        audioSourceExplode.Play();
        jumpPad.isActive = true;
    }

}
