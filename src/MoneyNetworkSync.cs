using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(Money))]
public class MoneyNetworkSync : NetworkBehaviour
{
    public void pickUp(int MoneyAmmount)
    {
        NetworkGameController.Singleton.askAddMoneyServerRpc(MoneyAmmount);
        GetComponent<NetworkObject>().Despawn();
    }
}
