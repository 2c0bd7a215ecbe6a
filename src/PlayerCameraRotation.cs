using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Purpose:
/// This class manages the camera rotation of the player based on the inputs provided by the player.
/// It is responsible for the player's camera while they are connected to the game server.
/// 
/// How does it work:
/// The class receives the lookDirection vector from the InputController (located on the player's game object) and allows the player to rotate the camera around the player character.
/// 
/// Who uses it:
/// Every time a player connects to the game server, this class is used to manage the camera rotation of the player.
/// </summary>
public class PlayerCameraRotation : NetworkBehaviour
{
    [SerializeField]
    private PlayerInputController InputManager;
    [SerializeField]
    private PlayerPerspectiveController Perspective;
    [SerializeField]
    private PlayerMovement PlayerMovement;
    [SerializeField]
    private PlayerInput PlayerInput;

    [SerializeField]
    private float controllerSensitivity = 100f;
    [SerializeField]
    private float mouseSensitivity = 50f;
    [SerializeField]
    private float verticalRotationLimit = 70f; // max rotation angle the vertical axis (x) can reach, in degrees

    private float currentInputSensitivity;
    private Vector2 lookDirection;

    [SerializeField]
	private Transform playerTarget;
    [Header("Third Person Camera Settings")]
    [SerializeField]
    private float followDistance = 5f;
    [SerializeField]
    private float horizontalOffset = 1.5f;
    [SerializeField]
    private float smoothFollowSpeed = 10f;
    [SerializeField]
    private float minVerticalOffset = 3f;
    [SerializeField]
    private float maxVerticalOffset = 9f;

    [SerializeField]
    private float playerHeight = 3f;

    [SerializeField]
    private LayerMask collisionLayer;
    [SerializeField]
    private float collisionRadius = 0.3f;

    private float xRotationBuffer;
    private float yRotationBuffer;

    void Start()
    {
        // The pitch starts two thirds of the way between the vertical limits, e.g. 3 + (9 - 3) *
        // 2/3 = 7 degrees with the defaults. The 2/3 is integer division applied after the
        // multiply, so the product is computed first and the result stays fractional.
        xRotationBuffer = minVerticalOffset + ((maxVerticalOffset - minVerticalOffset) * 2/3);

        // The stored sensitivity replaces the serialized mouse value, and the handler below keeps
        // it in step with later settings changes.
        mouseSensitivity = SettingsManager.LoadMouseSens();
        SettingsManager.OnSensetivityChanged += OnSensetivityChanged;
    }

    /// <summary>
    /// Removes the handler from the static event so SettingsManager holds no reference to a
    /// destroyed camera.
    /// </summary>
    public override void OnDestroy()
    {
        SettingsManager.OnSensetivityChanged -= OnSensetivityChanged;
        base.OnDestroy();
    }

    private void OnSensetivityChanged(int sens)
    {
        mouseSensitivity = sens;
    }

    void Update()
    {
        // Only the owning client reads input and moves its own cameras; other copies of the player
        // leave theirs untouched.
        if (!IsOwner) return;

        HandleCameraRotation();
    }

    /// <summary>
    /// Puts the third-person camera at head height on the target so the smoothed follow starts near
    /// the player rather than at wherever it was left.
    /// </summary>
    public void ForceThirdPersonCamera()
    {
        Perspective.ThirdPersonCam.transform.position = playerTarget.position + (Vector3.up * playerHeight);
    }

    private void HandleCameraRotation()
    {
        if (Perspective.IsFirstPerson)
        {
            FirstPersonControls();
        } else
        {
            ThirdPersonControls();
        }
    }

    private void FirstPersonControls()
    {
        lookDirection = InputManager.GetLookDirection();
        // The scheme name must match the control scheme in the input actions asset exactly; any
        // other scheme gets the controller sensitivity.
        currentInputSensitivity = PlayerInput.currentControlScheme == "Keyboard&Mouse" ? // apply input sensitivity depending on input device
            mouseSensitivity : controllerSensitivity;

        float horizontalRotation = lookDirection.x * currentInputSensitivity * Time.deltaTime;
        float verticalRotation = lookDirection.y * currentInputSensitivity * Time.deltaTime;

        // Pitch is clamped to plus or minus verticalRotationLimit, e.g. -70 to 70 degrees, so the
        // first-person view cannot flip over.
        xRotationBuffer -= verticalRotation;
        xRotationBuffer = Mathf.Clamp(xRotationBuffer, -verticalRotationLimit, verticalRotationLimit);

        yRotationBuffer += horizontalRotation;

        Perspective.FirstPersonCam.transform.localRotation = Quaternion.Euler(xRotationBuffer, 0, 0);
        // Yaw turns the whole player target, not just the camera, so first-person movement follows
        // the view direction.
        playerTarget.rotation *= Quaternion.Euler(0f, horizontalRotation, 0f);
    }

    /// <summary>
    /// Orbits the camera on a sphere around the player using yaw from yRotationBuffer and pitch
    /// from xRotationBuffer. Pitch here is clamped to the vertical offset range instead of the
    /// first-person limit, so the buffer is shared across modes but held to a different range.
    /// </summary>
    private void ThirdPersonControls()
    {
        lookDirection = InputManager.GetLookDirection();
        currentInputSensitivity = PlayerInput.currentControlScheme == "Keyboard&Mouse" ?
            mouseSensitivity : controllerSensitivity;

        yRotationBuffer += lookDirection.x * currentInputSensitivity * Time.deltaTime;
        xRotationBuffer -= lookDirection.y * currentInputSensitivity * Time.deltaTime;
        // With the defaults pitch stays between 3 and 9 degrees, so at followDistance 5 the camera
        // sits about 0.26 to 0.78 above the target and about 4.9 behind it.
        xRotationBuffer = Mathf.Clamp(xRotationBuffer, minVerticalOffset, maxVerticalOffset);

        // Calculate rotation independent offset
        Vector3 rotationIndependentTarget = new Vector3(
            0f,
            Mathf.Sin(xRotationBuffer * Mathf.Deg2Rad) * followDistance, // Vertical offset
            -Mathf.Cos(xRotationBuffer * Mathf.Deg2Rad) * followDistance // Backward offset
        );

        Vector3 endDirection = (playerTarget.position + Quaternion.Euler(0, yRotationBuffer, 0) * rotationIndependentTarget + playerTarget.right * horizontalOffset - playerTarget.position).normalized;
        float clampedDistance = followDistance;

        RaycastHit hit;
        // Casts from head height toward the desired camera spot; if geometry on collisionLayer is
        // hit within followDistance, the camera is pulled in to the hit distance so it does not
        // clip through walls.
        if (Physics.SphereCast(playerTarget.position + Vector3.up * playerHeight + playerTarget.right * horizontalOffset, collisionRadius, endDirection, out hit, followDistance, collisionLayer))
        {
            clampedDistance = hit.distance;
        }

        Vector3 newPosition = playerTarget.position + (Quaternion.Euler(0, yRotationBuffer, 0) * new Vector3(0f, Mathf.Sin(xRotationBuffer * Mathf.Deg2Rad) * clampedDistance, -Mathf.Cos(xRotationBuffer * Mathf.Deg2Rad) * clampedDistance)) + playerTarget.right * horizontalOffset;
        
        // smoothly rotate camera around player character using the spherical coordinates
        Perspective.ThirdPersonCam.transform.position = Vector3.Lerp(
            Perspective.ThirdPersonCam.transform.position, newPosition, Time.deltaTime * smoothFollowSpeed
        );

        // Make the camera look at the player
        Perspective.ThirdPersonCam.transform.LookAt(playerTarget.position + Vector3.up * playerHeight + playerTarget.right * horizontalOffset);
    }
}
