using Unity.Netcode;
using UnityEngine;

public class CinematicNetworkSync : NetworkBehaviour
{
    private Cinematic cinematic;
    private NetworkVariable<bool> isActivated = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

    void Awake()
    {
        cinematic = GetComponent<Cinematic>();
    }

    public override void OnNetworkSpawn()
    {
        // A peer that joins late shows the state the server already reached.
        if (isActivated.Value)
        {
            cinematic.isFinished = true;
            cinematic.FinishedState();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void askActivationServerRpc()
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;

        activateClientRpc();
        isActivated.Value = cinematic.isFinished;
    }

    [ServerRpc(RequireOwnership = false)]
    public void askDesactivationServerRpc()
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;

        desactivateClientRpc();
        isActivated.Value = cinematic.isFinished;
    }

    [ClientRpc]
    private void activateClientRpc()
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;

        cinematic.Activate();
    }

    [ClientRpc]
    private void desactivateClientRpc()
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;

        cinematic.Desactivate();
    }
}
