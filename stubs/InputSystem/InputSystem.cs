// Stand-in for Unity's Input System package: devices, controls, actions and PlayerInput; the host presses keys and moves the mouse.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange { Added, Removed, Disconnected, Reconnected, Enabled, Disabled, UsageChanged, ConfigurationChanged, SoftReset, HardReset }

    public enum InputActionType { Value, Button, PassThrough }

    public static class InputSystem
    {
        internal static readonly List<InputDevice> devices = new List<InputDevice>();
        static InputDevice lastUsed;

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        /// <summary>Only printed by its caller.</summary>
        public static object onAnyButtonPress => "InputSystem.onAnyButtonPress";

        static InputSystem() => Reset();

        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            devices.Add(device);
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        /// <summary>Host: removes every device and gives the machine back its own keyboard and mouse (no device-change events).</summary>
        public static void Reset()
        {
            devices.Clear();
            lastUsed = null;
            devices.Add(new Keyboard());
            devices.Add(new Mouse());
        }

        internal static T Current<T>() where T : InputDevice => devices.OfType<T>().LastOrDefault();

        /// <summary>The device whose control changed last; before any input, the current keyboard.</summary>
        internal static InputDevice LastUsed
        {
            get => lastUsed != null && devices.Contains(lastUsed) ? lastUsed : Keyboard.current;
            set => lastUsed = value;
        }
    }

    public class InputDevice
    {
        internal readonly Dictionary<string, InputControl> controls = new Dictionary<string, InputControl>();

        public string name => GetType().Name;

        internal T Add<T>(T control) where T : InputControl
        {
            controls[control.name] = control;
            return control;
        }
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current => InputSystem.Current<Keyboard>();

        public Keyboard()
        {
            foreach (string key in new[] { "w", "a", "s", "d", "space", "e", "v", "escape", "t", "tab", "b", "enter" })
                Add(new KeyControl(this, key));
        }

        /// <summary>A key by its control name, e.g. "space".</summary>
        public KeyControl this[string key] => (KeyControl)controls[key];
        public KeyControl enterKey => this["enter"];
    }

    public class Mouse : InputDevice
    {
        public static Mouse current => InputSystem.Current<Mouse>();

        public Vector2Control delta { get; }

        public Mouse() { delta = Add(new Vector2Control(this, "delta")); }

        /// <summary>Host: the user moves the mouse by this much during the next frame.</summary>
        public void Move(Vector2 by) => delta.Set(by);
    }

    public class Gamepad : InputDevice
    {
    }

    public class InputControl
    {
        internal readonly string name;

        public InputDevice device { get; }

        internal InputControl(InputDevice device, string name)
        {
            this.device = device;
            this.name = name;
        }

        internal static string DisplayName(string control) => char.ToUpperInvariant(control[0]) + control.Substring(1);
    }

    public class ButtonControl : InputControl
    {
        bool held;
        int changedFrame = -1;

        internal ButtonControl(InputDevice device, string name) : base(device, name) { }

        public bool isPressed => Time.frameCount >= changedFrame ? held : !held;
        public bool wasPressedThisFrame => held && changedFrame == Time.frameCount;
        public float ReadValue() => isPressed ? 1f : 0f;

        /// <summary>Host: the user presses the button; it is down from the next frame.</summary>
        public void Press() => Set(true);

        /// <summary>Host: the user lets go of the button; it is up from the next frame.</summary>
        public void Release() => Set(false);

        void Set(bool down)
        {
            if (held == down) return;
            held = down;
            changedFrame = Time.frameCount + 1;
            InputSystem.LastUsed = device;
        }
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl(InputDevice device, string name) : base(device, name) { }
    }

    /// <summary>A per-frame delta: its value lasts the one frame it was set for.</summary>
    public class Vector2Control : InputControl
    {
        Vector2 value;
        int frame = -1;

        internal Vector2Control(InputDevice device, string name) : base(device, name) { }

        public Vector2 ReadValue() => frame == Time.frameCount ? value : Vector2.zero;

        internal void Set(Vector2 by)
        {
            value = frame == Time.frameCount + 1 ? value + by : by;
            frame = Time.frameCount + 1;
            InputSystem.LastUsed = device;
        }
    }

    public struct InputBinding
    {
        [Flags]
        public enum DisplayStringOptions { DontUseShortDisplayNames = 1, DontOmitDevice = 2, DontIncludeInteractions = 4, IgnoreBindingOverrides = 8 }
    }

    /// <summary>An action with bindings by path ("&lt;Keyboard&gt;/space", "&lt;Mouse&gt;/delta") and 2D vector composites, resolved against the current devices.</summary>
    public class InputAction
    {
        static readonly string[] compositeParts = { "Up", "Left", "Down", "Right" };
        static readonly Vector2[] compositeDirections = { new Vector2(0, 1), new Vector2(-1, 0), new Vector2(0, -1), new Vector2(1, 0) };

        // part is the composite part name ("Up"...), or null for a plain binding.
        readonly List<(string part, string path)> bindings = new List<(string, string)>();

        public bool enabled { get; private set; }

        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            if (binding != null) AddBinding(binding);
        }

        public void AddBinding(string path) => bindings.Add((null, path));

        /// <summary>Only "2DVector" composites, with parts Up, Down, Left and Right.</summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        public class CompositeSyntax
        {
            readonly InputAction action;
            internal CompositeSyntax(InputAction action) { this.action = action; }

            public CompositeSyntax With(string part, string path)
            {
                action.bindings.Add((part, path));
                return this;
            }
        }

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!enabled) return default;
            object value = typeof(TValue) == typeof(Vector2) ? ReadVector() : (object)Controls().Select(c => c.control is ButtonControl b ? b.ReadValue() : 0f).DefaultIfEmpty().Max();
            return (TValue)value;
        }

        public bool IsPressed() => enabled && Controls().Any(c => c.control is ButtonControl b ? b.isPressed : ((Vector2Control)c.control).ReadValue() != Vector2.zero);

        public bool triggered => enabled && Controls().Any(c => c.control is ButtonControl b && b.wasPressedThisFrame);
        public bool WasPerformedThisFrame() => triggered;

        public string GetBindingDisplayString(InputBinding.DisplayStringOptions options = default)
        {
            string Show(string path)
            {
                string[] parts = path.Split('/');
                string shown = InputControl.DisplayName(parts[1]);
                return (options & InputBinding.DisplayStringOptions.DontOmitDevice) != 0 ? $"{shown} [{parts[0].Trim('<', '>')}]" : shown;
            }
            var shownBindings = bindings.Where(b => b.part == null).Select(b => Show(b.path)).ToList();
            if (bindings.Any(b => b.part != null))
                shownBindings.Add(string.Join("/", compositeParts.SelectMany(p => bindings.Where(b => b.part == p)).Select(b => Show(b.path))));
            return string.Join(" | ", shownBindings);
        }

        Vector2 ReadVector()
        {
            Vector2 sum = Vector2.zero, direction = Vector2.zero;
            foreach (var (part, control) in Controls())
            {
                if (control is Vector2Control v) sum += v.ReadValue();
                else if (part != null) direction += compositeDirections[Array.IndexOf(compositeParts, part)] * ((ButtonControl)control).ReadValue();
            }
            // Digital composites are normalized, so a diagonal is as fast as a straight line.
            return sum + direction.normalized;
        }

        IEnumerable<(string part, InputControl control)> Controls()
        {
            foreach (var (part, path) in bindings)
            {
                string[] parts = path.Split('/');
                foreach (InputDevice device in InputSystem.devices)
                    if (device.name == parts[0].Trim('<', '>') && device.controls.TryGetValue(parts[1], out InputControl control))
                        yield return (part, control);
            }
        }
    }

    /// <summary>The player's input component; only the control scheme in use is kept.</summary>
    public class PlayerInput : MonoBehaviour
    {
        public string currentControlScheme =>
            InputSystem.LastUsed is Gamepad ? "Gamepad" :
            InputSystem.LastUsed is Keyboard || InputSystem.LastUsed is Mouse ? "Keyboard&Mouse" : null;
    }
}

namespace UnityEngine.InputSystem.XR
{
    public class XRController : InputDevice { }
}
