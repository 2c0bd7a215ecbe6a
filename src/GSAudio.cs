/*
 * Drives the audio settings panel: three mixer channels (main, streamer, voice chat), each with a
 * volume slider and an on/off toggle, plus Vivox input and output device pickers. Init, run from
 * the base class's Awake, loads saved values from PlayerPrefs and pushes them to the sliders and
 * mixer. Start then brings up Unity Services and Vivox and fills the device lists, refilling them
 * whenever Vivox reports a device change. Volume and toggle changes reach the mixer at once, but
 * PlayerPrefs are written, and Vivox devices switched, only when SaveChanges runs.
 */
using System.Collections.Generic;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Unity.Services.Vivox;
using Unity.Services.Core;

public class GSAudio : MonoSingleton<GSAudio>
{
    [Header("Output Device Selection")]
    public TMP_Text outputDeviceLabel;
    /// <summary>
    /// Rebuilt by SetupOutputDevices in the same order as the selector's items, so one index
    /// addresses both.
    /// </summary>
    public List<VivoxOutputDevice> outputDeviceList = new List<VivoxOutputDevice>();
    /// <summary>
    /// Index into outputDeviceList that the arrow buttons move and the label shows; it wraps at
    /// both ends.
    /// </summary>
    int _selectedOutput;
    [SerializeField] private HorizontalSelector outputDeviceHorSelector;

    [Header("Input Device Selection")]
    public TMP_Text inputDeviceLabel;
    public List<VivoxInputDevice> inputDeviceList = new List<VivoxInputDevice>();
    int _selectedInput;
    [SerializeField] private HorizontalSelector inputDeviceHorSelector;

    [Header("Volume Control")]
    public AudioMixer mixer;
    public SliderManager mainSlider;
    public SliderManager streamerSlider;
    public SliderManager voiceChatSlider;

    public Toggle mainActiveToggle;
    public Toggle streamerActiveToggle;
    public Toggle voiceChatActiveToggle;

    /// <summary>
    /// Last slider value per channel, kept while the channel is off so turning it back on restores
    /// it; these are also the values saved to PlayerPrefs.
    /// </summary>
    public float mainValue;
    public float streamerValue;
    public float voiceChatValue;

    public bool mainActive;
    public bool streamerActive;
    public bool voiceChatActive;

    /// <summary>
    /// Each name is both an exposed mixer parameter and the PlayerPrefs key that holds that
    /// channel's volume.
    /// </summary>
    private const string MIXER_MAIN = "MainVolume", 
    MIXER_STREAMER = "StreamerVolume", 
    MIXER_VOICE = "VoiceChatVolume";

    private const string ACTIVE_MAIN = "mainIsActive", 
    ACTIVE_STREAMER = "streamerIsActive", ACTIVE_VOICECHAT = "voiceChatIsActive";

    public override void Init()
    {
        // Each slider change stores the value in its field and applies it to the mixer at once.
        mainSlider.onValueChanged.AddListener(SetMainVolume);
        streamerSlider.onValueChanged.AddListener(SetStreamerVolume);
        voiceChatSlider.onValueChanged.AddListener(SetVoiceChatVolume);

        LoadPlayerPrefValues();

        Debug.Log($@"MainValue: {mainValue} | StreamerValue: {streamerValue}| VoiceChatValue: {voiceChatValue}");
        Debug.Log($@"MainActive: {mainActive} | StreamerActive: {streamerActive}| VoiceChatActive: {voiceChatActive}");

        mainSlider.mainSlider.value = mainValue;
        streamerSlider.mainSlider.value = streamerValue;
        voiceChatSlider.mainSlider.value = voiceChatValue;
        
        // An inactive channel keeps its stored value in the field while the mixer gets the fixed
        // -80 used for every disabled channel; for example a saved main volume of -10 with main
        // off leaves mainValue at -10 and the mixer parameter at -80.
        if (mainActive)
        {
            SetMainVolume(mainValue);
        }
        else
        {
            mixer.SetFloat(MIXER_MAIN, -80);
        }
        
        if (streamerActive)
        {
            SetStreamerVolume(streamerValue);
        }
        else
        {
            mixer.SetFloat(MIXER_STREAMER, -80);
        }
        
        if (voiceChatActive)
        {
            SetVoiceChatVolume(voiceChatValue);
        }
        else
        {
            mixer.SetFloat(MIXER_VOICE, -80);
        }

        // The labels start with this text rather than a device name and change only when the arrow
        // buttons are used.
        inputDeviceLabel.text = "Default System Device";
        outputDeviceLabel.text = "Default System Device";
    }

    /// <summary>
    /// Reads the three volumes and three active flags; a volume key never saved reads as 0 from
    /// PlayerPrefs.GetFloat. A flag is parsed only when it is exactly bool.TrueString or
    /// bool.FalseString, as SaveChanges writes it; any other stored value, or a key never saved,
    /// turns the channel on. Each toggle is set to match its flag.
    /// </summary>
    void LoadPlayerPrefValues()
    {
        mainValue = PlayerPrefs.GetFloat(MIXER_MAIN);
        streamerValue = PlayerPrefs.GetFloat(MIXER_STREAMER);
        voiceChatValue = PlayerPrefs.GetFloat(MIXER_VOICE);

        string m = PlayerPrefs.GetString(ACTIVE_MAIN);
        string s = PlayerPrefs.GetString(ACTIVE_STREAMER);
        string v = PlayerPrefs.GetString(ACTIVE_VOICECHAT);

        if (m != bool.TrueString && m != bool.FalseString)
        {
            mainActive = true;
            mainActiveToggle.isOn = mainActive;
        }
        else
        {
            mainActive = bool.Parse(m);
            mainActiveToggle.isOn = mainActive;
        }

        if (s != bool.TrueString && s != bool.FalseString)
        {
            streamerActive = true;
            streamerActiveToggle.isOn = streamerActive;
        }
        else
        {
            streamerActive = bool.Parse(s);
            streamerActiveToggle.isOn = streamerActive;
        }

        if (v != bool.TrueString && v != bool.FalseString)
        {
            voiceChatActive = true;
            voiceChatActiveToggle.isOn = voiceChatActive;
        }
        else
        {
            voiceChatActive = bool.Parse(v);
            voiceChatActiveToggle.isOn = voiceChatActive;
        }

    }

    /// <summary>
    /// Each step is awaited before the next, and the device lists are built only after login; until
    /// then the lists stay empty and SaveChanges switches no device.
    /// </summary>
    async void Start()
    {
        await UnityServices.InitializeAsync();
        await VivoxService.Instance.InitializeAsync();
        await VivoxService.Instance.LoginAsync();
        VivoxService.Instance.AvailableOutputDevicesChanged += Instance_AvailableOutputDevicesChanged;
        VivoxService.Instance.AvailableInputDevicesChanged += Instance_AvailableInputDevicesChanged;
        SetupOutputDevices();
        SetupInputDevices();
    }

    /// <summary>
    /// Reads the main toggle's state, locks or unlocks the slider, and either reapplies the
    /// remembered mainValue or sets the mixer to -80 without touching mainValue.
    /// </summary>
    public void EnableDisableMain()
    {
        mainActive = mainActiveToggle.isOn;
        if (mainActive)
        {
            mainSlider.mainSlider.interactable = true;
            SetMainVolume(mainValue);
        }
        else
        {
            mainSlider.mainSlider.interactable = false;
            mixer.SetFloat(MIXER_MAIN, -80);
        }
    }

    /// <summary>
    /// Same steps as EnableDisableMain, for the streamer channel.
    /// </summary>
    public void EnableDisableStreamer()
    {
        streamerActive = streamerActiveToggle.isOn;
        if (streamerActive)
        {
            streamerSlider.mainSlider.interactable = true;
            SetStreamerVolume(streamerValue);
        }
        else
        {
            streamerSlider.mainSlider.interactable = false;
            mixer.SetFloat(MIXER_STREAMER, -80);
        }
    }

    public void EnableDisableVoiceChat()
    {
        voiceChatActive = voiceChatActiveToggle.isOn;
        if (voiceChatActive)
        {
            voiceChatSlider.mainSlider.interactable = true;
            SetVoiceChatVolume(voiceChatValue);
        }
        else
        {
            voiceChatSlider.mainSlider.interactable = false;
            mixer.SetFloat(MIXER_VOICE, -80);
        }
    }

    /// <summary>
    /// The slider value goes to the mixer parameter unchanged, so the slider's range is the range
    /// of values the mixer receives.
    /// </summary>
    void SetMainVolume(float value)
    {
        mainValue = value;
        mixer.SetFloat(MIXER_MAIN, mainValue);
    }
    void SetStreamerVolume(float value)
    {
        streamerValue = value;
        mixer.SetFloat(MIXER_STREAMER, streamerValue);
    }
    void SetVoiceChatVolume(float value)
    {
        voiceChatValue = value;
        mixer.SetFloat(MIXER_VOICE, voiceChatValue);
    }

    private void Instance_AvailableOutputDevicesChanged()
    {
        SetupOutputDevices();
    }

    /// <summary>
    /// Clears and refills both the list and the selector from Vivox's current devices, so entries
    /// never pile up across device-change events.
    /// </summary>
    private void SetupOutputDevices()
    {
        outputDeviceList?.Clear();
        outputDeviceHorSelector.itemList.Clear();
        foreach (var outputDevice in VivoxService.Instance.AvailableOutputDevices)
        {
            outputDeviceList.Add(outputDevice);
            outputDeviceHorSelector.CreateNewItem(outputDevice.DeviceName);
        }
        // A choice past the end of a shrunken list starts again at the first device.
        if (_selectedOutput >= outputDeviceList.Count)
        {
            _selectedOutput = outputDeviceHorSelector.index = 0;
        }
    }

    /// <summary>
    /// Steps the choice back one and wraps: with 3 devices, index 0 goes to 2.
    /// </summary>
    public void OutputLeft()
    {
        _selectedOutput--;

        if (_selectedOutput < 0)
        {
            _selectedOutput = outputDeviceList.Count - 1;
        }

        UpdateOutputLabel();
    }

    /// <summary>
    /// Steps forward and wraps past the last device: with 3 devices, index 2 goes to 0.
    /// </summary>
    public void OutputRight()
    {
        _selectedOutput++;

        if (_selectedOutput > outputDeviceList.Count - 1)
        {
            _selectedOutput = 0;
        }

        UpdateOutputLabel();
    }

    void UpdateOutputLabel()
    {
        outputDeviceLabel.text = outputDeviceList[_selectedOutput].DeviceName.ToString();
    }

    private void Instance_AvailableInputDevicesChanged()
    {
        SetupInputDevices();
    }

    /// <summary>
    /// Input counterpart of SetupOutputDevices; _selectedInput goes back to 0 when the new list is
    /// too short for the old choice.
    /// </summary>
    private void SetupInputDevices()
    {
        inputDeviceList?.Clear();
        inputDeviceHorSelector.itemList.Clear();
        foreach (var inputDevice in VivoxService.Instance.AvailableInputDevices)
        {
            inputDeviceList.Add(inputDevice);
            inputDeviceHorSelector.CreateNewItem(inputDevice.DeviceName);
        }
        if (_selectedInput >= inputDeviceList.Count)
        {
            _selectedInput = inputDeviceHorSelector.index = 0;
        }
    }

    /// <summary>
    /// Wraps like OutputLeft, over inputDeviceList.
    /// </summary>
    public void InputLeft()
    {
        _selectedInput--;

        if (_selectedInput < 0)
        {
            _selectedInput = inputDeviceList.Count - 1;
        }

        UpdateInputLabel();
    }

    public void InputRight()
    {
        _selectedInput++;

        if (_selectedInput > inputDeviceList.Count - 1)
        {
            _selectedInput = 0;
        }

        UpdateInputLabel();
    }

    void UpdateInputLabel()
    {
        inputDeviceLabel.text = inputDeviceList[_selectedInput].DeviceName.ToString();
    }

    /// <summary>
    /// Being async void, callers do not wait for it; the device switches are awaited first, and the
    /// PlayerPrefs writes happen only after both finish.
    /// </summary>
    public async void SaveChanges()
    {
        Debug.Log($"Audio Settings Saved");
        // Devices are chosen by the selector's index, not by _selectedOutput or _selectedInput; a
        // device that vanished since the list was built, or a list not filled yet, is skipped.
        if (inputDeviceHorSelector.index < inputDeviceList.Count && VivoxService.Instance.AvailableInputDevices.Contains(inputDeviceList[inputDeviceHorSelector.index]))
        {
            await VivoxService.Instance.SetActiveInputDeviceAsync(inputDeviceList[inputDeviceHorSelector.index]);
        }

        if (outputDeviceHorSelector.index < outputDeviceList.Count && VivoxService.Instance.AvailableOutputDevices.Contains(outputDeviceList[outputDeviceHorSelector.index]))
        {
            await VivoxService.Instance.SetActiveOutputDeviceAsync(outputDeviceList[outputDeviceHorSelector.index]);
        }
        
        PlayerPrefs.SetFloat(MIXER_MAIN, mainValue);

        PlayerPrefs.SetFloat(MIXER_STREAMER, streamerValue);

        PlayerPrefs.SetFloat(MIXER_VOICE, voiceChatValue);
        
        // Flags are stored as bool.ToString text, the exact strings LoadPlayerPrefValues accepts.
        PlayerPrefs.SetString(ACTIVE_MAIN, mainActive.ToString());

        PlayerPrefs.SetString(ACTIVE_STREAMER, streamerActive.ToString());

        PlayerPrefs.SetString(ACTIVE_VOICECHAT, voiceChatActive.ToString());

    }
}
