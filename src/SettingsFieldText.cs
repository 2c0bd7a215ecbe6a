/*
 * Settings field showing a text value with one button that toggles between editing and saving.
 * Clicking while the input is hidden opens it prefilled with the current value and turns the
 * button into Save; clicking again copies the input into the value and label, hides the input,
 * restores Edit and raises OnValueApplied. OnValueChanged is never raised.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsFieldText : SettingsFieldBase
{
    [Header("Button Appearance")]
    public Color editButtonColor = Color.white;
    public Color saveButtonColor = Color.green;

    public TextMeshProUGUI ValueText;
    public Button EditButton;
    public TMP_InputField InputField;

    private string currentValue;
    private Image buttonImage;
    private TextMeshProUGUI buttonText;

    public override void Initialize()
    {
        InputField.gameObject.SetActive(false);
        // Cached for the state helpers, so EditButton needs an Image and a TextMeshProUGUI child.
        buttonImage = EditButton.GetComponent<Image>();
        buttonText = EditButton.GetComponentInChildren<TextMeshProUGUI>();
        SetButtonToEditState();

        EditButton.onClick.AddListener(() =>
        {
            // Whether the input field is shown is the only record of edit state.
            if (InputField.gameObject.activeSelf)
            {
                currentValue = InputField.text;
                ValueText.text = currentValue;
                InputField.gameObject.SetActive(false);
                SetButtonToEditState();
                RaiseValueApplied(currentValue);
            }
            else
            {
                InputField.text = currentValue;
                InputField.gameObject.SetActive(true);
                SetButtonToSaveState();
            }
        });
    }

    private void SetButtonToEditState()
    {
        buttonText.text = "Edit";
        buttonImage.color = editButtonColor;
    }

    private void SetButtonToSaveState()
    {
        buttonText.text = "Save";
        buttonImage.color = saveButtonColor;
    }

    /// <summary>
    /// A non-string value becomes null through the as cast; this also cancels any edit in progress
    /// and puts the button back to Edit.
    /// </summary>
    public override void SetValue(object value)
    {
        currentValue = value as string;
        ValueText.text = currentValue;
        InputField.text = currentValue;
        InputField.gameObject.SetActive(false);
        SetButtonToEditState();
    }

    public override object GetValue()
    {
        return currentValue;
    }
}
