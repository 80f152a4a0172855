/*
 * Loops a sound pattern as a clue: each clue's AudioSource gets its pitch from
 * BigMysteriesCodeController, by clue index, and the controller's SoundMysterySequence chooses
 * which clue plays on each beat. On every beat the clue's clip plays and all its glowers start
 * glowing; after a full pass there is a four-beat rest, and the loop never ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundMysteryClue : MonoBehaviour
{
    public SoundClue[] soundClues; // The sound clues to be played, with corresponding GlowEffects
    public float BPM = 120f; // Beats per minute for the sound pulses
    /// <summary>
    /// Seconds per beat, set once in Start from BPM.
    /// </summary>
    private float beatInterval;

    void Start()
    {
        // At 120 BPM a beat lasts 60 / 120 = 0.5 s.
        beatInterval = 60f / BPM;


        for (int i = 0; i < soundClues.Length; i++)
        {
            // Needs at least as many pitches as clues; each clue takes the pitch at its own index.
            soundClues[i].audioSource.pitch = BigMysteriesCodeController.Singleton.SoundMysteryPitches[i];
        }
        // Start the coroutine to play the sound clues
        StartCoroutine(PlaySequence());
    }

    IEnumerator PlaySequence()
    {
        // The sequence array is read once, when the coroutine starts.
        int[] sequence = BigMysteriesCodeController.Singleton.SoundMysterySequence;

        while (true)
        {
            foreach (int soundIndex in sequence)
            {
                // An out-of-range index plays nothing, but its beat is still waited out, so it
                // acts as a rest.
                if (soundIndex >= 0 && soundIndex < soundClues.Length)
                {
                    soundClues[soundIndex].audioSource.PlayOneShot(soundClues[soundIndex].audioSource.clip);
                    foreach (var item in soundClues[soundIndex].glowers)
                    {
                        item.StartGlow();
                    }
                }
                yield return new WaitForSeconds(beatInterval);
            }
            // A four-beat rest between passes, 2 s at 120 BPM.
            yield return new WaitForSeconds(beatInterval * 4);
        }
    }

    [System.Serializable]
    public struct SoundClue
    {
        public GlowEffect[] glowers;
        public AudioSource audioSource;
    }
}
