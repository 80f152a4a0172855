/*
 * Checks the player's answer to the sound clue: the buttons get the same per-index pitches from
 * BigMysteriesCodeController, and presses must follow SoundMysterySequence entry by entry.
 * Pressing the last entry marks the puzzle finished and asks each cinematic in activatedCinematics
 * to activate. A wrong press quietly returns to the first entry.
 */
using UnityEngine;

public class SoundMysteryPuzzleCinematic : Cinematic
{
    public GlowingButton[] colorButtons;
    public Cinematic[] activatedCinematics;
    private int[] sequence;

    /// <summary>
    /// Index of the next sequence entry the player must press, not a round count.
    /// </summary>
    private int currentRound = 0;

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < this.colorButtons.Length; i++)
        {
            int index = i;
            colorButtons[index].ClickedUp += () => OnButtonPressed(index);
        }

        for (int i = 0; i < colorButtons.Length; i++)
        {
            // Needs at least as many pitches as buttons, one per button index.
            colorButtons[i].audioSource.pitch = BigMysteriesCodeController.Singleton.SoundMysteryPitches[i];
        }
        sequence = BigMysteriesCodeController.Singleton.SoundMysterySequence;

        StartNewPuzzle();
    }

    void StartNewPuzzle()
    {
        currentRound = 0;
    }

    void OnButtonPressed(int index)
    {
        if (isFinished) return;

        // With sequence {2, 0, 3}, pressing 2 then 0 moves the index to 2, and pressing 3 wins.
        if (index == sequence[currentRound])
        {
            // Correct button pressed
            if ((this.currentRound + 1) == this.sequence.Length)
            {
                Activate();
            }
            else
            {
                this.currentRound++;
            }

        }
        else
        {
            // A wrong press sends the player back to the first entry, with no light or sound.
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
        StartNewPuzzle();
    }

    public override void FinishedState()
    {
        foreach (var cinematic in activatedCinematics)
        {
            cinematic.askActivation();
        }
    }
}
