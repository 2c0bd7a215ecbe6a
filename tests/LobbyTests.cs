/*
 * Checks the lobby UI and theater creation: tests sign in, switch tabs and fill the create form
 * through CreateTheater, then read results from UI labels, the active scene, the network manager
 * or the lobby service. PublicLobbies queries the service and runs the engine until the query
 * finishes, which lets tests show that private theaters and refused creates leave no public lobby.
 * Program.Restart starts the program again mid-test, so one test can create several theaters as
 * separate runs would.
 */
using System.Linq;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests : Game
{
    /// <summary>
    /// GameObject.Find returns only active objects, so this reports whether a panel is currently
    /// shown.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;

    static void CreateTheater(string name, string streamer, string players, bool isPublic = true)
    {
        Host.Type("TheaterNameInput", name);
        Host.Type("StreamerInput", streamer);
        Host.Type("PlayerCountInput", players);
        // The toggle starts out public, so a single click makes the theater private.
        if (!isPublic) Host.Click("PublicToggle");
        Host.Click("CreateTheaterButton");
    }

    static Lobby[] PublicLobbies()
    {
        Task<QueryResponse> query = LobbyService.Instance.QueryLobbiesAsync();
        // The engine must run frames for the asynchronous query to complete.
        EngineHost.RunUntil(() => query.IsCompleted);
        return query.Result.Results.ToArray();
    }

    [Fact]
    public void AuthPanelsSwitchAndLeaveToTheLobby()
    {
        Start();
        Frames(2);
        Assert.True(Active("LoginBox"));
        Host.Click("SignUpButton");
        // Each auth panel replaces the login box, and its back button brings the login box back.
        Assert.True(Active("SignUpBox") && !Active("LoginBox"));
        Host.Click("SignUpBackButton");
        Host.Click("ForgotPasswordButton");
        Assert.True(Active("ResetPassBox") && !Active("LoginBox") && !Active("SignUpBox"));
        Host.Click("ResetBackButton");
        Assert.True(Active("LoginBox"));

        Host.Click("LoginButton");
        Frames(3);
        Assert.False(Active("AuthUI"));
        Assert.True(Active("LobbyUI") && Active("LobbyListBox"));
    }

    [Fact]
    public void LobbyScreensShowOneAtATime()
    {
        Start();
        OpenLobby();
        string[] boxes = { "LobbyListBox", "StoreBox", "CustomizationBox", "SettingsBox" };
        string[] tabs = { "TheatersTab", "StoreTab", "CustomizationTab", "SettingsTab" };
        for (int i = 0; i < tabs.Length; i++)
        {
            Host.Click(tabs[i]);
            // After each tab click exactly one box is active: the one at the same index as the
            // tab.
            Assert.Equal(new[] { boxes[i] }, boxes.Where(Active));
        }
        Host.Click("CloseScreenButton");
        Assert.DoesNotContain(boxes, Active);
    }

    [Fact]
    public void CreateIsRefusedWithoutNameOrStreamer()
    {
        Start();
        OpenLobby();
        CreateTheater("", "streamer", "4");
        // The name is checked before the streamer, and neither refused create reaches the service,
        // so no lobby exists afterwards.
        Assert.Equal("Empty Theater Name", Show("ErrorMessage"));
        CreateTheater("Movie night", "", "4");
        Assert.Equal("Streamer not selected", Show("ErrorMessage"));
        Frames(5);
        Assert.Empty(PublicLobbies());
    }

    [Fact]
    public void GuestsCannotCreateTheaters()
    {
        Start("--guest");
        OpenLobby();
        CreateTheater("Movie night", "streamer", "4");
        Assert.Equal("Guest accounts are not allowed to create theaters", Show("ErrorMessage"));
    }

    [Fact]
    public void CreatingAPrivateTheaterFromATwitchUrlStartsTheHostInTheGameScene()
    {
        Start();
        OpenLobby();
        CreateTheater("Movie night", "https://www.twitch.tv/somestreamer/videos", "95", isPublic: false);
        Until(() => SceneManager.GetActiveScene().name == "GameScene");

        Assert.Equal("somestreamer", LobbyManager.Instance.GetStreamerName());
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.NotNull(GameObject.Find("Player(Clone)"));
        Seconds(1);
        Assert.Equal("alpha 1", Show("LoadingScreen"));
        // The private theater does not appear in the public query.
        Assert.Empty(PublicLobbies());
    }

    [Fact]
    public void APublicTheaterKeepsAPlainStreamerNameAndItsPlayerCount()
    {
        Start();
        OpenLobby();
        CreateTheater("Movie night", "plainstreamer", "95");
        Until(() => SceneManager.GetActiveScene().name == "GameScene");

        Lobby lobby = Assert.Single(PublicLobbies());
        Assert.Equal("Movie night", lobby.Name);
        // The typed count 95 becomes the lobby's maximum player count, and a plain streamer name
        // is stored as typed.
        Assert.Equal(95, lobby.MaxPlayers);
        Assert.Equal("plainstreamer", LobbyManager.GetStreamerName(lobby));
    }

    [Fact]
    public void ACreateTheServiceRefusesFadesTheLoadingScreenOut()
    {
        Start();
        OpenLobby();
        // Signing out makes the lobby service refuse the create.
        AuthenticationService.Instance.SignOut();
        CreateTheater("Movie night", "streamer", "4");
        Seconds(2);

        Assert.Contains(Errors, e => e.Contains("LobbyServiceException"));
        // The loading screen fades back out, the lobby scene stays and no network session is left
        // listening.
        Assert.Equal("alpha 0", Show("LoadingScreen"));
        Assert.Equal("CombinedLobbyUIScene", SceneManager.GetActiveScene().name);
        Assert.False(NetworkManager.Singleton.IsListening);
    }

    [Fact]
    public void TheTheaterListShowsACardPerPublicLobby()
    {
        // Theaters made in earlier runs: a public one, then a private one.
        Start();
        OpenLobby();
        CreateTheater("Alice's theater", "alice", "10");
        Until(() => SceneManager.GetActiveScene().name == "GameScene");
        // Each restart gives the next theater a fresh start of the program, as a separate run
        // would.
        Program.Restart();
        OpenLobby();
        CreateTheater("Hidden", "bob", "10", isPublic: false);
        Until(() => SceneManager.GetActiveScene().name == "GameScene");
        Program.Restart();
        OpenLobby();
        Host.Click("RefreshButton");
        Frames(5);

        Transform list = Host.Find("TheaterList").transform;
        // Only the public theater gets a card, and its count shows one player of the ten allowed.
        Assert.Equal(1, list.childCount);
        Assert.Equal("Alice's theater", Show("CardTheaterName"));
        Assert.Equal("alice", Show("CardStreamer"));
        Assert.Equal("1/10", Show("CardPlayers"));

        Host.Click("RefreshButton");
        Frames(5);
        // A second refresh still leaves one card, so refreshing does not duplicate cards.
        Assert.Equal(1, list.childCount);
    }

    [Fact]
    public void PlayerCountStaysBetweenOneAndNinetyFive()
    {
        Start();
        OpenLobby();
        Host.Type("PlayerCountInput", "0");
        // Typed values are clamped: 0 becomes 1, 200 becomes 95 and non-numeric text becomes 1,
        // and the buttons stop at the same bounds.
        Assert.Equal("1", Show("PlayerCountInput"));
        Host.Click("DecrementPlayersButton");
        Assert.Equal("1", Show("PlayerCountInput"));
        Host.Type("PlayerCountInput", "200");
        Assert.Equal("95", Show("PlayerCountInput"));
        Host.Click("IncrementPlayersButton");
        Assert.Equal("95", Show("PlayerCountInput"));
        Host.Click("DecrementPlayersButton");
        Assert.Equal("94", Show("PlayerCountInput"));
        Host.Type("PlayerCountInput", "many");
        Assert.Equal("1", Show("PlayerCountInput"));
    }

    [Fact]
    public void AReloadedGameSceneSeatsTheNextPlayer()
    {
        EnterGame();
        // The scene loads again while the first spawner is kept, then a new player spawns.
        SceneLoader.LoadNetwork(SceneLoader.Scene.GameScene);
        // The scene loads again with the first spawner still present, then the host restart spawns
        // a player; the missing-spawner message must not be logged.
        Frames(3);
        Host.Migrate();
        Seconds(2);
        Assert.False(Logged("Didn't find a lobbySpawner instance"));
    }

    [Fact]
    public void VoiceMarksOnlyTheOwnedLivePlayer()
    {
        EnterGame();
        // The first player object despawns for a new one; another client's player object spawns.
        Host.Migrate();
        // Spawning with owner id 1 creates a player object that the local client does not own.
        GameObject other = Object.Instantiate(NetworkManager.Singleton.NetworkConfig.PlayerPrefab);
        other.GetComponent<NetworkObject>().SpawnWithOwnership(1);
        Seconds(1);
        Host.Click("JoinTheaterVoiceButton");
        Frames(3);
        // The despawned player object no longer listens: one line for each of the two live ones.
        Assert.Equal(2, Log.Count(l => l.StartsWith("Participant added")));
        // Only the owned player object gets a roster marker.
        Assert.Null(other.GetComponent<RosterItem>());
    }
}
