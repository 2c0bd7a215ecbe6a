/*
 * Covers the settings screen and the services behind it: tests open a settings sub-tab, change
 * widgets, save with the shared button, then read PlayerPrefs, the audio mixer, the screen, the
 * voice service or the webcam. Restart starts the program anew while PlayerPrefs persist, so a
 * value saved before it must reappear in the widgets afterwards. The later tests check voice
 * channels and the roster in the game scene, the scroll buttons and the scene loader.
 */
using System.Linq;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Vivox;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : Game
{
    static void Settings(string tab)
    {
        // Sub-tabs live inside the settings screen, so that screen is opened before the tab is
        // clicked.
        OpenLobby("SettingsTab");
        Host.Click(tab);
    }

    // The game started again: PlayerPrefs stay.
    static void Restart(string tab)
    {
        Program.Restart();
        Settings(tab);
    }

    static void Save()
    {
        Host.Click("SaveSettingsButton");
        // Three frames let the save take effect before the test reads the results.
        Frames(3);
    }

    static float Mixer(string channel)
    {
        // The mixer has one parameter per channel, named after the channel plus "Volume", such as
        // "MainVolume"; GetFloat returns false when it is missing, which fails the test.
        Assert.True(GSAudio.Instance.mixer.GetFloat(channel + "Volume", out float level));
        return level;
    }

    [Fact]
    public void NavigationShowsOnePanelAtATimeAndSavesEveryPanel()
    {
        Start();
        OpenLobby("SettingsTab");
        string[] panels = { "GeneralPanel", "ControlPanel", "VideoPanel", "AudioPanel" };
        string[] tabs = { "GeneralTab", "ControlTab", "VideoTab", "AudioTab" };
        for (int i = 0; i < tabs.Length; i++)
        {
            Host.Click(tabs[i]);
            Assert.Equal(new[] { panels[i] }, panels.Where(p => GameObject.Find(p) != null));
        }
        Host.Click("SettingsBackButton");
        Assert.DoesNotContain(panels, p => GameObject.Find(p) != null);

        Save();
        // A key from each of the four panels must exist after a save made from the main settings
        // screen.
        Assert.All(new[] { "selectedPerspective", "MouseSensSetting", "ResolutionSetting", "mainIsActive" },
            key => Assert.True(PlayerPrefs.HasKey(key), key));
    }

    [Fact]
    public void PerspectiveArrowsWrapAndTheChoiceIsSavedAndLoaded()
    {
        Start();
        Settings("GeneralTab");
        Assert.Equal("First Person", Show("PerspectiveLabel"));
        Host.Click("PerspectiveLeftButton");
        // The two perspectives wrap: left from First Person gives Third Person, and two rights go
        // to First and back to Third.
        Assert.Equal("Third Person", Show("PerspectiveLabel"));
        Host.Click("PerspectiveRightButton");
        Host.Click("PerspectiveRightButton");
        Assert.Equal("Third Person", Show("PerspectiveLabel"));
        Save();
        // The choice is also stored as the text "False" or "True" under isFirstPerson.
        Assert.Equal("False", PlayerPrefs.GetString("isFirstPerson"));

        Restart("GeneralTab");
        Assert.Equal("Third Person", Show("PerspectiveLabel"));
        Host.Click("PerspectiveRightButton");
        Save();
        // Index 0 is first person.
        Assert.Equal(0, PlayerPrefs.GetInt("selectedPerspective"));
        Assert.Equal("True", PlayerPrefs.GetString("isFirstPerson"));
    }

    [Fact]
    public void MouseSensitivityIsSavedAndLoaded()
    {
        Start();
        Settings("ControlTab");
        // A fresh install shows and saves the camera's default.
        Assert.Equal("50", Show("MouseSensitivitySlider"));
        Save();
        Assert.Equal(50, SettingsManager.LoadMouseSens());
        Host.Click("ControlTab");
        Host.SetSlider("MouseSensitivitySlider", 30);
        Save();
        Assert.Equal(30, SettingsManager.LoadMouseSens());

        Restart("ControlTab");
        // After the restart the slider shows the saved 30, not the default 50.
        Assert.Equal("30", Show("MouseSensitivitySlider"));
    }

    [Fact]
    public void ResolutionAndFullscreenApplyOnSaveAndOnTheNextStart()
    {
        Start();
        Settings("VideoTab");
        Assert.Equal("Default", Show("ResolutionLabel"));
        Host.Click("ResolutionLeftButton");
        // Left from Default gives 854x480, and two rights pass Default again to reach 1280x720.
        Assert.Equal("854x480", Show("ResolutionLabel"));
        Host.Click("ResolutionRightButton");
        Host.Click("ResolutionRightButton");
        Assert.Equal("1280x720", Show("ResolutionLabel"));
        Host.Click("FullscreenToggle");
        Save();
        Assert.Equal((1280, 720, true), (Screen.width, Screen.height, Screen.fullScreen));

        // The screen is set to another size first, so the values seen after the restart must come
        // from the saved settings.
        Screen.SetResolution(1920, 1080, false);
        Restart("VideoTab");
        Assert.Equal((1280, 720, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal("1280x720", Show("ResolutionLabel"));
        Host.Click("FullscreenToggle");
        Save();
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void AMutedChannelKeepsItsLevelAcrossAStart()
    {
        string[] channels = { "Main", "Streamer", "VoiceChat" };
        Start();
        Settings("AudioTab");
        // Every channel starts at 0 dB.
        Assert.All(channels, c => Assert.Equal(0, Mixer(c)));
        foreach (string c in channels)
        {
            Host.SetSlider(c + "VolumeSlider", -20);
            Assert.Equal(-20, Mixer(c));
            Host.Click(c + "ActiveToggle");
            // Muting sets the channel to -80, while the slider's -20 is kept for unmuting.
            Assert.Equal(-80, Mixer(c));
        }
        Save();

        Restart("AudioTab");
        foreach (string c in channels)
        {
            // After the restart the channel is still muted at -80, and unmuting brings back the
            // saved -20.
            Assert.Equal(-80, Mixer(c));
            Host.Click(c + "ActiveToggle");
            Assert.Equal(-20, Mixer(c));
        }
        Save();
        // The saved volume is the slider level, not the muted -80.
        Assert.All(channels, c => Assert.Equal(-20, PlayerPrefs.GetFloat(c + "Volume")));
        Assert.Equal("True", PlayerPrefs.GetString("mainIsActive"));
    }

    [Fact]
    public void VoiceDevicesAreListedAndTheChosenOnesMadeActiveOnSave()
    {
        Start();
        Settings("AudioTab");
        var input = Get<Michsky.UI.ModernUIPack.HorizontalSelector>("InputDeviceSelector");
        // The input selector lists the voice service's devices in order.
        Assert.Equal(new[] { "Default Microphone", "USB Headset Microphone" }, input.itemList.Select(i => i.itemTitle));
        Host.Click("InputRightButton");
        Assert.Equal("USB Headset Microphone", Show("InputDeviceLabel"));
        Host.Click("OutputLeftButton");
        Assert.Equal("USB Headset", Show("OutputDeviceLabel"));
        // Saving makes the chosen input and output the voice service's active devices.
        Save();
        Assert.Equal("USB Headset Microphone", VivoxService.Instance.ActiveInputDevice.DeviceName);
        Assert.Equal("USB Headset", VivoxService.Instance.ActiveOutputDevice.DeviceName);
    }

    [Fact]
    public void AudioSavesWithNoVoiceDevices()
    {
        Start();
        Settings("AudioTab");
        // With both device lists set to null, saving still stores the volume and logs no error or
        // exception.
        VivoxService.Instance.SetDevices(null, null);
        Host.SetSlider("MainVolumeSlider", -20);
        Save();
        Assert.Equal(-20, PlayerPrefs.GetFloat("MainVolume"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void VoiceLogsInAsThePlayerJoinsChannelsAndLeaves()
    {
        EnterGame();
        var vivox = VivoxService.Instance;
        // The main channel's own participant is named by the player's authentication id.
        Assert.Equal(AuthenticationService.Instance.PlayerId, vivox.ActiveChannels["MainChat"].Single().DisplayName);
        Assert.Equal(TransmissionMode.Single, vivox.TransmissionMode);
        Host.Click("JoinTheaterVoiceButton");
        Host.Click("JoinEchoButton");
        Frames(3);
        // Keys are sorted ordinally, so the capitalized "MainChat" comes before the lowercase
        // names.
        Assert.Equal(new[] { "MainChat", "echo", "lobbyChannel" }, vivox.ActiveChannels.Keys.OrderBy(k => k, System.StringComparer.Ordinal));
        Host.Click("LeaveTheaterVoiceButton");
        Frames(3);
        // Leaving theater voice drops only lobbyChannel.
        Assert.Equal(new[] { "MainChat", "echo" }, vivox.ActiveChannels.Keys.OrderBy(k => k, System.StringComparer.Ordinal));
    }

    [Fact]
    public void TheRosterShowsTheLocalParticipantsNameAndVoiceState()
    {
        EnterGame();
        Host.Click("JoinTheaterVoiceButton");
        Frames(3);
        VivoxService.Instance.AddRemoteParticipant("lobbyChannel", "friend");
        // The marker is the player object's only RosterItem, and its label shows the player id.
        RosterItem item = Assert.Single(GameObject.Find("Player(Clone)").GetComponents<RosterItem>());
        Assert.Equal(AuthenticationService.Instance.PlayerId, Show("RosterName"));
        string State() => ((Image)item.toggle.graphic).sprite.name;
        Assert.Equal("NotTalking", State());
        VivoxParticipant self = VivoxService.Instance.ActiveChannels["lobbyChannel"].First(p => p.IsSelf);
        self.SetSpeech(true);
        Assert.Equal("Talking", State());
        // Muting overrides speech, and unmuting while speech is still on shows Talking again.
        self.SetMuted(true);
        Assert.Equal("Muted", State());
        self.SetMuted(false);
        Assert.Equal("Talking", State());

        // Another channel sets up the same marker again.
        Host.Click("JoinEchoButton");
        Frames(3);
        // Joining echo keeps the same marker and a single label instead of adding new ones, and
        // the state returns to NotTalking.
        Assert.Same(item, Assert.Single(GameObject.Find("Player(Clone)").GetComponents<RosterItem>()));
        Assert.Single(GameObject.Find("Player(Clone)").GetComponentsInChildren<Text>(), t => t.name == "RosterName");
        Assert.Equal("NotTalking", State());
    }

    [Fact]
    public void WebcamStartsSwitchesAndStops()
    {
        Start();
        OpenLobby("SettingsTab");
        var cam = Get<WebCamCont>("Webcam");
        WebCamTexture Feed() => (WebCamTexture)cam.webCamDisplay.texture;
        Assert.Equal(new[] { "Integrated Camera", "USB Webcam" }, cam.webcamDropdown.options.Select(o => o.text));
        Host.Click("WebcamToggle");
        WebCamTexture first = Feed();
        Assert.Equal(("Integrated Camera", true), (first.deviceName, first.isPlaying));
        Assert.NotNull(GameObject.Find("WebcamDisplay"));
        // The toggle starts the first listed camera, and its texture is also set on the object's
        // renderer material.
        Assert.Same(first, cam.GetComponent<Renderer>().material.mainTexture);

        Host.SetDropdown("WebcamDropdown", 1);
        // Choosing another camera stops the previous texture, and the new camera starts playing.
        Assert.False(first.isPlaying);
        Assert.Equal(("USB Webcam", true), (Feed().deviceName, Feed().isPlaying));

        WebCamTexture second = Feed();
        Host.Click("WebcamToggle");
        Assert.False(second.isPlaying);
        // Turning the webcam off stops the feed, clears the display texture and hides the dropdown
        // and the display.
        Assert.Null(cam.webCamDisplay.texture);
        Assert.Null(GameObject.Find("WebcamDropdown"));
        Assert.Null(GameObject.Find("WebcamDisplay"));
    }

    [Fact]
    public void ScrollButtonsMoveTheListByTheirAmountClamped()
    {
        Start();
        OpenLobby();
        var list = Get<ScrollRect>("TheaterListScroll");
        // Starting at (.05, .95), each scroll moves by .1, so up would give 1.05 and is clamped to
        // 1, and left would give -.05 and is clamped to 0.
        list.normalizedPosition = new Vector2(0.05f, 0.95f);
        (float, float) Scroll(string direction)
        {
            Host.Click($"Scroll{direction}Button");
            Seconds(0.3f);
            // Rounding to three places keeps the float comparisons exact after the .3 second wait.
            return ((float)System.Math.Round(list.horizontalNormalizedPosition, 3), (float)System.Math.Round(list.verticalNormalizedPosition, 3));
        }
        Assert.Equal((0.05f, 1f), Scroll("Up"));
        Assert.Equal((0f, 1f), Scroll("Left"));
        Assert.Equal((0.1f, 1f), Scroll("Right"));
        Assert.Equal((0.1f, 0.9f), Scroll("Down"));
    }

    [Fact]
    public void SceneLoaderLoadsTheNamedSceneLocallyOrForTheHost()
    {
        Start();
        NetworkManager.Singleton.StartHost();
        // LoadNetwork is called once a host is running, while Load switches the scene locally.
        SceneLoader.LoadNetwork(SceneLoader.Scene.GameScene);
        Frames(2);
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        SceneLoader.Load(SceneLoader.Scene.CombinedLobbyUIScene);
        Frames(2);
        Assert.Equal("CombinedLobbyUIScene", SceneManager.GetActiveScene().name);
    }
}
