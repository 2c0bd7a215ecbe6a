/*
 * Shows a row of color swatch toggles whose colors come from a palette picked by the target chosen
 * in a dropdown, and reports picks through two events. Start fills the dropdown from
 * availableTargets, wires every toggle, then selects the first target. Each target change repaints
 * the swatches through targetToScheme and colorSchemes, and raises OnTargetChanged. Each toggle
 * turned on raises OnColorSelected with its swatch color and the current target, and callers can
 * push a color back in with SetSelectedColor.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LightColorPicker : MonoBehaviour
{

    /// <summary>
    /// Swatch toggles; each needs an Image component, whose color is both what the swatch shows and
    /// what gets reported when it is picked.
    /// </summary>
    [SerializeField] private List<Toggle> colorOptions;
    [SerializeField] private Image selectorIndicator; // The visual indicator that shows the currently selected color
    [SerializeField] private TMP_Dropdown targetDropdown;
    /// <summary>
    /// Dropdown labels, in display order; the dropdown index maps straight back into this list, and
    /// a label only works as a target if it is also a key in targetToScheme.
    /// </summary>
    [SerializeField] private List<string> availableTargets = new List<string>
    {
        "Clothing Main Color",
        "Clothing Secondary Color",
        "Eye Color",
        "Hair Color",
        "Skin Color"
    };
    /// <summary>
    /// Set only by SetTarget after its lookups succeed; stays null until then and is passed along
    /// with every color event.
    /// </summary>
    private string currentTarget;

    public ColorSelectedEvent OnColorSelected;
    public TargetChangedEvent OnTargetChanged;

    /// <summary>
    /// Named palettes; a target reaches one only through targetToScheme, so a palette added here
    /// shows nowhere until some target names it.
    /// </summary>
    private static readonly Dictionary<string, List<Color>> colorSchemes = new()
    {
        { "default",
            new List<Color>
	        {
		        default(Color).FromHex("9D4444FF"),
		        default(Color).FromHex("CB783CFF"),
		        default(Color).FromHex("E2CB49FF"),
		        default(Color).FromHex("C3DC53FF"),
		        default(Color).FromHex("83D955FF"),
		        default(Color).FromHex("60E289FF"),
		        default(Color).FromHex("52E0C1FF"),
		        default(Color).FromHex("5BCBD7FF"),
		        default(Color).FromHex("6F97FFFF"),
		        default(Color).FromHex("0156EBFF"),
		        default(Color).FromHex("4275EBFF"),
		        default(Color).FromHex("525AE5FF"),
		        default(Color).FromHex("4D34CBFF"),
		        default(Color).FromHex("6943C8FF"),
		        default(Color).FromHex("B543C9FF"),
		        default(Color).FromHex("D9D9D9FF"),
		        default(Color).FromHex("A0A0A0FF"),
		        default(Color).FromHex("5E606CFF"),
		        default(Color).FromHex("45464DFF"),
		        default(Color).FromHex("393939FF"),
	        }
        },
        {
            "skinColorScheme",
            new List<Color>
	        {
                default(Color).FromHex("FFF6E3FF"),
		        default(Color).FromHex("FFEFD5FF"),
		        default(Color).FromHex("FFE4C4FF"),
		        default(Color).FromHex("F5DEB3FF"),
		        default(Color).FromHex("EED8AEFF"),
		        default(Color).FromHex("E0CAAEFF"),
		        default(Color).FromHex("D2B48CFF"),
		        default(Color).FromHex("C39953FF"),
		        default(Color).FromHex("B58863FF"),
		        default(Color).FromHex("A67C52FF"),
		        default(Color).FromHex("997050FF"),
		        default(Color).FromHex("8C6243FF"),
		        default(Color).FromHex("7F5233FF"),
		        default(Color).FromHex("734224FF"),
		        default(Color).FromHex("663414FF"),
		        default(Color).FromHex("592605FF"),
		        default(Color).FromHex("4C1A00FF"),
		        default(Color).FromHex("3F1100FF"),
		        default(Color).FromHex("330A00FF"),
		        default(Color).FromHex("260500FF"),
            }
        },
        {
            "neutral",
            new List<Color>
            {
                Color.black,
                Color.white,
                Color.gray,
            }
        },
	};

    /// <summary>
    /// Maps a target label to a palette name; SetTarget ignores any target missing here or pointing
    /// at a palette missing from colorSchemes.
    /// </summary>
    private static readonly Dictionary<string, string> targetToScheme = new()
    {
        { "Clothing Main Color", "default" },
        { "Clothing Secondary Color", "default" },
        { "Eye Color", "default" },
        { "Hair Color", "default" },
        { "Skin Color", "skinColorScheme" },
    };

    /// <summary>
    /// Public and static, keyed by the same target labels as targetToScheme.
    /// </summary>
    public static Dictionary<string, string> targetToUMAColor = new()
    {
        { "Clothing Main Color", "Shirt1" },
        { "Clothing Secondary Color", "Shirt2" },
        { "Eye Color", "Eyes" },
        { "Hair Color", "Hair" },
        { "Skin Color", "Skin" },
    };

    /// <summary>
    /// Fills the dropdown before subscribing to it, wires the toggles, then applies the first
    /// target directly so the swatches and OnTargetChanged start in step with the dropdown's first
    /// option.
    /// </summary>
    private void Start()
    {
        PopulateDropdown();
        LinkToggles();
        targetDropdown.onValueChanged.AddListener(OnTargetSelected);
        SetTarget(availableTargets[0]);
    }

    private void LinkToggles()
    {
        // Each lambda captures its own toggle, so the shared handler knows which swatch changed;
        // the bool argument is ignored and isOn is read again inside OnOptionSelected.
        foreach (Toggle toggle in colorOptions)
            toggle.onValueChanged.AddListener(_ =>
            {
                OnOptionSelected(toggle);
            });
    }

    private void PopulateDropdown()
    {
        targetDropdown.ClearOptions();
        targetDropdown.AddOptions(availableTargets);
        targetDropdown.RefreshShownValue();
    }

    /// <summary>
    /// The index goes straight into availableTargets, which works because PopulateDropdown added
    /// exactly those strings in the same order.
    /// </summary>
    private void OnTargetSelected(int index)
    {
        SetTarget(availableTargets[index]);
    }

    private void SetTarget(string target)
    {
        Debug.Log(target);
        // On an unknown target this returns before touching currentTarget, the swatches or the
        // event, so the previous palette stays visible.
        if (!targetToScheme.ContainsKey(target)
            || !colorSchemes.ContainsKey(targetToScheme[target]))
            return;

        currentTarget = target;
        UpdateColorOptions(colorSchemes[targetToScheme[target]]);
        OnTargetChanged?.Invoke(target);
    }

    /// <summary>
    /// Paints the first min(toggles, colors) swatches and hides the rest: with the 20 default
    /// colors and 24 toggles, toggles 0–19 show and 20–23 are deactivated, while with 15 toggles
    /// only the first 15 colors appear.
    /// </summary>
    private void UpdateColorOptions(List<Color> colors)
    {
        Debug.Log("updating color options");
        for (int i = 0; i < colorOptions.Count; i++)
            if (i < colors.Count)
            {
                colorOptions[i].GetComponent<Image>().color = colors[i];
                colorOptions[i].gameObject.SetActive(true);
            }
            else
            {
                colorOptions[i].gameObject.SetActive(false);
            }
    }

    private void OnOptionSelected(Toggle selectedToggle)
    {
        // Toggles report both switching on and switching off; only the on transition counts as a
        // pick.
        if (selectedToggle.isOn)
        {
            Image image = selectedToggle.GetComponent<Image>();
            if (image != null)
            {
                Color selectedColor = image.color;
                OnColorSelected?.Invoke(selectedColor, currentTarget);

                // Update the selector indicator
                UpdateSelectorIndicator();
            }
        }
    }

    /// <summary>
    /// Selects the swatch whose Image color equals the given color under Color ==; setting isOn
    /// also runs the toggle's listener and so OnOptionSelected, which raises OnColorSelected again.
    /// </summary>
    public void SetSelectedColor(Color color)
    {
        foreach (Toggle toggle in colorOptions)
        {
            Image image = toggle.GetComponent<Image>();
            if (image != null && image.color == color)
            {
                toggle.isOn = true;
                UpdateSelectorIndicator();
                return;
            }
        }

        // If we couldn't find the exact color, set the first toggle and log a warning.
        Debug.LogWarning($"[LightColorPicker] {this.name} Failed to find Color option for {currentTarget}, {color}");
        // With no match the first swatch is turned on, with the same listener side effect as a
        // match.
        colorOptions[0].isOn = true;
        UpdateSelectorIndicator();
    }

    /// <summary>
    /// Moves and tints the indicator to match the first toggle in list order that is on; it stops
    /// at that toggle even if it has no Image or no indicator is assigned, and does nothing when
    /// none is on.
    /// </summary>
    private void UpdateSelectorIndicator()
    {
        foreach (Toggle toggle in colorOptions)
        {
            if (toggle.isOn)
            {
                Image image = toggle.GetComponent<Image>();
                if (image != null && selectorIndicator != null)
                {
                    selectorIndicator.transform.position = image.transform.position;
                    selectorIndicator.color = image.color;
                }
                return;
            }
        }
    }
}
