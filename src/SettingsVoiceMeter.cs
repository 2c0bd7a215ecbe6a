/*
 * Level meter that each frame widens a foreground bar toward the local voice client's audio
 * energy, scaled by the background width; it derives from SettingsFieldBase but holds no value to
 * set or read.
 */
using Unity.Services.Vivox;
using UnityEngine;
using UnityEngine.UI;

public class SettingsVoiceMeter : SettingsFieldBase
{
    [SerializeField] private float smoothSpeed = 10f;
    [SerializeField] private Image background;
    [SerializeField] private Image foreground;

    private float currentValue;
    private float currentWidth;

    public override void Initialize() { }

    private void Update()
    {
        UpdateSlider();
    }

    private void UpdateSlider()
    {
        if (VivoxPlayer.localClient == null) return; 

        float rawEnergy = (float)VivoxPlayer.localClient.AudioEnergy;
        // A 200-wide background with energy 0.5 gives a target width of 100.
        float targetWidth = background.rectTransform.rect.width * rawEnergy;

        // Eases toward the target: at smoothSpeed 10 and 0.016 s per frame, t is 0.16, so each
        // frame covers 16% of the remaining gap.
        currentWidth = Mathf.Lerp(currentWidth, targetWidth, Time.deltaTime * smoothSpeed);

        foreground.rectTransform.sizeDelta = new Vector2(currentWidth, foreground.rectTransform.sizeDelta.y);
    }

    public override void SetValue(object value) { }
    /// <summary>
    /// Always a boxed int 0.
    /// </summary>
    public override object GetValue() { return 0; }
}
