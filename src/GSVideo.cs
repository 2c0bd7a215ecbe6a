/*
 * Manages resolution and fullscreen settings. Init, run from Awake, applies the saved resolution
 * only when a saved fullscreen flag exists; otherwise it shows "Default" and leaves the screen as
 * it is. The arrow buttons and Select methods change selectedResolution, an index into
 * resolutions, and nothing reaches the screen or PlayerPrefs until SaveChanges.
 */
using System;
using System.Collections.Generic;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

public class GSVideo : MonoSingleton<GSVideo>
{
    [Header("Resoultion")]
    public List<ResItem> resolutions;
    int selectedResolution;
    public TMP_Text resolutionLabel;
    const string RESOLUTION_SAVED = "ResolutionSetting";

    [Header("Fullscreen")]
    [SerializeField]
    private Toggle fullscreenToggle;
    [SerializeField] private bool isFullscreen;
    const string FULLSCREEN_SETTING = "FullscreenSetting";

    public override void Init()
    {
          string isFull = PlayerPrefs.GetString(FULLSCREEN_SETTING);
        // The flag is used only when it is exactly bool.TrueString or bool.FalseString, as
        // SaveChanges writes it; the resolution index is read only in that case, since both are
        // saved together.
        if (isFull != bool.TrueString && isFull != bool.FalseString)
        {
            isFullscreen = false;
            fullscreenToggle.isOn = isFullscreen;
            resolutionLabel.text = "Default";

        }
        else
        {
            isFullscreen = bool.Parse(isFull);
            fullscreenToggle.isOn = isFullscreen;
            selectedResolution = PlayerPrefs.GetInt(RESOLUTION_SAVED);
            print($"Selected resolution{selectedResolution}");
            UpdateResLabel();
            Screen.SetResolution(resolutions[selectedResolution].horizontal, resolutions[selectedResolution].vertical, fullscreenToggle.isOn);
        }
        
    }

    void Start()
    {
        if (fullscreenToggle == null)
        {
            Debug.LogError("Game Settings > Video > Fullscreen Toggle is Null");
        }
    }

    /// <summary>
    /// Only copies the toggle into isFullscreen, which is what gets saved; applying the resolution
    /// reads the toggle's isOn directly.
    /// </summary>
    public void SetFullscreen()
    {
        isFullscreen = fullscreenToggle.isOn;
    }
    /// <summary>
    /// The size applied is whatever resolutions holds at index 0, not the one in the method name,
    /// and the label is not refreshed.
    /// </summary>
    public void Select1920x1080()
    {
        selectedResolution = 0;
    }

    public void Select1280x720()
    {
        selectedResolution = 1;
    }

    public void Select854x480()
    {
        selectedResolution = 2;
    }

    /// <summary>
    /// With three entries, index 0 steps back to 2.
    /// </summary>
    public void ResLeft()
    {
        selectedResolution--;

        if (selectedResolution < 0)
        {
            selectedResolution = resolutions.Count - 1;
        }

        UpdateResLabel();
    }

    public void ResRight()
    {
        selectedResolution++;

        if (selectedResolution > resolutions.Count - 1)
        {
            selectedResolution = 0;
        }

        UpdateResLabel();
    }

    public void UpdateResLabel()
    {
        resolutionLabel.text = $"{resolutions[selectedResolution].horizontal.ToString()}x{resolutions[selectedResolution].vertical.ToString()}";
    }

    public void SaveChanges()
    {
        Debug.Log($"Video Settings Saved");
        Screen.SetResolution(resolutions[selectedResolution].horizontal, resolutions[selectedResolution].vertical, fullscreenToggle.isOn);
        PlayerPrefs.SetInt(RESOLUTION_SAVED, selectedResolution);
        PlayerPrefs.SetString(FULLSCREEN_SETTING, isFullscreen.ToString());
    }

    /// <summary>
    /// One resolution entry, filled in the Inspector as a width and height in pixels.
    /// </summary>
    [Serializable]
    public class ResItem
    {
        public int horizontal, vertical;
    }
}
