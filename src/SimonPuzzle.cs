/*
 * Runs a four-button memory game: a random sequence of sequenceLength button indices is drawn, and
 * in round r the first r entries are lit, sounded and then repeated by the player. A correct full
 * round starts the next, longer round; finishing the last round marks the puzzle finished and
 * turns the light green. Any wrong press sets the failure colour and draws a whole new sequence
 * from round 1. Presses are ignored while the sequence plays, through isInputEnabled. Each button
 * has its colour and pitch from arrays indexed by its position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimonPuzzle : Cinematic
{
    public Interactable[] colorButtons;
    public Color activatedLightColor = Color.green;
    public Color deactivatedLightColor = Color.red;
    public float displayInterval = 0.6f;
    public int sequenceLength = 6;
    public Light indicatorLight;
    public AudioSource audioSource;
    public AudioClip toneClip;

    // distinct pitches for each button, so they sound "different" from each one another
    private float[] buttonPitches = new float[] { 1.0f, 1.2f, 1.4f, 1.6f };

    // colors for each button, which will change the anount of "red", "Blue", "yellow" and "green" applied to the material 
    public Color[] simonColors = new Color[] {
        new Color(1f, 1f, 0f), // Yellow #FFFF00
        new Color(0f, 0.5f, 1f), // Blue #007FFF
        new Color(1f, 0f, 0f), // Red #FF0000
        new Color(0f, 1f, 0f) // Green #00FF00
    };

    private List<int> sequence = new List<int>();
    /// <summary>
    /// How many sequence entries are shown and expected this round, from 1 up to sequenceLength.
    /// </summary>
    private int currentRound = 1;
    /// <summary>
    /// Position in the sequence of the next press the player must make.
    /// </summary>
    private int currentInputIndex = 0;
    private bool isInputEnabled = false;

    private Material[] originalMaterials;

    void Start()
    {
        // The colour and pitch arrays are indexed by button, so exactly four buttons are needed;
        // returning here skips event wiring and StartNewPuzzle, so the game never starts.
        if (colorButtons.Length != 4)
        {
            Debug.LogError("SimonPuzzle needs exactly 4 color buttons assigned.");
            return;
        }

        originalMaterials = new Material[4];

        // Assign buttons and initialize colors
        for (int i = 0; i < colorButtons.Length; i++)
        {
            int index = i;

            // Assign color to each button
            Renderer renderer = colorButtons[i].GetComponent<Renderer>();
            if (renderer != null)
            {
                // The copy takes the button's colour and replaces the renderer's material, so the
                // tint is set on this button alone.
                Material mat = new Material(renderer.material);
                mat.color = simonColors[i];
                renderer.material = mat;
                originalMaterials[i] = mat;
            }

            // Assign button press event
            colorButtons[i].ClickedUp += () => OnButtonPressed(index);
        }

        StartNewPuzzle();
    }

    void StartNewPuzzle()
    {
        isFinished = false;
        currentRound = 1;
        sequence.Clear();

        for (int i = 0; i < sequenceLength; i++)
        {
            // The integer Range excludes its upper bound, so with four buttons each entry is 0 to
            // 3 and may repeat.
            sequence.Add(Random.Range(0, colorButtons.Length));
        }

        StartCoroutine(PlaySequence());
    }

    IEnumerator PlaySequence()
    {
        isInputEnabled = false;
        // Input stays off for the whole replay, starting with a 1 s pause.
        yield return new WaitForSeconds(1f);

        // Only the first currentRound entries play: in round 3, sequence[0], sequence[1] and
        // sequence[2].
        for (int i = 0; i < currentRound; i++)
        {
            int buttonIndex = sequence[i];
            HighlightButton(buttonIndex);
            PlayTone(buttonIndex);
            yield return new WaitForSeconds(displayInterval);
            ResetButtonVisual(buttonIndex);
            // Each step is lit for displayInterval and then dark for 0.2 s, so round 3 at 0.6 s
            // takes 1 + 3 × 0.8 = 3.4 s before input opens.
            yield return new WaitForSeconds(0.2f);
        }

        currentInputIndex = 0;
        isInputEnabled = true;
    }

    void HighlightButton(int index)
    {
        // Highlight with increased intensity
        Renderer renderer = colorButtons[index].GetComponent<Renderer>();
        if (renderer != null)
        {
            // Scales every colour component by 1.5 to brighten the button, so blue (0, 0.5, 1)
            // becomes (0, 0.75, 1.5).
            renderer.material.color = simonColors[index] * 1.5f;
        }
    }

    void ResetButtonVisual(int index)
    {
        // Reset to original color
        Renderer renderer = colorButtons[index].GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.material.color = simonColors[index];
        }
    }

    void PlayTone(int index)
    {
        if (audioSource != null && toneClip != null)
        {
            // Pitch follows the button index, so each button has its own tone.
            audioSource.pitch = buttonPitches[index];
            audioSource.PlayOneShot(toneClip);
        }
    }

    IEnumerator FlashButton(int index)
    {
        HighlightButton(index);
        PlayTone(index);
        yield return new WaitForSeconds(0.2f);
        ResetButtonVisual(index);
    }

    void OnButtonPressed(int index)
    {
        if (!isInputEnabled || isFinished) return;

        // Every accepted press flashes and sounds its button, right or wrong.
        StartCoroutine(FlashButton(index));

        if (index == sequence[currentInputIndex])
        {
            currentInputIndex++;
            // The round is complete when the player has matched every entry shown: in round 2, the
            // second correct press makes the index 2.
            if (currentInputIndex == currentRound)
            {
                // Input closes at once, so no press is counted before the replay coroutine closes
                // it or after the puzzle is won.
                isInputEnabled = false;
                if (currentRound == sequenceLength)
                {
                    Activate();
                }
                else
                {
                    currentRound++;
                    StartCoroutine(PlaySequence());
                }
            }
        }
        else
        {
            // A wrong press at any point fails the attempt.
            Desactivate();
        }
    }

    public override void Activate()
    {
        isFinished = true;
        FinishedState();
    }

    public override void Desactivate()
    {
        isFinished = false;
        NotFinishedState();
        // Restarting draws a fresh sequence, so the player never retries the same one.
        StartNewPuzzle();
    }

    public override void FinishedState(){
        // Only the light changes on success here.
        indicatorLight.color = activatedLightColor;
    }

    void NotFinishedState()
    {
        indicatorLight.color = deactivatedLightColor;
    }
}
