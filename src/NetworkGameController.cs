using Unity.Netcode;
using UnityEngine;

public class NetworkGameController : NetworkBehaviour
{
    public static NetworkGameController Singleton { get; private set; }

    private NetworkVariable<int> money = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

    public override void OnNetworkSpawn()
    {
        Singleton = this;
        money.OnValueChanged += OnMoneyChanged;

        // The server brings the money it had in single-player.
        if (IsServer)
            money.Value = Gamecontroller.Singleton.money;

        Gamecontroller.Singleton.money = money.Value;
    }

    public override void OnNetworkDespawn()
    {
        money.OnValueChanged -= OnMoneyChanged;
    }

    private void OnMoneyChanged(int previousValue, int newValue)
    {
        Gamecontroller.Singleton.money = newValue;
    }

    [ServerRpc(RequireOwnership = false)]
    public void askAddMoneyServerRpc(int amount)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;

        money.Value += amount;
    }

    [ServerRpc(RequireOwnership = false)]
    public void askSubtractMoneyServerRpc(int amount)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;

        money.Value -= amount;
    }

    [ServerRpc(RequireOwnership = false)]
    public void resetMoneyServerRpc()
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;

        money.Value = 0;
    }
}
