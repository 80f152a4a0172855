/*
 * Rebuilds all NetworkInitializer content in the scene for the current mode. In multiplayer the
 * server first despawns what it spawned last time, then each initializer spawns fresh objects that
 * are tracked in networkObjects. In single player each initializer makes an untracked local copy.
 * Multiplayer clients build nothing here.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class NetworkInitializerController : MonoBehaviour
{
    public List<NetworkObject> networkObjects = new ();
    public static NetworkInitializerController Singleton { get; private set; }

    private void Awake()
    {
        if (Singleton != null && Singleton != this)
            Destroy(this);
        else
            Singleton = this;
    }

    public void Initialize()
    {
        if (Gamecontroller.Singleton.multiplayerMode && networkObjects.Count > 0)
        {
            foreach (NetworkObject netObj in networkObjects)
                netObj.Despawn();
            networkObjects.Clear();
        }
        
        // Sorting by instance ID gives the found initializers a fixed order.
        NetworkInitializer[] networkinitializers = FindObjectsByType<NetworkInitializer>(FindObjectsSortMode.InstanceID);
        
        if (!Gamecontroller.Singleton.multiplayerMode)
        {
            foreach (NetworkInitializer ninit in networkinitializers)
                ninit.InitSingleplayer();
        }
        else if (Gamecontroller.Singleton.multiplayerMode && NetworkManager.Singleton.IsServer)
        {
            foreach (NetworkInitializer ninit in networkinitializers)
                networkObjects.AddRange(ninit.InitMultiplayer());
        }
    }
}
