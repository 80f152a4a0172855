/*
 * Handles money pickup over the network. The caller asks the server to add the amount, then asks
 * it to despawn this coin, both by server RPCs that any client may call.
 */
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(Money))]
public class MoneyNetworkSync : NetworkBehaviour
{
    public void pickUp(int MoneyAmmount)
    {
        NetworkGameController.Singleton.askAddMoneyServerRpc(MoneyAmmount);
        despawnServerRpc();
    }

    // Only the server may despawn.
    [ServerRpc(RequireOwnership = false)]
    private void despawnServerRpc()
    {
        // When no network session is listening, nothing is despawned.
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;

        GetComponent<NetworkObject>().Despawn();
    }
}
