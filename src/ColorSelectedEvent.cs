/*
 * Inspector-serializable events: one passes a colour and target name, one a target.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ColorSelectedEvent : UnityEvent<Color, string> { }

[System.Serializable]
public class TargetChangedEvent : UnityEvent<string> { }
