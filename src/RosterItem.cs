/*
 * Puts a name tag with a talk-state icon on a networked object for one Vivox participant.
 * SetupRosterItem builds the tag from a prefab, writes the participant's name into a network
 * variable every client reads, and subscribes to the participant's mute and speech events so the
 * icon follows them. OnNameChanged keeps the label in step when the name changes. Events are
 * unsubscribed on a repeated setup and on destroy.
 */
using UnityEngine;
using Unity.Collections;
using Unity.Netcode;
using Unity.Services.Vivox;
using UnityEngine.UI;

public class RosterItem : NetworkBehaviour
{
    /// <summary>
    /// Only the owner may write the name; every client may read it.
    /// </summary>
    private readonly NetworkVariable<FixedString128Bytes> name = new NetworkVariable<FixedString128Bytes>(string.Empty, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
    private NetworkVariable<bool> isTalking = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    private NetworkVariable<bool> isMuted = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public VivoxParticipant Participant;
    
    private Text userName;
    public Toggle toggle;
    public Sprite speaking;
    public Sprite notSpeaking;
    public Sprite muted;

    private GameObject uiInstance;

    public override void OnNetworkSpawn()
    {
        if (IsClient)
        {
            name.OnValueChanged += OnNameChanged;
        }

        // Participant must be set before spawn, since its DisplayName is read here.
        if (IsOwner)
        {
            name.Value = Participant.DisplayName;
        }
    }

    public void SetupRosterItem(VivoxParticipant participant, GameObject ui, Sprite speakingSprite, Sprite notSpeakingSprite, Sprite mutedSprite)
    {
        // A repeated setup drops the previous participant's events before taking the new one.
        UnbindParticipant();
        Participant = participant;
        if (uiInstance != null)
        {
            Destroy(uiInstance);
        }

        // Parented to this object and placed 3 units along X and 2.3 along Y in its local space,
        // so the tag moves with it.
        uiInstance = Instantiate(ui, Vector3.zero, Quaternion.identity, transform);
        uiInstance.SetActive(true);        
        float height = 2f;
        uiInstance.transform.localPosition = new Vector3(3f, height + 0.3f, 0f);

        userName = uiInstance.GetComponentInChildren<Text>();
        toggle = uiInstance.GetComponentInChildren<Toggle>();

        speaking = speakingSprite;
        notSpeaking = notSpeakingSprite;
        muted = mutedSprite;

        Debug.Log(participant.DisplayName);

        // The label is set here directly as well, not left to OnNameChanged.
        name.Value = participant.DisplayName;
        userName.text = $"{name.Value}";

        Participant.ParticipantMuteStateChanged += UpdateChatStateImage;
        Participant.ParticipantSpeechDetected += UpdateChatStateImage;
        // Called once so the icon matches the current state before any event fires.
        UpdateChatStateImage();
    }

    public override void OnDestroy()
    {
        UnbindParticipant();
        base.OnDestroy();
    }

    private void UnbindParticipant()
    {
        if (Participant != null)
        {
            Participant.ParticipantMuteStateChanged -= UpdateChatStateImage;
            Participant.ParticipantSpeechDetected -= UpdateChatStateImage;
        }
    }

    private void OnNameChanged(FixedString128Bytes oldValue, FixedString128Bytes newValue)
    {
        if (userName != null)
        {
            userName.text = newValue.ToString();
        }
    }

    /// <summary>
    /// Mute wins over speech: a muted participant shows the muted sprite even while speech is
    /// detected.
    /// </summary>
    private void UpdateChatStateImage()
    {
        if (Participant.IsMuted)
        {
            SetToggleImage(muted);
        }
        else if (Participant.SpeechDetected)
        {
            SetToggleImage(speaking);
        }
        else
        {
            SetToggleImage(notSpeaking);
        }
    }

    /// <summary>
    /// The toggle's graphic must be an Image; otherwise only a warning is logged and the sprite
    /// stays as it was.
    /// </summary>
    private void SetToggleImage(Sprite sprite)
    {
        Image toggleImage = toggle.graphic as Image;
        if (toggleImage != null)
        {
            toggleImage.sprite = sprite;
        }
        else
        {
            Debug.LogWarning("Toggle image not found.");
        }
    }
}
