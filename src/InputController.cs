/*
 * Reads move and look input each frame from the Player map of PlayerControls and moves this object
 * on its local X-Z plane at 5 units per second at full input; look input is kept in lookDir.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

public class InputController : MonoBehaviour
{
    private InputAction moveAction, lookAction, jumpAction;
    private Vector3 moveDir;
    private Vector2 lookDir;

    private void OnEnable()
    {
        // The player's actions, with stand-up as jump.
        PlayerControls.PlayerActions player = new PlayerControls().Player;
        (moveAction, lookAction, jumpAction) = (player.Move, player.Look, player.StandUp);
        // A fresh PlayerControls is created on each enable, and its actions must be enabled before
        // ReadValue returns input.
        moveAction.Enable();
        lookAction.Enable();
        jumpAction.Enable();
    }

    private void OnDisable()
    {
        moveAction.Disable();
        lookAction.Disable();
        jumpAction.Disable();
    }

    private void Update()
    {
        ProccessMovement();
        ProccessLook();
    }

    private void ProccessMovement()
    {
        var dir = moveAction.ReadValue<Vector2>();
        // Stick Y maps to Z: input (0, 1) over a 0.02 s frame moves 0.1 units along local Z, since
        // Translate works in self space by default.
        moveDir = new Vector3(dir.x, 0, dir.y);
        transform.Translate(moveDir * Time.deltaTime * 5);
        Debug.Log(InputSystem.onAnyButtonPress);
    }

    private void ProccessLook()
    {
        var dir = lookAction.ReadValue<Vector2>();
        lookDir = dir;
    }
}
