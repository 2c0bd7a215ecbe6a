/*
 * Binds a Toggle to a category id: Initialize sets the id, toggle group and label, and switching
 * the toggle on reports that id to the given callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationCategoryBtn : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI categoryText;

    private string CategoryID;
    private Action<string> onButtonClicked;

    public void Initialize(string id, ToggleGroup group, Action<string> action)
    {
        CategoryID = id;
        onButtonClicked = action;

        GetComponent<Toggle>().group = group;

        if (categoryText != null)
        {
            categoryText.text = id;
        }

    }

    private void Awake()
    {
        GetComponent<Toggle>().onValueChanged.AddListener(Response);
    }

    private void OnDestroy()
    {
        GetComponent<Toggle>().onValueChanged.RemoveListener(Response);
    }

    private void Response(bool isOn)
    {
        // Only the switch to on reports, so changing selection within the group calls back once,
        // for the newly chosen category.
        if (isOn)
        {
            onButtonClicked?.Invoke(CategoryID);
        }
    }
}
