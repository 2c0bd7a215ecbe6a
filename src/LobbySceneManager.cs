/*
 * Drives the lobby scene: it lists open lobbies as cards and creates a new lobby from the form
 * fields. Start fills LobbyListContainer from a lobby query and clears host migration snapshots.
 * CreateTheater validates the form, builds a LobbyConfig from the parsed fields and starts the
 * loading fade before awaiting LobbyManager.CreateLobby. The player count field is held within
 * 1–95 by its validation and stepper handlers.
 */
using System;
using System.Collections.Generic;
using TMPro;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies.Models;
using Unity.Services.Vivox;
using UnityEngine;
using UnityEngine.UI;

public class LobbySceneManager : MonoBehaviour
{

    [Header("Lobby Creation")]
    [SerializeField] private TMP_InputField TheaterNameInput;
    [SerializeField] private TMP_InputField StreamerUrl;
    [SerializeField] private TMP_InputField PlayerCountInput;
    [SerializeField] private Toggle PublicToggle;
    [SerializeField] private TextMeshProUGUI ErrorMessage;

    [Header("Lobby listing")]
    [SerializeField] private Transform LobbyListContainer;
    [SerializeField] private GameObject TheaterCardPrefab;

    private void Start()
    {
        RefreshList();
        HostMigrationHelper.Instance?.ClearSnapshots();
    }

    /// <summary>
    /// Declared async void, so a caller such as a UI button cannot await it; a failure in
    /// CreateLobby is caught here, logged, and the fade is undone.
    /// </summary>
    public async void CreateTheater()
    {
        // Checks run in order and stop at the first failure, leaving that message in ErrorMessage;
        // passing all three clears it with an empty string.
        if (String.IsNullOrEmpty(TheaterNameInput.text))
        {
            LogError("Empty Theater Name");
            return;
        }
        if (String.IsNullOrEmpty(StreamerUrl.text))
        {
            LogError("Streamer not selected");
            return;
        }
        if (SettingsManager.IsGuest)
        {
            LogError("Guest accounts are not allowed to create theaters");
            return;
        }
        LogError("");

        // Arguments in order: private flag, username parsed from StreamerUrl, theater name, player
        // count.
        LobbyConfig config = new LobbyConfig(ExtractPrivateStatus(), ExtractUsername(), TheaterNameInput.text, ExtractMaxPlayers());

        LoadingTransitionManager.Instance.FILoadingTheaterSound();
        // The fade starts before the await, and only the catch path fades back out; on success the
        // screen is left faded in.
        LoadingTransitionManager.Instance?.FadeIn(null);

        try
        {
            await LobbyManager.Instance.CreateLobby(config);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            LoadingTransitionManager.Instance?.FadeOut(null);
        }
    }


    public async void RefreshList()
    {
        // Old cards are destroyed only after the query returns, so the previous list stays up
        // while waiting.
        List<Lobby> lobbies = await LobbyManager.Instance.QueryLobbies();

        foreach (Transform child in LobbyListContainer)
            Destroy(child.gameObject);

        foreach (Lobby lobby in lobbies)
        {
            LobbyManager.PrintLobbyInfo(lobby);

            GameObject newCard = Instantiate(TheaterCardPrefab, LobbyListContainer);
            // The card prefab must carry a TheaterCardManager, which receives its lobby.
            TheaterCardManager CardManager = newCard.GetComponent<TheaterCardManager>();
            CardManager.Init(lobby);
        }
    }

    private string ExtractUsername()
    {
        string input = StreamerUrl.text.Trim();

        if (Uri.TryCreate(input, UriKind.Absolute, out Uri result))
        {
            if (result.Host.Contains("twitch.tv") || result.Host.Contains("www.twitch.tv"))
            {
                string[] segments = result.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (segments.Length > 0) return segments[0];
                return null;
            }
        }
        return input;
    }

    private int ExtractMaxPlayers()
    {
        string input = PlayerCountInput.text.Trim();

        // Accepts 1–95, the same range as the stepper buttons below, and falls back to 4.
        if (int.TryParse(input, out int result) && result > 0 && result <= 95)
        {
            return result;
        }
        else
        {
            return 4;
        }
    }

    /// <summary>
    /// The private flag is the inverse of the public toggle.
    /// </summary>
    private bool ExtractPrivateStatus()
    {
        if (PublicToggle.isOn)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    private void LogError(string message)
    {
        ErrorMessage.text = message;
    }

    /// <summary>
    /// Rewrites the field with a clamped value: "120" becomes "95", "0" or "-3" become "1", and
    /// non-numeric text becomes "1".
    /// </summary>
    public void ValidatePlayerCount(string inputValue)
    {
        if (int.TryParse(inputValue, out int count))
        {
            count = Mathf.Clamp(count, 1, 95);
            PlayerCountInput.text = count.ToString();
        }
        else
        {
            PlayerCountInput.text = "1";
        }
    }

    /// <summary>
    /// Steps up within 1–95, so "95" stays "95"; unparsable text resets to "1".
    /// </summary>
    public void IncrementPlayerCount()
    {
        if (int.TryParse(PlayerCountInput.text, out int count))
        {
            count = Mathf.Clamp(count + 1, 1, 95);
            PlayerCountInput.text = count.ToString();
        }
        else
        {
            PlayerCountInput.text = "1";
        }
    }

    /// <summary>
    /// Steps down within 1–95, so "1" stays "1"; unparsable text resets to "1".
    /// </summary>
    public void DecrementPlayerCount()
    {
        if (int.TryParse(PlayerCountInput.text, out int count))
        {
            count = Mathf.Clamp(count - 1, 1, 95);
            PlayerCountInput.text = count.ToString();
        }
        else
        {
            PlayerCountInput.text = "1";
        }
    }
}
