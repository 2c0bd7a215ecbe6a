using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Keeps where each player object was when it despawned, and has the host send that position back
/// to the player object when it spawns again. Kept across scenes.
/// </summary>
public class HostMigrationHelper : MonoBehaviour
{
    public static HostMigrationHelper Instance { get; private set; }

    private readonly Dictionary<ulong, (Vector3 pos, Quaternion rot)> snapshots = new Dictionary<ulong, (Vector3, Quaternion)>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
    }

    private void OnDestroy()
    {
        if (Instance == this && NetworkManager.Singleton != null)
        {
            NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnected;
        }
    }

    public void SavePlayerObject(ulong networkObjectId, Vector3 pos, Quaternion rot)
    {
        snapshots[networkObjectId] = (pos, rot);
        Debug.Log($"[HostMigrationHelper] Saved player object {networkObjectId} at {pos}");
    }

    public void ClearSnapshots()
    {
        snapshots.Clear();
    }

    // Only the host sends snapshots, and each snapshot is sent once.
    private void OnClientConnected(ulong clientId)
    {
        if (!NetworkManager.Singleton.IsServer) return;

        NetworkObject player = NetworkManager.Singleton.ConnectedClients[clientId].PlayerObject;
        if (player == null || !snapshots.TryGetValue(player.NetworkObjectId, out var snapshot)) return;

        snapshots.Remove(player.NetworkObjectId);
        StartCoroutine(SendSnapshot(player.GetComponent<PlayerMovement>(), snapshot.pos, snapshot.rot));
    }

    // Sent a frame after the spawn, once the player object has started, as the message reaches the client.
    private IEnumerator SendSnapshot(PlayerMovement player, Vector3 pos, Quaternion rot)
    {
        yield return null;
        Debug.Log($"[HostMigrationHelper] Restoring player object {player.NetworkObjectId} to {pos}");
        player.ReloadPositionSnapshotClientRpc(pos, rot);
    }
}
