using System.Collections;
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(Pluggable))]
public class PluggableNetworkSync : NetworkBehaviour
{
    private Pluggable pluggable;

    void Awake()
    {
        pluggable = GetComponent<Pluggable>();
    }

    [ServerRpc(RequireOwnership = false)]
    public void askUnPlugServerRpc()
    {
        if (pluggable.isFinished)
        {
            // multiplug spawn code
            GameObject multiPlug = Instantiate(pluggable.multiPlug, pluggable.unplugPosition.transform.position, pluggable.unplugPosition.transform.rotation);
            multiPlug.GetComponent<NetworkObject>().Spawn();
            Debug.Log("Plug Spawned");

            pluggable.cinematicNetworkSync.askDesactivationServerRpc();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void askPlugServerRpc(NetworkObjectReference plugRef)
    {
        if (plugRef.TryGet(out NetworkObject plug))
        {
            StartCoroutine(SlideAndDestroyNetworkPlug(plug));
        }
    }

    public IEnumerator SlideAndDestroyNetworkPlug(NetworkObject plugObject)
    {
        // Get the transform from the NetworkObject
        Transform plugTransform = plugObject.transform;

        // Start position and rotation for interpolation
        Vector3 startPosition = plugTransform.position;
        Quaternion startRotation = plugTransform.rotation;

        // End position and rotation (target position)
        Transform plugPositionTransform = pluggable.plugPosition.transform;
        Vector3 endPosition = plugPositionTransform.position;
        Quaternion endRotation = plugPositionTransform.rotation;

        float duration = 0.5f; // Duration of the interpolation
        float elapsed = 0f;

        // Move from start position to end position gradually
        while (elapsed < duration)
        {
            float t = elapsed / duration;
            // Smoothly interpolate both position and rotation
            plugTransform.position = Vector3.Lerp(startPosition, endPosition, t);
            plugTransform.rotation = Quaternion.Slerp(startRotation, endRotation, t);

            elapsed += Time.deltaTime;
            yield return null;
        }

        // Ensure final position is set when reaching the target position
        plugTransform.position = endPosition;
        plugTransform.rotation = endRotation;

        plugObject.Despawn(); // Remove from the network
        pluggable.cinematicNetworkSync.askActivationServerRpc();
    }
}
