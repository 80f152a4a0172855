/*
 * Instantiates a prefab under this object, either as a plain local copy or as server-spawned
 * network objects. InitSingleplayer strips the networking components so the copy runs on local
 * physics alone. InitMultiplayer spawns every NetworkObject in the copy and returns them so a
 * caller can despawn them later.
 */
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

public class NetworkInitializer : MonoBehaviour
{
    public GameObject multiPrefab;
    
    public GameObject InitSingleplayer()
    {
        GameObject multiobj = Instantiate(multiPrefab, transform.position, transform.rotation, transform);
        // Destroy is deferred to the end of the frame, so these components still exist while the
        // searches below run.
        Destroy(multiobj.GetComponent<NetworkObject>());
        {
            NetworkRigidbody[] networkRigidbodies = multiobj.GetComponentsInChildren<NetworkRigidbody>();
            foreach (NetworkRigidbody nri in networkRigidbodies)
                Destroy(nri);
            
            NetworkBehaviour[] networkBehaviours = multiobj.GetComponentsInChildren<NetworkBehaviour>();
            foreach (NetworkBehaviour nbi in networkBehaviours)
                Destroy(nbi);
        }
        
        Rigidbody[] rbs = multiobj.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rbi in rbs)
            if (rbi.isKinematic)
                rbi.isKinematic = false;
        
        return multiobj;
    }

    public NetworkObject[] InitMultiplayer()
    {
        GameObject multiobj = Instantiate(multiPrefab, transform.position, transform.rotation, transform);
        NetworkObject[] networkObjects = multiobj.GetComponentsInChildren<NetworkObject>();
        
        foreach (NetworkObject obj in networkObjects)
        {
            Debug.Log("This is the fucker: " + obj.gameObject.name + " ID: " + obj.PrefabIdHash);
            // Spawn has to run on the server, and NetworkInitializerController calls this only
            // when NetworkManager reports IsServer.
            obj.Spawn();
        }
        return networkObjects;
    }
}
