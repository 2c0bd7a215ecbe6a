/*
 * Listens on Vivox for participants joining a channel and, on the client that owns this object,
 * attaches or reuses a RosterItem here for the local participant. The subscription starts in Start
 * and is removed in OnDestroy.
 */
using UnityEngine;
using Unity.Netcode;
using Unity.Services.Vivox;
using UnityEngine.UI;

public class RosterManager : NetworkBehaviour
{
    
    public GameObject ui;
    public Sprite talking;
    public Sprite notTalking;
    public Sprite muted;

    public RectTransform tran;

    public override void OnNetworkSpawn()
    {
        
    }

    private void Start()
    {
        BindSessionEvents(true);
    }

    public override void OnDestroy()
    {
        BindSessionEvents(false);
        base.OnDestroy();
    }

    private void BindSessionEvents(bool doBind)
    {
        if (doBind)
        {
            VivoxService.Instance.ParticipantAddedToChannel += OnParticipantAddedToChannel;
        }
        else
        {
            VivoxService.Instance.ParticipantAddedToChannel -= OnParticipantAddedToChannel;
        }
    }

    private void OnParticipantAddedToChannel(VivoxParticipant participant)
    {
        Debug.Log("Participant added: " + participant.DisplayName);
        // Other participants and other clients' player objects are ignored, so each client only
        // builds its own marker.
        if (participant.IsSelf && IsOwner)
        {
            RosterItem item = GetComponent<RosterItem>();
            // Reusing an existing RosterItem means a second join event rebuilds the tag instead of
            // adding a second component.
            if (item == null) item = gameObject.AddComponent<RosterItem>();
            item.SetupRosterItem(participant, ui, talking, notTalking, muted);
        }
    }
}
