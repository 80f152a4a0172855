/*
 * Keeps a code puzzle's digits in a server-written NetworkList. Clients send digit edits and
 * validation requests through server RPCs, and the server writes the list. Every change event
 * pushes the new value into the local puzzle through SetDigit. Validation runs on the server
 * against its own selectors.
 */
using Unity.Netcode;
using UnityEngine;

// A puzzle of number selectors (CodePuzzle, BigMysteryCodePuzzle, CrystalBigMysteryCodePuzzle)
// whose digits CodePuzzleNetworkSync keeps in step on every peer.
public interface ICodePuzzle
{
	int DigitCount { get; }
	void SetDigit(int index, int value);
	void ValidateLocally();
}

public class CodePuzzleNetworkSync : NetworkBehaviour
{
	private ICodePuzzle localPuzzle;
	private NetworkList<int> syncedValues = new NetworkList<int>();
	public override void OnNetworkSpawn()
	{
		localPuzzle = GetComponent<ICodePuzzle>();
		int count = localPuzzle.DigitCount;

		// Only the server pads the list with zeros up to the puzzle's digit count; clients get the
		// list through replication.
		if (IsServer)
			for (int i = syncedValues.Count; i < count; i++)
				syncedValues.Add(0);
		syncedValues.OnListChanged += change => SyncDigit(change.Index, change.Value);
	}

	private void SyncDigit(int index, int newValue)
	{
		if (localPuzzle != null)
		{
			localPuzzle.SetDigit(index, newValue);
		}
	}

	[ServerRpc(RequireOwnership = false)]
	public void UpdateDigitServerRpc(int index, int value)
	{
		if (NetworkManager == null || !NetworkManager.IsListening)
			return;

		if (index >= 0 && index < syncedValues.Count)
			syncedValues[index] = value;
	}

	[ServerRpc(RequireOwnership = false)]
	public void AskValidationServerRpc()
	{
		if (NetworkManager == null || !NetworkManager.IsListening) 
			return;

		// The server's selectors follow the authoritative synced values
		localPuzzle.ValidateLocally();
	}
}
