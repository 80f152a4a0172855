/*
 * Applies its stored story id to SuperMapController and rebuilds the map, but only in single
 * player or on the network server. On a client it does nothing.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SuperLevelReloader : MonoBehaviour
{
    public int newStoryId;

    public void LevelReload()
    {
        if (!Gamecontroller.Singleton.multiplayerMode || NetworkManager.Singleton.IsServer)
        {
            SuperMapController.Singleton.storyId = newStoryId;
            SuperMapController.Singleton.RegenerateMap();
        }
    }
}
