/*
 * Picks the theater layout, hands out seats as player spawn points and keeps one instance alive
 * across scene loads. Start first calls RegimentTheaterTest, which reads the TheaterManager flag,
 * keeps one layout and destroys the other, and sets usedSeats to that layout's row list. Start
 * then collects every seat in those rows into the open list. getUserSpawnpoint returns either the
 * first available seat or a random open seat, depending on closeToScreenSpawning. When no seat is
 * found, it falls back to an empty object at the origin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class lobbySpawner : MonoBehaviour
{
    public static lobbySpawner Instance { get; private set; } // Singleton pattern

    /// <summary>
    /// A seat sits in at most one of these two lists, because updateSeatInLists moves it between
    /// them according to the seat's own availability.
    /// </summary>
    List<theaterSeatSpot> takenTheaterSeats = new List<theaterSeatSpot>();
    List<theaterSeatSpot> openTheaterSeats = new List<theaterSeatSpot>();
    /// <summary>
    /// The spawn point used when no seat is found; it is created in Start.
    /// </summary>
    Transform lobbyFullSpawnSpot;
    private float lobbySeatsRetrieveDelay = 0.4f;
    [SerializeField]
    List<GameObject> seatRows;
    [SerializeField]
    List<GameObject> regimentSeatRows;
    /// <summary>
    /// Holds the same list object as seatRows or regimentSeatRows; RegimentTheaterTest sets it, and
    /// it must be set before Start reads it.
    /// </summary>
    List<GameObject> usedSeats;
    [SerializeField]
    private bool closeToScreenSpawning;
    [SerializeField]
    private bool moveTransformDownwards;

    [SerializeField]
    List<GameObject> BT_seatRows;

    [SerializeField]
    GameObject NormalScreen;

    [SerializeField]
    RectTransform NormalChat;

    [SerializeField]
    GameObject NormalMenu;

    [SerializeField]
    GameObject RegimentScreen;
    [SerializeField]
    GameObject RegimentMenu;

    [SerializeField]
    GameObject originalTheater;
    [SerializeField]
    GameObject RegimentTheater;

    public void RegimentTheaterTest()
    {
        Debug.Log("TheaterManager.Instance = " + (TheaterManager.Instance != null));
        Debug.Log("regimentSeatRows = " + (regimentSeatRows != null));
        Debug.Log("NormalScreen = " + (NormalScreen != null));
        Debug.Log("NormalMenu = " + (NormalMenu != null));
        Debug.Log("originalTheater = " + (originalTheater != null));
        Debug.Log("NormalChat = " + (NormalChat != null));
        Debug.Log("RegimentScreen = " + (RegimentScreen != null));
        Debug.Log("RegimentMenu = " + (RegimentMenu != null));
        Debug.Log("seatRows = " + (seatRows != null));

        // When the regiment flag is true, the normal screen and menu are destroyed and the
        // regiment rows become the seat source; otherwise the regiment objects are destroyed.
        if (TheaterManager.Instance.regimentTheater != false) //true
        {
            usedSeats = regimentSeatRows;
            NormalScreen.SetActive(false);
            NormalMenu.SetActive(false);
            Destroy(NormalScreen);
            Destroy(NormalMenu);

            originalTheater.SetActive(false);
            // Besides resizing the chat, SetRectTransformSize also moves it to a fixed world
            // position.
            SetRectTransformSize(NormalChat, 1151.3f, 3119f);
            RegimentScreen.SetActive(true);
            RegimentMenu.SetActive(true);
            // Hides the normal rows so that only the regiment layout stays in the scene.
            for (int i = 0; i < seatRows.Count; i++)
            {
                seatRows[i].gameObject.SetActive(false);
            }
        }
        else
        {
            Destroy(RegimentTheater);
            Destroy(RegimentScreen);
            Destroy(RegimentMenu);
            usedSeats = seatRows;
        }

        }

    private void Awake()
    {

    }
    // Start is called before the first frame update

    void Start()
    {
        // This must run first, because it fills usedSeats, which the loop below reads.
        RegimentTheaterTest();
        //singleton already exists! Its seats went with the previous scene, so this one replaces it.
        if (Instance != null && Instance != this)
        {
            // A newer spawner replaces the older one, so the older instance's object is destroyed.
            Destroy(Instance.gameObject);
        }
        Instance = this;
        DontDestroyOnLoad(Instance);
        Debug.Log("[LobbySpawner] Instance created:-" + Instance);

        lobbyFullSpawnSpot = GetTransformWithZeroPosition();
        // Every seat in the chosen rows starts in the open list whatever its state; it moves to
        // the taken list only when the random pick refreshes it.
        foreach (GameObject seatRow in usedSeats)
        {
            theaterSeatSpot[] theaterSeatsInRow = seatRow.GetComponentsInChildren<theaterSeatSpot>();
            foreach (theaterSeatSpot seat in theaterSeatsInRow)
            {
                openTheaterSeats.Add(seat);
            }
        }
    }


    public void SetRectTransformSize(RectTransform rectTransform, float width, float height)
        {
            if (rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(width, height);
                // The position is fixed and does not depend on the width and height arguments.
                rectTransform.position = new Vector3(-73.02f, 162.24f, 41.45f);
            Debug.Log($"RectTransform '{rectTransform.name}' size set to: {rectTransform.sizeDelta}");
            }
        }

    public Transform getUserSpawnpoint()
    {
        Transform newUserTransform;
        theaterSeatSpot newSpot;
        if (closeToScreenSpawning)
        {
            newSpot = getClosestScreenSeat();
        }
        else
        {
            newSpot = getRandomOpenSeat();
        }
        // Both pickers return null when no seat is available, so the caller gets the origin object
        // instead.
        if (newSpot == null)
        {
            return lobbyFullSpawnSpot;
        }
        else
        {
            newUserTransform = newSpot.getTransform();
            if (moveTransformDownwards)
            {
                // getTransform returns the seat's own Transform, so this moves the seat object
                // itself 10 units down.
                newUserTransform.Translate(Vector3.down * 10); // Move down by 10 units

            }
            return newUserTransform;
        }
    }

    /// <summary>
    /// Brings both lists in line with the seat's current isAvailable value, adding and removing
    /// only where needed so no duplicates appear.
    /// </summary>
    void updateSeatInLists(theaterSeatSpot newSpot)
    {
        if (newSpot.isAvailable())
        {
            if (takenTheaterSeats.Contains(newSpot))
            {
                takenTheaterSeats.Remove(newSpot);
            }
            if (!openTheaterSeats.Contains(newSpot))
            {
                openTheaterSeats.Add(newSpot);
            }
        }
        else
        {
            //if not avaliable, remove from open list and add to taken list
            if (openTheaterSeats.Contains(newSpot))
            {
                openTheaterSeats.Remove(newSpot);
            }
            if (!takenTheaterSeats.Contains(newSpot))
            {
                takenTheaterSeats.Add(newSpot);
            }
        }
    }


    /// <summary>
    /// Picks a random open seat, refreshes its list membership, and tries again if it turned out to
    /// be occupied. Each retry either returns a seat or moves one into the taken list, so the open
    /// count shrinks until it reaches zero and the method returns null. For example, with 3 open
    /// seats where index 1 is occupied, that seat moves to taken and the next try draws from 2. The
    /// returned seat is not marked as taken here.
    /// </summary>
    theaterSeatSpot getRandomOpenSeat()
    {
        int openSpots = openTheaterSeats.Count;
        if (openSpots == 0)
        {
            return null;
        }
        else
        {
            int randInt = UnityEngine.Random.Range(0, openSpots);
            theaterSeatSpot newSpot = openTheaterSeats[randInt];
            updateSeatInLists(newSpot);
            //if his spot is still open take it
            if (openTheaterSeats.Contains(newSpot))
            {
                return newSpot;
            }
            else
            {
                //if his spot is taken run this method again until we find an open spot
                return getRandomOpenSeat();
            }
        }
    }

    //returns the transform of an object with 0 position
    Transform GetTransformWithZeroPosition()
    {
        GameObject tempObject = new GameObject("TempObject");
        print("tempObject" + tempObject);
        Transform tempTransform = tempObject.transform;
        tempTransform.position = Vector3.zero;
        return tempTransform;
    }
    /// <summary>
    /// Returns the first available seat, going by the order of the rows and of the seats inside
    /// each row, and leaves both seat lists unchanged.
    /// </summary>
    theaterSeatSpot getClosestScreenSeat()
    {
        foreach (GameObject seatRow in usedSeats)
        {
            theaterSeatSpot[] theaterSeatsInRow = seatRow.GetComponentsInChildren<theaterSeatSpot>();
            foreach (theaterSeatSpot seat in theaterSeatsInRow)
            {
                if (seat.isAvailable())
                {
                    return seat;
                }
            }
        }
        return null;
    }
}
