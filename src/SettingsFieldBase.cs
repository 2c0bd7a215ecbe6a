/*
 * Base for settings widgets: Awake calls each subclass's Initialize to hook its UI, and subclasses
 * report edits through OnValueChanged and commits through OnValueApplied using the Raise helpers.
 */
using System;
using UnityEngine;

public abstract class SettingsFieldBase : MonoBehaviour, ISettingsField
{
    public event Action<object> OnValueChanged;
    public event Action<object> OnValueApplied;

    public void Awake()
    {
        Initialize();
    }

    public abstract void Initialize();
    public abstract void SetValue(object value);
    public abstract object GetValue();

    protected void RaiseValueChanged(object value)
    {
        OnValueChanged?.Invoke(value);
    }

    protected void RaiseValueApplied(object value)
    {
        OnValueApplied?.Invoke(value);
    }
}
