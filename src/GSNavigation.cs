/*
 * Switches the settings menu between its four panels and forwards Save to every settings page.
 * Each call first hides all panels and then shows the chosen one, so at most one panel is visible.
 */
using UnityEngine;

public class GSNavigation : MonoSingleton<GSNavigation>
{
    [Tooltip("0-General | 1-Control | 2-Video | 3-Audio")]
    public GameObject[] GSPanels;

    /// <summary>
    /// gsMode arrives as an int and is cast to GSModes; a value matching no member only hides the
    /// panels, and Back and SaveChanges also leave every panel hidden.
    /// </summary>
    public void SwitchGSMode(int gsMode)
    {
        ResetModes();
        switch ((GSModes)gsMode)
        {
            case GSModes.General:
                Debug.Log($"General Menu Selected");
                GSPanels[0].SetActive(true);
                break;
            case GSModes.Control:
                Debug.Log($"Control Menu Selected");
                GSPanels[1].SetActive(true);
                break;
            case GSModes.Video:
                Debug.Log($"Video Menu Selected");
                GSPanels[2].SetActive(true);
                break;
            case GSModes.Audio:
                Debug.Log($"Audio Menu Selected");
                GSPanels[3].SetActive(true);
                break;
            case GSModes.Back:
                Debug.Log($"Back Button Pressed");
                break;
            case GSModes.SaveChanges:
                // Instance logs and returns null for a page whose Awake has not run, and the
                // null-conditional call then skips that page.
                MonoSingleton<GSGeneral>.Instance?.SaveChanges();
                MonoSingleton<GSControl>.Instance?.SaveChanges();
                MonoSingleton<GSVideo>.Instance?.SaveChanges();
                MonoSingleton<GSAudio>.Instance?.SaveChanges();
                break;
        }
    }
    void ResetModes()
    {
        foreach (var p in GSPanels)
        {
            p.SetActive(false);
        }
    }

    public enum GSModes
    {
        General,
        Control,
        Video,
        Audio,
        Back,
        SaveChanges
    }
}
