/*
 * Settings field backed by a dropdown: picking an option stores its index and raises
 * OnValueChanged, and the apply button raises OnValueApplied with the stored index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsFieldDropdown : SettingsFieldBase
{
    public TMP_Dropdown dropdown;
    public Button applyButton;
    private int currentIndex;

    public override void Initialize()
    {
        dropdown.onValueChanged.AddListener(index =>
        {
            currentIndex = index;
            RaiseValueChanged(index);
        });

        applyButton.onClick.AddListener(() => RaiseValueApplied(currentIndex));
    }

    /// <summary>
    /// Replaces the options but leaves currentIndex as it was.
    /// </summary>
    public void SetOptions(List<string> options)
    {
        dropdown.ClearOptions();
        dropdown.AddOptions(options);
    }

    /// <summary>
    /// Value must be a boxed int; assigning dropdown.value can fire the listener above and so raise
    /// OnValueChanged when the index differs.
    /// </summary>
    public override void SetValue(object value)
    {
        currentIndex = (int)value;
        dropdown.value = currentIndex;
    }

    public override object GetValue()
    {
        return currentIndex;
    }
}
