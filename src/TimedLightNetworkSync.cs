/*
 * On the server, waits the TimedLightCinematic's turnOffDelay after a client request, then asks
 * for deactivation through that cinematic's cinematicNetworkSync.
 */
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(TimedLightCinematic))]
public class TimedLightNetworkSync : NetworkBehaviour
{
    private TimedLightCinematic timedLight;

    private void Awake()
    {
        timedLight = GetComponent<TimedLightCinematic>();
    }

    [ServerRpc(RequireOwnership = false)]
    public void askTurnOffAfterDelayServerRpc()
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;

        StartCoroutine(TurnOffAfterDelay(timedLight.turnOffDelay));
    }

    private System.Collections.IEnumerator TurnOffAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        timedLight.cinematicNetworkSync.askDesactivationServerRpc();
    }
}
