/*
 * Runs a digit-code lock in which each selector cycles a single digit, and the validate button
 * compares the digits against the codes of the listed mysteries. Start fetches those codes by name
 * from BigMysteriesCodeController. When both network components are assigned, digit changes and
 * validation requests go to CodePuzzleNetworkSync server RPCs; otherwise validation runs here. A
 * match picks that mystery's story id and a miss picks 1. Either way the result is written into
 * the SuperLevelReloader and shown by the indicator light colour.
 */
using TMPro;
using Unity.VisualScripting;
using UnityEngine;

public class CrystalBigMysteryCodePuzzle : Cinematic, ICodePuzzle
{
    [System.Serializable]
    public struct Mysteries
    {
        public string MysteryName;
        [DoNotSerialize]
        public int[] correctCode;
        public int newStoryId;
    }

    public Mysteries[] mysteries;
    [System.Serializable]
    public struct NumberSelector
    {
        public int value;
        public Interactable valueChangeInteractable;
        public TMP_Text valueDisplay;
    }
    public SuperLevelReloader superLevelReloader;
    public Interactable validateButton;
    public NumberSelector[] numberSelectors;
    public Light indicatorLight;
    public Color activatedLightColor = Color.green;
    public Color deactivatedLightColor = Color.red;
    public CodePuzzleNetworkSync networkSync;
    private int nextStoryId = 1;

    void Start()
    {
        for(int i = 0; i < mysteries.Length; i++)
        {
            mysteries[i].correctCode = BigMysteriesCodeController.Singleton.GetMysteryCode(mysteries[i].MysteryName);
        }
        for (int i = 0; i < numberSelectors.Length; i++)
        {
            // Copied on each pass so each click handler keeps its own index, because the shared
            // for-loop variable would leave every handler at the final value.
            int index = i;
            numberSelectors[i].valueChangeInteractable.ClickedUp += () => ChangeDigit(index);
            UpdateDisplay(index);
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
        // Cycles 0 to 9 and wraps, so a click on 9 gives 0. Writing through the array index
        // changes the stored struct in place.
        numberSelectors[index].value = (numberSelectors[index].value + 1) % 10;
        UpdateDisplay(index);

        if (cinematicNetworkSync != null && networkSync != null)
        {
            networkSync.UpdateDigitServerRpc(index, numberSelectors[index].value);
        }
    }

    public int DigitCount => numberSelectors.Length;

    public void SetDigit(int index, int value)
    {
        // Unlike ChangeDigit, this sends no RPC.
        numberSelectors[index].value = value;
        UpdateDisplay(index);
    }

    public void UpdateDisplay(int index)
    {
        numberSelectors[index].valueDisplay.text = numberSelectors[index].value.ToString();
    }

    void AskValidation()
    {
        if (cinematicNetworkSync != null && networkSync != null)
        {
            networkSync.AskValidationServerRpc();
        }
        else
        {
            ValidateLocally();
        }
    }

    public void ValidateLocally()
    {
        // The first mystery whose code matches wins. For example, selectors 3,0,7 against codes
        // [1,2,3] and [3,0,7] stop at the second and take its newStoryId. Selectors beyond a
        // code's length are ignored, and an empty code matches any input.
        for (int i = 0; i < mysteries.Length; i++)
        {
            bool allDigitsMatch = true;
            for (int j = 0; j < mysteries[i].correctCode.Length; j++)
            {
                if (numberSelectors[j].value != mysteries[i].correctCode[j])
                {
                    allDigitsMatch = false;
                    break;
                }
            }

            if (allDigitsMatch)
            {
                nextStoryId = mysteries[i].newStoryId;
                Activate();
                return;
            }
        }
        // With no match, the story id goes back to 1 before the red state writes it to the
        // reloader.
        nextStoryId = 1;
        Desactivate();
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

    public override void FinishedState()
    {
        superLevelReloader.newStoryId = nextStoryId;
        indicatorLight.color = activatedLightColor;
    }

    void NotFinishedState()
    {
        superLevelReloader.newStoryId = nextStoryId;
        indicatorLight.color = deactivatedLightColor;
    }
}
