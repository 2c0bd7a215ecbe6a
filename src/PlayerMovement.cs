/*
 * Drives the owning client's character. Each frame it reads input from PlayerInputController, then
 * stands up, jumps or moves relative to whichever camera PlayerPerspectiveController has active,
 * and updates the animator flags. Seating state lives both in isSeated here and in the input
 * controller, and OnPlayerSitDown and OnPlayerStandUp update both together. On spawn, a coroutine
 * seats the player at the lobby spawn point unless a host-migration snapshot has already restored
 * them standing.
 */
using System.Collections;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

/// <summary>
/// Purpose:
/// This class is used to manage the movement of the player.
/// It is responsible for the player's movement while they are connected to the game server.
/// 
/// How does it work:
/// This class listens to the InputProvider class and updates the player's position accordingly.
/// 
/// Who uses it:
/// Every time a player connects to the game server, this class is used to manage the movement of the player.
/// </summary>
public class PlayerMovement : NetworkBehaviour
{
    [SerializeField]
    private PlayerInputController InputManager;
    [SerializeField]
    private PlayerPerspectiveController Perspective;
    [SerializeField]
    private PlayerCameraRotation CameraRotation;
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private NetworkAnimator netAnim;
    [SerializeField]
    private Rigidbody rb;

    public bool IsSeated { get { return isSeated; } }

    [SerializeField] 
    private float MoveSpeed = 5f; // speed the player moves at
    [SerializeField] 
    private float jumpForce = 50f; // jump strength

    [SerializeField] 
    private Vector3 seatingPos = new Vector3(0, -0.6f, 0.6f); // Position the player is placed in when sat down
    [SerializeField] 
    private Vector3 chairOffset = new Vector3(0, 0, 0.15f);

    /// <summary>
    /// Starts true because Start seats the player right away; moving or pressing the stand-up
    /// action clears it.
    /// </summary>
    private bool isSeated = true;
    private bool isGrounded = true;
    private bool isReloadedSnapshot = false;

    private Vector2 moveDirection;
    /// <summary>
    /// A sit-down press seen in Update, handed to the seat triggers of the next physics step, as a
    /// frame may run no physics step.
    /// </summary>
    private bool sitDownQueued, sitDownCarried;

    void Start()
    {
        if (!IsOwner) return;

        OnPlayerSitDown();

        StartCoroutine(WaitAndSeatPlayer());
    }

    void Update()
    {

        if (!IsOwner) return;
        // OR-ing keeps a press from any Update since the last physics step until FixedUpdate hands
        // it on.
        sitDownQueued |= InputManager.IsSitDownPressed();
        HandleJump();
        HandleMovement();
        ControlMapFall();
    }

    /// <summary>
    /// The queued press becomes visible to this step's OnTriggerStay calls, and the queue restarts
    /// empty, so each press counts for one step only.
    /// </summary>
    void FixedUpdate()
    {
        (sitDownCarried, sitDownQueued) = (sitDownQueued, false);
    }

    void HandleJump()
    { 
        if (InputManager.IsStandUpPressed())
        {
            // The same action stands a seated player up or makes a standing player jump, so a
            // seated player needs two presses to jump.
            if (isSeated) 
            {
                OnPlayerStandUp();
            } else
            {
                Jump();
            }

        }

    }

    void HandleMovement()
    {
        anim.SetBool("isGrounded", isGrounded);
        anim.SetBool("isSeated", isSeated);
        // moveDirection is refreshed only after these flags are set, so isMoving reflects the
        // previous frame's input.
        anim.SetBool("isMoving", moveDirection.x != 0 || moveDirection.y != 0);

        if (Perspective.IsFirstPerson)
        {
            FirstPersonMovement();
        } else
        {
            ThirdPersonMovement();
        }
    }

    void ControlMapFall()
    {
        if (!IsOwner) return;

        if (transform.position.y < 0f)
        {
            // Any drop below y = 0 sends the player to a fixed point and zeroes velocity so the
            // fall speed does not carry over.
            transform.position = new Vector3(4.6854944f, 149.727f, -16.98f);
            rb.velocity = Vector3.zero;
        }
    }

    void FirstPersonMovement()
    {
        moveDirection = InputManager.GetMoveDirection();
        if (InputManager.IsMovePressed())
        {
            if (isSeated)
            {
                OnPlayerStandUp();
            }

            Vector3 move = new Vector3(moveDirection.x, 0, moveDirection.y);
            // The input is not normalised, so a partial stick tilt moves the player more slowly.
            transform.position += transform.TransformDirection(move) * Time.deltaTime * MoveSpeed;
        }

    }
    void ThirdPersonMovement()
    {
        moveDirection = InputManager.GetMoveDirection();
        if (InputManager.IsMovePressed())
        {
            if (isSeated)
            {
                OnPlayerStandUp();
            }

            Vector3 move = (Perspective.ThirdPersonCam.transform.forward * moveDirection.y + 
                Perspective.ThirdPersonCam.transform.right * moveDirection.x);

            // Flattening and normalising keep the speed at MoveSpeed whatever the camera pitch or
            // stick tilt; the character then faces the walk direction.
            move.y = 0;
            transform.position += move.normalized * Time.deltaTime * MoveSpeed;

            transform.forward = move.normalized;

        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (!IsOwner) return;
    }

    public void OnTriggerStay(Collider other)
    {
        if (!IsOwner) return;
        // A press carried from Update, or one read directly here, seats the player on the trigger
        // they are standing in.
        if (sitDownCarried || InputManager.IsSitDownPressed())
        {
            Debug.Log("SeatName" + other.gameObject.name);
            Debug.Log("SeatPosition = " + other.gameObject.transform.position.ToString());
            Debug.Log("SeatRotation = " + other.gameObject.transform.rotation.ToString());
            Vector3 offSetPos = seatingPos + chairOffset;

            // Kinematic stops physics from moving the seated player; OnPlayerStandUp turns it off.
            // With the defaults the offset is (0,-0.6,0.6)+(0,0,0.15) = (0,-0.6,0.75).
            rb.isKinematic = true;

            transform.position = other.transform.position + offSetPos;
            transform.rotation = other.transform.rotation;
            OnPlayerSitDown();
        }   
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (!IsOwner) return;
        if (collision.gameObject.CompareTag("Ground"))
        {
            isGrounded = true;
        }
    }
    
    [ClientRpc]
    public void ReloadPositionSnapshotClientRpc(Vector3 _position, Quaternion _rotation)
    {
		transform.position = _position;
		transform.rotation = _rotation;

		// Tells WaitAndSeatPlayer to leave the player standing at this restored pose.
		isReloadedSnapshot = true;

		// A failure is only logged, so the restored pose set above is kept.
		try
		{
			OnPlayerStandUp();
		}
		catch (System.Exception ex)
		{
			Debug.LogWarning(ex);
		}
    }
    
    public override void OnNetworkDespawn()
    {

        HostMigrationHelper.Instance.SavePlayerObject(
            networkObjectId: NetworkObjectId, 
            pos: transform.position,
            rot: transform.rotation
        );

        base.OnNetworkDespawn();
    }

    private void OnPlayerStandUp()
    {
        rb.isKinematic = false;

        InputManager.PlayerStandUp();
		isSeated = false;
	}

    private void OnPlayerSitDown()
    {
        InputManager.PlayerSitDown();
        isSeated = true;
    }

    private void Jump()
    {
        if (isGrounded)
        { 
            AnimationEventJump();
            isGrounded = false;
        }
    }

    void AnimationEventJump()
    {
        rb.mass = 67;

        // With the default jumpForce of 50 the impulse is 500, which on a mass of 67 gives an
        // upward velocity gain of about 7.5 units per second.
        rb.AddForce(Vector3.up * jumpForce * 10, ForceMode.Impulse); // apply jump force
    }

    private IEnumerator WaitAndSeatPlayer()
    {
        // The coroutine waits for the spawner, then one more second, before reading the spawn
        // point; if there is none, the player stays where they spawned.
        yield return new WaitUntil(() => lobbySpawner.Instance != null);
        Debug.Log("[PlayerMovement] Searching for LobbySpawner");

        lobbySpawner spawner = lobbySpawner.Instance;
        Debug.Log("[PlayerMovement] Found lobbySpawner instance: " + spawner);

        yield return new WaitForSeconds(1f);

        if (spawner != null && spawner.getUserSpawnpoint() != null)
        {
            Debug.Log("[PlayerMovement] Found a lobbySpawner instance, putting player in seat");

            var spawnPoint = spawner.getUserSpawnpoint();

            if (!isReloadedSnapshot) // when player is seated NOT through a reloaded snapshot
            {
                rb.isKinematic = true;

                Vector3 offSetPos = seatingPos + chairOffset;

                Debug.Log("Sitting " + offSetPos);
				transform.position = spawnPoint.position + offSetPos;
                transform.rotation = spawnPoint.rotation;
                OnPlayerSitDown();
            }
            else // when player is restored through a reloaded snapshot they should be standing
            {
                OnPlayerStandUp();
            }

            // Places the third-person camera above the player so that the Lerp in
            // PlayerCameraRotation starts from there.
            CameraRotation.ForceThirdPersonCamera();
        } else
        { 
            Debug.Log("[PlayerMovement] Didn't find a lobbySpawner instance");
        }
    }
}
