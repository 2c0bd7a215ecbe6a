/*
 * Queries the Twitch SDK for the current authentication state once, when the component starts, and
 * acts on it after the task finishes: a logged-in state is logged, and a logged-out state requests
 * authentication info, logging and stopping if none is returned.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;
using Unity.Netcode;


public class Authy_Twitch : MonoBehaviour
{
    private bool alreadyLoggedIn = false;
    private TwitchSDK.GameTask<TwitchSDK.Interop.AuthenticationInfo> AuthInfoTask;
    private TwitchSDK.GameTask<TwitchSDK.Interop.AuthState> curAuthState;

    private void Start()
    {
        UpdateAuthState();
    }

    private async void UpdateAuthState()
    {
        curAuthState = Twitch.API.GetAuthState();
        // MaybeResult stays null until the state arrives, so it is awaited first.
        await curAuthState;
        if (curAuthState.MaybeResult.Status == TwitchSDK.Interop.AuthStatus.LoggedIn)
        {
            Debug.Log("Logged in.");
        }
        // Only LoggedIn and LoggedOut are handled here; any other status passes both checks and
        // does nothing.
        if (curAuthState.MaybeResult.Status == TwitchSDK.Interop.AuthStatus.LoggedOut)
        {
            var twitchInfo = Twitch.API.GetAuthenticationInfo();
            if (twitchInfo == null)
            {
                Debug.Log("Error");
                return;
            }
            
            
        }
    }

    private void Update()
    {

    }

}
