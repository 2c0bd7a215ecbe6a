using System;

/// <summary>
/// A settings widget: OnValueChanged fires while editing, OnValueApplied when the user commits.
/// </summary>
public interface ISettingsField
{
    event Action<object> OnValueChanged;
    event Action<object> OnValueApplied;

    void Initialize();
    void SetValue(object value);
    object GetValue();
}
