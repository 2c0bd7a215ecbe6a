/*
 * Brings voice chat up in a fixed chain: Start initializes Vivox, which then logs in with the
 * authenticated player's ID as display name, which then joins the positional channel MainChat. The
 * other methods join echo or group channels, or leave one, by name. All are async void, so callers
 * cannot await them, and each logs only after its awaited call returns.
 */
using Unity.Services.Vivox;
using Unity.Services.Authentication;
using UnityEngine;

public class VivoxManagement : MonoBehaviour
{
    private bool connected;
    private float nextPosUpdate;
    public const string LobbyChannelName = "lobbyChannel";

    void Start()
    {
        InitializeAsync();
    }

    async void InitializeAsync()
    {
        await VivoxService.Instance.InitializeAsync();
        Debug.Log("[VivoxManagement] Successfully initialized Vivox Services");
        LoginToVivoxAsync();
    }

    public async void LoginToVivoxAsync()
    {
        LoginOptions options = new LoginOptions();
        options.DisplayName = AuthenticationService.Instance.PlayerId;
        options.EnableTTS = true;
        await VivoxService.Instance.LoginAsync(options);
        JoinPositionalChannelAsync("MainChat");
    }

    public async void JoinEchoChannelAsync(string lobbyName)
    {
        await VivoxService.Instance.JoinEchoChannelAsync(lobbyName, ChatCapability.TextAndAudio);
        print($"[VivoxManagement] {lobbyName} successfully joined");
    }
    
    public async void JoinGroupChannelAsync(string lobbyName)
    {
        await VivoxService.Instance.JoinGroupChannelAsync(lobbyName, ChatCapability.TextAndAudio);
        print($"[VivoxManagement] {lobbyName} successfully joined");
    }
    
    public async void JoinPositionalChannelAsync(string lobbyName)
    {

        // The channel is joined with fixed 3D settings and an inverse-by-distance fade.
        Channel3DProperties properties = new Channel3DProperties(32, 4, 1.0f, AudioFadeModel.InverseByDistance);

        await VivoxService.Instance.JoinPositionalChannelAsync(lobbyName, ChatCapability.TextAndAudio, properties);
        // connected is set only after the join returns, before transmission is switched.
        connected = true;
        print($"[VivoxManagement] {lobbyName} successfully joined");

        // Transmission is set to Single for this channel only after joining it.
        await VivoxService.Instance.SetChannelTransmissionModeAsync(TransmissionMode.Single, lobbyName);
    }

    public async void LeaveChannelAsync(string lobbyName)
    {
        await VivoxService.Instance.LeaveChannelAsync(lobbyName);
        Debug.Log($"[VivoxManagement] Chat successfully left");
    }
}
