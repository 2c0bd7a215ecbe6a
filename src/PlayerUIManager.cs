using Unity.Collections;
using Unity.Netcode;
using Unity.Services.Authentication;
using TMPro;
using UnityEngine;

/// <summary>
/// Purpose:
/// This class is responsible for the UI of the player.
/// It is responsible for the player's UI while they are connected to the game server.
/// 
/// How does it work:
/// It opens and closes the pause menu, the chat and the player list, and shows the player's username above their character.
///
/// Who uses it:
/// Every time a player connects to the game server, this class is used to manage the UI of the player.
/// </summary>
public class PlayerUIManager : NetworkBehaviour
{
    [SerializeField]
    private PlayerInputController InputManager;

    [Header("Pause menu settings")]
    public GameObject pauseMenuPrefab;

    [Header("Chat settings")]
    public GameObject chat;
    [SerializeField] private TMP_InputField MessageInputField;

    [Header("Player List")]
    public GameObject playerListPrefab;

    [Header("Username")]
    [SerializeField]
    private TextMeshProUGUI usernameText;
    
	/// <summary>
	/// Owner-writable so each client publishes its own name; everyone can read it. The 128-byte
	/// fixed string sets a hard limit on the name's size.
	/// </summary>
	private NetworkVariable<FixedString128Bytes> usernameValue = new NetworkVariable<FixedString128Bytes>("placeholder_text", NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);

	private GameObject pauseMenuObject;

    private bool isChatOpen;
    private bool isPlayerListOpen;
    private bool isMenuOpen;

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        // The handler is attached before the owner writes the value, so the owner's own label is
        // updated by the change too.
        usernameValue.OnValueChanged += UpdateUsername;

        // set the username of the player in the UI for the owning client
        if (IsOwner)
        {
			string Username = "Guest";
			// Guests always show "Guest"; otherwise the profile name is used, falling back to the
			// account username when the profile name is empty.
			if (SettingsManager.IsGuest)
			{
				Username = "Guest";
			}
			else if (!string.IsNullOrEmpty(AuthenticationService.Instance.PlayerName))
			{
				Username = AuthenticationService.Instance.PlayerName;
			}
			else
			{
				Username = AuthenticationService.Instance.PlayerInfo.Username;
			}

			usernameValue.Value = Username;
		}
    }

    private void Start()
    {
		// Covers clients that received the value before the change handler could fire, so the
		// label shows the current name at start.
		UpdateUsername(usernameValue.Value, usernameValue.Value);
	}

    public override void OnNetworkDespawn()
    {
        base.OnNetworkDespawn();
        usernameValue.OnValueChanged -= UpdateUsername;
    }

    private void UpdateUsername(FixedString128Bytes prevValue, FixedString128Bytes newValue)
    {
        usernameText.text = newValue.ToString();
    }

    void Update()
    {
        if (!IsOwner) return;

        HandleMenu();
        HandleChat();
        HandlePlayerList();

        // The cursor is locked only while no menu, chat or list is open.
        if (!isChatOpen && !isMenuOpen && !isPlayerListOpen)
        {
            Cursor.lockState = CursorLockMode.Locked;
        } else { Cursor.lockState = CursorLockMode.None; }
    }

    public void HandleMenu()
    {
        if (InputManager.IsOpenMenuPressed())
        {
            if (!isMenuOpen)
            {
                // Opening the pause menu closes chat and the player list first. Each close calls
                // UnFreeze, and OpenMenu then freezes input again.
                CloseChat();
                ClosePlayerList();
                OpenMenu();
            } else
            {
                CloseMenu();
            }
        }
    }

    public void HandleChat()
    {
        // Chat and the player list ignore their keys while another panel is open, so at most one
        // panel is open at a time.
        if (InputManager.IsToggleChatPressed() && !isMenuOpen && !isPlayerListOpen)
        {
            if (!isChatOpen)
            {
                OpenChat();
            } else
            {
                CloseChat();
            }
        }
    }

    public void HandlePlayerList()
    {
        if (InputManager.IsTogglePlayerListPressed() && !isMenuOpen && !isChatOpen)
        {
			if (!isPlayerListOpen)
			{
				OpenPlayerList();
			}
			else
			{
				ClosePlayerList();
			}
		}
    }

    private void OpenMenu()
    {
        pauseMenuObject = Instantiate(pauseMenuPrefab, transform.position, Quaternion.identity);
        isMenuOpen = true;
        InputManager.Freeze();
    }

    private void CloseMenu()
    {
        Destroy(pauseMenuObject);
        isMenuOpen = false;
        InputManager.UnFreeze();
    }

    private void OpenChat()
    {
        chat.SetActive(true);
        MessageInputField.ActivateInputField();
		MessageInputField.text = "";
        InputManager.Freeze();
        isChatOpen = true;
    }

    private void CloseChat()
    {
        chat.SetActive(false);
        MessageInputField.DeactivateInputField();
		MessageInputField.text = "";
		InputManager.UnFreeze();
		isChatOpen = false;
    }

    private void OpenPlayerList()
    {
        // Shares the field used for the pause menu; since only one panel can be open at once, only
        // one instance is held in it at a time.
        pauseMenuObject = Instantiate(playerListPrefab, transform.position, Quaternion.identity);
        isPlayerListOpen = true;
        InputManager.Freeze();
	}

    private void ClosePlayerList()
    {
        Destroy(pauseMenuObject);
        isPlayerListOpen = false;
        InputManager.UnFreeze();
	}
}
