/*
 * Tracks whether a seat spot is occupied by counting Player-tagged colliders that enter and leave
 * its trigger. When the count is back to zero the seat counts as empty, and lobbySpawner reads
 * that through isAvailable.
 */
using UnityEngine;

public class theaterSeatSpot : MonoBehaviour
{
    Transform chairTransform;
    /// <summary>
    /// The number of Player trigger entries minus exits.
    /// </summary>
    int occupantCount;
    bool emptySeat = true;
    bool seatBeingSatOn = false;
    // Start is called before the first frame update
    void Start()
    {
        chairTransform = gameObject.transform;
    }

    public void spawnPlayerSittingInSeat()
    {
        seatBeingSatOn = true;
    }

    public void playerStandUpFromSeat()
    {
        seatBeingSatOn = false;
    }

    /// <summary>
    /// Returns null if called before this object's Start has run.
    /// </summary>
    public Transform getTransform()
    {
        return chairTransform;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            occupantTookSeat();
            print("Player is within distance");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
        occupantLeftSeat();
        }
    }

    void occupantLeftSeat()
    {
        Debug.Log("Player left seat spot.");
        occupantCount--;
        // A negative count is only logged and is not corrected.
        if(occupantCount < 0)
        {
            Debug.Log("seat spot has negative occupants!?!");
        }
        // Only an exact zero marks the seat empty, so a negative count leaves it marked taken.
        if(occupantCount == 0)
        {
            emptySeat = true;
        }
    }

    void occupantTookSeat()
    {
        Debug.Log("Player took seat spot.");
        occupantCount++;
        // Any count of zero or more marks the seat taken; for example, going from -1 to 0 here
        // still marks it taken.
        if(occupantCount >= 0)
        {
            emptySeat = false;
        }
    }

    public bool isAvailable()
    {
        return emptySeat;
    }
}
