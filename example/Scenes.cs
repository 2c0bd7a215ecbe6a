/*
 * Builds the lobby and game scenes in code and registers their builders with EngineHost. Register
 * must run first: it stores the theater and spawning flags and creates the chat connection asset,
 * and BuildGame later reads these static fields. Small helpers create named UI objects, plain
 * scene nodes and common controls. BuildGame places the managers, both seat layouts, screens,
 * menus and HUD. PlayerPrefab assembles the networked player and wires its components to each
 * other through Set calls, where each string names a field of the component and the call returns
 * that component so the calls chain.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Michsky.UI.ModernUIPack;
using UMA.CharacterSystem;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The two scenes built in code, as Unity would load them from scene files: every component placed,
/// its fields set and its UI events wired as the scene's inspector holds them. Art is blank.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Shared by every later scene build until the next Register call replaces them.
    /// </summary>
    static bool regiment, closeToScreen;
    static TwitchChatConnect chatAsset;

    public static void Register(bool regimentTheater, bool closeToScreenSpawning, string ircAddress)
    {
        regiment = regimentTheater;
        closeToScreen = closeToScreenSpawning;
        // A restart ends the last run's chat connection, as the process ending would.
        chatAsset?.Disconnect();
        // "host:1234" gives serverHost "host" and serverPort 1234. Without a colon, address[1] is
        // out of range and Register throws before any scene is registered; a non-numeric port
        // makes int.Parse throw.
        string[] address = ircAddress.Split(':');
        chatAsset = ScriptableObject.CreateInstance<TwitchChatConnect>();
        chatAsset.Set("serverHost", address[0]).Set("serverPort", int.Parse(address[1]));
        RegisterWardrobeAssets();
        // Scenes are registered under the SceneLoader.Scene member names, so a load by that enum
        // finds the matching builder.
        EngineHost.RegisterScene(nameof(SceneLoader.Scene.CombinedLobbyUIScene), BuildLobby);
        EngineHost.RegisterScene(nameof(SceneLoader.Scene.GameScene), BuildGame);
    }

    // ------------------------------------------------------------------ building blocks

    static GameObject UI(string name, GameObject parent, bool active = true)
    {
        // A false parent-stays flag keeps local layout values. Components added after an inactive
        // SetActive(false) do not run Awake until the object is activated.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// With a null parent, localPosition is the world position.
    /// </summary>
    static GameObject Node(string name, GameObject parent, Vector3 localPosition)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static TextMeshProUGUI Label(string name, GameObject parent, string text = "")
    {
        var label = UI(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static Button Button(string name, GameObject parent, UnityAction onClick)
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        // A null action leaves the button with no listener.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static Toggle Toggle(string name, GameObject parent, bool isOn, UnityAction<bool> onChanged = null)
    {
        GameObject go = UI(name, parent);
        var toggle = go.AddComponent<Toggle>();
        // The toggle's own Image is its graphic, so the whole control shows the on state.
        toggle.graphic = go.AddComponent<Image>();
        toggle.isOn = isOn;
        if (onChanged != null) toggle.onValueChanged.AddListener(onChanged);
        return toggle;
    }

    static TMP_InputField Field(string name, GameObject parent, string text = "")
    {
        var field = UI(name, parent).AddComponent<TMP_InputField>();
        field.text = text;
        return field;
    }

    static Slider Slider(string name, GameObject parent, float min, float max, float value)
    {
        var slider = UI(name, parent).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = value;
        return slider;
    }

    static SliderManager SliderManager(string name, GameObject parent, float min, float max)
    {
        GameObject go = UI(name, parent);
        var manager = go.AddComponent<SliderManager>();
        // The inner slider is named after the manager with "Slider" appended and starts at its
        // minimum.
        manager.mainSlider = Slider(name + "Slider", go, min, max, min);
        return manager;
    }

    static T Asset<T>(string name) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// Returns the same object, so it can be named inline where it is assigned.
    /// </summary>
    static T Named<T>(T obj, string name) where T : Object
    {
        obj.name = name;
        return obj;
    }

    // ------------------------------------------------------------------ game scene

    static void BuildGame()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("TheaterManager").AddComponent<TheaterManager>().Set("regimentTheater", regiment);

        var floor = new GameObject("Floor") { tag = "Ground" };
        floor.transform.position = new Vector3(0, 148.5f, 0);
        // The box is 1 unit thick and centred at 148.5, so its top is at 149 and the seat rows at
        // 149.5 sit half a unit above it.
        floor.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);

        // The screen is at +z; the first row is the closest to it.
        GameObject original = new GameObject("OriginalTheater");
        // Rows step 5 units back from firstRowZ: the original rows are at z 40, 35 and 30, and the
        // regiment rows at z 30 and 25.
        List<GameObject> seatRows = SeatRows("Row", original, 3, 4, 40f);
        GameObject regimentTheater = new GameObject("RegimentTheater");
        List<GameObject> regimentRows = SeatRows("RegimentRow", regimentTheater, 2, 3, 30f);
        // The normal screen is 10 units in front of the first original row. The regiment screen
        // and menu start inactive, and the spawner is handed both layouts.
        GameObject normalScreen = Node("NormalScreen", null, new Vector3(0, 155, 50));
        GameObject normalMenu = UI("NormalMenu", null);
        GameObject regimentScreen = Node("RegimentScreen", null, new Vector3(0, 155, 40));
        regimentScreen.SetActive(false);
        GameObject regimentMenu = UI("RegimentMenu", null, false);
        // The cast holds because UI always adds a RectTransform.
        var normalChat = (RectTransform)UI("NormalChat", null).transform;

        new GameObject("LobbySpawner").AddComponent<lobbySpawner>()
            .Set("seatRows", seatRows).Set("regimentSeatRows", regimentRows)
            .Set("closeToScreenSpawning", closeToScreen)
            .Set("NormalScreen", normalScreen).Set("NormalChat", normalChat).Set("NormalMenu", normalMenu)
            .Set("RegimentScreen", regimentScreen).Set("RegimentMenu", regimentMenu)
            .Set("originalTheater", original).Set("RegimentTheater", regimentTheater);

        // The spawner and the chat manager get the asset made in Register, so every build reuses
        // it until Register runs again.
        new GameObject("ChatManager").AddComponent<ChatManager>().Set("twitchChatConnect", chatAsset);

        GameObject guide = UI("Guide", null);
        guide.AddComponent<GuideManager>().Set("guideText", Label("GuideText", guide)).Set("group", guide.AddComponent<CanvasGroup>());

        new GameObject("InputManager").AddComponent<InputManager>();
        GameObject spectator = new GameObject("Spectator");
        spectator.AddComponent<InputController>();
        // Starts inactive to match the toggle's false state; the toggle passes SetActive as its
        // callback, so switching it on activates the spectator.
        spectator.SetActive(false);

        var voice = new GameObject("Voice").AddComponent<VivoxManagement>();
        GameObject hud = UI("HUD", null);
        // The lambdas capture the voice component, and each click starts the async call without
        // awaiting it.
        Button("JoinTheaterVoiceButton", hud, () => voice.JoinGroupChannelAsync(VivoxManagement.LobbyChannelName));
        Button("JoinEchoButton", hud, () => voice.JoinEchoChannelAsync("echo"));
        Button("LeaveTheaterVoiceButton", hud, () => voice.LeaveChannelAsync(VivoxManagement.LobbyChannelName));
        // ChatManager.Instance is looked up at click time, not while the scene is built.
        Button("LeaveChatButton", hud, () => ChatManager.Instance.LeaveChat());
        Toggle("SpectatorToggle", hud, false, spectator.SetActive);
    }

    static List<GameObject> SeatRows(string name, GameObject theater, int rows, int seats, float firstRowZ)
    {
        var result = new List<GameObject>();
        for (int r = 0; r < rows; r++)
        {
            // Names run "Row1", "Row1Seat1" and so on. Seat x is 3s - 4.5, so four seats sit at
            // -4.5, -1.5, 1.5 and 4.5.
            GameObject row = Node($"{name}{r + 1}", theater, new Vector3(0, 149.5f, firstRowZ - 5 * r));
            for (int s = 0; s < seats; s++)
            {
                GameObject seat = Node($"{name}{r + 1}Seat{s + 1}", row, new Vector3(3 * s - 4.5f, 0, 0));
                // Each seat gets a trigger collider and a seat spot. The list returned holds the
                // rows, not the seats.
                seat.AddComponent<BoxCollider>().isTrigger = true;
                seat.AddComponent<theaterSeatSpot>();
            }
            result.Add(row);
        }
        return result;
    }

    /// <summary>The NetworkManager's player prefab.</summary>
    static GameObject PlayerPrefab()
    {
        var player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<NetworkObject>();
        var body = player.AddComponent<Rigidbody>();
        var box = player.AddComponent<BoxCollider>();
        box.size = new Vector3(0.6f, 1.8f, 0.6f);
        // The 1.8-tall box is centred at 0.9, so its bottom is at the player's origin.
        box.center = new Vector3(0, 0.9f, 0);
        var animator = player.AddComponent<Animator>();
        player.AddComponent<NetworkAnimator>().Animator = animator;
        var playerInput = player.AddComponent<PlayerInput>();
        var input = player.AddComponent<PlayerInputController>();

        var avatar = Node("PlayerAvatar", player, Vector3.zero).AddComponent<DynamicCharacterAvatar>();
        // The first-person camera is at eye height 1.6; the third-person one is 3 up and 5 behind.
        GameObject firstPerson = Node("FirstPersonCam", player, new Vector3(0, 1.6f, 0));
        firstPerson.AddComponent<Camera>();
        GameObject thirdPerson = Node("ThirdPersonCam", player, new Vector3(0, 3, -5));
        thirdPerson.AddComponent<Camera>();
        var perspective = player.AddComponent<PlayerPerspectiveController>().Set("InputManager", input).Set("avatar", avatar);
        perspective.FirstPersonCam = firstPerson;
        perspective.ThirdPersonCam = thirdPerson;
        player.AddComponent<FollowCamera>().Set("followCamera", thirdPerson);

        var camera = player.AddComponent<PlayerCameraRotation>();
        // Movement and camera rotation refer to each other, so the rotation component is added
        // first and wired only once movement exists.
        var movement = player.AddComponent<PlayerMovement>()
            .Set("InputManager", input).Set("Perspective", perspective).Set("CameraRotation", camera)
            .Set("anim", animator).Set("netAnim", player.GetComponent<NetworkAnimator>()).Set("rb", body);
        camera.Set("InputManager", input).Set("Perspective", perspective).Set("PlayerMovement", movement)
            .Set("PlayerInput", playerInput).Set("playerTarget", player.transform);

        // The chat panel the chat key opens: the streamer's chat with its message input.
        GameObject chat = UI("ChatPanel", player, false);
        TMP_InputField chatInput = Field("ChatInput", chat);
        var chatCanvas = chat.AddComponent<ChatCanvasManager>()
            .Set("ChannelName", Label("ChannelName", chat, "Streamer's Chat")).Set("MessageBox", Label("MessageBox", chat))
            .Set("ErrorBox", Label("ErrorBox", chat)).Set("MessageInput", chatInput)
            .Set("ScrollView", UI("ChatScroll", chat).AddComponent<ScrollRect>());
        // A persistent listener is stored in the field's serialized event, so it goes with any
        // copy of the field.
        UnityEventTools.AddVoidPersistentListener(chatInput.onEndEdit, chatCanvas.OnInputEndEdit);

        var ui = player.AddComponent<PlayerUIManager>().Set("InputManager", input).Set("MessageInputField", chatInput)
            .Set("usernameText", Label("UsernameLabel", player));
        ui.chat = chat;
        ui.pauseMenuPrefab = Prefab("PauseMenu", "Paused");
        ui.playerListPrefab = Prefab("PlayerList", "Players");

        Node("SpeakerIcon", player, new Vector3(0, 2.2f, 0)).AddComponent<PlayerSpeakerIconManager>().Set("Perspective", perspective);

        var roster = player.AddComponent<RosterManager>();
        roster.ui = RosterPrefab();
        // Blank sprites named for the three voice states the roster can show.
        roster.talking = Named(new Sprite(), "Talking");
        roster.notTalking = Named(new Sprite(), "NotTalking");
        roster.muted = Named(new Sprite(), "Muted");
        return EngineHost.AsPrefab(player);
    }

    static GameObject Prefab(string name, string text)
    {
        // A root UI object with one title label, turned into a prefab.
        GameObject root = UI(name, null);
        Label(name + "Title", root, text);
        return EngineHost.AsPrefab(root);
    }

    static GameObject RosterPrefab()
    {
        GameObject root = UI("RosterUI", null);
        // Each roster entry has a name text and a toggle whose own Image is its graphic.
        UI("RosterName", root).AddComponent<Text>();
        GameObject state = UI("RosterState", root);
        state.AddComponent<Toggle>().graphic = state.AddComponent<Image>();
        return EngineHost.AsPrefab(root);
    }
}

/// <summary>
/// The scene's follow camera: the third-person camera stands beside the spawned player, outside its
/// turning root (PlayerCameraRotation places it on the player), and goes with the player.
/// </summary>
public class FollowCamera : MonoBehaviour
{
    [SerializeField] private GameObject followCamera;

    void Awake()
    {
        // Detaching keeps the camera's world position, and it then survives scene loads on its
        // own.
        followCamera.transform.SetParent(null, true);
        DontDestroyOnLoad(followCamera);
    }

    void OnDestroy()
    {
        // The null check skips a camera that Unity has already destroyed.
        if (followCamera != null) Destroy(followCamera);
    }
}
