using TMPro;
using Unity.Services.Lobbies.Models;
using UnityEngine;

/// <summary>
/// One theater in the lobby list: its name, its streamer and how many seats are taken.
/// </summary>
public class TheaterCardManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI theaterNameText;
    [SerializeField] private TextMeshProUGUI streamerNameText;
    [SerializeField] private TextMeshProUGUI playerCountText;

    public void Init(Lobby lobby)
    {
        theaterNameText.text = lobby.Name;
        streamerNameText.text = LobbyManager.GetStreamerName(lobby);
        playerCountText.text = $"{lobby.Players.Count}/{lobby.MaxPlayers}";
    }
}
