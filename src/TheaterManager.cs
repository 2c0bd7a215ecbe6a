using UnityEngine;

/// <summary>
/// Game scene setting: which theater the scene shows. lobbySpawner reads it in Start, so Instance
/// is set in Awake.
/// </summary>
public class TheaterManager : MonoBehaviour
{
    public static TheaterManager Instance { get; private set; }

    public bool regimentTheater;

    private void Awake()
    {
        Instance = this;
    }
}
