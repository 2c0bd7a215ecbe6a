using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Unity.Services.Authentication;
using Unity.Services.CloudSave;
using Unity.Services.Lobbies;
using Unity.Services.Economy;
using Unity.Services.RemoteConfig;
using Unity.Services.Vivox;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;
using Unity.Netcode;

/// <summary>
/// Starts the game as Unity would: signs the player in, hands the services their data, loads
/// CombinedLobbyUIScene, then runs one typed user action per line from standard input.
/// Options: --user NAME (sign in; default "player"), --guest, --irc HOST:PORT, --twitch ACCOUNT:TOKEN,
/// --regiment (the regiment theater), --close-to-screen (spawn in the first free seat).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string last = null;
        int repeats = 0;
        Application.logMessageReceived += (message, stack, type) =>
        {
            // Repeated lines (a message logged every frame) are counted, not printed again.
            if (message == last) { repeats++; return; }
            if (repeats > 0) Console.WriteLine($"  (repeated {repeats} more times)");
            last = message;
            repeats = 0;
            Console.WriteLine(type == LogType.Log ? message : $"{type}: {message}");
        };

        StartUp(args);
        // Frames keep pace with the clock (Time.fixedDeltaTime apart), so waits are real seconds.
        Application.targetFrameRate = 50;
        Console.WriteLine("Ready. Type one action per line (see README).");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                if (!Host.Run(line)) Console.WriteLine("Unknown command: " + line);
            }
            catch (Exception e)
            {
                Console.WriteLine($"Could not do that: {e.Message}");
            }
            EngineHost.RunSeconds(0.2f);
        }
    }

    /// <summary>Signs in, gives the stand-in services the game's data and loads the first scene.</summary>
    public static void StartUp(params string[] args)
    {
        var options = new Dictionary<string, string>();
        for (int i = 0; i < args.Length; i++)
            options[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "";

        // A fresh machine: the engine, the devices and the online services start empty.
        EngineHost.Reset();
        InputSystem.Reset();
        AuthenticationService.Reset();
        LobbyService.Reset();
        EconomyService.Reset();
        CloudSaveService.Reset();
        RemoteConfigService.Reset();
        Twitch.Reset();
        SettingsManager.IsGuest = false;
        TwitchChatConnect.accountName = TwitchChatConnect.token = null;
        regiment = options.ContainsKey("--regiment");
        closeToScreen = options.ContainsKey("--close-to-screen");
        irc = options.TryGetValue("--irc", out string address) ? address : "127.0.0.1:6667";

        string data = Path.Combine(AppContext.BaseDirectory, "data");
        EconomyService.Instance.Configuration.LoadCatalogJson(File.ReadAllText(Path.Combine(data, "catalog.json")));
        RemoteConfigService.Instance.SetConfigValue("storeConfig", File.ReadAllText(Path.Combine(data, "storeConfig.json")));
        WebCamTexture.SetDevices("Integrated Camera", "USB Webcam");
        StartClient();

        if (options.ContainsKey("--guest"))
        {
            SettingsManager.IsGuest = true;
        }
        else
        {
            string user = options.TryGetValue("--user", out string name) && name != "" ? name : "player";
            Await(AuthenticationService.Instance.SignUpWithUsernamePasswordAsync(user, "Password1!"));
            var owned = JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(Path.Combine(data, "inventory.json")));
            EconomyService.Instance.PlayerInventory.SetInventory(AuthenticationService.Instance.PlayerId, owned);
        }

        if (options.TryGetValue("--twitch", out string twitch) && twitch.Contains(':'))
        {
            TwitchChatConnect.accountName = twitch.Split(':')[0];
            TwitchChatConnect.token = twitch.Split(':')[1];
            Twitch.API.SetAuthState(TwitchSDK.Interop.AuthStatus.LoggedIn);
        }

        LoadFirstScene();
    }

    /// <summary>
    /// The player quits and starts the game again: every engine object goes and the service clients
    /// start over, while prefs, devices, the services' data and the signed-in player stay.
    /// </summary>
    public static void Restart()
    {
        if (NetworkManager.Singleton != null) NetworkManager.Singleton.Shutdown();
        EngineHost.Quit();
        StartClient();
        LoadFirstScene();
    }

    static bool regiment, closeToScreen;
    static string irc;

    // The game's side of the service clients, and the voice devices the machine has.
    static void StartClient()
    {
        VivoxService.Reset();
        Addressables.Reset();
        VivoxService.Instance.SetDevices(new[] { "Default Microphone", "USB Headset Microphone" }, new[] { "Default Speakers", "USB Headset" });
        Scenes.Register(regiment, closeToScreen, irc);
    }

    static void LoadFirstScene()
    {
        SceneLoader.Load(SceneLoader.Scene.CombinedLobbyUIScene);
        EngineHost.RunSeconds(0.5f);
    }

    static void Await(Task task)
    {
        EngineHost.RunUntil(() => task.IsCompleted);
        task.GetAwaiter().GetResult();
    }
}
