using System;
using TMPro;
using Unity.Services.Economy;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the customization item list: shows the item's catalog name and reports clicks with
/// its item and category ids.
/// </summary>
public class ClothingItemManager : MonoBehaviour
{
    // The entry that clears the category instead of wearing an item.
    public const string NO_ITEM_ID = "NO_ITEM";

    [SerializeField] private TextMeshProUGUI itemName;

    private string itemId;
    private string categoryId;
    private Action<string, string> onClicked;

    private void Awake()
    {
        // Registered once here, so re-initializing a reused entry only swaps the ids and callback.
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    public void Initialize(string itemId, string categoryId, Action<string, string> onClicked)
    {
        this.itemId = itemId;
        this.categoryId = categoryId;
        this.onClicked = onClicked;

        itemName.text = itemId == NO_ITEM_ID ? "None" : EconomyService.Instance.Configuration.GetInventoryItem(itemId).Name;
    }

    private void OnClick()
    {
        onClicked?.Invoke(itemId, categoryId);
    }
}
