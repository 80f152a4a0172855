// Stand-in for Netcode for GameObjects and its Unity Transport: there is no second machine, so the
// NetworkManager plays server and clients in this process. RPCs run their method here, network
// variables and lists raise OnValueChanged and OnListChanged, and a host call connects or
// disconnects another client id.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerRpcAttribute : Attribute { public bool RequireOwnership { get; set; } = true; }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute { }

    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    [Serializable]
    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }

        public NetworkConfig NetworkConfig = new NetworkConfig();

        [NonSerialized] readonly List<NetworkObject> spawned = new List<NetworkObject>();

        [field: NonSerialized] public bool IsServer { get; private set; }
        [field: NonSerialized] public bool IsHost { get; private set; }
        [field: NonSerialized] public bool IsClient { get; private set; }
        [field: NonSerialized] public bool IsListening { get; private set; }
        [field: NonSerialized] public ulong LocalClientId { get; private set; }

        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;
        public event Action<bool> OnClientStopped;

        void Awake() => Singleton = this;

        internal static void ResetStandIn() => Singleton = null;

        public bool StartHost()
        {
            if (IsListening) return false;
            IsServer = IsHost = IsClient = IsListening = true;
            LocalClientId = 0;
            SpawnPlayer(0);
            OnClientConnectedCallback?.Invoke(0);
            return true;
        }

        /// <summary>A client of the relay allocation set on UnityTransport.</summary>
        public bool StartClient()
        {
            if (IsListening || GetComponent<Transports.UTP.UnityTransport>()?.relayServerData.joinCode == null) return false;
            IsClient = IsListening = true;
            IsServer = IsHost = false;
            LocalClientId = 1;
            SpawnPlayer(1);
            OnClientConnectedCallback?.Invoke(1);
            return true;
        }

        void SpawnPlayer(ulong owner)
        {
            if (NetworkConfig.PlayerPrefab == null) return;
            GameObject player = Instantiate(NetworkConfig.PlayerPrefab);
            player.GetComponent<NetworkObject>().SpawnWithOwnership(owner);
        }

        public void Shutdown(bool discardMessageQueue = false)
        {
            if (!IsListening) return;
            bool wasHost = IsHost;
            foreach (NetworkObject networkObject in spawned.ToList())
                if (networkObject) networkObject.Despawn();
            spawned.Clear();
            IsServer = IsHost = IsClient = IsListening = false;
            OnClientStopped?.Invoke(wasHost);
        }

        /// <summary>Host call: another machine's client connects (true) or leaves (false).</summary>
        public void SimulateRemoteClient(ulong clientId, bool connected)
        {
            if (!IsServer) return;
            if (connected) OnClientConnectedCallback?.Invoke(clientId);
            else OnClientDisconnectCallback?.Invoke(clientId);
        }

        internal void Track(NetworkObject networkObject, bool isSpawned)
        {
            if (isSpawned) spawned.Add(networkObject);
            else spawned.Remove(networkObject);
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        static uint nextHash = 1;
        [SerializeField] uint prefabHash = nextHash++;

        public uint PrefabIdHash => prefabHash;
        [field: NonSerialized] public bool IsSpawned { get; private set; }
        [field: NonSerialized] public ulong OwnerClientId { get; private set; }

        public void Spawn(bool destroyWithScene = false) => SpawnWithOwnership(0);

        public void SpawnWithOwnership(ulong clientId)
        {
            if (IsSpawned) return;
            IsSpawned = true;
            OwnerClientId = clientId;
            NetworkManager.Singleton?.Track(this, true);
            foreach (NetworkBehaviour behaviour in GetComponentsInChildren<NetworkBehaviour>())
                behaviour.OnNetworkSpawn();
        }

        public void Despawn(bool destroy = true)
        {
            if (!IsSpawned) return;
            IsSpawned = false;
            NetworkManager.Singleton?.Track(this, false);
            foreach (NetworkBehaviour behaviour in GetComponentsInChildren<NetworkBehaviour>())
                behaviour.OnNetworkDespawn();
            if (destroy) Destroy(gameObject);
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();
        public bool IsOwner => NetworkObject != null && NetworkManager != null && NetworkObject.OwnerClientId == NetworkManager.LocalClientId;
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
    }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;
        T current;

        public NetworkVariable(T value = default,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            current = value;
        }

        public T Value
        {
            get => current;
            set
            {
                if (EqualityComparer<T>.Default.Equals(current, value)) return;
                T previous = current;
                current = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public struct NetworkListEvent<T>
    {
        public int Index;
        public T Value;
    }

    /// <summary>A list held by the server: each Add or write raises OnListChanged.</summary>
    public class NetworkList<T>
    {
        public delegate void OnListChangedDelegate(NetworkListEvent<T> changeEvent);

        public event OnListChangedDelegate OnListChanged;
        readonly List<T> items = new List<T>();

        public int Count => items.Count;

        public void Add(T item)
        {
            items.Add(item);
            OnListChanged?.Invoke(new NetworkListEvent<T> { Index = items.Count - 1, Value = item });
        }

        public T this[int index]
        {
            get => items[index];
            set
            {
                items[index] = value;
                OnListChanged?.Invoke(new NetworkListEvent<T> { Index = index, Value = value });
            }
        }
    }

    public struct NetworkObjectReference : IEquatable<NetworkObjectReference>
    {
        readonly NetworkObject target;

        public NetworkObjectReference(NetworkObject networkObject) { target = networkObject; }

        public static implicit operator NetworkObjectReference(NetworkObject networkObject) => new NetworkObjectReference(networkObject);

        /// <summary>True while the object is spawned.</summary>
        public bool TryGet(out NetworkObject networkObject, NetworkManager networkManager = null)
        {
            networkObject = target != null && target.IsSpawned ? target : null;
            return networkObject != null;
        }

        public bool Equals(NetworkObjectReference other) => ReferenceEquals(target, other.target);
        public override bool Equals(object obj) => obj is NetworkObjectReference other && Equals(other);
        public override int GetHashCode() => target?.GetHashCode() ?? 0;
    }
}

namespace Unity.Netcode.Components
{
    public class NetworkRigidbody : NetworkBehaviour { }
}

namespace Unity.Networking.Transport.Relay
{
    public struct RelayServerData
    {
        public string joinCode;
        public string connectionType;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    using Unity.Networking.Transport.Relay;

    public class UnityTransport : MonoBehaviour
    {
        [NonSerialized] internal RelayServerData relayServerData;

        public void SetRelayServerData(RelayServerData serverData) => relayServerData = serverData;
    }
}
