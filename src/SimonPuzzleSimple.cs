/*
 * Runs a one-shot memory game: a random sequence of four button indices is drawn and shown in full
 * by tinting each button yellow and then white, after which the player must repeat it. Presses are
 * counted only while isInputEnabled is set and the puzzle isn't finished. Completing all four
 * entries marks the puzzle finished and turns the light to activatedLightColor. A wrong press sets
 * deactivatedLightColor and draws and shows a new sequence. Each button needs a Renderer, since
 * highlighting reads it without a null check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimonPuzzleSimple : Cinematic
{
    public Interactable[] sequenceButtons;
    public Color activatedLightColor = Color.green;
    public Color deactivatedLightColor = Color.red;
    public float displayInterval = 0.5f;
    public Cinematic[] activatedCinematics;
    public Light indicatorLight;

    private List<int> generatedSequence = new List<int>();
    private int currentInputIndex = 0;
    private bool isInputEnabled = false;
    /// <summary>
    /// Fixed at four entries, and the whole sequence is shown each time.
    /// </summary>
    private int sequenceLength = 4;

    void Start()
    {
        for (int i = 0; i < sequenceButtons.Length; i++)
        {
            int index = i; // index for each button
            sequenceButtons[i].ClickedUp += () => OnButtonPressed(index);
        }
        StartNewRound();
    }

    void StartNewRound()
    {
        // Input is closed before the sequence is replaced, so no press is checked against a
        // half-built list.
        isInputEnabled = false;

        // generate a new random sequence
        generatedSequence.Clear();
        currentInputIndex = 0;

        for (int i = 0; i < sequenceLength; i++)
        {
            // The integer Range excludes its upper bound, so each entry is a valid button index
            // and repeats are possible.
            generatedSequence.Add(Random.Range(0, sequenceButtons.Length));
        }

        StartCoroutine(PlaySequence());
    }

    IEnumerator PlaySequence()
    {
        // A 1 s wait, then each step is yellow for displayInterval and white for 0.2 s: four steps
        // at 0.5 s take 1 + 4 × 0.7 = 3.8 s.
        yield return new WaitForSeconds(1f);
        // Highlight each button in the sequence
        foreach (int index in generatedSequence)
        {
            HighlightButton(index);
            yield return new WaitForSeconds(displayInterval);
            ResetButtonVisual(index);
            yield return new WaitForSeconds(0.2f);
        }

        // Enable input for player
        isInputEnabled = true;
        // Reset again as input opens, so the first press is checked against entry 0.
        currentInputIndex = 0;
    }

    void HighlightButton(int index)
    {
        // Change the button's material color to indicate activation
        sequenceButtons[index].GetComponent<Renderer>().material.color = Color.yellow;
    }

    void ResetButtonVisual(int index)
    {
        // Reset the button's color to its original state
        sequenceButtons[index].GetComponent<Renderer>().material.color = Color.white;
    }

    void OnButtonPressed(int index)
    {
        if (!isInputEnabled || isFinished) { return; }

        if (index == generatedSequence[currentInputIndex])
        {
            currentInputIndex++;
            // The fourth correct press makes the index 4, equal to Count, and wins; isFinished
            // then blocks further presses.
            if (currentInputIndex >= generatedSequence.Count)
            {
                // Sequence complete, activate the puzzle
                Activate();
            }
        }
        else
        {
            // Incorrect input, desactivate the puzzle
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
        // The failure light is set before the new sequence is drawn and shown.
        NotFinishedState();
        StartNewRound(); // Restart the sequence after a brief pause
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
