using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Purpose:
/// This class is used to manage the input of the player and send it to the InputProvider, which then informs all the classes that listen to the InputProvider.
/// It is responsible for the player's input while they are connected to the game server.
/// 
/// How does it work:
/// It uses the PlayerControls class to find input actions and provides them to the InputProvider class, which then informs all the classes that listen to the InputProvider (e.g. PlayerController, CameraRotation).
/// 
/// Who uses it:
/// Every time a player connects to the game server, this class is used to manage the input of the player.
/// </summary>
public class PlayerInputController : NetworkBehaviour
{
    private PlayerControls playerControls;

    private InputAction move;
    private InputAction look;
    private InputAction standUp;
    private InputAction perspectiveSwitch;
    private InputAction openMenu;
    private InputAction toggleChat;
    private InputAction togglePlayerList;
	private InputAction sitDown;

    /// <summary>
    /// Set by the sit and stand calls below; nothing in this class reads it.
    /// </summary>
    private bool isSeated = false;

	void Start()
	{
        Debug.Log($"[PlayerInputController] Initializing {IsOwner}");

        // Input actions are created and enabled only on the owner; on other clients the action
        // fields stay null, so the getters below must be called only by the owner.
        if (!IsOwner) return;

        Initialize();

        move.Enable();
        look.Enable();
        standUp.Enable();
        perspectiveSwitch.Enable();
        openMenu.Enable();
        toggleChat.Enable();
        togglePlayerList.Enable();
		sitDown.Enable();
	}

    /// <summary>
    /// Uses the same owner check as Start, because on non-owners the actions were never created.
    /// </summary>
    private void OnDisable()
    {
        if (!IsOwner) return;

        // Disable the input actions
        move.Disable();
        look.Disable();
        standUp.Disable();
        perspectiveSwitch.Disable();
        openMenu.Disable();
        togglePlayerList.Disable();
        sitDown.Disable();
        toggleChat.Disable();
    }

	private void Initialize()
	{
        playerControls = new PlayerControls();

        move = playerControls.Player.Move;
        look = playerControls.Player.Look;
        standUp = playerControls.Player.StandUp;
        perspectiveSwitch = playerControls.Player.PerspectiveSwitch;
        openMenu = playerControls.Player.OpenMenu;
        toggleChat = playerControls.Player.ToggleChat;
        togglePlayerList = playerControls.Player.TogglePlayerList;
        sitDown = playerControls.Player.SitDown;
        Debug.Log("[PlayerInputController] Initialized");
    }

    /// <summary>
    /// Re-enables sitting so the next seat trigger can work; standUp stays enabled and is then used
    /// for jumping.
    /// </summary>
    public void PlayerStandUp()
    {
		move.Enable();
		isSeated = false;
		sitDown.Enable();
    }

    /// <summary>
    /// Sitting is disabled while seated so repeated presses cannot snap the player into another
    /// seat.
    /// </summary>
    public void PlayerSitDown()
    {
		standUp.Enable();
		move.Enable();

		sitDown.Disable();
		isSeated = true;
    }

    /// <summary>
    /// Used while a menu, chat or list is open. move, look, stand-up, sitDown and perspective are
    /// all switched back on by UnFreeze.
    /// </summary>
    public void Freeze()
    {
        move.Disable();
        look.Disable();
        standUp.Disable();
        sitDown.Disable();
        perspectiveSwitch.Disable();
	}
    public void UnFreeze()
    {
        move.Enable();
        look.Enable();
        standUp.Enable();
        sitDown.Enable();
        perspectiveSwitch.Enable();
	}

    public Vector2 GetMoveDirection()
    {
        return move.ReadValue<Vector2>();
    }

    public Vector2 GetLookDirection()
    {
        return look.ReadValue<Vector2>();
    }

    /// <summary>
    /// triggered is true only during the frame the action fired, so these must be polled from
    /// Update every frame.
    /// </summary>
    public bool IsStandUpPressed()
    {
        return standUp.triggered;
    }

    public bool IsSitDownPressed()
    {
        return sitDown.triggered;
    }

    public bool IsPerspectiveSwitchPressed()
    {
        return perspectiveSwitch.triggered;
    }

    public bool IsOpenMenuPressed()
    {
        return openMenu.triggered;
	}

	public bool IsToggleChatPressed()
	{
		return toggleChat.triggered;
	}

    public bool IsTogglePlayerListPressed()
    {
        return togglePlayerList.triggered;
    }

	public bool IsMovePressed()
    {
        return move.IsPressed();
    }
}
