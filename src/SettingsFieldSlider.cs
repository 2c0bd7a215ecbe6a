/*
 * Settings field backed by a slider that mirrors each value into a text label, rounded or raw, and
 * raises OnValueChanged on each move; it never raises OnValueApplied.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsFieldSlider : SettingsFieldBase
{
    public Slider slider;
    public TextMeshProUGUI sliderValueText;
    public bool roundOutput;
    private float currentValue;

    public override void Initialize()
    {
        slider.onValueChanged.AddListener(value =>
        {
            currentValue = value;
            UpdateTextDisplay();
            RaiseValueChanged(value);
        });
    }

    private void UpdateTextDisplay()
    {
        // With rounding, 3.6 shows as "4"; otherwise the float's default ToString is shown.
        if (roundOutput)
        {
            sliderValueText.text = Mathf.RoundToInt(currentValue).ToString();
        }
        else
        {
            sliderValueText.text = currentValue.ToString();
        }
    }

    /// <summary>
    /// Value must be a boxed float, since the unboxing cast throws for a boxed int or double;
    /// assigning slider.value may also trigger the listener.
    /// </summary>
    public override void SetValue(object value)
    {
        currentValue = (float)value;
        slider.value = currentValue;
        UpdateTextDisplay();
    }

    public override object GetValue()
    {
        return currentValue;
    }
}
