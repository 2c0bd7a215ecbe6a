/*
 * Records the kind of input device most recently added or reconnected, using the Input System's
 * device-change event while enabled. Keyboard and mouse are checked before gamepads and XR
 * controllers; other device types and removals leave the mode unchanged. The mode is only stored
 * and logged.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XR;

public class InputManager : MonoBehaviour
{

    [SerializeField]
    public enum InputMode
    {
        KeyboardMouse,
        Controller,
        Xr
    }

    private InputMode currentInputMode;

    /// <summary>
    /// Pairing this subscription with the one in OnDisable keeps the static event from calling a
    /// disabled or destroyed component.
    /// </summary>
    private void OnEnable()
    {
        InputSystem.onDeviceChange += OnDeviceChange;
    }

    private void OnDisable()
    {
        InputSystem.onDeviceChange -= OnDeviceChange;
    }

    private void OnDeviceChange(InputDevice _device, InputDeviceChange _change)
    {
        if (_change == InputDeviceChange.Added || _change == InputDeviceChange.Reconnected)
        {
            if (_device is Keyboard || _device is Mouse)
            {
                SwitchInputMode(InputMode.KeyboardMouse);
            }
            else if (_device is Gamepad)
            {
                SwitchInputMode(InputMode.Controller);
            }
            else if (_device is XRController)
            {
                SwitchInputMode(InputMode.Xr);
            }
        }
    }

    private void SwitchInputMode(InputMode _mode)
    {
        currentInputMode = _mode;
        Debug.Log($"Switched to {_mode} mode.");
    }
}
