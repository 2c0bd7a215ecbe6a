/*
 * Settings field backed by a toggle: each flip raises OnValueChanged, and OnValueApplied fires
 * right away when no apply button is assigned, otherwise on the button's click.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsFieldToggle : SettingsFieldBase
{
    public Toggle toggle;
    public Button applyButton;
    private bool currentValue;

    public override void Initialize()
    {
        toggle.onValueChanged.AddListener(value =>
        {
            currentValue = value;
            RaiseValueChanged(value);
            // Without an apply button every flip counts as applied immediately.
            if (applyButton == null) RaiseValueApplied(value);
        });

        if (applyButton != null)
        {
            applyButton.onClick.AddListener(() => RaiseValueApplied(currentValue));
        }
    }

    /// <summary>
    /// Value must be a boxed bool.
    /// </summary>
    public override void SetValue(object value)
    {
        currentValue = (bool)value;
        toggle.isOn = currentValue;
    }

    public override object GetValue()
    {
        return currentValue;
    }
}
