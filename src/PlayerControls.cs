using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions as Unity generates them: one "Player" map with keyboard-and-mouse
/// bindings. Each instance makes its own actions, so enabling them here does not enable them
/// anywhere else.
/// </summary>
public class PlayerControls
{
    public PlayerActions Player { get; } = new PlayerActions();

    public class PlayerActions
    {
        public InputAction Move { get; } = new InputAction("Move", InputActionType.Value);
        public InputAction Look { get; } = new InputAction("Look", InputActionType.Value, "<Mouse>/delta");
        public InputAction StandUp { get; } = Key("StandUp", "space");
        public InputAction SitDown { get; } = Key("SitDown", "e");
        public InputAction PerspectiveSwitch { get; } = Key("PerspectiveSwitch", "v");
        public InputAction OpenMenu { get; } = Key("OpenMenu", "escape");
        public InputAction ToggleChat { get; } = Key("ToggleChat", "t");
        public InputAction TogglePlayerList { get; } = Key("TogglePlayerList", "tab");
        public InputAction TapToSpeak { get; } = Key("TapToSpeak", "b");
        public InputAction SendMessage { get; } = Key("SendMessage", "enter");

        public PlayerActions()
        {
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
        }

        private static InputAction Key(string name, string key)
        {
            return new InputAction(name, InputActionType.Button, "<Keyboard>/" + key);
        }
    }
}
