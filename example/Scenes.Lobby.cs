/*
 * Builds every lobby scene object in one pass. It creates the event system, the network, lobby,
 * host-migration and loading objects, the voice and Twitch services, the sign-in panels and the
 * tabbed lobby UI. It then fills the theater list, the customization screen (which also receives
 * the store box) and the settings screen. Selector components hold the panels and switch between
 * them, and each button is wired straight to the method it calls. The game-settings components
 * share one GameSettings object, and its navigation switches four panels. Most settings widgets
 * only log the values they apply.
 */
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildLobby()
    {
        // Host.Click builds its PointerEventData from EventSystem.current, which this object
        // provides.
        new GameObject("EventSystem").AddComponent<EventSystem>();

        // Kept across scenes; the copies a return to the lobby builds destroy themselves.
        new GameObject("NetworkManager").AddComponent<NetworkManager>().NetworkConfig.PlayerPrefab = PlayerPrefab();
        new GameObject("LobbyManager").AddComponent<LobbyManager>();
        new GameObject("HostMigrationHelper").AddComponent<HostMigrationHelper>();
        GameObject loading = new GameObject("LoadingTransition");
        var loadingScreen = UI("LoadingScreen", loading).AddComponent<CanvasGroup>();
        // The loading screen starts fully transparent and does not block raycasts, so "show
        // LoadingScreen" prints "alpha 0".
        loadingScreen.alpha = 0f;
        loadingScreen.blocksRaycasts = false;
        loading.AddComponent<LoadingTransitionManager>().Set("loadingScreen", loadingScreen).Set("loadingTheaterSound", loading.AddComponent<AudioSource>());

        GameObject services = new GameObject("Services");
        services.AddComponent<VivoxManagement>();
        services.AddComponent<VivoxPlayer>();
        services.AddComponent<Authy_Twitch>();

        // Sign-in panels; the host has already signed the player in.
        GameObject auth = UI("AuthUI", null);
        GameObject login = UI("LoginBox", auth, false), signup = UI("SignUpBox", auth, false), reset = UI("ResetPassBox", auth, false);
        GameObject lobbyUI = UI("LobbyUI", null, false);
        // The selector holds both the auth root and LobbyUI as switches. LoginButton calls
        // LeaveAuth rather than signing in.
        var authScreens = auth.AddComponent<AuthScreenSelector>().Set("login_box", login).Set("signup_box", signup)
            .Set("resetpass_box", reset).Set("authui_switch", auth).Set("lobbyui_switch", lobbyUI);
        Button("SignUpButton", login, authScreens.SignUp);
        Button("ForgotPasswordButton", login, authScreens.ResetPass);
        Button("LoginButton", login, authScreens.LeaveAuth);
        Button("SignUpBackButton", signup, authScreens.LogIn);
        Button("ResetBackButton", reset, authScreens.LogIn);

        GameObject list = UI("LobbyListBox", lobbyUI, false), store = UI("StoreBox", lobbyUI, false);
        GameObject customization = UI("CustomizationBox", lobbyUI, false), settings = UI("SettingsBox", lobbyUI, false);
        // Each of the four tabs calls the selector method for its box, and CloseScreenButton calls
        // LeaveLobbyScreen.
        var screens = lobbyUI.AddComponent<LobbyScreenSelector>().Set("lobbylist_box", list).Set("store_box", store)
            .Set("customization_box", customization).Set("settings_box", settings);
        Button("TheatersTab", lobbyUI, screens.LobbyList);
        Button("StoreTab", lobbyUI, screens.Store);
        Button("CustomizationTab", lobbyUI, screens.Customization);
        Button("SettingsTab", lobbyUI, screens.Settings);
        Button("CloseScreenButton", lobbyUI, screens.LeaveLobbyScreen);

        BuildTheaterList(list);
        // The store box goes to BuildCustomization because the store's category list and items
        // label are built there.
        BuildCustomization(customization, store);
        BuildSettings(settings);
    }

    static void BuildTheaterList(GameObject list)
    {
        // The player count field is built with "4". Its onEndEdit listener below runs when
        // Host.Type deactivates the field. For example, "type PlayerCountInput 12" calls
        // ValidatePlayerCount with "12".
        TMP_InputField players = Field("PlayerCountInput", list, "4");
        var scroll = UI("TheaterListScroll", list).AddComponent<ScrollRect>();
        var lobby = list.AddComponent<LobbySceneManager>()
            .Set("TheaterNameInput", Field("TheaterNameInput", list)).Set("StreamerUrl", Field("StreamerInput", list))
            .Set("PlayerCountInput", players).Set("PublicToggle", Toggle("PublicToggle", list, true))
            .Set("ErrorMessage", Label("ErrorMessage", list)).Set("LobbyListContainer", UI("TheaterList", scroll.gameObject).transform)
            .Set("TheaterCardPrefab", TheaterCardPrefab());
        players.onEndEdit.AddListener(lobby.ValidatePlayerCount);
        Button("CreateTheaterButton", list, lobby.CreateTheater);
        Button("RefreshButton", list, lobby.RefreshList);
        Button("IncrementPlayersButton", list, lobby.IncrementPlayerCount);
        Button("DecrementPlayersButton", list, lobby.DecrementPlayerCount);
        // One button is made for each ScrollDirection value, named Scroll{value}Button, and all of
        // them share the same ScrollRect. "show TheaterListScroll" prints the normalized x and y
        // with at most two decimals.
        foreach (ScrollNavigationButton.ScrollDirection direction in System.Enum.GetValues(typeof(ScrollNavigationButton.ScrollDirection)))
        {
            GameObject go = UI($"Scroll{direction}Button", list);
            var scrollButton = go.AddComponent<ScrollNavigationButton>();
            scrollButton.direction = direction;
            scrollButton.scrollRect = scroll;
            go.AddComponent<Button>().onClick.AddListener(scrollButton.OnButtonClick);
        }
    }

    static GameObject TheaterCardPrefab()
    {
        GameObject card = UI("TheaterCard", null);
        // Each theater card shows three labels: the theater name, the streamer and the player
        // count.
        card.AddComponent<TheaterCardManager>().Set("theaterNameText", Label("CardTheaterName", card))
            .Set("streamerNameText", Label("CardStreamer", card)).Set("playerCountText", Label("CardPlayers", card));
        return EngineHost.AsPrefab(card);
    }

    static void BuildSettings(GameObject settings)
    {
        // Settings widgets; nothing in the game listens to them yet, so the scene logs what is applied.
        GameObject username = UI("UsernameSetting", settings);
        Button edit = Button("UsernameEditButton", username, null);
        Label("UsernameEditLabel", edit.gameObject);
        var text = username.AddComponent<SettingsFieldText>();
        text.ValueText = Label("UsernameValue", username);
        text.EditButton = edit;
        text.InputField = Field("UsernameInput", username);

        var volume = UI("VolumeSetting", settings).AddComponent<SettingsFieldSlider>();
        // The volume slider runs from 0 to 100 and starts at 50. roundOutput is set for its value
        // text.
        volume.slider = Slider("VolumeSlider", volume.gameObject, 0, 100, 50);
        volume.sliderValueText = Label("VolumeValue", volume.gameObject);
        volume.roundOutput = true;

        var quality = UI("QualitySetting", settings).AddComponent<SettingsFieldDropdown>();
        quality.dropdown = UI("QualityDropdown", quality.gameObject).AddComponent<TMP_Dropdown>();
        // The options take indexes 0 to 2. For example, "dropdown QualityDropdown 2" selects High,
        // and showing QualityDropdown then prints "High".
        quality.dropdown.AddOptions(new List<string> { "Low", "Medium", "High" });
        quality.applyButton = Button("QualityApplyButton", quality.gameObject, null);

        var subtitles = UI("SubtitlesSetting", settings).AddComponent<SettingsFieldToggle>();
        subtitles.toggle = Toggle("SubtitlesToggle", subtitles.gameObject, false);
        subtitles.applyButton = Button("SubtitlesApplyButton", subtitles.gameObject, null);

        var streamerMode = UI("StreamerModeSetting", settings).AddComponent<SettingsFieldToggle>();
        streamerMode.toggle = Toggle("StreamerModeToggle", streamerMode.gameObject, false);

        foreach (SettingsFieldBase field in new SettingsFieldBase[] { text, volume, quality, subtitles, streamerMode })
        {
            // The object name is read once, at wiring time. Each log line names the setting's
            // object, for example "[Settings] VolumeSetting applied: 73".
            string name = field.name;
            field.OnValueApplied += value => Debug.Log($"[Settings] {name} applied: {value}");
        }

        GameObject meter = UI("VoiceMeter", settings);
        var background = UI("VoiceMeterBackground", meter).AddComponent<Image>();
        // The background is 200 wide, and the level bar starts at width 0. Host.Show reports the
        // bar's width, so "show VoiceMeterLevel" prints "width 0" at first.
        background.rectTransform.sizeDelta = new Vector2(200, 20);
        var foreground = UI("VoiceMeterLevel", meter).AddComponent<Image>();
        foreground.rectTransform.sizeDelta = new Vector2(0, 20);
        meter.AddComponent<SettingsVoiceMeter>().Set("background", background).Set("foreground", foreground);

        BuildGameSettings(settings);
        BuildWebcam(settings);
    }

    static void BuildGameSettings(GameObject settings)
    {
        GameObject generalPanel = UI("GeneralPanel", settings, false), controlPanel = UI("ControlPanel", settings, false);
        GameObject videoPanel = UI("VideoPanel", settings, false), audioPanel = UI("AudioPanel", settings, false);

        // The settings singletons load in Awake, so they sit on an object that is active from the start.
        GameObject gs = new GameObject("GameSettings");
        var navigation = gs.AddComponent<GSNavigation>();
        navigation.GSPanels = new[] { generalPanel, controlPanel, videoPanel, audioPanel };
        string[] modes = { "GeneralTab", "ControlTab", "VideoTab", "AudioTab", "SettingsBackButton", "SaveSettingsButton" };
        for (int i = 0; i < modes.Length; i++)
        {
            // The loop index is copied because all lambdas in a for loop share one loop variable.
            // Without the copy, every button would call SwitchGSMode(6). Indexes 0 to 3 are the
            // tabs, in the same order as GSPanels, 4 is the back button and 5 is the save button.
            int mode = i;
            Button(modes[i], settings, () => navigation.SwitchGSMode(mode));
        }

        var general = gs.AddComponent<GSGeneral>();
        general.playerPerspectives = new List<string> { "First Person", "Third Person" };
        general.perspectiveLabel = Label("PerspectiveLabel", generalPanel);
        Button("PerspectiveLeftButton", generalPanel, general.PersLeft);
        Button("PerspectiveRightButton", generalPanel, general.PersRight);

        gs.AddComponent<GSControl>().Set("_sliderManager", SliderManager("MouseSensitivity", controlPanel, 0, 100));

        var video = gs.AddComponent<GSVideo>();
        // The resolutions are listed from largest to smallest, so index 0 is 1920×1080 and index 2
        // is 854×480.
        video.resolutions = new List<GSVideo.ResItem>
        {
            new GSVideo.ResItem { horizontal = 1920, vertical = 1080 },
            new GSVideo.ResItem { horizontal = 1280, vertical = 720 },
            new GSVideo.ResItem { horizontal = 854, vertical = 480 },
        };
        video.resolutionLabel = Label("ResolutionLabel", videoPanel);
        // The toggle's new value is discarded, and SetFullscreen is called with no argument.
        video.Set("fullscreenToggle", Toggle("FullscreenToggle", videoPanel, false, _ => video.SetFullscreen()));
        Button("ResolutionLeftButton", videoPanel, video.ResLeft);
        Button("ResolutionRightButton", videoPanel, video.ResRight);

        var audio = gs.AddComponent<GSAudio>();
        audio.mixer = Named(new AudioMixer(), "MainMixer");
        audio.outputDeviceLabel = Label("OutputDeviceLabel", audioPanel);
        audio.inputDeviceLabel = Label("InputDeviceLabel", audioPanel);
        var outputs = UI("OutputDeviceSelector", audioPanel).AddComponent<Michsky.UI.ModernUIPack.HorizontalSelector>();
        var inputs = UI("InputDeviceSelector", audioPanel).AddComponent<Michsky.UI.ModernUIPack.HorizontalSelector>();
        audio.Set("outputDeviceHorSelector", outputs).Set("inputDeviceHorSelector", inputs);
        // Each arrow button first moves its HorizontalSelector and then calls the matching GSAudio
        // method.
        Button("OutputLeftButton", audioPanel, () => { outputs.PreviousClick(); audio.OutputLeft(); });
        Button("OutputRightButton", audioPanel, () => { outputs.ForwardClick(); audio.OutputRight(); });
        Button("InputLeftButton", audioPanel, () => { inputs.PreviousClick(); audio.InputLeft(); });
        Button("InputRightButton", audioPanel, () => { inputs.ForwardClick(); audio.InputRight(); });
        // All three volume sliders span -80 to 0, and their on/off toggles below start on.
        audio.mainSlider = SliderManager("MainVolume", audioPanel, -80, 0);
        audio.streamerSlider = SliderManager("StreamerVolume", audioPanel, -80, 0);
        audio.voiceChatSlider = SliderManager("VoiceChatVolume", audioPanel, -80, 0);
        audio.mainActiveToggle = Toggle("MainActiveToggle", audioPanel, true, _ => audio.EnableDisableMain());
        audio.streamerActiveToggle = Toggle("StreamerActiveToggle", audioPanel, true, _ => audio.EnableDisableStreamer());
        audio.voiceChatActiveToggle = Toggle("VoiceChatActiveToggle", audioPanel, true, _ => audio.EnableDisableVoiceChat());
    }

    static void BuildWebcam(GameObject settings)
    {
        // The controller sits on its own object with a MeshRenderer, while its toggle, legacy
        // Dropdown and RawImage sit in the settings box. Program.StartUp supplies the camera
        // devices. Host.SetDropdown falls back to this legacy Dropdown. Showing WebcamDisplay
        // prints "webcam NAME, playing" or "stopped", or "none".
        GameObject webcam = new GameObject("Webcam");
        webcam.AddComponent<MeshRenderer>();
        var cont = webcam.AddComponent<WebCamCont>();
        cont.webcamToggle = Toggle("WebcamToggle", settings, false);
        cont.webcamDropdown = UI("WebcamDropdown", settings).AddComponent<Dropdown>();
        cont.webCamDisplay = UI("WebcamDisplay", settings).AddComponent<RawImage>();
    }
}
