using System.Linq;
using Unity.Services.Vivox;
using UnityEngine;

/// <summary>
/// Keeps the local Vivox participant once this client joins a channel; the voice meter reads its
/// audio energy. Sits beside VivoxManagement in the lobby scene.
/// </summary>
public class VivoxPlayer : MonoBehaviour
{
    public static VivoxParticipant localClient;

    private void Awake()
    {
        VivoxService.Instance.ParticipantAddedToChannel += OnParticipantAddedToChannel;
        VivoxService.Instance.ParticipantRemovedFromChannel += OnParticipantRemovedFromChannel;
    }

    private void OnDestroy()
    {
        VivoxService.Instance.ParticipantAddedToChannel -= OnParticipantAddedToChannel;
        VivoxService.Instance.ParticipantRemovedFromChannel -= OnParticipantRemovedFromChannel;
    }

    private void OnParticipantAddedToChannel(VivoxParticipant participant)
    {
        // Only this client's own participant, as in RosterManager.
        if (participant.IsSelf)
        {
            localClient = participant;
            Debug.Log("[VivoxPlayer] Local participant joined " + participant.ChannelName);
        }
    }

    private void OnParticipantRemovedFromChannel(VivoxParticipant participant)
    {
        // Leaving one channel falls back to this client in a channel still joined, if any.
        if (participant == localClient)
        {
            localClient = VivoxService.Instance.ActiveChannels.Values.SelectMany(p => p).FirstOrDefault(p => p.IsSelf);
        }
    }
}
