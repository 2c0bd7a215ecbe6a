// Stand-in for Unity Vivox voice chat: channels, participants and sound devices kept in memory; the host feeds devices and voice activity.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Unity.Services.Vivox
{
    public enum ChatCapability
    {
        TextAndAudio
    }

    /// <summary>
    /// Vivox also offers None, LinearByDistance and ExponentialByDistance.
    /// </summary>
    public enum AudioFadeModel
    {
        InverseByDistance,
    }

    /// <summary>
    /// Vivox also has All, which transmits into every joined channel.
    /// </summary>
    public enum TransmissionMode
    {
        None,
        Single,
    }

    public class LoginOptions
    {
        public string DisplayName { get; set; }
        public bool EnableTTS { get; set; }
    }

    public class Channel3DProperties
    {
        /// <summary>
        /// All four arguments are dropped; Vivox keeps them to set how far voices carry and how
        /// they fade.
        /// </summary>
        public Channel3DProperties(int audibleDistance, int conversationalDistance, float audioFadeIntensityByDistanceaudio, AudioFadeModel audioFadeModel)
        {
        }
    }

    public class VivoxInputDevice
    {
        public string DeviceName { get; }

        internal VivoxInputDevice(string name)
        {
            DeviceName = name;
        }
    }

    public class VivoxOutputDevice
    {
        public string DeviceName { get; }

        internal VivoxOutputDevice(string name)
        {
            DeviceName = name;
        }
    }

    public class VivoxParticipant
    {
        public string DisplayName { get; }
        public string ChannelName { get; }
        public bool IsSelf { get; }
        public bool IsMuted { get; private set; }
        public bool SpeechDetected { get; private set; }
        public double AudioEnergy { get; private set; }

        public event Action ParticipantMuteStateChanged;
        public event Action ParticipantSpeechDetected;

        internal VivoxParticipant(string displayName, string channelName, bool isSelf)
        {
            DisplayName = displayName;
            ChannelName = channelName;
            IsSelf = isSelf;
        }

        // Host hooks: the microphone and the voice server report through these.
        public void SetSpeech(bool detected)
        {
            SpeechDetected = detected;
            ParticipantSpeechDetected?.Invoke();
        }

        public void SetMuted(bool muted)
        {
            IsMuted = muted;
            ParticipantMuteStateChanged?.Invoke();
        }

        public void SetAudioEnergy(double energy)
        {
            // No event is raised, unlike Vivox, whose participant raises
            // ParticipantAudioEnergyChanged.
            AudioEnergy = energy;
        }
    }

    public class VivoxService
    {
        public static VivoxService Instance { get; } = new VivoxService();

        bool initialized;
        string displayName;
        readonly Dictionary<string, ReadOnlyCollection<VivoxParticipant>> channels = new Dictionary<string, ReadOnlyCollection<VivoxParticipant>>();
        List<VivoxInputDevice> inputDevices = new List<VivoxInputDevice>();
        List<VivoxOutputDevice> outputDevices = new List<VivoxOutputDevice>();

        public bool IsLoggedIn { get; private set; }
        public TransmissionMode TransmissionMode { get; private set; }
        public IReadOnlyDictionary<string, ReadOnlyCollection<VivoxParticipant>> ActiveChannels => channels;
        public ReadOnlyCollection<VivoxInputDevice> AvailableInputDevices => inputDevices.AsReadOnly();
        public ReadOnlyCollection<VivoxOutputDevice> AvailableOutputDevices => outputDevices.AsReadOnly();
        public VivoxInputDevice ActiveInputDevice { get; private set; }
        public VivoxOutputDevice ActiveOutputDevice { get; private set; }

        public event Action<VivoxParticipant> ParticipantAddedToChannel;
        public event Action<VivoxParticipant> ParticipantRemovedFromChannel;
        public event Action AvailableInputDevicesChanged;
        public event Action AvailableOutputDevicesChanged;

        public async Task InitializeAsync()
        {
            await Task.Yield();
            initialized = true;
        }

        public async Task LoginAsync(LoginOptions options = null)
        {
            await Task.Yield();
            if (!initialized)
            {
                throw new InvalidOperationException("Vivox is not initialized; call InitializeAsync first.");
            }
            // A second login keeps the session; it only changes the display name when one is given.
            if (options != null)
            {
                displayName = options.DisplayName;
            }
            if (!IsLoggedIn)
            {
                IsLoggedIn = true;
            }
        }

        /// <summary>
        /// Capability and 3D properties are ignored, so all three joins make the same kind of
        /// channel; in Vivox an echo channel plays the user's own voice back and a positional one
        /// fades others by distance.
        /// </summary>
        public Task JoinPositionalChannelAsync(string channelName, ChatCapability capability, Channel3DProperties properties)
        {
            return JoinAsync(channelName);
        }

        public Task JoinEchoChannelAsync(string channelName, ChatCapability capability)
        {
            return JoinAsync(channelName);
        }

        public Task JoinGroupChannelAsync(string channelName, ChatCapability capability)
        {
            return JoinAsync(channelName);
        }

        public async Task LeaveChannelAsync(string channelName)
        {
            await Task.Yield();
            if (channelName == null || !channels.TryGetValue(channelName, out ReadOnlyCollection<VivoxParticipant> participants))
            {
                return;
            }
            channels.Remove(channelName);
            foreach (var participant in participants)
            {
                ParticipantRemovedFromChannel?.Invoke(participant);
            }
        }

        public async Task SetChannelTransmissionModeAsync(TransmissionMode mode, string channelName = null)
        {
            await Task.Yield();
            // The channel name is ignored; in Vivox, Single transmits only into the named channel.
            TransmissionMode = mode;
        }

        public async Task SetActiveInputDeviceAsync(VivoxInputDevice device)
        {
            await Task.Yield();
            ActiveInputDevice = device;
        }

        public async Task SetActiveOutputDeviceAsync(VivoxOutputDevice device)
        {
            await Task.Yield();
            ActiveOutputDevice = device;
        }

        // Host hook: the machine's sound devices. Devices whose names stay keep their objects.
        public void SetDevices(IEnumerable<string> inputNames, IEnumerable<string> outputNames)
        {
            var oldInputs = inputDevices;
            var oldOutputs = outputDevices;
            inputDevices = (inputNames ?? Enumerable.Empty<string>())
                .Select(n => oldInputs.FirstOrDefault(d => d.DeviceName == n) ?? new VivoxInputDevice(n)).ToList();
            outputDevices = (outputNames ?? Enumerable.Empty<string>())
                .Select(n => oldOutputs.FirstOrDefault(d => d.DeviceName == n) ?? new VivoxOutputDevice(n)).ToList();
            if (ActiveInputDevice != null && !inputDevices.Contains(ActiveInputDevice))
            {
                ActiveInputDevice = null;
            }
            if (ActiveOutputDevice != null && !outputDevices.Contains(ActiveOutputDevice))
            {
                ActiveOutputDevice = null;
            }
            AvailableInputDevicesChanged?.Invoke();
            AvailableOutputDevicesChanged?.Invoke();
        }

        public static void Reset()
        {
            var s = Instance;
            s.initialized = false;
            s.IsLoggedIn = false;
            s.displayName = null;
            s.TransmissionMode = TransmissionMode.None;
            s.channels.Clear();
            s.inputDevices = new List<VivoxInputDevice>();
            s.outputDevices = new List<VivoxOutputDevice>();
            s.ActiveInputDevice = null;
            s.ActiveOutputDevice = null;
            s.ParticipantAddedToChannel = null;
            s.ParticipantRemovedFromChannel = null;
            s.AvailableInputDevicesChanged = null;
            s.AvailableOutputDevicesChanged = null;
        }

        async Task JoinAsync(string channelName)
        {
            await Task.Yield();
            if (!IsLoggedIn)
            {
                throw new InvalidOperationException("Vivox is not logged in; call LoginAsync first.");
            }
            if (channels.ContainsKey(channelName))
            {
                return;
            }
            var self = new VivoxParticipant(displayName, channelName, true);
            channels[channelName] = new List<VivoxParticipant> { self }.AsReadOnly();
            ParticipantAddedToChannel?.Invoke(self);
        }

        /// <summary>Host hook: another player joins a channel this client is in, as the voice server reports it.</summary>
        public VivoxParticipant AddRemoteParticipant(string channelName, string displayName)
        {
            var other = new VivoxParticipant(displayName, channelName, false);
            channels[channelName] = new List<VivoxParticipant>(channels[channelName]) { other }.AsReadOnly();
            ParticipantAddedToChannel?.Invoke(other);
            return other;
        }
    }
}
