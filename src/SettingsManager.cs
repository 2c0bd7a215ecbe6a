using System;
using UnityEngine;

/// <summary>
/// Settings read outside the settings screen: the guest flag and the mouse sensitivity that
/// GSControl edits, kept under GSControl's PlayerPrefs key.
/// </summary>
public static class SettingsManager
{
    /// <summary>
    /// Set by the sign-in when the player signed in as a guest.
    /// </summary>
    public static bool IsGuest { get; set; }

    /// <summary>
    /// Raised on every save, so an open player camera takes the new sensitivity at once.
    /// </summary>
    public static event Action<int> OnSensetivityChanged;

    // PlayerCameraRotation's own default, used until a sensitivity is saved.
    private const float DefaultMouseSens = 50f;

    public static int LoadMouseSens()
    {
        return Mathf.RoundToInt(PlayerPrefs.GetFloat(GSControl.MOUSESENSITIVITY_SETTING, DefaultMouseSens));
    }

    public static void SaveMouseSens(float sens)
    {
        PlayerPrefs.SetFloat(GSControl.MOUSESENSITIVITY_SETTING, sens);
        OnSensetivityChanged?.Invoke(Mathf.RoundToInt(sens));
    }
}
