/*
 * Extends Color with hex parsing that prefixes '#' itself, so callers pass bare hex digits and get
 * the receiver back on failure.
 */
using UnityEngine;

public static class ColorExtensions
{
    public static Color FromHex(this Color color, string hex)
    {
        if (ColorUtility.TryParseHtmlString("#" + hex, out Color newColor))
        {
            return newColor;
        }
        else
        {
            Debug.LogWarning($"Invalid hex color code: {hex}");
            return color; // Return the original color if parsing fails
        }
    }
}
