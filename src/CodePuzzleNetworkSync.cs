using Unity.Netcode;
using UnityEngine;

public class CodePuzzleNetworkSync : NetworkBehaviour
{
	private CodePuzzle localPuzzle;
	private NetworkVariable<int>[] syncedValues;
	public override void OnNetworkSpawn()
	{
		localPuzzle = GetComponent<CodePuzzle>();
		int count = localPuzzle.numberSelectors.Length;

		syncedValues = new NetworkVariable<int>[count];
		for (int i = 0; i < count; i++)
		{
			int index = i;
			syncedValues[i] = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
			syncedValues[i].OnValueChanged += (oldValue, newValue) => SyncDigit(index, newValue);
		}
	}

	private void SyncDigit(int index, int newValue)
	{
		if (localPuzzle != null)
		{
			localPuzzle.numberSelectors[index].value = newValue;
			localPuzzle.UpdateDisplay(index);
		}
	}

	[ServerRpc(RequireOwnership = false)]
	public void UpdateDigitServerRpc(int index, int value)
	{
		if (NetworkManager == null || !NetworkManager.IsListening)
			return;

		if (index >= 0 && index < syncedValues.Length)
			syncedValues[index].Value = value;
	}

	[ServerRpc(RequireOwnership = false)]
	public void AskValidationServerRpc()
	{
		if (NetworkManager == null || !NetworkManager.IsListening) 
			return;

		// Validate using authoritative NetworkVariables
		int[] code = LocalPuzzleController.Singleton.GetCode(localPuzzle.puzzleID);
		bool correct = true;
		for (int i = 0; i < code.Length; i++)
		{
			if (syncedValues[i].Value != code[i])
			{
				correct = false;
				break;
			}
		}

		if (correct)
			localPuzzle.Activate();
		else
			localPuzzle.Desactivate();
	}
}
