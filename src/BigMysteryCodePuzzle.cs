/*
 * Works as a combination lock: each selector's button steps its digit from 0 to 9 and back to 0,
 * and the validate button compares the digits with the code that BigMysteriesCodeController
 * returns for MysteryName at Start. When both the inherited cinematicNetworkSync and networkSync
 * are set, digit changes are also sent to the server and validation goes through a server RPC
 * instead of being checked here. SetDigit and ValidateLocally are public, so other code can apply
 * digits and run the check. A match marks the puzzle finished, asks every cinematic in
 * activatedCinematics to activate and sets the light to activatedLightColor; a mismatch sets it to
 * deactivatedLightColor.
 */
using TMPro;
using Unity.VisualScripting;
using UnityEngine;

public class BigMysteryCodePuzzle : Cinematic, ICodePuzzle
{
    public string MysteryName;
    public Interactable validateButton; // Single validation button
    public NumberSelector[] numberSelectors; // Reference to each selector
    public Color activatedLightColor = Color.green;
    public Color deactivatedLightColor = Color.red;
    public Cinematic[] activatedCinematics;
    public Light indicatorLight;

    public CodePuzzleNetworkSync networkSync;

    private int[] correctCode; // Code to compare with

    void Start()
    {
        // The code is fetched once, so the controller must have generated its codes before this
        // Start runs.
        correctCode = BigMysteriesCodeController.Singleton.GetMysteryCode(this.MysteryName);

        for (int i = 0; i < numberSelectors.Length; i++)
        {
            // A per-iteration copy, so each handler keeps its own selector index rather than the
            // shared loop variable.
            int index = i;
            numberSelectors[i].valueChangeInteractable.ClickedUp += () => ChangeDigit(index);
            UpdateDisplay(index); // Initialize the display with the starting value
        }
    }

    void OnEnable()
    {
        validateButton.ClickedUp += AskValidation;
    }
    void OnDisable()
    {
        validateButton.ClickedUp -= AskValidation;
    }


    void ChangeDigit(int index)
    {
        // Steps the digit by one and wraps: 7 becomes 8, 9 becomes 0.
        numberSelectors[index].value = (numberSelectors[index].value + 1) % 10;
        UpdateDisplay(index);

        // The local digit and display change first; the new value is then sent to the server only
        // when both sync references exist.
        if (cinematicNetworkSync != null && networkSync != null){
            networkSync.UpdateDigitServerRpc(index, numberSelectors[index].value);
        }
    }

    /// <summary>
    /// The number of digits this lock has, one per selector.
    /// </summary>
    public int DigitCount => numberSelectors.Length;

    public void SetDigit(int index, int value)
    {
        numberSelectors[index].value = value;
        UpdateDisplay(index);
    }

    public void UpdateDisplay(int index)
    {
        numberSelectors[index].valueDisplay.text = numberSelectors[index].value.ToString();
    }

    void AskValidation()
    {
        // With networking the result is left to the server; without it the digits are checked here
        // at once.
        if (cinematicNetworkSync != null && networkSync != null){
            networkSync.AskValidationServerRpc();
        } else {
            ValidateLocally();
        }
        
    }

    public void ValidateLocally()
    {
        bool isCodeCorrect = true;

        // Check if each selector's value matches the correct code
        for (int i = 0; i < correctCode.Length; i++)
        {
            // The loop runs over correctCode's length, so numberSelectors needs at least that many
            // entries, and any extra selectors are not checked.
            if (numberSelectors[i].value != correctCode[i])
            {
                isCodeCorrect = false;
                // The first wrong digit is enough to fail the code.
                break;
            }
        }

        if (isCodeCorrect)
        {
            Activate();
        }
        else
        {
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
    }

    /// <summary>
    /// Each linked cinematic is asked to activate before the light turns to the success colour.
    /// </summary>
    public override void FinishedState(){
        foreach (var cinematic in activatedCinematics)
        {
            cinematic.askActivation();
        }

        indicatorLight.color = activatedLightColor;
    }

    void NotFinishedState()
    {
        indicatorLight.color = deactivatedLightColor;
    }

    [System.Serializable]
    public struct NumberSelector
    {
        /// <summary>
        /// The current digit, kept from 0 to 9 by ChangeDigit.
        /// </summary>
        public int value;
        public Interactable valueChangeInteractable;
        public TMP_Text valueDisplay;
    }
}
