/*
 * Connects the game to Unity Relay for hosted multiplayer. Start initializes Unity Services and
 * signs in anonymously once per run. CreateRelay allocates a relay, stores its join code and
 * starts a host. JoinRelay joins by code and starts a client, and quitMultiplayerGame shuts the
 * network session down.
 */
using System;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Networking.Transport.Relay;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;

public class RelayManager : MonoBehaviour
{
    public int playerNumber;
    
    private async void Start()
    {
        if (GameObject.Find("AuthenticatedGameObject") == null)
        {
            await UnityServices.InitializeAsync();
        
            AuthenticationService.Instance.SignedIn += () =>
            {
                Debug.Log($"Signed in as : {AuthenticationService.Instance.PlayerId}");
            };
        
            await AuthenticationService.Instance.SignInAnonymouslyAsync();
            
            // This object survives scene loads, and its presence makes later Start calls skip the
            // sign-in.
            DontDestroyOnLoad(new GameObject("AuthenticatedGameObject"));
        }
    }

    public async void CreateRelay()
    {
        try
        {
            Allocation allocation =  await RelayService.Instance.CreateAllocationAsync(playerNumber);
            string joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            // Both host and joiner set relay data with the "dtls" connection type before starting
            // NetworkManager.
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(AllocationUtils.ToRelayServerData(allocation, "dtls"));
            
            PlayerPrefs.SetString("JoinCode", joinCode);
            
            NetworkManager.Singleton.StartHost();
        }
        catch (RelayServiceException e)
        {
            Debug.Log(e);
        }
    }

    public async void JoinRelay(string joinCode)
    {
        try
        {
            JoinAllocation allocationJoin = await RelayService.Instance.JoinAllocationAsync(joinCode);
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(AllocationUtils.ToRelayServerData(allocationJoin, "dtls"));

            // PlayerNetworkController stops this loading screen when the local player's Start
            // runs.
            Gamecontroller.Singleton.startLoading();
            
            NetworkManager.Singleton.StartClient();
        }
        catch (RelayServiceException e)
        {
            NotificationManager.Singleton.ShowSmallNotification("Can't connect to multiplayer");
            Debug.Log(e);
        }
    }

    public void quitMultiplayerGame()
    {
        // Passing false keeps queued messages so they are sent before shutdown.
        NetworkManager.Singleton.Shutdown(false);
    }
}
