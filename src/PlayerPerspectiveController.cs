using Unity.Netcode;
using UMA.CharacterSystem;
using UnityEngine;

/// <summary>
/// Purpose:
/// This class manages the player's perspective (first or third person) and allows the player to switch between them.
/// It is responsible for the player's perspective while they are connected to the game server.
/// 
/// How does it work:
/// It uses the InputProvider class to listen for input events and switch between first and third person cameras accordingly.
/// When the player switches perspectives, it updates the state of the player's perspective in the game.
/// 
/// Who uses it:
/// Every time a player connects to the game server, this class is used to manage their perspective.
/// </summary>
public class PlayerPerspectiveController : NetworkBehaviour
{
    [SerializeField]
    private PlayerInputController InputManager;

    [SerializeField]
    private DynamicCharacterAvatar avatar;

    [Header("Cameras")]
    public GameObject FirstPersonCam;
    public GameObject ThirdPersonCam;

    /// <summary>
    /// Players start in third person; Start applies this so cameras and avatar visibility agree
    /// with the flag.
    /// </summary>
    private bool isFirstPerson = false;

    float defaultcontrollerSens = 0f;
    public bool IsFirstPerson { get { return isFirstPerson; } }
    void Start()
    {
        if (!IsOwner) return;

        if (isFirstPerson)
        {
            Switch2FirstPerson();
        } else
        {
            Switch2ThirdPerson();
        }   
    }

    void Update()
    {
        if (!IsOwner) return;

        HandlePerspective();
    }

    void HandlePerspective() {
        if (InputManager.IsPerspectiveSwitchPressed())
        {
            // switch between first and third person cameras
            if (isFirstPerson)
            {
                Switch2ThirdPerson();
            } else
            {
                Switch2FirstPerson();
			}
		}
	}

    void Switch2ThirdPerson()
    {
        FirstPersonCam.SetActive(false);
        ThirdPersonCam.SetActive(true);
        isFirstPerson = false;
		// The avatar is hidden in first person so the body does not block the camera; the null
		// check allows players without an avatar.
		if (avatar)
		{
			avatar.hide = false;
		}
	}

    void Switch2FirstPerson()
    {
        FirstPersonCam.SetActive(true);
        ThirdPersonCam.SetActive(false);
        isFirstPerson = true;
		if (avatar)
		{
			avatar.hide = true;
		}
	}



	/// <summary>
	/// Returns whichever camera the flag says is active.
	/// </summary>
	public GameObject GetCurrentCamera()
    {
        if (IsFirstPerson)
		{
			return FirstPersonCam;
		} 
		return ThirdPersonCam;
	}
}
