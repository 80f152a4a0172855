/*
 * Runs a digit-code puzzle. Each selector's interactable cycles its digit, and the validate button
 * compares the digits with the code LocalPuzzleController holds for puzzleID. A match sets
 * isFinished, makes every linked cinematic activable and turns the light to the activated color; a
 * mismatch reverses all three. When both cinematicNetworkSync and networkSync are set, digit
 * changes and validation go through CodePuzzleNetworkSync, which calls back SetDigit and
 * ValidateLocally.
 */
using UnityEngine;
using TMPro;

public class CodePuzzle : Cinematic, ICodePuzzle
{
	public string puzzleID;

	public Interactable validateButton;

	public Color activatedLightColor = Color.green;
	public Color deactivatedLightColor = Color.red;

	[System.Serializable]
	public struct NumberSelector
	{
		public int value;
		public Interactable valueChangeInteractable;
		public TMP_Text valueDisplay;
	}
	public NumberSelector[] numberSelectors;

	public Cinematic[] activatedCinematics;

	public Light indicatorLight;

	public CodePuzzleNetworkSync networkSync;

	void Start()
	{
		for (int i = 0; i < numberSelectors.Length; i++)
		{
			int index = i;
			// Each lambda captures its own copy of the index, because a closure over i would see
			// its final value, numberSelectors.Length.
			numberSelectors[i].valueChangeInteractable.ClickedUp += () => ChangeDigit(index);
			UpdateDisplay(index);
		}

		if (!Gamecontroller.Singleton.multiplayerMode)
		{
			LocalPuzzleController.Singleton.RegisterNewPuzzle(puzzleID);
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

	private void ChangeDigit(int index)
	{
		// Wraps 9 back to 0: 9 + 1 = 10, and 10 % 10 = 0.
		numberSelectors[index].value = (numberSelectors[index].value + 1) % 10;
		UpdateDisplay(index);

		// Send update to server if multiplayer
		if (cinematicNetworkSync != null && networkSync != null)
			networkSync.UpdateDigitServerRpc(index, numberSelectors[index].value);
	}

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

    private void AskValidation()
	{
		if (cinematicNetworkSync != null && networkSync != null)
			networkSync.AskValidationServerRpc();
		else
			ValidateLocally();
	}

	public void ValidateLocally()
	{
		int[] code = LocalPuzzleController.Singleton.GetCode(puzzleID);
		bool correct = true;
		// With code {3, 1, 4} and selectors 3, 1, 5, the third comparison fails and breaks the
		// loop, so Desactivate runs.
		for (int i = 0; i < code.Length; i++)
		{
			if (numberSelectors[i].value != code[i])
			{
				correct = false;
				break;
			}
		}

		if (correct)
			Activate();
		else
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
		// This only unlocks the linked cinematics; it does not activate them.
		foreach(Cinematic cinematic in activatedCinematics)
		{
			cinematic.isActivable = true;
    
		}

		indicatorLight.color = activatedLightColor;
    }

	private void NotFinishedState()
	{
        foreach (Cinematic cinematic in activatedCinematics)
        {
            cinematic.isActivable = false;

        }

        indicatorLight.color = deactivatedLightColor;
    }
}
