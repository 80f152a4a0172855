/*
 * Plays the same growing-sequence memory game on GlowingButtons, which glow with StartGlow and
 * play their own AudioSource. Each round replays the first currentRound entries of a random
 * sequence, and the player must repeat them. Input is turned on and off through each button's
 * isUsable rather than through a flag in this class. Winning the last round disables the buttons
 * and asks every cinematic in activatedCinematics to activate. A wrong press disables the buttons
 * and starts a new random sequence from round 1, with no indicator light.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimonPuzzleGlowing : Cinematic
{
    public GlowingButton[] colorButtons;
    public float displayInterval = 0.6f;
    public int sequenceLength = 6;
    public Cinematic[] activatedCinematics;

    /// <summary>
    /// Button indices drawn for the whole game; each round uses a prefix of them.
    /// </summary>
    private List<int> sequence = new List<int>();
    private int currentRound = 1;
    private int currentInputIndex = 0;

    void Start()
    {
        for (int i = 0; i < this.colorButtons.Length; i++)
        {
            int index = i;
            colorButtons[index].ClickedUp += () => OnButtonPressed(index);
        }

        StartNewPuzzle();
    }

    void StartNewPuzzle()
    {
        currentRound = 1;
        sequence.Clear();

        for (int i = 0; i < sequenceLength; i++)
        {
            // Each entry is a button index from 0 up to colorButtons.Length minus one.
            sequence.Add(Random.Range(0, colorButtons.Length));
        }

        StartCoroutine(PlaySequence());
    }

    IEnumerator PlaySequence()
    {
        DisableInputs();
        // Reset here, so every replay begins with the player expected to press the first entry.
        this.currentInputIndex = 0;

        // Buttons stay unusable through a 2 s pause before the replay.
        yield return new WaitForSeconds(2f);

        //Flash sequence
        for (int i = 0; i < currentRound; i++)
        {
            int buttonIndex = sequence[i];
            this.colorButtons[buttonIndex].glow.StartGlow();
            this.colorButtons[buttonIndex].audioSource.Play();
            // Steps follow each other every displayInterval with no gap, and nothing here stops a
            // glow.
            yield return new WaitForSeconds(this.displayInterval);
        }

        // Input opens 0.5 s after the last step; a round of 3 at 0.6 s takes 2 + 1.8 + 0.5 = 4.3
        // s.
        yield return new WaitForSeconds(0.5f);
        EnableInputs();
    }


    void OnButtonPressed(int index)
    {
        if (isFinished) return;

        if (index == sequence[currentInputIndex])
        {
            currentInputIndex++;
            // Matching as many presses as entries shown ends the round.
            if (currentInputIndex == currentRound)
            {
                DisableInputs();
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
            Desactivate();
        }
    }

    void DisableInputs(){
        foreach (var element in this.colorButtons)
        {
            element.isUsable = false;
        }
    }
    void EnableInputs(){
        foreach (var element in this.colorButtons)
        {
            element.isUsable = true;
        }
    }

    public override void Activate(){
        this.isFinished = true;
        // Buttons stay unusable once the puzzle is solved.
        DisableInputs();
        FinishedState();
    }

    public override void Desactivate()
    {
        isFinished = false;
        DisableInputs();
        // A failed attempt restarts with a new sequence at round 1.
        StartNewPuzzle();
    }
    public override void FinishedState(){
        foreach (var cinematic in activatedCinematics)
        {
            cinematic.askActivation();
        }
    }
}
