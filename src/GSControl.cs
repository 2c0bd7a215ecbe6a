/*
 * Holds the mouse sensitivity setting: Init, run from Awake, loads it through SettingsManager onto
 * the slider, slider changes update the field, and SaveChanges hands the field back to
 * SettingsManager.
 */
using UnityEngine.PlayerLoop;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GSControl : MonoSingleton<GSControl>
{
    [Header("Mouse Sensitivity Setting")]
    [SerializeField]
    private SliderManager _sliderManager;
    public float mouseSensitivity;
    public const string MOUSESENSITIVITY_SETTING = "MouseSensSetting";

    public override void Init()
    {
        mouseSensitivity = SettingsManager.LoadMouseSens();
        _sliderManager.mainSlider.value = mouseSensitivity;
    }
    // Start is called before the first frame update
    void Start()
    {
        //Slider Listeners
        _sliderManager.onValueChanged.AddListener(value =>
        {
            // The new value stays in memory until SaveChanges.
            mouseSensitivity = value;
        });
    }

    public void SaveChanges()
    {
        Debug.Log($"Control Settings Saved");
        SettingsManager.SaveMouseSens(mouseSensitivity);
    }
}
