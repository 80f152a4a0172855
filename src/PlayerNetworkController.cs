/*
 * Sets up a networked player object and relays map and connection events between host and clients.
 * On copies it doesn't own, it removes the local-only camera, UI, input and listener parts. On the
 * owned copy it switches the game to multiplayer, and on the host it also spawns the network game
 * manager and builds the map. The owner subscribes to NetworkManager connection events, and the
 * server answers each join with client RPCs that send the map settings to the joiner and a notice
 * to the others. When the client stops, the subscriptions are removed and the game returns to
 * single player.
 */
using TMPro;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
// ReSharper disable InconsistentNaming

public class PlayerNetworkController : NetworkBehaviour
{
    [SerializeField] private GameObject networkGameManagerPrefab;
    
    public TMP_Text joinCodeText;
    
    [Header("To destroy if !IsOwner")]
    public GameObject playerCam;
    public GameObject playerUi;
    public AudioListener audioListener;
    public PlayerMovement playerMovement;
    public PlayerPauseManager playerPauseManager;
    [Header("Footstep audiosource if !IsOwner")]
    public AudioSource footstepAudioSource;

    private void Start()
    {
        // Remote players keep only their visuals, and their footsteps become fully 3D so they are
        // heard by position.
        if (!IsOwner)
        {
            Destroy(playerCam);
            Destroy(playerUi);
            Destroy(playerMovement);
            Destroy(playerPauseManager);
            Destroy(audioListener);
            footstepAudioSource.spatialBlend = 1;
        }
        else
        {
            Gamecontroller.Singleton.stopLoading();
            Gamecontroller.Singleton.switchMultiplayer(gameObject);
            if (IsHost)
            {
                // RelayManager.CreateRelay stored the join code in PlayerPrefs before StartHost.
                joinCodeText.text = PlayerPrefs.GetString("JoinCode");
            }
            else
            {
                Destroy(joinCodeText);
            }
            gameObject.tag = "MainPlayer";
            
            if (IsHost)
            {
                GameObject networkGameManagerObj = Instantiate(networkGameManagerPrefab);
                NetworkObject networkObject = networkGameManagerObj.GetComponent<NetworkObject>();
                networkObject.Spawn();
                SuperMapController.Singleton.RegenerateMap();
            }

            // Only the owned copy subscribes, so remote players' copies never react to these
            // events.
            NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnectedCallback;
            NetworkManager.Singleton.OnClientDisconnectCallback += OnClientDisconnectCallback;
            NetworkManager.Singleton.OnClientStopped += DisconnectPlayer;
        }
    }

    private void DisconnectPlayer(bool wasHost)
    {
        NotificationManager.Singleton.ShowSmallNotification("You have been disconnected from Multiplayer");
        
        Gamecontroller.Singleton.switchSinglePlayer();
        
        // Clearing the tracked objects keeps the next Initialize from trying to despawn them.
        NetworkInitializerController.Singleton.networkObjects.Clear();
        NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnectedCallback;
        NetworkManager.Singleton.OnClientDisconnectCallback -= OnClientDisconnectCallback;
        NetworkManager.Singleton.OnClientStopped -= DisconnectPlayer;
    }
    
    private void OnClientConnectedCallback(ulong clientId)
    {
        if (IsServer)
        {
            Debug.Log($"Client {clientId} joined");
            // A ClientRpc reaches every client, so the target id is sent along and each receiver
            // filters on it.
            mapInfosSharingClientRpc(clientId, SuperMapController.Singleton.gameSeed, SuperMapController.Singleton.storyId, SuperMapController.Singleton.platformSettingsId);
            connectionNotificationClientRpc(clientId, true);
        }
    }
    private void OnClientDisconnectCallback(ulong clientId)
    {
        if (IsServer)
            connectionNotificationClientRpc(clientId, false);
    }
    
    //every client for themselves, opposed to EveryoneMapInfosSharingClientRpc
    [ClientRpc]
    private void mapInfosSharingClientRpc(ulong clientId, int gameSeed, int storyId, int platformSettingsId)
    {
        // Ignores calls that arrive while the network session isn't running.
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;
        
        if (NetworkManager.Singleton.LocalClientId != clientId)
            return;

        SuperMapController.Singleton.gameSeed = storyId == 0 ? gameSeed - 1 : gameSeed; // RegenerateMap steps the seed on story 0
        SuperMapController.Singleton.storyId = storyId;
        SuperMapController.Singleton.platformSettingsId = platformSettingsId;
        
        SuperMapController.Singleton.RegenerateMap();
    }

    [ClientRpc]
    private void connectionNotificationClientRpc(ulong clientId, bool joining)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;
        
        // The joining or leaving client gets no notice about itself.
        if (NetworkManager.Singleton.LocalClientId == clientId)
            return;

        if (joining)
            NotificationManager.Singleton.ShowSmallNotification($"Client {clientId} joined");
        else
            NotificationManager.Singleton.ShowSmallNotification($"Client {clientId} leaved");
    }

    [ClientRpc]
    public void EveryoneMapInfosSharingClientRpc(int gameSeed, int storyId, int platformSettingsId)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
            return;
        
        // The host returns here, so only remote clients overwrite their settings and regenerate.
        if (IsServer)
            return;

        SuperMapController.Singleton.gameSeed = storyId == 0 ? gameSeed - 1 : gameSeed; // RegenerateMap steps the seed on story 0
        SuperMapController.Singleton.storyId = storyId;
        SuperMapController.Singleton.platformSettingsId = platformSettingsId;
        
        SuperMapController.Singleton.RegenerateMap();
    }
}
