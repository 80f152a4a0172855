/*
 * Keeps the plug held by the sibling plugSocketCinematic consistent across peers through a
 * server-written NetworkObjectReference. Any client may set or clear it through the two RPCs.
 * Every peer, including one that joins later, resolves the reference and assigns the GameObject of
 * the first ItemNetwork found under it as the cinematic's plug.
 */
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(plugSocketCinematic))]
public class PlugSocketNetworkSync : NetworkBehaviour
{
    private NetworkVariable<NetworkObjectReference> networkPlug = new NetworkVariable<NetworkObjectReference>(
        default,
        NetworkVariableReadPermission.Everyone,
        NetworkVariableWritePermission.Server);

    plugSocketCinematic localCinematic;
    void Awake()
    {
        localCinematic = GetComponent<plugSocketCinematic>();
    }

    public override void OnNetworkSpawn()
    {
        // Reads the value already present at spawn before subscribing, so a late joiner picks up
        // an existing plug.
        if (networkPlug.Value.TryGet(out NetworkObject foundObject))
        {
            localCinematic.plug = foundObject.gameObject.GetComponentInChildren<ItemNetwork>().gameObject;
        }

        networkPlug.OnValueChanged += OnnetworkPlugChanged;
    }

    private void OnnetworkPlugChanged(NetworkObjectReference oldValue, NetworkObjectReference newValue)
    {
        // A cleared reference does not resolve, so unplugging leaves plug unchanged here.
        if (newValue.TryGet(out NetworkObject foundObject))
        {
            localCinematic.plug = foundObject.gameObject.GetComponentInChildren<ItemNetwork>().gameObject;
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void askPlugServerRpc(NetworkObjectReference newPlugReference)
    {
        Debug.Log("Plug Asked");
        networkPlug.Value = newPlugReference;
    }

    [ServerRpc(RequireOwnership = false)]
    public void askUnPlugServerRpc()
    {
        Debug.Log("UnPlug Asked");
        networkPlug.Value = default;
    }

    public override void OnNetworkDespawn()
    {
        networkPlug.OnValueChanged -= OnnetworkPlugChanged;
    }
}
