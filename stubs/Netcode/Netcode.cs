// Stand-in for Unity Netcode for GameObjects on a single host: StartHost spawns the player prefab
// as the host's own player object, Shutdown despawns, NetworkVariables raise their change event,
// ClientRpc methods run in place, and the network scene load keeps spawned objects.
// SpawnWithOwnership spawns an object another client owns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }

    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);
        public OnValueChangedDelegate OnValueChanged;
        T value;

        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            // The read and write permissions are ignored in this stub, so any code may set Value;
            // in Netcode, a write by a client without write permission throws instead.
            this.value = value;
        }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                T previous = this.value;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
    }

    public class NetworkClient
    {
        public NetworkObject PlayerObject;
    }

    public class NetworkSceneManager
    {
        public void LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            if (!NetworkManager.Singleton.IsListening) throw new InvalidOperationException("Scenes can only be loaded by a running server.");
            SceneManager.LoadScene(sceneName, loadSceneMode);
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public NetworkConfig NetworkConfig = new NetworkConfig();
        public NetworkSceneManager SceneManager { get; } = new NetworkSceneManager();
        public event Action<ulong> OnClientConnectedCallback;

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening => IsServer || IsClient;
        public ulong LocalClientId => 0;
        public Dictionary<ulong, NetworkClient> ConnectedClients { get; } = new Dictionary<ulong, NetworkClient>();

        internal readonly List<NetworkObject> spawned = new List<NetworkObject>();
        ulong nextObjectId = 1;

        private void Awake()
        {
            if (Singleton != null && Singleton != this)
            {
                Destroy(gameObject);
                return;
            }
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>Starts a server and a local client: the player prefab is spawned as the host's player object.</summary>
        public bool StartHost()
        {
            if (IsListening) return false;
            IsServer = IsClient = true;
            nextObjectId = 1;
            var client = new NetworkClient();
            ConnectedClients[LocalClientId] = client;
            if (NetworkConfig.PlayerPrefab != null)
            {
                GameObject player = Instantiate(NetworkConfig.PlayerPrefab);
                client.PlayerObject = player.GetComponent<NetworkObject>();
                client.PlayerObject.Spawn(this, LocalClientId);
            }
            Debug.Log("[NetworkManager] Host started");
            OnClientConnectedCallback?.Invoke(LocalClientId);
            return true;
        }

        /// <summary>Despawns and destroys every spawned object and stops the host.</summary>
        public void Shutdown(bool discardMessageQueue = false)
        {
            // Here the objects are despawned and destroyed and the host stops at once, and
            // discardMessageQueue is ignored; Netcode only marks a shutdown as in progress and
            // finishes it on a later update.
            foreach (NetworkObject obj in spawned.ToList())
            {
                obj.Despawn();
                Destroy(obj.gameObject);
            }
            ConnectedClients.Clear();
            IsServer = IsClient = false;
        }

        internal ulong NextObjectId() => nextObjectId++;
    }

    public class NetworkObject : MonoBehaviour
    {
        NetworkManager manager;
        public ulong NetworkObjectId { get; private set; }
        public ulong OwnerClientId { get; private set; }
        public bool IsSpawned { get; private set; }
        public bool IsOwner => IsSpawned && OwnerClientId == manager.LocalClientId;

        internal void Spawn(NetworkManager networkManager, ulong ownerClientId)
        {
            manager = networkManager;
            NetworkObjectId = manager.NextObjectId();
            OwnerClientId = ownerClientId;
            IsSpawned = true;
            manager.spawned.Add(this);
            DontDestroyOnLoad(gameObject);
            foreach (NetworkBehaviour b in GetComponentsInChildren<NetworkBehaviour>(true)) b.OnNetworkSpawn();
        }

        public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false) => Spawn(NetworkManager.Singleton, clientId);

        public void Despawn(bool destroy = true)
        {
            // The destroy argument is ignored in this stub, so the GameObject stays in the scene
            // after despawning; in Netcode, Despawn(true) on the server also destroys it.
            if (!IsSpawned) return;
            IsSpawned = false;
            manager.spawned.Remove(this);
            foreach (NetworkBehaviour b in GetComponentsInChildren<NetworkBehaviour>(true)) b.OnNetworkDespawn();
        }

        private void OnDestroy() => Despawn();

        internal NetworkManager Manager => manager;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject => GetComponent<NetworkObject>() ?? GetComponentInParent();
        bool Spawned => NetworkObject != null && NetworkObject.IsSpawned;
        public bool IsOwner => Spawned && NetworkObject.IsOwner;
        public bool IsClient => Spawned && NetworkObject.Manager.IsClient;
        public ulong NetworkObjectId => NetworkObject.NetworkObjectId;

        NetworkObject GetComponentInParent()
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
                if (t.GetComponent<NetworkObject>() is NetworkObject o) return o;
            return null;
        }

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
        public virtual void OnDestroy() { }
    }
}

namespace Unity.Netcode.Components
{
    /// <summary>Would send the animator's parameters to the other clients; there are none here.</summary>
    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator Animator;
    }
}

namespace Unity.Collections
{
    public struct FixedString128Bytes : IEquatable<FixedString128Bytes>
    {
        readonly string value;

        public FixedString128Bytes(string source)
        {
            if (Encoding.UTF8.GetByteCount(source ?? "") > 125) throw new ArgumentException("String is too long for FixedString128Bytes.");
            value = source ?? "";
        }

        public static implicit operator FixedString128Bytes(string s) => new FixedString128Bytes(s);
        public bool Equals(FixedString128Bytes other) => ToString() == other.ToString();
        public override bool Equals(object o) => o is FixedString128Bytes f && Equals(f);
        public override int GetHashCode() => ToString().GetHashCode();
        public override string ToString() => value ?? "";
    }
}
