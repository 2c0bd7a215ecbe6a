using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;

/// <summary>
/// Creates and lists theaters in the Lobby service; the streamer's name travels in the lobby's
/// data so the game scene can join that streamer's chat.
/// </summary>
public class LobbyManager : MonoBehaviour
{
    public static LobbyManager Instance { get; private set; }

    private const string STREAMER_KEY = "Streamer";

    /// <summary>
    /// The lobby this player created; the game scene reads its streamer.
    /// </summary>
    private Lobby currentLobby;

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

    /// <summary>
    /// A service error is thrown to the caller, which fades the loading screen back out.
    /// </summary>
    public async Task CreateLobby(LobbyConfig config)
    {
        CreateLobbyOptions options = new CreateLobbyOptions
        {
            IsPrivate = config.isPrivate,
            Data = new Dictionary<string, DataObject>
            {
                { STREAMER_KEY, new DataObject(DataObject.VisibilityOptions.Public, config.streamerName) }
            }
        };

        currentLobby = await LobbyService.Instance.CreateLobbyAsync(config.theaterName, config.maxPlayers, options);
        PrintLobbyInfo(currentLobby);

        NetworkManager.Singleton.StartHost();
        SceneLoader.LoadNetwork(SceneLoader.Scene.GameScene);
    }

    public async Task<List<Lobby>> QueryLobbies()
    {
        QueryResponse response = await LobbyService.Instance.QueryLobbiesAsync();
        return response.Results;
    }

    public static void PrintLobbyInfo(Lobby lobby)
    {
        Debug.Log($"[LobbyManager] {lobby.Name}: {lobby.Players.Count}/{lobby.MaxPlayers} players, streamer {GetStreamerName(lobby)}");
    }

    public string GetStreamerName()
    {
        return currentLobby == null ? null : GetStreamerName(currentLobby);
    }

    public static string GetStreamerName(Lobby lobby)
    {
        return lobby.Data != null && lobby.Data.TryGetValue(STREAMER_KEY, out DataObject streamer) ? streamer.Value : null;
    }
}
