using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using Unity.Netcode;
using Unity.Services.Vivox;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.XR;
using UnityEngine.UI;
using UMA.CharacterSystem;

/// <summary>
/// The user's side of the engine: each typed line is one action on the running scenes (a click, a
/// key, a field, the mouse), after which frames run. Tests call the same methods.
/// </summary>
public static class Host
{
    static readonly Dictionary<string, (Action down, Action up)> pointerButtons = new Dictionary<string, (Action, Action)>();

    /// <summary>Pointer down / up handlers of a named button, as an EventTrigger in the scene would hold them.</summary>
    public static void OnPointer(string name, Action down, Action up) => pointerButtons[name] = (down, up);

    /// <summary>An active object by name, or else the button or toggle whose label reads that text.</summary>
    public static GameObject Find(string name) => GameObject.Find(name)
        ?? UnityEngine.Object.FindObjectsOfType<Selectable>().FirstOrDefault(s => s.GetComponentInChildren<TMP_Text>()?.text == name)?.gameObject
        ?? throw new ArgumentException($"No active object named '{name}'");

    public static void Click(string name)
    {
        GameObject go = Find(name);
        var click = new PointerEventData(EventSystem.current);
        if (go.GetComponent<Toggle>() is Toggle toggle) toggle.OnPointerClick(click);
        else go.GetComponent<Button>().OnPointerClick(click);
    }

    /// <summary>Clicks into the field, types, and clicks away (ending the edit).</summary>
    public static void Type(string name, string text)
    {
        TMP_InputField field = Find(name).GetComponent<TMP_InputField>();
        field.ActivateInputField();
        field.text = text;
        field.DeactivateInputField();
    }

    /// <summary>Clicks into the field, types and presses Enter.</summary>
    public static void Submit(string name, string text)
    {
        TMP_InputField field = Find(name).GetComponent<TMP_InputField>();
        field.ActivateInputField();
        field.text = text;
        Press("enter");
    }

    public static void SetSlider(string name, float value) => Find(name).GetComponent<Slider>().value = value;

    public static void SetDropdown(string name, int index)
    {
        GameObject go = Find(name);
        if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown tmp) tmp.value = index;
        else go.GetComponent<Dropdown>().value = index;
    }

    /// <summary>Taps a key: down for one frame, then up.</summary>
    public static void Press(string key)
    {
        Key(key).Press();
        EngineHost.Frame();
        Key(key).Release();
    }

    public static void Hold(string key, float seconds)
    {
        Key(key).Press();
        EngineHost.RunSeconds(seconds);
        Key(key).Release();
    }

    public static void HoldButton(string name, float seconds)
    {
        Find(name);
        pointerButtons[name].down();
        EngineHost.RunSeconds(seconds);
        pointerButtons[name].up();
    }

    /// <summary>Moves the mouse by a delta for one frame (the Input System's look input).</summary>
    public static void Look(float dx, float dy) => Mouse.current.Move(new Vector2(dx, dy));

    /// <summary>Drags with the left button from one screen point to another.</summary>
    public static void Drag(Vector2 from, Vector2 to)
    {
        UnityEngine.Input.mousePosition = from;
        UnityEngine.Input.SetMouseButton(0, true);
        EngineHost.Frame();
        UnityEngine.Input.mousePosition = to;
        EngineHost.Frame();
        UnityEngine.Input.SetMouseButton(0, false);
        EngineHost.Frame();
    }

    public static void Scroll(Vector2 at, float delta)
    {
        UnityEngine.Input.mousePosition = at;
        UnityEngine.Input.Scroll(new Vector2(0, delta));
    }

    /// <summary>Plugs in a device: keyboard, mouse, gamepad or xr.</summary>
    public static void Plug(string kind)
    {
        switch (kind)
        {
            case "keyboard": InputSystem.AddDevice<Keyboard>(); break;
            case "mouse": InputSystem.AddDevice<Mouse>(); break;
            case "gamepad": InputSystem.AddDevice<Gamepad>(); break;
            case "xr": InputSystem.AddDevice<XRController>(); break;
            default: throw new ArgumentException($"Unknown device '{kind}'");
        }
    }

    /// <summary>The microphone: the local voice level (0 is silence) in every joined channel.</summary>
    public static void Mic(float level)
    {
        foreach (VivoxParticipant self in VivoxService.Instance.ActiveChannels.Values.SelectMany(c => c).Where(p => p.IsSelf))
        {
            self.SetAudioEnergy(level);
            self.SetSpeech(level > 0);
        }
    }

    /// <summary>The host changes: the network stops and a new host starts, as when the old host leaves.</summary>
    public static void Migrate()
    {
        NetworkManager.Singleton.Shutdown();
        EngineHost.Frame();
        NetworkManager.Singleton.StartHost();
    }

    /// <summary>What a named object shows: its text, toggle, slider, dropdown, image, scroll or avatar state (with its place).</summary>
    public static string Show(string name)
    {
        GameObject go = Find(name);
        if (go.GetComponent<TMP_InputField>() is TMP_InputField input) return input.text;
        if (go.GetComponent<TMP_Text>() is TMP_Text tmp) return tmp.text;
        if (go.GetComponent<Text>() is Text text) return text.text;
        if (go.GetComponent<Toggle>() is Toggle toggle)
            return (toggle.isOn ? "on" : "off") + (toggle.graphic is Image mark && mark.sprite != null ? ", sprite " + mark.sprite.name : "");
        if (go.GetComponent<Slider>() is Slider slider) return slider.value.ToString(CultureInfo.InvariantCulture);
        if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown) return dropdown.options[dropdown.value].text;
        if (go.GetComponent<Dropdown>() is Dropdown list) return list.options[list.value].text;
        if (go.GetComponent<CanvasGroup>() is CanvasGroup group) return "alpha " + group.alpha.ToString(CultureInfo.InvariantCulture);
        if (go.GetComponent<Image>() is Image image)
            return (image.sprite != null ? $"sprite {image.sprite.name}, " : "") + "width " + Number(image.rectTransform.sizeDelta.x);
        if (go.GetComponent<RawImage>() is RawImage raw)
            return raw.texture is WebCamTexture feed ? $"webcam {feed.deviceName}, {(feed.isPlaying ? "playing" : "stopped")}" : "none";
        if (go.GetComponent<ScrollRect>() is ScrollRect scroll) return $"scroll x {Number(scroll.normalizedPosition.x)} y {Number(scroll.normalizedPosition.y)}";
        var t = go.transform;
        string place = $"position {t.position} rotation {t.eulerAngles}";
        if (go.GetComponent<DynamicCharacterAvatar>() is DynamicCharacterAvatar avatar)
            return $"race {avatar.activeRace.name}; wardrobe {string.Join(", ", avatar.CurrentWardrobeSlots.Select(s => $"{s.Key}={s.Value.name}"))}; "
                + $"colours {string.Join(", ", avatar.CurrentSharedColors.Select(c => $"{c.name}=#{ColorUtility.ToHtmlStringRGB(c.color)}"))}; "
                + $"dna {string.Join(", ", avatar.GetDNA().Select(d => $"{d.Key}={Number(d.Value.Get())}"))}; {place}";
        return place;
    }

    static string Number(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);

    static ButtonControl Key(string key) => Keyboard.current[key];

    /// <summary>Runs one typed line; returns false for an unknown command.</summary>
    public static bool Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        string rest(int from) => string.Join(" ", w.Skip(from));
        float f(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            case "click": Click(rest(1)); break;
            case "type": Type(w[1], rest(2)); break;
            case "submit": Submit(w[1], rest(2)); break;
            case "slider": SetSlider(w[1], f(2)); break;
            case "dropdown": SetDropdown(w[1], (int)f(2)); break;
            case "press": Press(w[1]); break;
            case "hold": Hold(w[1], f(2)); break;
            case "hold-button": HoldButton(w[1], f(2)); break;
            case "look": Look(f(1), f(2)); break;
            case "drag": Drag(new Vector2(f(1), f(2)), new Vector2(f(3), f(4))); break;
            case "scroll": Scroll(new Vector2(f(1), f(2)), f(3)); break;
            case "plug": Plug(w[1]); break;
            case "mic": Mic(f(1)); break;
            case "migrate": Migrate(); break;
            case "restart": Program.Restart(); break;
            case "wait": EngineHost.RunSeconds(f(1)); break;
            case "show": Console.WriteLine($"{rest(1)}: {Show(rest(1))}"); break;
            default: return false;
        }
        return true;
    }
}
