using System.Collections.Generic;
using TMPro;
using Unity.Services.Economy;
using UnityEngine;

/// <summary>
/// The store screen: lists the catalog items of the clicked category by name.
/// </summary>
public class Store : MonoBehaviour
{
    public static Store instance;

    public CategoryButtonManager categoryButtonPrefab;
    [SerializeField] private TextMeshProUGUI itemsText;

    // Index into StoreManager.storeCategories, so the category can be shown again later.
    public int LastClickedCategory { get; private set; }

    private void Awake()
    {
        instance = this;
    }

    public void ShowCategory(CategoryButtonManager button)
    {
        LastClickedCategory = StoreManager.instance.storeCategories.IndexOf(button);
        // The label is the category id, as StoreManager set it.
        string categoryId = button.text.text;

        var names = new List<string>();
        foreach (var item in EconomyService.Instance.Configuration.GetInventoryItems())
        {
            var customData = item.CustomDataDeserializable.GetAs<Dictionary<string, string>>();
            if (customData != null && customData.TryGetValue("Category", out string category) && category == categoryId)
            {
                names.Add(item.Name);
            }
        }
        itemsText.text = string.Join("\n", names);
        Debug.Log($"[Store] Showing {names.Count} items in {categoryId}.");
    }
}
