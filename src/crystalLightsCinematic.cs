/*
 * Turns lights on and blockers off, or the reverse, one index at a time with a sound for each,
 * after a 0.1 s delay.
 */
using System.Collections;
using UnityEngine;

public class crystalLightsCinematic : Cinematic
{
    public AudioSource[] audioSources;
    public GameObject[] blockerGOs;
    public GameObject[] lights;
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
        foreach (GameObject blocker in blockerGOs)
        { blocker.SetActive(false); }
        foreach (GameObject light in lights)
        { light.SetActive(true); }
    }

    IEnumerator PlayEffect()
    {

        yield return new WaitForSeconds(0.1f);
        // lights, blockerGOs and audioSources are paired by index, so the other two need at least
        // as many entries as lights. With 3 lights, the last one switches at 1.1 s. FinishedState
        // switches them all at once without sound.
        for (int i = 0; i < lights.Length; i++)
        {
            blockerGOs[i].SetActive(!isFinished);
            lights[i].SetActive(isFinished);
            audioSources[i].Play();
            yield return new WaitForSeconds(0.5f);
        }
    }

}
